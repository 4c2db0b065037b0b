/*
 * Turns the body of a failed upload response into a ResultadoEnvioRegistro whose type and status
 * depend on TipoErro. The out-of-stock and flex-balance errors are read into their specialised
 * result types and keep the raw JSON. The blocked-client and credit-limit errors only set a
 * status. Any other value, including a missing one, becomes ErroMensagemDaApi with the raw JSON
 * attached. If the body cannot be parsed, the error is logged with the body and the method returns
 * null, so callers must handle null.
 */
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Core.Sincronizacao.UseCase
{
    public static class ObterErroDoSincronizadorEnvioUseCase
    {
        private const string SaldoEmContaInsuficienteException = "SaldoEmContaInsuficienteException";
        private const string ProdutosSemEstoqueNecessarioException = "ProdutosSemEstoqueNecessarioException";
        private const string PedidoClienteBloqueadoException = "PedidoNaoPodeSerGeradoPoisClienteEstaBloqueadoException";
        private const string LimiteCreditoIndisponivelException = "LimiteDeCreditoIndisponivelException";
        
        public static ResultadoEnvioRegistro Executar(string conteudoDaResposta)
        {
            try
            {
                // The body is parsed twice. The JObject keeps the raw payload for JsonRetorno, and
                // the typed read finds TipoErro.
                var jsonCompleto = JObject.Parse(conteudoDaResposta);
                var resultadoEnvioRegistroCompleto = JsonConvert.DeserializeObject<ResultadoEnvioRegistro>(conteudoDaResposta);

                // A null TipoErro falls through to the default branch.
                switch (resultadoEnvioRegistroCompleto.TipoErro)
                {
                    case ProdutosSemEstoqueNecessarioException:
                        var resultadoProdutoSemEstoque = JsonConvert.DeserializeObject<ResultadoBloqueioDeVendasSemEstoque>(conteudoDaResposta);
                        resultadoProdutoSemEstoque.Status = StatusSincronizacao.BloqueioDeVendasSemEstoque;
                        resultadoProdutoSemEstoque.JsonRetorno = jsonCompleto;
                        return resultadoProdutoSemEstoque;

                    case SaldoEmContaInsuficienteException:
                        var resultadoBonificacaoLimitada = JsonConvert.DeserializeObject<ResultadoSaldoFlexInsuficiente>(conteudoDaResposta);
                        resultadoBonificacaoLimitada.Status = StatusSincronizacao.SaldoFlexInsuficiente;
                        resultadoBonificacaoLimitada.JsonRetorno = jsonCompleto;
                        return resultadoBonificacaoLimitada;

                    // Unlike the other branches, this one and the credit-limit branch leave
                    // JsonRetorno unset.
                    case PedidoClienteBloqueadoException:
                        resultadoEnvioRegistroCompleto.Status = StatusSincronizacao.PedidoClienteBloqueado;
                        return resultadoEnvioRegistroCompleto;

                    case LimiteCreditoIndisponivelException:
                        resultadoEnvioRegistroCompleto.Status = StatusSincronizacao.LimiteCreditoIndisponivel;
                        return resultadoEnvioRegistroCompleto;

                    default:
                        resultadoEnvioRegistroCompleto.JsonRetorno = jsonCompleto;
                        resultadoEnvioRegistroCompleto.Status = StatusSincronizacao.ErroMensagemDaApi;
                        return resultadoEnvioRegistroCompleto;
                }
            }
            catch (Exception erro)
            {
                var detalhes = new Dictionary<string, string>();
                detalhes["ConteudoDaResposta"] = conteudoDaResposta;
                
                DevLogGateway.LogarErro(erro, detalhes);

                return null;
            }
        }
    }
}
