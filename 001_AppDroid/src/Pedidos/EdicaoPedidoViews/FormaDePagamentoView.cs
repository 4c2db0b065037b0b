/*
 * Binds the payment-method picker on the order screen to a FormaDePagamentoViewModel. The
 * constructor finds the panel and the auto-complete view and attaches a SelectView.
 * NotificarCarregarDados fills the view model from an order, and NotificarSalvarRegistro writes
 * the choice back to an order. DefinirVisibilidade shows or collapses the panel according to the
 * view model.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using App.Droid.Views;
using Core.FormasDePagamento;
using Core.Pedidos;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class FormaDePagamentoView
    {
        private readonly FormaDePagamentoViewModel _viewModel;
        private readonly LinearLayout _painel;

        public FormaDePagamentoView(FormaDePagamentoViewModel viewModel, Activity activity)
        {
            _viewModel = viewModel;
            _painel = activity.FindViewById<LinearLayout>(Resource.Id.formaPagamentoPainel);
            this.AutoCompleteView = activity.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.formaPagamentoAutoCompleteView);
            // The SelectView is not stored in a field, so later loading and saving go through the
            // view model.
            new SelectView(_viewModel, AutoCompleteView, activity);
        }

        public void DefinirVisibilidade()
        {
            if (_viewModel.InputDeveSerApresentadoAoUsuario)
            {
                _painel.Visibility = ViewStates.Visible;
                return;
            }

            // Gone also frees the panel's space in the layout.
            _painel.Visibility = ViewStates.Gone;
        }

        public AppCompatAutoCompleteTextView AutoCompleteView { get; }

        /// <summary>
        /// Each call builds its own view model, so two views made this way share no state.
        /// </summary>
        public static FormaDePagamentoView Make(Activity activity)
        {
            var viewModel = Core.FormasDePagamento.FormaDePagamentoViewModel.Make();
            return new FormaDePagamentoView(viewModel, activity);
        }

        public void NotificarCarregarDados(Pedido pedido)
        {
            _viewModel.ObterDoPedido(pedido);
        }

        /// <summary>
        /// Writes the current selection into the given order; the caller must invoke it before
        /// saving, or the choice is not stored on the order.
        /// </summary>
        public void NotificarSalvarRegistro(Pedido pedido)
        {
            _viewModel.AtribuirAoPedido(pedido);
        }
    }
}
