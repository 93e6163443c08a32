/*
 * Decimal latitude/longitude pair that is built from a "lat,lon" string or an Address, printed
 * back in that order, and compared by value.
 */
using System;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Geopoint : SyradexBase
    {
        public decimal latitude { get; set; }

        public decimal longitude { get; set; }

        public Geopoint() { }

        public Geopoint(decimal lat, decimal lon)
        {
            latitude = lat;
            longitude = lon;
        }


        /// <summary>
        /// Returns null unless the text holds exactly one comma and both halves parse as decimals.
        /// For example, "40.7,-74.0" gives (40.7, -74.0), while null, "40.7" or "1,2,3" give null.
        /// </summary>
        public static Geopoint getGeopointFromPoints(string commaSeparatedPoints)
        {
            Geopoint geopoint = null;

            if ((commaSeparatedPoints?.Count(x => x == ',') ?? 0) == 1)
            {
                var splitArr = commaSeparatedPoints.Split(',');

                decimal lat, lon;
                if (Decimal.TryParse(splitArr[0], out lat) && Decimal.TryParse(splitArr[1], out lon))
                {
                    geopoint = new Geopoint(lat, lon);
                }
            }

            return geopoint;
        }

        public static Geopoint GetGeopointFromAddress(Address addr)
        {
            Geopoint geopoint = null;

            // Both coordinates must be present; an address missing either one yields null rather
            // than a point at zero.
            if (addr != null && addr.lat != null && addr.lon != null)
            {
                geopoint = new Geopoint(addr.lat.Value, addr.lon.Value);
            }

            return geopoint;
        }

        public override string ToString()
        {
            return $"{latitude},{longitude}";
        }

        public override bool Equals(object obj)
        {

            // Requires an exact type match, so a subclass instance never equals a plain Geopoint.
            // Decimal comparison ignores scale, so 40.70 equals 40.7.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var compareto = (Geopoint)obj;
            return (latitude == compareto.latitude) && (longitude == compareto.longitude);
        }
    }
}
