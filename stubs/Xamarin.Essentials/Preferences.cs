// Stand-in for Xamarin.Essentials.Preferences: the values are kept in preferences.json in the app's data folder.
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object trava = new object();
        static Dictionary<string, string> valores;

        /// <summary>
        /// Xamarin.Essentials keeps preferences in the platform's own store (SharedPreferences on
        /// Android, NSUserDefaults on iOS); here each value is JSON text and every change rewrites
        /// the whole map.
        /// </summary>
        static string Arquivo => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        internal static void Recarregar()
        {
            // Exists only in this stub: it drops the cache so the next access rereads the file.
            lock (trava) valores = null;
        }

        static Dictionary<string, string> Valores
        {
            get
            {
                if (valores == null)
                    valores = File.Exists(Arquivo)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Arquivo))
                        : new Dictionary<string, string>();
                return valores;
            }
        }

        static void Gravar() => File.WriteAllText(Arquivo, JsonConvert.SerializeObject(valores));

        public static bool ContainsKey(string key)
        {
            lock (trava) return Valores.ContainsKey(key);
        }

        public static void Remove(string key)
        {
            lock (trava)
            {
                if (Valores.Remove(key)) Gravar();
            }
        }

        public static void Clear()
        {
            lock (trava)
            {
                Valores.Clear();
                Gravar();
            }
        }

        static T Ler<T>(string key, T defaultValue)
        {
            lock (trava)
                return Valores.TryGetValue(key, out var texto) ? JsonConvert.DeserializeObject<T>(texto) : defaultValue;
        }

        static void Escrever<T>(string key, T value)
        {
            lock (trava)
            {
                Valores[key] = JsonConvert.SerializeObject(value);
                Gravar();
            }
        }

        public static string Get(string key, string defaultValue) => Ler(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Ler(key, defaultValue);
        public static int Get(string key, int defaultValue) => Ler(key, defaultValue);
        public static long Get(string key, long defaultValue) => Ler(key, defaultValue);
        public static double Get(string key, double defaultValue) => Ler(key, defaultValue);
        public static float Get(string key, float defaultValue) => Ler(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Ler(key, defaultValue);

        public static void Set(string key, string value) => Escrever(key, value);
        public static void Set(string key, bool value) => Escrever(key, value);
        public static void Set(string key, int value) => Escrever(key, value);
        public static void Set(string key, long value) => Escrever(key, value);
        public static void Set(string key, double value) => Escrever(key, value);
        public static void Set(string key, float value) => Escrever(key, value);
        public static void Set(string key, DateTime value) => Escrever(key, value);
    }
}
