/*
 * Validates a list of desconto percentages added to an order. Their sum is checked against the
 * collaborator's desconto limit for the whole order; if it passes, each item is checked with the
 * order total added to it. The steps share state through fields. CalcularPercentualDeDescontoTotal
 * must run before PossuiLimiteDeDesconto, which passes the total on and stores limiteDeDesconto,
 * and limiteDeDescontoEntity must exist before the item pass. Outcomes go only to the presenter.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Pedidos.Calculos.Descontos;
using Core.Pedidos.LimiteDeDesconto;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarAdicaoDeDescontosNosItensDoPedidoUsecase
    {
        private IValidarLimiteDeDescontoNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter;
        private ValidarLimiteDeDescontoUsecase validarLimiteDeDescontoUsecase;
        private IItemPedidoGateway itemPedidoGateway;
        private DescontoEntity descontoEntity;
        /// <summary>
        /// Rebuilt on each Executar that finds a limit and null before the first such call. This is
        /// why the item pass runs only inside that branch.
        /// </summary>
        private LimiteDeDescontoEntity limiteDeDescontoEntity;
        /// <summary>
        /// Both values are overwritten by every Executar before they are read, and they are kept
        /// afterwards.
        /// </summary>
        private decimal limiteDeDesconto;
        private decimal percentualDeDescontoTotal;

        public ValidarAdicaoDeDescontosNosItensDoPedidoUsecase(
            IValidarLimiteDeDescontoNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter,
            ValidarLimiteDeDescontoUsecase validarLimiteDeDescontoUsecase,
            IItemPedidoGateway itemPedidoGateway
            )
        {
            this.presenter = presenter;
            this.validarLimiteDeDescontoUsecase = validarLimiteDeDescontoUsecase;
            this.itemPedidoGateway = itemPedidoGateway;
            descontoEntity = new DescontoEntity();
        }

        public void Executar(
            int pedidoID,
            int colaboradorID,
            int representadaID,
            List<decimal> descontos
            )
        {
            CalcularPercentualDeDescontoTotal(descontos);

            // When the limit use case throws NaoDeveValidarLimiteDeDescontoException, the whole
            // validation is skipped and the presenter is never called.
            if (PossuiLimiteDeDesconto(colaboradorID, representadaID))
            {
                limiteDeDescontoEntity = new LimiteDeDescontoEntity(limiteDeDesconto);

                // An order-wide violation is reported once with the limit and stops before any
                // item is examined.
                if (limiteDeDescontoEntity.SuperouLimiteDeDesconto(percentualDeDescontoTotal))
                {
                    presenter.SuperouLimiteDeDesconto(limiteDeDesconto);
                    return;
                }

                BloquearItensQueSuperaramLimiteDeDesconto(pedidoID);
            }
        }

        private void CalcularPercentualDeDescontoTotal(List<decimal> descontos)
        {
            percentualDeDescontoTotal = descontoEntity.SomarPercentuaisDeDesconto(descontos);
        }

        private bool PossuiLimiteDeDesconto(int colaboradorID, int representadaID)
        {
            try
            {
                // Its return value becomes limiteDeDesconto, which feeds LimiteDeDescontoEntity
                // and every presenter call.
                limiteDeDesconto = validarLimiteDeDescontoUsecase.Executar(colaboradorID, representadaID, percentualDeDescontoTotal);
                return true;
            }
            catch (NaoDeveValidarLimiteDeDescontoException)
            {
                return false;
            }
        }

        private void BloquearItensQueSuperaramLimiteDeDesconto(int pedidoID)
        {
            foreach (IItemPedido item in ObterItens(pedidoID))
            {
                decimal percentualDeDescontoItem = 0;

                // Items with their own percentages get the order total appended and summed. For
                // example, [10] plus a total of 5 is summed as [10, 5]. Other items derive a
                // percentage from PrecoFinal reduced by the total, against ProdutoPrecoTabela.
                if (item.Descontos.Any())
                {
                    var descontos = new List<decimal>();
                    descontos.AddRange(item.Descontos);
                    descontos.Add(percentualDeDescontoTotal);

                    percentualDeDescontoItem = descontoEntity.SomarPercentuaisDeDesconto(descontos);
                }
                else
                {
                    percentualDeDescontoItem = DeterminarPercentualDeDescontoDoItem(item, percentualDeDescontoTotal);
                }

                // Each item over the limit is reported separately, all with the same limit value.
                if (limiteDeDescontoEntity.SuperouLimiteDeDesconto(percentualDeDescontoItem))
                {
                    presenter.ItemQueSuperouLimiteDeDesconto(limiteDeDesconto, item);
                }
            }
        }

        private List<IItemPedido> ObterItens(int pedidoID)
        {
            // Items whose net price was changed by hand are left out of the check.
            return itemPedidoGateway.BuscarItensExcetoAquelesQueTiveramPrecoLiquidoAlteradoManualmente(pedidoID);
        }

        private decimal DeterminarPercentualDeDescontoDoItem(IItemPedido item, decimal percentualDeDescontoTotal)
        {
            return ObterPercentualDeDesconto.Executar(
                DeterminarPrecoDoItemComDescontos(item, percentualDeDescontoTotal),
                item.ProdutoPrecoTabela);
        }

        private decimal DeterminarPrecoDoItemComDescontos(IItemPedido item, decimal percentualDeDescontoTotal)
        {
            return descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(item.PrecoFinal, percentualDeDescontoTotal);
        }
    }
}
