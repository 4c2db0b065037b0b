/*
 * Recalculates the freight share and the ST rate of every item after an order's client changes,
 * then persists each item. Loading, freight, ST calculation and saving are injected as delegates,
 * so the use case only fixes the order of the steps. The factory binds the delegates to the SQLite
 * gateways and calculation use cases.
 */
using System.Collections.Generic;
using Core.Impostos;
using Core.Pedidos.Calculos;

namespace Core.Pedidos
{
    /// <summary>
    /// Há ocasiões que precisamos recalcular a aliquota avulço do pedido.
    /// Como por exemplo: Se o estado do cliente for alterado.
    /// </summary>
    public sealed class RecalcularAliquotaDosItensDoPedidoUsecase
    {
        private readonly ObterPedidoPorIdDelegate _obterPedidoPorId;
        private readonly ObterValorFreteUnitarioDosItensDelegate _obterValorFreteUnitarioDosItens;
        private readonly CalcularAliquotaDeStDelegate _calcularAliquotaDeSt;
        private readonly SalvarItemDoPedidoDelegate _salvarItemDoPedido;

        public RecalcularAliquotaDosItensDoPedidoUsecase(
            ObterPedidoPorIdDelegate obterPedidoPorId,
            ObterValorFreteUnitarioDosItensDelegate obterValorFreteUnitarioDosItens,
            CalcularAliquotaDeStDelegate calcularAliquotaDeSt,
            SalvarItemDoPedidoDelegate salvarItemDoPedido)
        {
            _obterPedidoPorId = obterPedidoPorId;
            _obterValorFreteUnitarioDosItens = obterValorFreteUnitarioDosItens;
            _calcularAliquotaDeSt = calcularAliquotaDeSt;
            _salvarItemDoPedido = salvarItemDoPedido;
        }

        /// <summary>
        /// The delegate types describe the four dependencies. Any method with a matching signature
        /// can be injected.
        /// </summary>
        public delegate IPedido ObterPedidoPorIdDelegate(int pedidoId);
        public delegate List<FreteUnitarioDoItem> ObterValorFreteUnitarioDosItensDelegate(IPedido pedido);
        public delegate CalculoAliquotaST CalcularAliquotaDeStDelegate(IPedido pedido, IItemPedido item, bool recalcular = false);
        public delegate void SalvarItemDoPedidoDelegate(IItemPedido item);

        public void Executar(int pedidoId, int clienteId)
        {
            IPedido pedido = _obterPedidoPorId(pedidoId);

            // Freight per item is computed from the order as loaded, before ClienteID is replaced
            // below.
            List<FreteUnitarioDoItem> valorFreteUnitarioDosItens = _obterValorFreteUnitarioDosItens(pedido);

            // The new client is set in memory only, so the ST calculation sees it. This use case
            // saves the items but not the order itself.
            pedido.ClienteID = clienteId;

            foreach (IItemPedido item in pedido.Itens)
            {
                // Looks up this item's share in the freight list computed before the loop.
                item.ValorFreteUnitario = FreteUnitarioDoItem.ObterValor(valorFreteUnitarioDosItens, item);

                // Passes recalcular as true instead of relying on the delegate's default of false.
                CalculoAliquotaST calculoAliquotaSt = _calcularAliquotaDeSt(pedido, item, true);

                item.ST = calculoAliquotaSt.AliquotaST;

                item.ConfiguracaoICMSSTID = calculoAliquotaSt.ConfiguracaoICMSSTID;

                // Each item is saved as soon as it is recalculated. If a later item fails, the
                // earlier ones stay saved.
                _salvarItemDoPedido(item);
            }
        }
    }
}
