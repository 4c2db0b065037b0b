/*
 * Builds the saldo flex detail dialog state at order or item level. The order overload first runs
 * AtribuirValorSaldoFlexNosItemsEPedidoUseCase on the pedido and then reads TotalSaldoFlex. The
 * item overloads take the value from ObterTotalSaldoFlexNoItem or from ModeloPedido and tag the
 * result as Item.
 */
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterDetalhesSaldoFlexPedidoUseCase
    {
        //Indica que o usecase esta usando o totalSaldoFlex
        public static DialogDetalhesSaldoFlexPedidoViewState Executar(IPedido pedido)
        {
            // Runs before TotalSaldoFlex is read, so the dialog shows the total as it stands after
            // this use case.
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedido);

            // A null total is shown as zero.
            return new DialogDetalhesSaldoFlexPedidoViewState()
            {
                Saldo = pedido.TotalSaldoFlex ?? decimal.Zero,
                Tipo = DialogDetalhesSaldoFlexPedidoViewState.SaldoTipo.Pedido
            };
        }

        [System.Obsolete("Utilizar o método Executar(ModeloPedido modeloPedido, ModeloItemPedido itemPedido)")]
        public static DialogDetalhesSaldoFlexPedidoViewState Executar(IItemPedido itemPedido)
        {
            decimal saldoFlex = ObterTotalSaldoFlexNoItem.Executar(itemPedido);
            return new DialogDetalhesSaldoFlexPedidoViewState()
            {
                Saldo = saldoFlex,
                Tipo = DialogDetalhesSaldoFlexPedidoViewState.SaldoTipo.Item
            };
        }

        public static DialogDetalhesSaldoFlexPedidoViewState Executar(ModeloPedido modeloPedido, ModeloItemPedido itemPedido)
        {
            // The item's value comes from the owning ModeloPedido, so the item needs its order as
            // context.
            decimal saldoFlex = modeloPedido.SaldoFlexDoItem(itemPedido);
            return new DialogDetalhesSaldoFlexPedidoViewState()
            {
                Saldo = saldoFlex,
                Tipo = DialogDetalhesSaldoFlexPedidoViewState.SaldoTipo.Item
            };
        }
    }
}
