/*
 * Converts booleans and strings to view visibility. False maps to Gone, not Invisible, so a hidden
 * view takes no layout space.
 */
using System;
using Android.Views;

namespace App.Droid.Utils.UI.Converters
{
    public static class ConversoresDeValor
    {
        public static ViewStates ToViewState(this bool visivel)
        {
            return visivel
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        public static ViewStates BooleanoParaViewState(bool from)
        {
            return from
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        public static ViewStates StringParaViewState(string from)
        {
            // Null, empty or whitespace-only text such as "  " gives Gone; any other text gives
            // Visible.
            return BooleanoParaViewState(!String.IsNullOrWhiteSpace(from));
        }
    }
}
