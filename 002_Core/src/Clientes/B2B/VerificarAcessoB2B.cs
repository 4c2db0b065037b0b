/*
 * Asks the server whether a client may use the B2B portal, after first checking that the logged-in
 * company has an active B2B setting. The request goes to the client's acesso_b2b address with
 * authentication headers and a 20-second timeout. The JSON reply is read into ResultadoAcessoB2B.
 */
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Flurl.Http;
using System;
using System.Threading.Tasks;

namespace Core.Clientes.B2B
{
    public static class VerificarAcessoB2B
    {
        /// <summary>
        /// Returns Fracasso when the company has no active setting or the API answers 404, Sucesso
        /// when the request completes, and ErroConexao when anything else throws.
        /// </summary>
        public static async Task<ResultadoAcessoB2B> Executar(int clienteID)
        {
            try
            {
                var configuracaoB2BGateway = ConfiguracaoB2BGatewayFactory.Make();
                var configuracaoB2B = configuracaoB2BGateway.ObterConfiguracaoAtiva(Sessao.sessao.EmpresaLogada.ID);
                // No request is made when there is no active setting.
                if (configuracaoB2B == null) return new ResultadoAcessoB2B { Status = StatusAcessoB2B.Fracasso };

                new Sincronizador(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado);
                // The 404 exemption from error logging matches the 404 catch below. There the
                // response becomes Fracasso instead of being logged.
                var resultado = await RequisicaoFlurl.Criar(GerarIdentificacaoMobile.Executar(await ObterUrlDaApi.ExecutarAsync($"clientes/{clienteID}/acesso_b2b/")))
                                                     .ComTimeout(TimeSpan.FromSeconds(20))
                                                     .AdicionarHeadersDeAutenticacao()
                                                     .IgnorarLogDeErroQuando((_, httpResponseMessage) => (int)httpResponseMessage.StatusCode == 404) // erro concreto que devemos lidar
                                                     .GetJson<ResultadoAcessoB2B>();

                // Status is overwritten after the reply is read, so any status in the body has no
                // effect.
                resultado.Status = StatusAcessoB2B.Sucesso;
                return resultado;
            }
            catch (FlurlHttpException e) when ((int?)e.Call?.Response?.StatusCode == 404)
            {
                return new ResultadoAcessoB2B { Status = StatusAcessoB2B.Fracasso };
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Falha ao validar acesso B2B", e));
                return new ResultadoAcessoB2B { Status = StatusAcessoB2B.ErroConexao };
            }
        }
    }
}
