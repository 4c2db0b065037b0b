// Stand-in for AndroidX.Core.Graphics.Drawable.DrawableCompat (androidx.core): tint helpers on a drawable.
using Android.Content.Res;

namespace AndroidX.Core.Graphics.Drawable
{
    public class DrawableCompat : Java.Lang.Object
    {
        protected DrawableCompat() { }

        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static Android.Graphics.Drawables.Drawable Unwrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
        public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, Android.Graphics.PorterDuff.Mode mode) => drawable.SetTintMode(mode);
    }
}
