/*
 * Before an item is removed, totals the remaining items and warns the presenter if that total
 * falls below the payment condition's minimum value. The overload taking an item delegates by its
 * ID.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos.Calculos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaExclusaoDeItemUsecase
    {
        private ICondicaoPagamentoGateway condicaoPagamentoGateway;
        private VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase;
        private IValidarValorMinimoPresenter presenter;

        public ValidarValorMinimoNaExclusaoDeItemUsecase(ICondicaoPagamentoGateway condicaoPagamentoGateway, VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase, IValidarValorMinimoPresenter presenter)
        {
            this.condicaoPagamentoGateway = condicaoPagamentoGateway;
            this.verificarValorMinimoCondicaoDePagamentoUsecase = verificarValorMinimoCondicaoDePagamentoUsecase;
            this.presenter = presenter;
        }

        public void Executar(int condicaoPagamentoID, List<IItemPedido> itensPedido, int itemASerExcluidoId)
        {
            // With no payment condition (ID 0 or less), neither the gateway call nor the check
            // runs.
            if (condicaoPagamentoID > 0)
            {
                var condicaoDePagamento = condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoPagamentoID);

                // FindAll drops every item sharing the ID; an ID not in the list leaves the total
                // unchanged. For example, items of 60 and 50 against a minimum of 100: dropping
                // the 50 item leaves 60 and triggers the warning.
                var totalEmProdutos = ObterTotalEmProdutos.DosItens(itensPedido.FindAll(item => item.ID != itemASerExcluidoId).ToList());
                var possuiPermissaoCondicaoComValorMinimo = verificarValorMinimoCondicaoDePagamentoUsecase.Executar(totalEmProdutos, condicaoDePagamento.ValorMinimo);
                if (!possuiPermissaoCondicaoComValorMinimo)
                {
                    presenter.ApresentarCondicaoPagamentoInvalida(condicaoDePagamento.Nome, condicaoDePagamento.ValorMinimo.Value);
                }
            }
        }

        /// <summary>
        /// The item must be non-null, since its ID is read before delegating.
        /// </summary>
        public void Executar(int condicaoPagamentoID, List<IItemPedido> itensPedido, IItemPedido itemASerExcluido)
        {
            Executar(condicaoPagamentoID, itensPedido, itemASerExcluido.ID);
        }
    }
}
