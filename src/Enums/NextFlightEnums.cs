/*
 * Declares two nested enums: the next-flight columns a caller can choose, with ALL first and audit
 * fields last, and the two manifest types.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class NextFlightEnums
    {
        /// <summary>
        /// Members take default sequential values, so ALL is 0 and ID is 1.
        /// </summary>
        public enum NEXT_FLIGHT_SEARCH_COLUMN
        {
            ALL,
            ID,
            CARRIER,
            FLIGHT_NUMBER,
            ORIGIN_AIRPORT_CODE,
            DIST_ORIG_TO_AIRPORT,
            DEPARTURE_TIME,
            DESTINATION_AIRPORT_CODE,
            DIST_AIRPORT_TO_DEST,
            ARRIVAL_TIME,
            WAY_NUMBER,
            COMMENT,
            CARRIER_CHARGES,
            DESTINATION_FLIGHT_NUMBER,
            DESTINATION_AIRCRAFT_TYPE,
            ORIGIN_AIRCRAFT_TYPE,
            DESTINATION_CARRIER,
            MANIFEST_DESC,
            MANIFEST_TYPE,
            ASSIGNED_FLEET,
            CREATED_BY,
            CREATED_WHEN,
            UPDATED_BY,
            UPDATED_WHEN
        }
        public enum MANIFEST_TYPE
        {
            /// <summary>
            /// The Description attributes give display text that differs from the member names,
            /// such as "On Demand" for ON_DEMAND.
            /// </summary>
            [Description("On Demand")]
            ON_DEMAND,
            [Description("Flight")]
            FLIGHT
        }
    }
}
