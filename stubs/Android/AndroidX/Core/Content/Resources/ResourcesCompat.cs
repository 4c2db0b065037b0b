// Stand-in for AndroidX.Core.Content.Resources.ResourcesCompat (androidx.core): resource helpers read through Resources.
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content.Resources
{
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        ResourcesCompat() { }

        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme).ToArgb();
        public static ColorStateList GetColorStateList(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColorStateList(id, theme);
    }
}
