/*
 * Loads a color state list resource by id and applies it as the view's background tint through
 * ViewCompat.
 */
using AndroidX.Core.View;
using AndroidX.Core.Content;
using Android.Content.Res;
using Android.Views;

namespace App.Droid.Utils {
    public static class ViewAtribuirBackgroundTintColor {
        public static void AtribuirBackgroundTintColor(this View @this, int resourceId) {
            var colorStateList = ContextCompat.GetColorStateList(@this.Context, resourceId);
            ViewCompat.SetBackgroundTintList(@this, colorStateList);
        }
    }
}
