/*
 * Wraps the Xamarin.Essentials Preferences key-value store behind IPreferencias.
 * PreferenciasFactory.Make returns a new PreferenciasImpl on each call. The implementation holds
 * no state, so every instance reads and writes the same store. Get and Set choose the platform
 * overload by type and throw for types the store cannot hold.
 */
using System;
using System.Collections.Generic;

namespace Core.Infraestrutura.Preferencias
{
    public class PreferenciasFactory
    {
        public static IPreferencias Make()
        {
            return new PreferenciasImpl();
        }
    }

    public class PreferenciasImpl : IPreferencias
    {
        /// <summary>
        /// Goes to the Xamarin.Essentials overload of T's type (string, bool, int, long, double,
        /// float or DateTime), the only types it stores.
        /// </summary>
        public T Get<T>(string chave, T valorPadrao)
        {
            object valor;
            // string is checked through typeof(T) rather than in the switch, because a null
            // default would match no type pattern and end in the exception.
            if (typeof(T) == typeof(string))
                valor = Xamarin.Essentials.Preferences.Get(chave, (string)(object)valorPadrao);
            else switch (valorPadrao)
            {
                case bool b: valor = Xamarin.Essentials.Preferences.Get(chave, b); break;
                case int i: valor = Xamarin.Essentials.Preferences.Get(chave, i); break;
                case long l: valor = Xamarin.Essentials.Preferences.Get(chave, l); break;
                case double d: valor = Xamarin.Essentials.Preferences.Get(chave, d); break;
                case float f: valor = Xamarin.Essentials.Preferences.Get(chave, f); break;
                case DateTime dt: valor = Xamarin.Essentials.Preferences.Get(chave, dt); break;
                // Types outside the list, such as decimal or a custom class, fail here instead of
                // being converted. So does a null default for a non-string reference type.
                default: throw new NotSupportedException($"Preferences não armazena o tipo {typeof(T)}");
            }
            // valor holds the boxed result of the matching overload, and the cast unboxes it back
            // to T. For example, Get("k", 5) calls the int overload and returns an int.
            return (T)valor;
        }

        public void Set<T>(string chave, T valor)
        {
            if (typeof(T) == typeof(string))
            {
                Xamarin.Essentials.Preferences.Set(chave, (string)(object)valor);
                return;
            }
            // Mirrors Get: a null value of a non-string type matches no case and throws.
            switch (valor)
            {
                case bool b: Xamarin.Essentials.Preferences.Set(chave, b); break;
                case int i: Xamarin.Essentials.Preferences.Set(chave, i); break;
                case long l: Xamarin.Essentials.Preferences.Set(chave, l); break;
                case double d: Xamarin.Essentials.Preferences.Set(chave, d); break;
                case float f: Xamarin.Essentials.Preferences.Set(chave, f); break;
                case DateTime dt: Xamarin.Essentials.Preferences.Set(chave, dt); break;
                default: throw new NotSupportedException($"Preferences não armazena o tipo {typeof(T)}");
            }
        }

        public bool ContainsKey(string chave)
        {
            return Xamarin.Essentials.Preferences.ContainsKey(chave);
        }

        public void Remove(string chave)
        {
            Xamarin.Essentials.Preferences.Remove(chave);
        }

        public void Clear()
        {
            // Removes every key in the shared store, not only the keys set through this class.
            Xamarin.Essentials.Preferences.Clear();
        }
    }
}
