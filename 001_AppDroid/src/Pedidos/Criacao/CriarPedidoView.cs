/*
 * Connects an activity's fixed create-order card button to its view model. On click, it asks the
 * core view model to start order creation, passing a new dialog view and the check-in/check-out
 * state. MakeFromActivity builds the instance, while AoIniciar and AoFinalizar attach and detach
 * the click handler together with the button's own lifecycle.
 */
using AndroidX.AppCompat.App;
using App.Droid.Clientes.Atendimentos.CheckInCheckOuts;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Infraestrutura.UI;

namespace App.Droid.Pedidos.Criacao
{
    public class CriarPedidoView
    {
        private readonly AppCompatActivity _activity;
        private readonly CardButtonView _cardButtonView;
        private readonly CheckInCheckOutAndroidViewModel _checkInCheckOutViewModel;
        private readonly CriarPedidoAndroidViewModel _viewModel;

        private CriarPedidoView(CardButtonView cardButtonView, AppCompatActivity activity, CriarPedidoAndroidViewModel viewModel, CheckInCheckOutAndroidViewModel checkInCheckOutViewModel)
        {
            _cardButtonView = cardButtonView;
            _activity = activity;
            _checkInCheckOutViewModel = checkInCheckOutViewModel;
            _viewModel = viewModel;
            _cardButtonView.ViewModel = _viewModel.CardButton;
        }

        public void AoIniciar()
        {
            // Detaching first keeps repeated AoIniciar calls from subscribing the click handler
            // twice.
            AoFinalizar();

            _cardButtonView.AoIniciar();
            _cardButtonView.AoClicar += ButtonCriarPedidoOnClickAsync;
        }

        public void AoFinalizar()
        {
            _cardButtonView.AoFinalizar();
            _cardButtonView.AoClicar -= ButtonCriarPedidoOnClickAsync;
        }

        private async void ButtonCriarPedidoOnClickAsync()
        {
            // A new dialog view is made for each click, bound to the current activity.
            var dialogView = new DialogView(_activity);
            await _viewModel.ViewModel.NotificarIntencaoDeCriarPedido(dialogView, _checkInCheckOutViewModel.ViewModel);
        }

        public static CriarPedidoView MakeFromActivity(AppCompatActivity activity, CriarPedidoAndroidViewModel viewModel, CheckInCheckOutAndroidViewModel checkInCheckOutViewModel)
        {
            // The given view model is passed through ViewModelProviderFactoryGetViewModel with the
            // activity before the button view is found by its id.
            ViewModelProviderFactoryGetViewModel.ObterViewModel(activity, () => viewModel);
            var cardButtonView = CardButtonView.MakeFromActivity(activity, Resource.Id.botaoFixoCriarPedido);

            return new CriarPedidoView(cardButtonView, activity, viewModel, checkInCheckOutViewModel);
        }
    }
}
