/*
 * Binds an activity's check-in/check-out card button to a CheckInCheckOutAndroidViewModel.
 * CreateFromActivity registers the view model with the activity, finds the button by id and
 * assigns its view model. AoIniciar and AoFinalizar start and stop the button and attach or detach
 * the click handler. That handler asks the core view model to toggle check-in, passing a dialog
 * view for the activity.
 */
using AndroidX.AppCompat.App;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Infraestrutura.UI;

namespace App.Droid.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutView
    {
        private readonly CardButtonView _cardButtonView;

        private readonly AppCompatActivity _activity;

        private readonly CheckInCheckOutAndroidViewModel _viewModel;

        private CheckInCheckOutView(
            CardButtonView cardButtonView,
            CheckInCheckOutAndroidViewModel viewModel,
            AppCompatActivity activity)
        {
            _activity = activity;
            _viewModel = viewModel;

            _cardButtonView = cardButtonView;
            _cardButtonView.ViewModel = _viewModel.CardButton;
        }


        public void AoIniciar()
        {
            // Detaching first keeps repeated AoIniciar calls from subscribing the click handler
            // more than once.
            AoFinalizar();

            _cardButtonView.AoIniciar();
            _cardButtonView.AoClicar += ButtonCheckincheckoutOnClickAsync;
        }

        public void AoFinalizar()
        {
            _cardButtonView.AoFinalizar();

            _cardButtonView.AoClicar -= ButtonCheckincheckoutOnClickAsync;
        }


        private async void ButtonCheckincheckoutOnClickAsync()
        {
            // A new DialogView is created for every tap and handed to the core for that toggle.
            var dialogView = new DialogView(_activity);
            await _viewModel.ViewModel.NotificarIntencaoDeAlternarCheckInCheckOutAsync(dialogView);
        }


        public static CheckInCheckOutView CreateFromActivity(
            AppCompatActivity activity, CheckInCheckOutAndroidViewModel viewModel)
        {
            // Registers the given instance as the activity's view model; the returned value is not
            // used, and the passed instance is wired below.
            activity.ObterViewModel(() => viewModel);

            var cardButtonView = CardButtonView.MakeFromActivity(activity, Resource.Id.btnCheckinCheckout);

            return new CheckInCheckOutView(cardButtonView, viewModel, activity);
        }
    }
}
