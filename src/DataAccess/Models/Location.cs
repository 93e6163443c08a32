/*
 * A reported position: Location bundles battery state, coordinates, a moving flag, a timestamp and
 * an id string, with Battery and Coords as its parts.
 */
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Location : SyradexBase
    {

        /// <summary>
        /// Leaves battery and coords null; callers such as DriverGPSLocation create coords
        /// themselves.
        /// </summary>
        public Location()
        {

        }

        public Battery battery { get; set; }
        public Coords coords { get; set; }
        public bool is_moving { get; set; }
        public DateTime timestamp { get; set; }
        public string uuid { get; set; }
    }

    public class Battery : SyradexBase
    {
        public Battery()
        {

        }

        public int is_charging { get; set; }
        public int level { get; set; }
    }

    public class Coords : SyradexBase
    {
        /// <summary>
        /// Coordinates here are double, unlike the decimal pair in Geopoint, so converting between
        /// the two needs an explicit cast.
        /// </summary>
        public Coords(double lat, double lon)
        {
            latitude = lat;
            longitude = lon;
        }

        public Coords()
        {
        }

        public int accuracy { get; set; }
        public int altitude { get; set; }
        public int altitudeAccuracy { get; set; }
        public short? heading { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }

        public int? speed { get; set; }
    }
}
