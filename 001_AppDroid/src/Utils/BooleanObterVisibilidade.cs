/*
 * Maps a bool to view visibility: true gives Visible and false gives Gone, so a hidden view takes
 * no layout space.
 */
using Android.Views;

namespace App.Droid.Utils
{
    public static class BooleanObterVisibilidade
    {
        public static ViewStates ObterVisibilidade(this bool @this)
        {
            if (!@this)
                return ViewStates.Gone;
            else
                return ViewStates.Visible;
        }
    }
}
