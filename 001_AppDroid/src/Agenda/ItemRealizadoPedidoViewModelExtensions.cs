/*
 * Holds helpers for order rows. One keeps the given tint except for cancelled orders, which get
 * the platform's dark red. The other opens order editing only for a visible row that has an id and
 * an order that is not cancelled.
 */
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using App.Droid.Navegacao;
using App.Droid.Utils;
using Core.Agenda.UI;
using Core.Pedidos;

namespace App.Droid.Agenda
{
    public static class ItemRealizadoPedidoViewModelExtensions
    {
        public static ColorStateList ConverterStatusDoPedidoParaCorResource(Context context, ColorStateList corOriginal, StatusDoPedido? status)
        {
            // A null status does not equal Cancelado, so it also keeps the original color.
            if (status == StatusDoPedido.Cancelado)
            {
                return ColorService.ObterColorStateList(context, Android.Resource.Color.HoloRedDark);
            }

            return corOriginal;
        }

        public static void NotificarPedidoClicado(this ItemRealizadoPedidoViewModel @this, Context context)
        {
            if (!@this.EhVisivel)
            {
                return;
            }

            if (!@this.Id.HasValue)
            {
                return;
            }

            // Checked only after visibility and id, so hidden or id-less rows stay silent and show
            // no toast.
            if (@this.Status == StatusDoPedido.Cancelado)
            {
                Toast.MakeText(context, "Pedido cancelado", ToastLength.Short).Show();
                return;
            }

            NavegarParaEdicaoPedidoPresenter.Apresentar(context, @this.Id.Value);
        }
    }
}
