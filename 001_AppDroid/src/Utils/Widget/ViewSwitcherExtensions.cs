/*
 * Switches a ViewSwitcher between its two children: index 0 shows the first and index 1 shows the
 * second.
 */
using Android.Widget;

namespace App.Droid.Utils.Widget
{
    public static class ViewSwitcherExtensions
    {
        public static void ApresentarPrimeiraView(this ViewSwitcher @this)
        {
            @this.DisplayedChild = 0;
        }

        public static void ApresentarSegundaView(this ViewSwitcher @this)
        {
            @this.DisplayedChild = 1;
        }
    }
}
