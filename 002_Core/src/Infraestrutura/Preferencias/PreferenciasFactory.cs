using System.Collections.Generic;

namespace Core.Infraestrutura.Preferencias
{
    /// <summary>
    /// Wrapper over Xamarin.Essentials Preferences, which are separate from the SQLite table in
    /// PreferenciasDoUsuario.
    /// </summary>
    public class PreferenciasFactory
    {
        public static IPreferencias Make()
        {
            return new PreferenciasImpl();
        }
    }

    public class PreferenciasImpl : IPreferencias
    {
        public bool ContainsKey(string chave)
        {
            return Xamarin.Essentials.Preferences.ContainsKey(chave);
        }

        public void Remove(string chave)
        {
            Xamarin.Essentials.Preferences.Remove(chave);
        }

        /// <summary>
        /// Clears every Xamarin.Essentials preference of the app.
        /// </summary>
        public void Clear()
        {
            Xamarin.Essentials.Preferences.Clear();
        }
    }
}
