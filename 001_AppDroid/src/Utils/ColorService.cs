/*
 * Reads color resources through ContextCompat, either as a ColorStateList or as a single Color.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using AndroidX.Core.Content;

namespace App.Droid.Utils
{
    public static class ColorService
    {
        public static ColorStateList ObterColorStateList(Context context, int colorResourceId)
        {
            return ContextCompat.GetColorStateList(context, colorResourceId);
        }

        public static Color ObterColor(Context context, int colorResourceId)
        {
            // GetColor returns a packed ARGB int, which the Color constructor turns into a Color
            // value.
            var filterColor = ContextCompat.GetColor(context, colorResourceId);
            return new Color(filterColor);
        }
    }
}
