/*
 * Adapts a core order-creation view model to a card button: a fixed plus icon, the core text, a
 * visibility fixed at construction, and clickability that follows the core busy state.
 */
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.Pedidos.Criacao;

namespace App.Droid.Pedidos.Criacao
{
    public class CriarPedidoAndroidViewModel : ViewModel
    {
        private const int IconDefault = Resource.Drawable.plus;
        /// <summary>
        /// Visibility comes from the caller; nothing in this class changes it later.
        /// </summary>
        private readonly bool _exibir;
        public CardButtonAndroidViewModel CardButton { get; } = new CardButtonAndroidViewModel();

        public CriarPedidoAndroidViewModel(CriarPedidoViewModel viewModel, bool exibir)
        {
            ViewModel = viewModel;
            _exibir = exibir;
            AtualizarCardButtonBindings();
        }

        public CriarPedidoViewModel ViewModel { get; }

        private void AtualizarCardButtonBindings()
        {
            CardButton.Icone = IconDefault;
            AoAtualizarTexto(ViewModel.Texto);
            AoAtualizarIsBusy(ViewModel.IsBusy);
            AoAtualizarEhVisivel(_exibir);
            // Only the busy state is followed after construction; text and visibility are read
            // once.
            ViewModel.IsBusyAtualizado += AoAtualizarIsBusy;
        }

        private void AoAtualizarTexto(string texto)
        {
            CardButton.ViewModelCore.Texto = texto;
        }

        private void AoAtualizarEhVisivel(bool ehVisivel)
        {
            CardButton.ViewModelCore.EhVisivel = ehVisivel;
        }

        private void AoAtualizarIsBusy(bool isBusy)
        {
            // Busy disables the button; for example, IsBusy true gives EhClicavel false.
            CardButton.ViewModelCore.EhClicavel = !isBusy;
        }
    }
}
