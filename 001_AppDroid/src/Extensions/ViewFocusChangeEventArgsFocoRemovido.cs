/*
 * Returns true when a focus change event reports that the view lost focus.
 */
using Android.Views;

namespace App.Droid.Extensions
{
    public static class ViewFocusChangeEventArgsFocoRemovido
    {
        public static bool FocoRemovido(this View.FocusChangeEventArgs @this)
        {
            return !@this.HasFocus;
        }
    }
}
