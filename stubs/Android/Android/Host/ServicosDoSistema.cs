// Part of the device stand-in: the system services Context.GetSystemService hands out, by their Context.XxxService name.
using System;
using Android.Content;

namespace Android.Host
{
    public static class ServicosDoSistema
    {
        /// <summary>Creates the service for a context; null for a service the device doesn't have (as on Android).</summary>
        public static Java.Lang.Object Criar(string nome, Context contexto)
        {
            switch (nome)
            {
                case Context.LayoutInflaterService: return new Android.Views.LayoutInflater(contexto);
                case Context.InputMethodService: return Android.Views.InputMethods.InputMethodManager.Padrao;
                case Context.WindowService: return new Android.Views.WindowManagerImpl();
                case Context.AlarmService: return Android.App.AlarmManager.Padrao;
                case Context.NotificationService: return Android.App.NotificationManager.Padrao;
                case Context.PowerService: return Android.OS.PowerManager.Padrao;
                case Context.ConnectivityService: return Android.Net.ConnectivityManager.Padrao;
                case Context.ClipboardService: return ClipboardManager.Padrao;
                // Any other name gives null here, including Context.LocationService, although a
                // LocationManager class exists; Android returns a manager for each of its built-in
                // services.
                default: return null;
            }
        }

        /// <summary>The service name of a manager class (GetSystemService(Class)).</summary>
        public static string NomeDoServico(Type tipo)
        {
            if (typeof(Android.Views.LayoutInflater).IsAssignableFrom(tipo)) return Context.LayoutInflaterService;
            if (tipo == typeof(Android.Views.InputMethods.InputMethodManager)) return Context.InputMethodService;
            if (typeof(Android.Views.IWindowManager).IsAssignableFrom(tipo)) return Context.WindowService;
            if (tipo == typeof(Android.App.AlarmManager)) return Context.AlarmService;
            if (tipo == typeof(Android.App.NotificationManager)) return Context.NotificationService;
            if (tipo == typeof(Android.OS.PowerManager)) return Context.PowerService;
            if (tipo == typeof(Android.Net.ConnectivityManager)) return Context.ConnectivityService;
            if (tipo == typeof(ClipboardManager)) return Context.ClipboardService;
            return null;
        }
    }
}
