/*
 * Wraps an AutoCompleteTextView in an AutoCompleteTextViewMostrarSugestoes helper, switches on its
 * show-on-interaction behaviour at once and returns the helper so the caller can keep a reference
 * to it.
 */
using Android.Content;
using Android.Widget;
using App.Droid.Utils;

namespace App.Droid.Extensions
{
    public static class AutoCompleteTextView_MostrarSugestoes
    {
        public static AutoCompleteTextViewMostrarSugestoes MostrarSugestoesAoInteragir(this AutoCompleteTextView @this, Context context)
        {
            var mostrarSugestoes = new AutoCompleteTextViewMostrarSugestoes(@this, context);
            mostrarSugestoes.MostrarSugestoesAoInteragir();
            return mostrarSugestoes;
        }
    }
}
