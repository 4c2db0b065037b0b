// Stand-in for Android.Content.ContextWrapper (Mono.Android): a Context that hands every call to its base context.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Java.IO;

namespace Android.Content
{
    public class ContextWrapper : Context
    {
        Context mBase;

        public ContextWrapper(Context @base) { mBase = @base; }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context BaseContext => mBase;

        protected virtual void AttachBaseContext(Context @base)
        {
            if (mBase != null) throw new Java.Lang.IllegalStateException("Base context already set");
            mBase = @base;
        }

        /// <summary>Used by the device to give a context it created its base (Android's attach).</summary>
        internal void AnexarContextoBase(Context @base) => AttachBaseContext(@base);

        /// <summary>
        /// Before a base is set, every call throws IllegalStateException in this stub, where
        /// Android's ContextWrapper calls its null base and fails with NullPointerException.
        /// </summary>
        Context Base => mBase ?? throw new Java.Lang.IllegalStateException("The context has no base context yet.");

        public override Resources Resources => Base.Resources;
        public override Context ApplicationContext => Base.ApplicationContext;
        public override string PackageName => Base.PackageName;
        public override PackageManager PackageManager => Base.PackageManager;
        public override Resources.Theme Theme => Base.Theme;
        public override void SetTheme(int resid) => Base.SetTheme(resid);
        public override Java.IO.File FilesDir => Base.FilesDir;
        public override Java.IO.File CacheDir => Base.CacheDir;
        public override Java.IO.File GetExternalFilesDir(string type) => Base.GetExternalFilesDir(type);
        public override Java.IO.File GetDatabasePath(string name) => Base.GetDatabasePath(name);
        public override ISharedPreferences GetSharedPreferences(string name, [GeneratedEnum] FileCreationMode mode) => Base.GetSharedPreferences(name, mode);
        public override Java.Lang.Object GetSystemService(string name) => Base.GetSystemService(name);
        public override void StartActivity(Intent intent) => Base.StartActivity(intent);
        public override void StartActivity(Intent intent, Bundle options) => Base.StartActivity(intent, options);
        public override void SendBroadcast(Intent intent) => Base.SendBroadcast(intent);
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Base.RegisterReceiver(receiver, filter);
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, [GeneratedEnum] ReceiverFlags flags) => Base.RegisterReceiver(receiver, filter, flags);
        public override void UnregisterReceiver(BroadcastReceiver receiver) => Base.UnregisterReceiver(receiver);
        public override Permission CheckSelfPermission(string permission) => Base.CheckSelfPermission(permission);
        public override ComponentName StartService(Intent service) => Base.StartService(service);
        public override ContentResolver ContentResolver => Base.ContentResolver;
    }
}
