// Stand-in for AndroidX.AppCompat.Content.Res.AppCompatResources (androidx.appcompat): resource helpers read through the context.
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.AppCompat.Content.Res
{
    public sealed class AppCompatResources : Java.Lang.Object
    {
        AppCompatResources() { }

        /// <summary>
        /// This is a plain context lookup, without AppCompat's own vector and tint handling.
        /// </summary>
        public static Drawable GetDrawable(Context context, int resId) => context.GetDrawable(resId);
        public static ColorStateList GetColorStateList(Context context, int resId) => context.GetColorStateList(resId);
    }
}
