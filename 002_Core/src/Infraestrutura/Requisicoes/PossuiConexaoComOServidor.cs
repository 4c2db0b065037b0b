/*
 * Asks the server whether it is online and turns any failure into false. The reply body must parse
 * as a bool, and a reply that does not parse is logged and also counts as offline.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Flurl;

namespace Core.Infraestrutura.Requisicoes
{
    public static class PossuiConexaoComOServidor
    {
        public const string MensagemErroConexaoComInternet = "Por favor, verifique a conexão com a Internet.";

        public static async Task<bool> Executar()
        {
            // The URL is resolved outside the try, so an exception here reaches the caller instead
            // of returning false.
            var urlRequisicao = await ObterUrlDaApi.ExecutarAsync("/verificar_online/");
            
            try
            {
                var txtValorOnline = await RequisicaoFlurl.Criar(urlRequisicao).ComTimeout(TimeSpan.FromSeconds(20)).GetString();

                // When parsing fails, valorOnline is left false, so the method returns false after
                // logging.
                if (!bool.TryParse(txtValorOnline, out var valorOnline))
                {
                    DevLogGateway.LogarErro(new ConexaoComOServidorException(txtValorOnline));
                }

                return valorOnline;
            }
            catch
            {
                // Any exception, including the 20-second timeout, is reported as no connection.
                return false;
            }
        }
    }

    /// <summary>
    /// Carries the raw API reply in its message so that an unparseable value can be seen in the
    /// log.
    /// </summary>
    public class ConexaoComOServidorException : Exception
    {
        public ConexaoComOServidorException(string retornoDaAPI) : base($"Não foi possível converter o retorno da API em bool. Valor: {retornoDaAPI}")
        {}
    }
}
