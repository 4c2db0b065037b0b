/*
 * Copies the entries of a SerializationInfo into an Android Bundle and back, so that data can live
 * in a saved-instance Bundle. Only strings, ints, longs, decimals, bools and List<int> values are
 * carried. Decimals travel as doubles and come back as decimals.
 */
using Android.OS;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Java.Lang;

namespace App.Droid.Utils
{
    public static class BundleExtensions
    {
        public static void PreservarSerializationInfo(this Bundle @this, SerializationInfo info)
        {
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var data = enumerator.Current;
                // Matches on the boxed runtime type, so an int and a long stay distinct. Values of
                // any other type, and null values, are skipped without error.
                switch (data.Value)
                {
                    case string valor:
                        @this.PutString(data.Name, valor);
                        break;
                    case int valor:
                        @this.PutInt(data.Name, valor);
                        break;
                    case long valor:
                        @this.PutLong(data.Name, valor);
                        break;
                    case decimal valor:
                        // Bundle has no decimal slot, so the value is stored as a double. For
                        // example, 12.5m is stored as 12.5 and restored as 12.5m, but digits
                        // beyond double precision are lost.
                        @this.PutDouble(data.Name, Convert.ToDouble(valor));
                        break;
                    case bool valor:
                        @this.PutBoolean(data.Name, valor);
                        break;
                    case List<int> valor:
                        @this.PutIntArray(data.Name, valor.ToArray());
                        break;
                }
            }
        }

        /// <summary>
        /// Only the keys named in chaves are restored, and each must be present in the Bundle;
        /// missing keys and null values are skipped.
        /// </summary>
        public static void RestaurarSerializationInfo(this Bundle @this, SerializationInfo info, IEnumerable<string> chaves)
        {
            foreach (var chave in chaves)
            {
                if (!@this.ContainsKey(chave))
                    continue;

                var objeto = @this.Get(chave);
                // Bundle.Get returns Java boxed objects, so the cases match Java types, not C#
                // primitives.
                switch (objeto)
                {
                    case Java.Lang.String valor:
                        info.AddValue(chave, Convert.ToString(valor));
                        break;
                    case Integer valor:
                        info.AddValue(chave, Convert.ToInt32(valor));
                        break;
                    case Long valor:
                        info.AddValue(chave, Convert.ToInt64(valor));
                        break;
                    case Java.Lang.Double valor:
                        info.AddValue(chave, Convert.ToDecimal(valor));
                        break;
                    case Java.Lang.Boolean valor:
                        info.AddValue(chave, Convert.ToBoolean(valor));
                        break;
                    case null:
                        continue;
                    default:
                        // An int array has no boxed Java type to match, so it is recognised by its
                        // class name and read again with GetIntArray to rebuild the List<int>.
                        // Values of any other type are dropped.
                        if (objeto.Class?.CanonicalName == "int[]")
                        {
                            var intList = new List<int>(@this.GetIntArray(chave));
                            info.AddValue(chave, intList);
                        }
                        break;
                }
            }
        }
    }
}
