// Stand-in for AndroidX.Core.View.ViewCompat / GravityCompat / MenuItemCompat (androidx.core): view helpers done on the view.
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;

namespace AndroidX.Core.View
{
    public class ViewCompat : Java.Lang.Object
    {
        protected ViewCompat() { }

        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
        public static void SetBackground(Android.Views.View view, Drawable background) => view.Background = background;
        public static void SetBackgroundTintList(Android.Views.View view, ColorStateList tintList) => view.BackgroundTintList = tintList;
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
        public static float GetElevation(Android.Views.View view) => view.Elevation;
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
    }

    public sealed class GravityCompat : Java.Lang.Object
    {
        public const int Start = (int)GravityFlags.Start;
        public const int End = (int)GravityFlags.End;
        public const int RelativeLayoutDirection = (int)GravityFlags.RelativeLayoutDirection;

        GravityCompat() { }
    }

    public sealed class MenuItemCompat : Java.Lang.Object
    {
        MenuItemCompat() { }

        public static Android.Views.View GetActionView(IMenuItem item) => item.ActionView;
        public static IMenuItem SetActionView(IMenuItem item, Android.Views.View view) => item.SetActionView(view);
        public static bool ExpandActionView(IMenuItem item) => item.ExpandActionView();
        public static bool CollapseActionView(IMenuItem item) => item.CollapseActionView();
    }
}
