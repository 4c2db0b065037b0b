// Stand-in for Xamarin.Essentials Geolocation, Location and its exceptions: the location is a value the host sets.
namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Default = 0, Lowest = 1, Low = 2, Medium = 3, High = 4, Best = 5 }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public bool IsFromMockProvider { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The device's position, set by the host; null when it has none.</summary>
        public static Location Atual { get; set; }

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            // The request's accuracy, timeout and token are ignored here and no permission is
            // checked, where Xamarin.Essentials throws PermissionException without location
            // permission; the copy gets a fresh timestamp.
            var atual = Atual;
            if (atual == null) return Task.FromResult<Location>(null);
            return Task.FromResult(new Location(atual.Latitude, atual.Longitude)
            {
                Accuracy = atual.Accuracy,
                IsFromMockProvider = atual.IsFromMockProvider
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }
}
