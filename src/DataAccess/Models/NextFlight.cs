/*
 * Models a flight leg with carrier, flight numbers, airports, aircraft types and a manifest type,
 * plus a SyradexList and a paged wrapper with a total count. Unlike the attributed models, it
 * carries no Metadata, length or Required attributes, so nothing here limits or checks its values.
 * Times and distances are strings, so any parsing or comparison falls to the code that reads them.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class NextFlights : SyradexList<NextFlight> {
        public NextFlights() {}

        public NextFlights(System.Collections.Generic.IEnumerable<NextFlight> nextFlights) : base(nextFlights) {}
    }

    public class PaginatedNextFlights {
        /// <summary>
        /// No initializer, so nextFlights is null until assigned.
        /// </summary>
        public NextFlights nextFlights { get; set; }
        public int totalCount { get; set; }
    }

    public class NextFlight : SyradexBase {
        /// <summary>
        /// Calling base() explicitly has the same effect as the implicit call.
        /// </summary>
        public NextFlight() : base() { }

        /// <summary>
        /// The id is a decimal, not an int; 1m and 1.0m compare equal but format as "1" and "1.0".
        /// </summary>
        public decimal id { get; set; }
        public string carrier { get; set; }
        public string flightNumber { get; set; }
        public string originAirportCode { get; set; }
        public string distOrigToAirport { get; set; }
        public string departureTime { get; set; }
        public string destinationAirportCode { get; set; }
        public string distAirportToDest { get; set; }
        public string arrivalTime { get; set; }
        public string wayNumber { get; set; }
        public string comment { get; set; }
        public decimal? carrierCharges { get; set; }
        public string destinationFlightNumber { get; set; }
        public string destinationAircraftType { get; set; }
        public string originAircraftType { get; set; }
        public string destinationCarrier { get; set; }
        public string manifestDesc { get; set; }
        /// <summary>
        /// Non-nullable enum: an unset manifestType reads as the member whose value is 0.
        /// </summary>
        public NextFlightEnums.MANIFEST_TYPE manifestType { get; set; }
        public int? assignedFleet { get; set; }

        public string createdBy { get; set; }
        public string updatedBy { get; set; }
        public System.DateTime? createdWhen { get; set; }
        public System.DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
