/*
 * Asks the server to look up a company by CNPJ: it builds a JSON body, resolves the API URL, adds
 * the mobile identification and authentication headers, posts, and deserializes the reply. Any
 * exception inside the try becomes a returned object with Erro and Mensagem filled and Dados left
 * null, so callers receive a result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;

namespace Core.Clientes.ConsultaNaReceita
{
    public static class ConsultarClientePorCnpjNaReceita
    {
        public static async Task<RetornoConsultarClientePorCnpjNaReceita> Executar(string cnpj)
        {
            try
            {
                string jsonEnviado = GeradorDeJsonParaModelsDaSincronizacao.GerarJsonCnpj(cnpj);
                var url = await ObterUrlDaApi.ExecutarAsync("/consultar_cliente_por_cnpj_receita/");
                var urlMobile = GerarIdentificacaoMobile.Executar(url);
                var retorno = await RequisicaoFlurl.Criar(urlMobile)
                    .AdicionarHeadersDeAutenticacao()
                    .PostJson(jsonEnviado);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<RetornoConsultarClientePorCnpjNaReceita>(retorno);
            }
            catch (Exception e)
            {
                // FalhaNaRequisicaoException is not sent to DevLogGateway; every other exception
                // is logged with the CNPJ attached.
                if (!(e is FalhaNaRequisicaoException))
                {
                    DevLogGateway.LogarErro(e, new Dictionary<string, string>
                    {
                        {"CNPJ", cnpj}
                    });
                }
                return new RetornoConsultarClientePorCnpjNaReceita
                {
                    Erro = "Erro ao consultar CNPJ.",
                    Mensagem = "Falha na conexão com a receita federal, tente novamente mais tarde ou cadastre manualmente."
                };
            }
        }
    }
}
