/*
 * Adapts a core CheckInCheckOutViewModel for an Android card button. It mirrors text, busy,
 * visibility and checked-in state into a CardButtonAndroidViewModel. It recomputes icon and text
 * colours when the displayed client or check-in state changes, and republishes the loading dialog
 * state through LiveData. Each mirrored value is first applied from the core's current state, then
 * kept in sync by the core's change events subscribed in the constructor.
 */
using Android.Graphics;
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;
using LiveDataHolderCarregamentoDialogViewState =
    App.Droid.Utils.UI.LiveDataHolder<Core.Infraestrutura.UI.CarregamentoDialogViewState>;

namespace App.Droid.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutAndroidViewModel : ViewModel
    {
        /// <summary>
        /// Written with SetValue, so the core's AtualizouCarregamentoDialogViewState event has to
        /// be raised on the main thread.
        /// </summary>
        private readonly MutableLiveData _carregamentoDialogViewState = new MutableLiveData();

        /// <summary>
        /// Icon resource given to the card once; this class afterwards changes only its colour.
        /// </summary>
        private const int IconDefault = Resource.Drawable.ic_navigation;

        public CardButtonAndroidViewModel CardButton { get; } = new CardButtonAndroidViewModel();

        public CheckInCheckOutViewModel ViewModel { get; }

        public LiveData CarregamentoDialogViewState => _carregamentoDialogViewState;


        /// <summary>
        /// Initial values are applied before each subscription. AtualizouIsCheckedIn gets two
        /// handlers: one sets the selected flag and the other recomputes colours.
        /// </summary>
        public CheckInCheckOutAndroidViewModel(CheckInCheckOutViewModel viewModel)
        {
            ViewModel = viewModel;

            AtualizarCardButtonBindings();
            AtualizarCorParaIconeETexto();

            ViewModel.AtualizouClienteEmExibicaoId += _ =>
            {
                AtualizarCorParaIconeETexto();
            };

            ViewModel.AtualizouIsCheckedIn += _ =>
            {
                AtualizarCorParaIconeETexto();
            };

            AoAtualizarCarregamentoDialogViewState(viewModel.CarregamentoDialogViewState);
            viewModel.AtualizouCarregamentoDialogViewState += AoAtualizarCarregamentoDialogViewState;
        }


        private void AtualizarCardButtonBindings()
        {
            CardButton.Icone = IconDefault;

            AoAtualizarTexto(ViewModel.Texto);
            AoAtualizarIsBusy(ViewModel.IsBusy);
            AoAtualizarEhVisivel(ViewModel.EhVisivel);
            AoAtualizarIsCheckedIn(ViewModel.IsCheckedIn);

            ViewModel.AtualizouTexto += AoAtualizarTexto;
            ViewModel.AtualizouIsBusy += AoAtualizarIsBusy;
            ViewModel.AtualizouEhVisivel += AoAtualizarEhVisivel;
            ViewModel.AtualizouIsCheckedIn += AoAtualizarIsCheckedIn;
        }

        private void AoAtualizarTexto(string texto)
        {
            CardButton.ViewModelCore.Texto = texto;
        }

        private void AoAtualizarIsBusy(bool isBusy)
        {
            // A visualização não pode realizar interação quando o botão está ocupado.
            CardButton.ViewModelCore.EhClicavel = !isBusy;
        }

        private void AoAtualizarEhVisivel(bool ehVisivel)
        {
            CardButton.ViewModelCore.EhVisivel = ehVisivel;
        }

        private void AoAtualizarIsCheckedIn(bool isCheckedIn)
        {
            CardButton.ViewModelCore.EstaSelecionado = isCheckedIn;
        }

        private void AtualizarCorParaIcone()
        {
            CardButton.CorDoIcone = ObterCorParaTextoEIcone(CardButtonView.CorDoIconePadrao);
        }

        private void AtualizarCorParaIconeETexto()
        {
            AtualizarCorParaIcone();
            AtualizarCorParaTexto();
        }

        private void AtualizarCorParaTexto()
        {
            CardButton.CorDoTexto = ObterCorParaTextoEIcone(CardButtonView.CorDoTextoPadrao);
        }

        /// <summary>
        /// Precedence: another client in check-in overrides everything and greys the button;
        /// otherwise checked in gives HoloGreenDark and not checked in gives the passed default.
        /// Example: IsCheckedIn true with PossuiOutroClienteEmCheckIn true yields
        /// ss_cor_botao_desabilitado. Colours are recomputed only on the client-id and check-in
        /// events.
        /// </summary>
        private int ObterCorParaTextoEIcone(int corPadraoId)
        {
            if (ViewModel.PossuiOutroClienteEmCheckIn) return Resource.Color.ss_cor_botao_desabilitado;

            return ViewModel.IsCheckedIn ? Android.Resource.Color.HoloGreenDark : corPadraoId;
        }


        /// <summary>
        /// Called once from the constructor with the current state, then on every change; each
        /// value gets a new holder.
        /// </summary>
        private void AoAtualizarCarregamentoDialogViewState(CarregamentoDialogViewState viewState)
        {
            _carregamentoDialogViewState.SetValue(new LiveDataHolderCarregamentoDialogViewState(viewState));
        }
    }
}
