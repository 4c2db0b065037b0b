/*
 * Older condition listing that also checks each condition's minimum value against the order total.
 * Each condition goes to the presenter with its permission flag and its position. The list is
 * built as in the newer use case: the accessible conditions, plus the current condition appended
 * when it is missing.
 */
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Extensions;
using Core.Infraestrutura.Utils;
using System;
using System.Linq;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    [Obsolete("Use " + nameof(NovoObterCondicoesDePagamentoUsecase))]
    public class ObterCondicoesDePagamentoUsecase
    {
        private readonly IObterCondicoesDePagamentoPresenter _presenter;
        private readonly VerificarValorMinimoCondicaoDePagamentoUsecase _verificarValorMinimoCondicaoDePagamentoUsecase;
        private readonly ObterCondicoesPagamentoAcessiveisAoClienteUsecase _obterCondicoesPagamentoAcessiveisAoClienteUsecase;
        private readonly ICondicaoPagamentoGateway _condicaoPagamentoGateway;

        public ObterCondicoesDePagamentoUsecase(ObterCondicoesPagamentoAcessiveisAoClienteUsecase obterCondicoesPagamentoAcessiveisAoClienteUsecase, VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase, ICondicaoPagamentoGateway condicaoPagamentoGateway, IObterCondicoesDePagamentoPresenter presenter)
        {
            _obterCondicoesPagamentoAcessiveisAoClienteUsecase = obterCondicoesPagamentoAcessiveisAoClienteUsecase;
            _verificarValorMinimoCondicaoDePagamentoUsecase = verificarValorMinimoCondicaoDePagamentoUsecase;
            _condicaoPagamentoGateway = condicaoPagamentoGateway;
            _presenter = presenter;
        }

        public void Executar(
            decimal totalSemIPIST,
            int representadaID,
            int clienteID,
            int condicaoPagamentoID)
        {
            var condicoesDePagamento = _obterCondicoesPagamentoAcessiveisAoClienteUsecase.Executar(representadaID, clienteID).ToList();
            // Only a positive ID triggers the lookup. A failed fetch is logged and the remaining
            // conditions are still presented.
            if (condicaoPagamentoID > 0 && !condicoesDePagamento.Select(condicao => condicao.ID).Contains(condicaoPagamentoID))
            {
                try
                {
                    var condicaoDePagamento = _condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoPagamentoID);
                    condicoesDePagamento.Add(condicaoDePagamento);
                }
                catch (Exception exception)
                {
                    DevLogGateway.LogarErro(exception);
                }
            }

            // Zero-based index in list order, incremented after each presenter call. An appended
            // condition therefore gets the last position.
            var posicao = 0;
            foreach (var condicaoDePagamento in condicoesDePagamento)
            {
                // True when the plan lacks the minimum-value permission or the total reaches the
                // minimum. For example, a total of 90 against a minimum of 100 with the permission
                // gives false.
                var possuiPermissaoCondicaoComValorMinimo = _verificarValorMinimoCondicaoDePagamentoUsecase.Executar(totalSemIPIST, condicaoDePagamento.ValorMinimo);

                // With a null presenter the checks still run for every condition, but nothing is
                // shown.
                _presenter?.ApresentarCondicaoPagamento(condicaoDePagamento, possuiPermissaoCondicaoComValorMinimo, posicao++);
            }
        }
    }
}
