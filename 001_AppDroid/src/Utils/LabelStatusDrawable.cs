/*
 * Builds solid-color GradientDrawable backgrounds for status labels and can round their corners.
 */
using Android.Graphics.Drawables;

namespace App.Droid.Utils
{
    internal static class LabelStatusDrawable
    {
        internal static GradientDrawable CriarDrawable(int referenciaDaCor)
        {
            var drawable = new GradientDrawable();
            // SetColor takes a packed ARGB color value, so the argument must be a resolved color,
            // not a resource id.
            drawable.SetColor(referenciaDaCor);
            return drawable;
        }

        internal static void ConfigurarBordaArredondada(GradientDrawable drawable, int radius)
        {
            // The radius, in pixels, applies to all four corners.
            drawable.SetCornerRadius(radius);
        }
    }
}
