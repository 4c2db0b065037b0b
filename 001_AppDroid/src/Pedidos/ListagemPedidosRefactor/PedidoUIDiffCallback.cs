/*
 * Lets DiffUtil compare order list entries. Each Java object is unwrapped into a PedidoUi struct
 * with CastStruct, and the checks for the same entity and the same content are left to PedidoUi's
 * static methods.
 */
using App.Droid.Extensions;
using AndroidX.RecyclerView.Widget;
using Core.Pedidos.UI;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Pedidos.ListagemPedidosRefactor;

internal sealed class PedidoUIDiffCallback : DiffUtil.ItemCallback
{
    public override bool AreItemsTheSame(Object pedidoAntigo, Object pedidoNovo)
    {
        var pedidoAntigoEquivalente = pedidoAntigo.CastStruct<PedidoUi>();
        var pedidoNovoEquivalente = pedidoNovo.CastStruct<PedidoUi>();

        // Value on a nullable struct throws InvalidOperationException if either object could not
        // be unwrapped.
        return PedidoUi.SaoEntidadesEquivalentes(pedidoAntigoEquivalente!.Value, pedidoNovoEquivalente!.Value);
    }

    public override bool AreContentsTheSame(Object pedidoAntigo, Object pedidoNovo)
    {
        var pedidoAntigoEquivalente = pedidoAntigo.CastStruct<PedidoUi>();
        var pedidoNovoEquivalente = pedidoNovo.CastStruct<PedidoUi>();

        return PedidoUi.SaoConteudosEquivalentes(pedidoAntigoEquivalente!.Value, pedidoNovoEquivalente!.Value);
    }
}
