// Stand-in for Android.Net.ConnectivityManager and NetworkInfo (Mono.Android): the device's network (Wi-Fi, on unless the
// host turns Dispositivo.TemInternet off).
using Android.Host;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        internal static ConnectivityManager Padrao { get; } = new ConnectivityManager();

        ConnectivityManager() { }

        public NetworkInfo ActiveNetworkInfo => Dispositivo.TemInternet ? new NetworkInfo(ConnectivityType.Wifi, true) : null;

        /// <summary>
        /// Always gives a Wi-Fi entry and a mobile entry that is never connected, whatever the host
        /// sets.
        /// </summary>
        public NetworkInfo[] GetAllNetworkInfo() => new[]
        {
            new NetworkInfo(ConnectivityType.Wifi, Dispositivo.TemInternet),
            new NetworkInfo(ConnectivityType.Mobile, false)
        };
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType tipo, bool conectado)
        {
            Type = tipo;
            IsConnected = conectado;
        }

        public ConnectivityType Type { get; }
        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE";
        public bool IsConnected { get; }
        public bool IsConnectedOrConnecting => IsConnected;
        /// <summary>
        /// Always true here, even with no internet.
        /// </summary>
        public bool IsAvailable => true;
    }
}
