// Stand-in for Android.Content.Context (Mono.Android): the app's access to its resources, files, settings, services and
// to starting activities. The work is done by the device's context (ContextImpl) that ContextWrapper passes on to.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.IO;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string SearchService = "search";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";
        public const int ReceiverExported = 2;
        public const int ReceiverNotExported = 4;

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Resources Resources { get; }
        public abstract Context ApplicationContext { get; }
        public abstract string PackageName { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract Resources.Theme Theme { get; }
        public abstract void SetTheme(int resid);
        public abstract File FilesDir { get; }
        public abstract File CacheDir { get; }
        public abstract File GetExternalFilesDir(string type);
        public abstract File GetDatabasePath(string name);
        public abstract ISharedPreferences GetSharedPreferences(string name, [GeneratedEnum] FileCreationMode mode);
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract void StartActivity(Intent intent, Bundle options);
        public abstract void SendBroadcast(Intent intent);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, [GeneratedEnum] ReceiverFlags flags);
        public abstract void UnregisterReceiver(BroadcastReceiver receiver);
        public abstract Permission CheckSelfPermission(string permission);
        public abstract ComponentName StartService(Intent service);
        public abstract ContentResolver ContentResolver { get; }

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);

        public string GetText(int resId) => Resources.GetText(resId);

        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(Resources.GetColor(id, Theme));

        public ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, Theme);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass)
            => GetSystemService(Android.Host.ServicosDoSistema.NomeDoServico(serviceClass.Tipo));

        public TypedArray ObtainStyledAttributes(int[] attrs) => Theme.ObtainStyledAttributes(attrs);

        public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => Theme.ObtainStyledAttributes(resid, attrs);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);
    }
}
