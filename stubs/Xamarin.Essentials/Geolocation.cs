// Stand-in for Xamarin.Essentials (Geolocation): the phone's position, from PHONE_LOCATION
// ("lat,lon", invariant culture). Unset means location services are off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    /// <summary>How precise and how quick a position must be.</summary>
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

    /// <summary>A position.</summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.Zero));

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            // Neither the request's accuracy and timeout nor the location permission is checked
            // here, unlike Xamarin.Essentials, which requests the LocationWhenInUse permission,
            // throws when it is denied, and uses the request to steer the platform lookup.
            try
            {
                return Task.FromResult(ReadLocation());
            }
            catch (Exception e)
            {
                return Task.FromException<Location>(e);
            }
        }

        static Location ReadLocation()
        {
            var text = PhoneSettings.Get("PHONE_LOCATION")
                ?? throw new FeatureNotEnabledException("Location services are not enabled on device.");
            var parts = text.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                || Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
            {
                throw new FormatException($"PHONE_LOCATION must be \"lat,lon\", not \"{text}\".");
            }
            return new Location(latitude, longitude);
        }
    }
}
