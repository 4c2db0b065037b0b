// Stand-in for Android.Locations.LocationManager (Mono.Android): the location providers' names; the device's position
// itself is Xamarin.Essentials.Geolocation's.
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        internal LocationManager() { }

        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider || provider == PassiveProvider;
    }
}
