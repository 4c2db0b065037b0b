// Stand-in for AndroidX.Core.Content.ContextCompat (androidx.core): context helpers for colours, drawables, permissions
// and receivers, read through the context.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public const int ReceiverExported = Context.ReceiverExported;
        public const int ReceiverNotExported = Context.ReceiverNotExported;
        public const int ReceiverVisibleToInstantApps = 1;

        protected ContextCompat() { }

        public static int GetColor(Context context, int id) => context.GetColor(id).ToArgb();
        public static ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        /// <summary>
        /// Always one entry here, from GetExternalFilesDir; the real call gives one directory per
        /// shared storage volume.
        /// </summary>
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => new[] { context.GetExternalFilesDir(type) };

        public static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, int flags) =>
            context.RegisterReceiver(receiver, filter, (ReceiverFlags)flags);

        public static void StartActivity(Context context, Intent intent, Android.OS.Bundle options) => context.StartActivity(intent, options);
    }
}
