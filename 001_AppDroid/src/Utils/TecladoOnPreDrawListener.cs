/*
 * Infers whether the soft keyboard is shown by comparing the visible window frame with the root
 * view height before each draw, and tells the listener only when that state flips.
 */
using Android.Graphics;
using Android.Views;

namespace App.Droid.Utils
{
    public class TecladoOnPreDrawListener : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
    {
        private readonly View rootView;
        private readonly IMudarVisibilidadeTecladoListener listener;
        public bool ExibirTeclado;

        public TecladoOnPreDrawListener(View rootView, IMudarVisibilidadeTecladoListener listener)
        {
            this.rootView = rootView;
            this.listener = listener;
            // The listener registers itself on construction, so creating it is enough to start
            // tracking.
            rootView.ViewTreeObserver.AddOnPreDrawListener(this);
        }

        public bool OnPreDraw()
        {
            var r = new Rect();
            rootView.GetWindowVisibleDisplayFrame(r);

            var screenHeight = rootView.RootView.Height;

            var heightDiff = screenHeight - (r.Bottom);
            // More than 15% of the height hidden counts as keyboard shown. Example: height 2000
            // and visible bottom 1200 give 800 > 300.
            var exibirTeclado = heightDiff > screenHeight * 0.15;
            if (exibirTeclado)
            {
                if (!ExibirTeclado)
                {
                    ExibirTeclado = true;
                    listener.MudouVisibilidade(true);
                }
            }
            else if (ExibirTeclado)
            {
                ExibirTeclado = false;
                listener.MudouVisibilidade(false);
            }

            // Returning true lets every draw go ahead.
            return true;
        }
    }
}
