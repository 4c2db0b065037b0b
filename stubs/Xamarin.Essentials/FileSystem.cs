// Stand-in for Xamarin.Essentials.FileSystem: the app's data folder is a folder of the host (the device's data folder).
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static string appDataDirectory;

        /// <summary>The device's files folder when the device has a data folder; else as set, ESSENTIALS_DATA or a folder under the user's local data.</summary>
        public static string AppDataDirectory
        {
            get
            {
                // On the device stand-in the folder is the device's (its FilesDir), followed when the device changes it.
                var doDispositivo = Android.Host.Dispositivo.PastaDeDados;
                if (doDispositivo != null && Path.Combine(doDispositivo, "files") is var arquivos && arquivos != appDataDirectory)
                    AppDataDirectory = arquivos;
                else if (appDataDirectory == null)
                    AppDataDirectory = Environment.GetEnvironmentVariable("ESSENTIALS_DATA")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "peltaro");
                return appDataDirectory;
            }
            set
            {
                Directory.CreateDirectory(value);
                appDataDirectory = value;
                Preferences.Recarregar();
            }
        }

        public static string CacheDirectory
        {
            get
            {
                var pasta = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(pasta);
                return pasta;
            }
        }
    }
}
