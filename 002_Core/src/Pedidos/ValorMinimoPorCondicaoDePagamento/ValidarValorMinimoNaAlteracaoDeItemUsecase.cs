/*
 * When an order item changes, rebuilds the item list with the changed item in place of its old
 * version and totals the products. If the total no longer meets the selected payment condition's
 * minimum value, the presenter is told.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos.Calculos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaAlteracaoDeItemUsecase
    {
        private VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase;
        private ICondicaoPagamentoGateway condicaoPagamentoGateway;
        private IValidarValorMinimoPresenter presenter;

        public ValidarValorMinimoNaAlteracaoDeItemUsecase(ICondicaoPagamentoGateway condicaoPagamentoGateway, VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase, IValidarValorMinimoPresenter presenter)
        {
            this.condicaoPagamentoGateway = condicaoPagamentoGateway;
            this.verificarValorMinimoCondicaoDePagamentoUsecase = verificarValorMinimoCondicaoDePagamentoUsecase;
            this.presenter = presenter;
        }

        public void Executar(int condicaoPagamentoID, List<IItemPedido> itensPedido, IItemPedido itemPedidoAlterado)
        {
            // Orders without a payment condition (ID 0 or less) skip both the gateway call and the
            // check.
            if (condicaoPagamentoID > 0)
            {
                var condicaoDePagamento = condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoPagamentoID);


                var totalEmProdutos = ObterTotalEmProdutos.DosItens(ObterItensPedidoAtualizados(itensPedido, itemPedidoAlterado));
                var possuiPermissaoCondicaoComValorMinimo = verificarValorMinimoCondicaoDePagamentoUsecase.Executar(totalEmProdutos, condicaoDePagamento.ValorMinimo);

                if (!possuiPermissaoCondicaoComValorMinimo)
                {
                    // Reading Value is safe because the checker gives false only when a minimum is
                    // set.
                    presenter.ApresentarCondicaoPagamentoInvalida(condicaoDePagamento.Nome, condicaoDePagamento.ValorMinimo.Value);
                }
            }
        }

        /// <summary>
        /// Replaces every item whose ID matches the altered item's, and just copies the list when
        /// the altered item is null. An altered item whose ID matches nothing is left out of the
        /// total. For example, items A(1) and B(2) with an altered B' of ID 2 are totalled as A and
        /// B'.
        /// </summary>
        private static List<IItemPedido> ObterItensPedidoAtualizados(List<IItemPedido> itensPedido, IItemPedido itemPedidoAlterado)
        {
            if (itemPedidoAlterado == null) return itensPedido.ToList();

            return itensPedido.ToList()
                .Select(itemPedido => itemPedido.ID == itemPedidoAlterado.ID ? itemPedidoAlterado : itemPedido).ToList();
        }
    }
}
