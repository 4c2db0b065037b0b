// Stand-in for Android.Content.PM.PackageManager, PackageInfo and ResolveInfo (Mono.Android): the installed app's
// version (from its manifest), the device's features and the activities (the app's or other apps') that take an intent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Runtime;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAny = "android.hardware.camera.any";
        public const string FeatureCameraAutofocus = "android.hardware.camera.autofocus";
        public const string FeatureCameraFlash = "android.hardware.camera.flash";
        public const string FeatureLocation = "android.hardware.location";
        public const string FeatureLocationGps = "android.hardware.location.gps";
        public const string FeatureTelephony = "android.hardware.telephony";
        public const string FeatureWifi = "android.hardware.wifi";

        /// <summary>The device's hardware features (a phone with camera, GPS, telephony and wifi); the host may change them.</summary>
        public static HashSet<string> Recursos { get; } = new HashSet<string>
        {
            FeatureCamera, FeatureCameraAny, FeatureCameraAutofocus, FeatureCameraFlash,
            FeatureLocation, FeatureLocationGps, FeatureTelephony, FeatureWifi
        };

        internal PackageManager() { }

        public bool HasSystemFeature(string name) => Recursos.Contains(name);

        public PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
        {
            if (packageName != Dispositivo.NomeDoPacote && !Dispositivo.AplicativosExternos.Any(a => a.Pacote == packageName))
                throw new NameNotFoundException(packageName);
            var doApp = packageName == Dispositivo.NomeDoPacote;
            // The flags are ignored and the install times stay 0. A package other than the app's
            // own gets version "1.0" and code 1, where Android reports that package's real version
            // and install times.
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = doApp ? Dispositivo.VersaoNome : "1.0",
                VersionCode = doApp ? Dispositivo.VersaoCodigo : 1,
                LongVersionCode = doApp ? Dispositivo.VersaoCodigo : 1
            };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        /// <summary>
        /// The flags are ignored, so MatchDefaultOnly does not narrow the list to default-category
        /// activities as it does on Android.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, [GeneratedEnum] PackageInfoFlags flags)
            => Dispositivo.Atendentes(intent).Select(c => new ResolveInfo(c)).ToList();

        public ResolveInfo ResolveActivity(Intent intent, [GeneratedEnum] PackageInfoFlags flags)
            => Dispositivo.Resolver(intent) is ComponentName c ? new ResolveInfo(c) : null;

        /// <summary>
        /// Only the app's own package gets a launch intent here, and it lacks the NewTask flag that
        /// Android adds. Any other installed package gives null, while Android returns that
        /// package's launcher intent when it has one.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName)
            => packageName == Dispositivo.NomeDoPacote && Dispositivo.AtividadePrincipal is Type t
                ? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(packageName, t.FullName))
                : null;

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public int VersionCode;
        public long LongVersionCode;
        public long FirstInstallTime;
        public long LastUpdateTime;
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ComponentName componente)
        {
            ActivityInfo = new ActivityInfo { PackageName = componente.PackageName, Name = componente.ClassName };
        }

        public ActivityInfo ActivityInfo;

        /// <summary>
        /// Gives the activity's class name; Android gives the label from the app's manifest
        /// instead.
        /// </summary>
        public string LoadLabel(PackageManager pm) => ActivityInfo.Name;
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName;
        public string Name;
    }
}

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string name) : base(name) { }
    }
}
