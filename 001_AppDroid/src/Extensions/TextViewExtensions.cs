/*
 * Stops the user from editing a TextView by removing its key listener.
 */
using Android.Widget;

namespace App.Droid.Extensions
{
    public static class TextViewExtensions
    {
        public static void DesabilitarEdicaoPeloUsuario(this TextView @this)
        {
            @this.KeyListener = null;
        }
    }
}
