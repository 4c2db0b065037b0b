using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Droid.Utils {
    public static class ViewExtension {
        /// <summary>
        /// Gone frees the view's space in the layout.
        /// </summary>
        public static void ExibirView(this View view, bool estaVisivel = true) {
            view.Visibility = estaVisivel ? ViewStates.Visible : ViewStates.Gone;
        }
        
        /// Oculta uma view no layout quando invisível, ao invés de GONE que remove o espaço em branco.
        public static void MudarVisibilidade(this View view, bool estaVisivel) {
            view.Visibility = estaVisivel ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// Como a prop Height fica com valores default até o layout realmente ser montado pelo Android, 
        /// esse método serve para ser utilizado sempre que for necessário executar alguma ação após o cálculo do layout.        
        public static void AguardarLayout(this View view, System.Action callback) {
            // Runs the callback once, on the first layout pass that gives the view a height, and
            // then unregisters the listener.
            view.ViewTreeObserver.AddOnGlobalLayoutListener(
                new GlobalLayoutListener(view, callback)
            );
        }

        /// <summary>
        /// Null or empty text hides the view; its Text is not changed.
        /// </summary>
        public static void ExibirTextViewSeTextoPreenchido(this TextView view, string texto) {
            var textoPreenchido = !string.IsNullOrEmpty(texto);
            view.ExibirView(textoPreenchido);
        }
    }

    public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener {
        View _view;
        System.Action _callbackLayout;

        public GlobalLayoutListener(View view, System.Action callbackLayout) {
            _view = view;
            _callbackLayout = callbackLayout;
        }

        public void OnGlobalLayout() {
            // Layout passes with a height of 0 are ignored, so the callback never runs for a view
            // that is always empty or Gone.
            if(_view.MeasuredHeight > 0) {
                _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                _callbackLayout();
            }
        }
    }
}
