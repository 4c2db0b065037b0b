/*
 * Shows the minimum-amount dialog for a payment condition, building a new
 * DialogValorMinimoCondicaoPagamento on the stored context on each call to Exibir.
 */
using Android.Content;
using Core.CondicoesDePagamento;

namespace App.Droid.Presenters
{
    public class ModalValorMinimoPresenter : IModalValorMinimoPresenter
    {
        private readonly Context context;

        public ModalValorMinimoPresenter(Context context)
        {
            this.context = context;
        }

        public void Exibir(string nomeCondicaoPagamento, decimal valorMinimo)
        {
            var dialog = new Pedidos.DialogValorMinimoCondicaoPagamento(context, nomeCondicaoPagamento, valorMinimo);
            dialog.Exibir();
        }
    }
}
