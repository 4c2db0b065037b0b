/*
 * Lists the payment conditions a client may use for a represented company. If a condition is
 * already selected but is missing from the accessible list, it is fetched by ID and appended at
 * the end. The class also passes through a count lookup and a single-condition lookup by ID.
 */
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class NovoObterCondicoesDePagamentoUsecase : INovoObterCondicoesDePagamentoUsecase
    {
        private readonly ObterCondicoesPagamentoAcessiveisAoClienteUsecase _obterCondicoesPagamentoAcessiveisAoClienteUsecase;
        private readonly ICondicaoPagamentoGateway _condicaoPagamentoGateway;

        public NovoObterCondicoesDePagamentoUsecase(ObterCondicoesPagamentoAcessiveisAoClienteUsecase obterCondicoesPagamentoAcessiveisAoClienteUsecase, ICondicaoPagamentoGateway condicaoPagamentoGateway)
        {
            _obterCondicoesPagamentoAcessiveisAoClienteUsecase = obterCondicoesPagamentoAcessiveisAoClienteUsecase;
            _condicaoPagamentoGateway = condicaoPagamentoGateway;
        }

        public List<ICondicaoPagamento> Executar(int representadaID, int clienteID, int? condicaoSelecionadaId = null)
        {
            var condicoesDePagamento = _obterCondicoesPagamentoAcessiveisAoClienteUsecase.Executar(representadaID, clienteID).ToList();
            // A null or non-positive selected ID skips the lookup. The lifted comparison null > 0
            // is false, so .Value is read only when a value exists. An ID already in the list is
            // not added twice.
            if (condicaoSelecionadaId > 0 && !condicoesDePagamento.Select(condicao => condicao.ID).Contains(condicaoSelecionadaId.Value))
            {
                // If the fetch throws, the error is logged and the accessible list is returned
                // without the selected condition.
                try
                {
                    var condicaoDePagamento = _condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoSelecionadaId.Value);
                    condicoesDePagamento.Add(condicaoDePagamento);
                }
                catch (Exception exception)
                {
                    DevLogGateway.LogarErro(exception);
                }
            }

            return condicoesDePagamento;
        }

        public int ExecutarCount(int representadaID)
        {
            return _obterCondicoesPagamentoAcessiveisAoClienteUsecase.BuscarQuantidadeDeCondicoesDaConta(representadaID);
        }

        /// <summary>
        /// This overload has no catch, so gateway exceptions reach the caller.
        /// </summary>
        public ICondicaoPagamento Executar(int condicaoDePagamentoID)
        {
            return _condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoDePagamentoID);
        }
    }
}
