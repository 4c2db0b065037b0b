/*
 * Holds a loading dialog's visibility and progress text as two LiveData values, which views
 * observe through the read-only EhVisivel and TextoDoProgresso properties. Callers show, hide or
 * change the dialog with Apresentar, Esconder or Atualizar. Each call writes through SetValue,
 * which Android LiveData requires on the main thread.
 */
using AndroidX.Lifecycle;
using Core.Infraestrutura.UI;

namespace App.Droid.Utils.UI
{
    public class CarregandoDialogAndroidViewModel : ViewModel
    {
        private readonly MutableLiveData _ehVisivel = new MutableLiveData();
        private readonly MutableLiveData _textoDoProgresso = new MutableLiveData();

        public CarregandoDialogAndroidViewModel()
        {
            _ehVisivel.SetValue(false);
            _textoDoProgresso.SetValue("Aguarde...");
        }

        public CarregandoDialogAndroidViewModel(bool ehVisivel, string textoDoProgresso)
        {
            _ehVisivel.SetValue(ehVisivel);
            _textoDoProgresso.SetValue(textoDoProgresso);
        }

        public LiveData EhVisivel => _ehVisivel;

        public LiveData TextoDoProgresso => _textoDoProgresso;

        public void Apresentar()
        {
            _ehVisivel.SetValue(true);
        }

        /// <summary>
        /// Sets the text before the visibility, so an observer that reacts to EhVisivel becoming
        /// true already finds the new text.
        /// </summary>
        public void Apresentar(string textoDoProgresso)
        {
            _textoDoProgresso.SetValue(textoDoProgresso);
            Apresentar();
        }

        public void Esconder()
        {
            _ehVisivel.SetValue(false);
        }

        public void Atualizar(CarregamentoDialogViewState viewState)
        {
            _ehVisivel.SetValue(viewState.EhVisivel);
            _textoDoProgresso.SetValue(viewState.TextoDoProgresso);
        }

        public static CarregandoDialogAndroidViewModel Make()
        {
            return new CarregandoDialogAndroidViewModel();
        }
    }
}
