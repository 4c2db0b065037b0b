/*
 * Shows an order's B2B status in a list row by giving a single view a green or orange circle
 * background, or by hiding it.
 */
using Android.Views;
using Core.Pedidos;

namespace App.Droid.Presenters
{
    public class ExibicaoDoStatusB2BNaListagemDePedidoPresenter : IExibicaoDoStatusB2BPresenter
    {
        private View statusB2B;

        /// <summary>
        /// Must run before the other methods, since statusB2B stays null until then and every other
        /// method dereferences it; calling it again points the same presenter at another view.
        /// </summary>
        public void AlterarViewDeStatus(View statusB2B)
        {
            this.statusB2B = statusB2B;
        }

        public void EsconderStatusB2B()
        {
            statusB2B.Visibility = ViewStates.Gone;
        }

        public void MostrarStatusB2BConcluido()
        {
            statusB2B.SetBackgroundResource(Resource.Drawable.circle_green_status_pedido);
            statusB2B.Visibility = ViewStates.Visible;
        }

        public void MostrarStatusB2BEmAberto()
        {
            statusB2B.SetBackgroundResource(Resource.Drawable.circle_orange_status_pedido);
            statusB2B.Visibility = ViewStates.Visible;
        }
    }
}
