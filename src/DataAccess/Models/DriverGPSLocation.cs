/*
 * Carries one driver's GPS fix: the Location with its coordinates, an optional error code with
 * details, and a count of stops away.
 */
using System;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverGPSLocation : SyradexBase
    {
        /// <summary>
        /// Pre-creates location and its coords so callers can set latitude or longitude without
        /// null checks; location.battery stays null.
        /// </summary>
        public DriverGPSLocation()
        {
            location = new Location();
            location.coords = new Coords();
        }

        public int driverId { get; set; }
        public int id { get; set; }
        public Location location { get; set; }

        [Enum]
        public GpsEnums.LOCATION_ERROR? gpsLocationError { get; set; }
        public string gpsErrorDetails { get; set; }
        public int numStopsAway { get; set; }

    }
}
