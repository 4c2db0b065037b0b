// Stand-in for Android.OS.Bundle and IParcelable (Mono.Android): values kept by key (extras, saved state, arguments).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle b) { PutAll(b); }

        public static Bundle Empty => new Bundle();

        public int Size() => valores.Count;
        public bool IsEmpty => valores.Count == 0;
        public void Clear() => valores.Clear();
        public bool ContainsKey(string key) => valores.ContainsKey(key);
        public void Remove(string key) => valores.Remove(key);
        /// <summary>
        /// This returns a copy of the keys, so removing from it leaves the bundle unchanged;
        /// Android's key set is backed by the bundle.
        /// </summary>
        public ICollection<string> KeySet() => valores.Keys.ToList();

        public void PutAll(Bundle bundle)
        {
            if (bundle == null) return;
            foreach (var par in bundle.valores) valores[par.Key] = par.Value;
        }

        /// <summary>The value under the key, boxed as a Java object (strings as Java.Lang.String, numbers as their boxes).</summary>
        public Java.Lang.Object Get(string key)
        {
            if (!valores.TryGetValue(key, out var v) || v == null) return null;
            switch (v)
            {
                case Java.Lang.Object j: return j;
                case string s: return new Java.Lang.String(s);
                case int i: return new Java.Lang.Integer(i);
                case long l: return new Java.Lang.Long(l);
                case double d: return new Java.Lang.Double(d);
                case float f: return new Java.Lang.Float(f);
                case bool b: return new Java.Lang.Boolean(b);
                default: return new ValorDoBundle(v);
            }
        }

        /// <summary>A value with no Java box of its own (arrays, lists), as the Java object Get returns.</summary>
        sealed class ValorDoBundle : Java.Lang.Object
        {
            public ValorDoBundle(object valor) { Valor = valor; }
            public object Valor { get; }
            public override Java.Lang.Class Class => Java.Lang.Class.FromType(Valor.GetType());
            public override string ToString() => Valor is System.Collections.IEnumerable e && !(Valor is string)
                ? "[" + string.Join(", ", e.Cast<object>()) + "]" : Valor.ToString();
        }

        /// <summary>The raw value under the key (as it was put), or null.</summary>
        public object ValorBruto(string key) => valores.TryGetValue(key, out var v) ? v : null;

        T Ler<T>(string key, T padrao) => valores.TryGetValue(key, out var v) && v is T t ? t : padrao;

        public bool GetBoolean(string key) => Ler(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Ler(key, defaultValue);
        public int GetInt(string key) => Ler(key, 0);
        public int GetInt(string key, int defaultValue) => Ler(key, defaultValue);
        public long GetLong(string key) => Ler(key, 0L);
        public long GetLong(string key, long defaultValue) => Ler(key, defaultValue);
        public double GetDouble(string key) => Ler(key, 0d);
        public double GetDouble(string key, double defaultValue) => Ler(key, defaultValue);
        public float GetFloat(string key) => Ler(key, 0f);
        public float GetFloat(string key, float defaultValue) => Ler(key, defaultValue);
        public string GetString(string key) => Ler<string>(key, null);
        public string GetString(string key, string defaultValue) => valores.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        /// <summary>
        /// The stored array or list is returned directly, so changing it changes the bundle's copy.
        /// </summary>
        public int[] GetIntArray(string key) => Ler<int[]>(key, null);
        public long[] GetLongArray(string key) => Ler<long[]>(key, null);
        public string[] GetStringArray(string key) => Ler<string[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Ler<IList<string>>(key, null);
        public IList<int> GetIntegerArrayList(string key) => Ler<IList<int>>(key, null);
        public Bundle GetBundle(string key) => Ler<Bundle>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Ler<Java.Lang.Object>(key, null);
        /// <summary>
        /// The clazz argument is ignored here, so any stored Java object is returned whatever its
        /// type, while Android checks the value against clazz.
        /// </summary>
        public Java.Lang.Object GetParcelable(string key, Java.Lang.Class clazz) => Ler<Java.Lang.Object>(key, null);
        public Java.IO.ISerializable GetSerializable(string key) => Ler<Java.IO.ISerializable>(key, null);
        public Java.Lang.ICharSequence GetCharSequence(string key) => Ler<Java.Lang.ICharSequence>(key, null);

        public void PutBoolean(string key, bool value) => valores[key] = value;
        public void PutInt(string key, int value) => valores[key] = value;
        public void PutLong(string key, long value) => valores[key] = value;
        public void PutDouble(string key, double value) => valores[key] = value;
        public void PutFloat(string key, float value) => valores[key] = value;
        public void PutString(string key, string value) => valores[key] = value;
        /// <summary>
        /// The array and list puts store a copy, so later changes to the caller's array do not
        /// reach the bundle; Android stores the reference itself.
        /// </summary>
        public void PutIntArray(string key, int[] value) => valores[key] = value?.ToArray();
        public void PutLongArray(string key, long[] value) => valores[key] = value?.ToArray();
        public void PutStringArray(string key, string[] value) => valores[key] = value?.ToArray();
        public void PutStringArrayList(string key, IList<string> value) => valores[key] = value == null ? null : new List<string>(value);
        public void PutIntegerArrayList(string key, IList<int> value) => valores[key] = value == null ? null : new List<int>(value);
        public void PutBundle(string key, Bundle value) => valores[key] = value;
        public void PutParcelable(string key, IParcelable value) => valores[key] = value;
        public void PutSerializable(string key, Java.IO.ISerializable value) => valores[key] = value;
        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => valores[key] = value;

        public override string ToString() => "Bundle[{" + string.Join(", ", valores.Select(p => p.Key + "=" + (p.Value is string s ? s : Get(p.Key)?.ToString() ?? "null"))) + "}]";
    }
}
