// Stand-in for Xamarin.Essentials.AppInfo (Android): the app's package, label and version, from its manifest via the package manager.
using Android.Host;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => Platform.AppContext?.PackageName ?? Dispositivo.NomeDoPacote;

        public static string Name => Platform.AppContext?.GetString(Platform.AppContext.Resources.GetIdentifier("app_name", "string", PackageName));

        public static string VersionString => Platform.AppContext.PackageManager.GetPackageInfo(PackageName, 0).VersionName;

        public static string BuildString => Platform.AppContext.PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(0, 0);
    }
}
