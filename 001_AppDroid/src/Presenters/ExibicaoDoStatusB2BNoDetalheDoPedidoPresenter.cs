/*
 * Shows an order's B2B status on the detail screen by giving a TextView, fixed at construction, a
 * rounded background tinted for concluded or open, or by hiding it. Unlike the list presenter, it
 * builds a new drawable on every call instead of using a resource.
 */
using Android.Views;
using Core.Pedidos;
using App.Droid.Utils;
using Android.Widget;

namespace App.Droid.Presenters
{
    public class ExibicaoDoStatusB2BNoDetalheDoPedidoPresenter : IExibicaoDoStatusB2BPresenter
    {
        private TextView textoStatusB2B;

        public ExibicaoDoStatusB2BNoDetalheDoPedidoPresenter(TextView textView)
        {
            textoStatusB2B = textView;
        }

        public void MostrarStatusB2BConcluido()
        {
            // The colour resource is the only difference between the two status methods, and both
            // pass the same radius of 32, so the two labels share a shape.
            var drawable = LabelStatusDrawable.CriarDrawable(Resource.Color.c_concluido_0);
            LabelStatusDrawable.ConfigurarBordaArredondada(drawable, 32);

            textoStatusB2B.Background = drawable;
            textoStatusB2B.Visibility = ViewStates.Visible;
        }

        public void MostrarStatusB2BEmAberto()
        {
            var drawable = LabelStatusDrawable.CriarDrawable(Resource.Color.c_emaberto_1);
            LabelStatusDrawable.ConfigurarBordaArredondada(drawable, 32);

            textoStatusB2B.Background = drawable;
            textoStatusB2B.Visibility = ViewStates.Visible;
        }

        public void EsconderStatusB2B()
        {
            textoStatusB2B.Visibility = ViewStates.Gone;
        }
    }
}
