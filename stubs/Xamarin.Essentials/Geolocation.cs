// Stand-in for Xamarin.Essentials Geolocation and Geocoding: the phone is where the host puts it
// (`location LAT LON CITY`); with no location set there is no fix.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Lowest
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public DateTimeOffset Timestamp { get; }
    }

    public class Placemark
    {
        public string Locality { get; internal set; }
    }

    public static class Geolocation
    {
        static readonly object fixLock = new object();
        static Location lastFix;

        // Host hook: the phone is now at this place; the city is what geocoding answers for it.
        public static void SetLocation(double latitude, double longitude, string city)
        {
            lock (fixLock)
                lastFix = new Location(latitude, longitude, DateTimeOffset.Now);
            Geocoding.AddPlace(latitude, longitude, city);
        }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            lock (fixLock)
                return Task.FromResult(lastFix);
        }

        // A new fix of the current place, stamped now.
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            lock (fixLock)
            {
                if (lastFix != null)
                    lastFix = new Location(lastFix.Latitude, lastFix.Longitude, DateTimeOffset.Now);
                return Task.FromResult(lastFix);
            }
        }
    }

    public static class Geocoding
    {
        static readonly Dictionary<(double, double), string> places = new Dictionary<(double, double), string>();

        internal static void AddPlace(double latitude, double longitude, string city)
        {
            lock (places)
                places[(latitude, longitude)] = city;
        }

        // Only places the host has named are known.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            lock (places)
            {
                if (!places.TryGetValue((location.Latitude, location.Longitude), out var city))
                    return Task.FromResult(Enumerable.Empty<Placemark>());
                return Task.FromResult<IEnumerable<Placemark>>(new[] { new Placemark { Locality = city } });
            }
        }
    }
}
