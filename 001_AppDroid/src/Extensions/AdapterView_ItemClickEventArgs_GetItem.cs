/*
 * Looks up the item behind an item-click event by asking the event's parent adapter view for the
 * item at the clicked position.
 */
using Android.Widget;

namespace App.Droid.Extensions
{
    public static class AdapterView_ItemClickEventArgs_GetItem
    {
        public static Java.Lang.Object GetItem(this AdapterView.ItemClickEventArgs @this)
            => @this.Parent.GetItemAtPosition(@this.Position);
    }
}
