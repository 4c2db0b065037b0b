// Stand-in for Android.Content.ISharedPreferences and its editor (Mono.Android): settings kept as Android keeps them,
// in an XML file under the data folder's shared_prefs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    /// <summary>One settings file; the same object for the same file, as Android caches them.</summary>
    internal sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferencesImpl> abertos = new Dictionary<string, SharedPreferencesImpl>();

        readonly string arquivo;
        readonly Dictionary<string, object> valores = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> ouvintes = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        internal static SharedPreferencesImpl Do(string arquivo)
        {
            lock (abertos)
            {
                if (!abertos.TryGetValue(arquivo, out var p)) abertos[arquivo] = p = new SharedPreferencesImpl(arquivo);
                return p;
            }
        }

        SharedPreferencesImpl(string arquivo)
        {
            this.arquivo = arquivo;
            if (!File.Exists(arquivo)) return;
            foreach (var e in XElement.Load(arquivo).Elements())
            {
                var nome = (string)e.Attribute("name");
                var v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": valores[nome] = e.Value; break;
                    case "boolean": valores[nome] = bool.Parse(v); break;
                    case "int": valores[nome] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "long": valores[nome] = long.Parse(v, CultureInfo.InvariantCulture); break;
                    case "float": valores[nome] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "set": valores[nome] = new HashSet<string>(e.Elements("string").Select(s => s.Value)); break;
                }
            }
        }

        public IDictionary<string, object> All
        {
            get { lock (valores) return new Dictionary<string, object>(valores); }
        }

        public bool Contains(string key)
        {
            lock (valores) return valores.ContainsKey(key);
        }

        T Ler<T>(string key, T padrao)
        {
            lock (valores)
            {
                if (!valores.TryGetValue(key, out var v)) return padrao;
                // As on Android, reading a key as another type fails.
                if (v is T t) return t;
                throw new Java.Lang.RuntimeException($"java.lang.ClassCastException: {v.GetType().Name} cannot be cast to {typeof(T).Name}");
            }
        }

        public bool GetBoolean(string key, bool defValue) => Ler(key, defValue);
        public float GetFloat(string key, float defValue) => Ler(key, defValue);
        public int GetInt(string key, int defValue) => Ler(key, defValue);
        public long GetLong(string key, long defValue) => Ler(key, defValue);
        public string GetString(string key, string defValue) => Ler(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            var s = Ler<HashSet<string>>(key, null);
            return s == null ? defValues : new HashSet<string>(s);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            // The listener is held by a strong reference here. Android holds listeners only
            // weakly, so one that nothing else references can be collected there.
            lock (ouvintes) ouvintes.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (ouvintes) ouvintes.Remove(listener);
        }

        void Aplicar(bool limpar, Dictionary<string, object> mudancas)
        {
            var alteradas = new List<string>();
            lock (valores)
            {
                if (limpar) valores.Clear();
                foreach (var par in mudancas)
                {
                    if (par.Value == null) valores.Remove(par.Key);
                    else valores[par.Key] = par.Value;
                    // Every key that was put or removed is reported to listeners, even one whose
                    // value did not change or that was never present. Android reports only the
                    // keys whose stored value actually changed.
                    alteradas.Add(par.Key);
                }
                Gravar();
            }
            ISharedPreferencesOnSharedPreferenceChangeListener[] lista;
            lock (ouvintes) lista = ouvintes.ToArray();
            foreach (var chave in alteradas)
                foreach (var o in lista)
                    Android.Host.Dispositivo.Post(() => o.OnSharedPreferenceChanged(this, chave));
        }

        void Gravar()
        {
            var mapa = new XElement("map");
            foreach (var par in valores.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                switch (par.Value)
                {
                    case string s: mapa.Add(new XElement("string", new XAttribute("name", par.Key), s)); break;
                    case bool b: mapa.Add(new XElement("boolean", new XAttribute("name", par.Key), new XAttribute("value", b ? "true" : "false"))); break;
                    case int i: mapa.Add(new XElement("int", new XAttribute("name", par.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)))); break;
                    case long l: mapa.Add(new XElement("long", new XAttribute("name", par.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)))); break;
                    case float f: mapa.Add(new XElement("float", new XAttribute("name", par.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)))); break;
                    case HashSet<string> set: mapa.Add(new XElement("set", new XAttribute("name", par.Key), set.Select(s => new XElement("string", s)))); break;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), mapa).Save(arquivo);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferencesImpl dono;
            readonly Dictionary<string, object> mudancas = new Dictionary<string, object>();
            bool limpar;

            public Editor(SharedPreferencesImpl dono) { this.dono = dono; }

            ISharedPreferencesEditor Por(string key, object valor)
            {
                mudancas[key] = valor;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Por(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Por(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Por(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Por(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Por(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Por(key, values == null ? null : new HashSet<string>(values));
            public ISharedPreferencesEditor Remove(string key) => Por(key, null);
            public ISharedPreferencesEditor Clear() { limpar = true; return this; }

            public bool Commit()
            {
                dono.Aplicar(limpar, mudancas);
                mudancas.Clear();
                limpar = false;
                // This always returns true, and a failed write throws out of Aplicar instead.
                // Android's Commit returns false when the values could not be written.
                return true;
            }

            /// <summary>
            /// This writes the file before returning, exactly as Commit does. Android's Apply
            /// updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
