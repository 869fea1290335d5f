// Stands in for the geography checks of the app's servers (field-service-api's nearest-POS and
// restricted-region paths): great-circle distance and point-in-area tests.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace SOLVATIA.Backend
{
    /// <summary>
    /// Haversine distance in metres, and whether a point lies in a restricted area: a circle
    /// {Type:"Circle", Latitude, Longitude, Radius (m)} or a polygon {Type:"Polygon",
    /// Points:[[lat,lon],...]}.
    /// </summary>
    public static class Geo
    {
        const double EarthRadius = 6371000;

        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double d) => d * Math.PI / 180;
            var dLat = rad(lat2 - lat1);
            var dLon = rad(lon2 - lon1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        public static bool Contains(JsonObject area, double lat, double lon)
        {
            if (string.Equals(Store.Str(area, "Type"), "Polygon", StringComparison.OrdinalIgnoreCase))
            {
                var points = (area["Points"] as JsonArray)?.OfType<JsonArray>()
                    .Select(p => (lat: p[0].GetValue<double>(), lon: p[1].GetValue<double>())).ToList();
                if (points == null || points.Count < 3)
                    return false;
                // Ray casting along the latitude axis.
                var inside = false;
                for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
                {
                    if ((points[i].lon > lon) != (points[j].lon > lon)
                        && lat < (points[j].lat - points[i].lat) * (lon - points[i].lon) / (points[j].lon - points[i].lon) + points[i].lat)
                        inside = !inside;
                }
                return inside;
            }
            return Distance(lat, lon, Store.Num(area, "Latitude") ?? 0, Store.Num(area, "Longitude") ?? 0) <= (Store.Num(area, "Radius") ?? 0);
        }
    }
}
