// Stands in for the NextStop licensing server (not to be had here): takes the API-usage audit batches and the
// customer-login audits (kept in Requests), answers distance requests with the great-circle distance in metres (the
// unit of the Google pass-through, which DistanceService converts to miles) between the "lat,lng" origin and
// destination it is sent (-1 when they are not coordinates), and answers address
// validation by returning the address it was sent as the one match. It licenses nothing.
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HttpStandIns
{
    public class LicensingServerStandIn : StandInServer
    {
        public LicensingServerStandIn(string prefix, string servicePath = "") : base(prefix)
        {
            Handle(servicePath + "/ApiUsageAudit", r => string.Empty);
            Handle(servicePath + "/CustomerLoginAudit", r => string.Empty);
            Handle(servicePath + "/Distance", r => Distance(r.Query["origin"], r.Query["destination"]).ToString(CultureInfo.InvariantCulture));
            Handle(servicePath + "/AddressValidation", r => JsonConvert.SerializeObject(new[] { Echo(r) }));
        }

        private static decimal Distance(string origin, string destination)
        {
            double lat1, lng1, lat2, lng2;
            if (!LatLng(origin, out lat1, out lng1) || !LatLng(destination, out lat2, out lng2))
                return -1m;
            const double EARTH_RADIUS_MILES = 3958.8;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLng = (lng2 - lng1) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLng / 2), 2);
            const double METERS_PER_MILE = 1609.344;
            return Math.Round((decimal)(2 * EARTH_RADIUS_MILES * Math.Asin(Math.Sqrt(a)) * METERS_PER_MILE), 0);
        }

        private static bool LatLng(string value, out double lat, out double lng)
        {
            lat = lng = 0;
            string[] parts = (value ?? string.Empty).Split(',');
            return parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng);
        }

        private static JObject Echo(StandInRequest r)
        {
            var match = new JObject();
            foreach (string key in new[] { "streetAddress1", "streetAddress2", "city", "province", "postalCode" })
                if (r.Query[key] != null) match[key] = r.Query[key];
            if (r.Query["completeAddress"] != null) match["streetAddress1"] = r.Query["completeAddress"];
            return match;
        }
    }
}
