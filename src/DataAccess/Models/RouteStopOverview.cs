using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Represents a filtered set of stop overviews
    /// </summary>
    public class RouteStopOverviews : List<RouteStopOverview>
    {
        public RouteStopOverviews() : base() { }
        public RouteStopOverviews(IEnumerable<RouteStopOverview> overviews) : base(overviews) { }
    }
    /// <summary>
    /// Represents a condensed overview of a single RouteStop.  Contains all relevant dispatching metadata.
    /// </summary>
    public class RouteStopOverview : SyradexBase
    {
        public RouteStopOverview() { }

        /// <summary>
        /// The id is required, while sequence, pieces and weight below may be null.
        /// </summary>
        public Int32 id { get; set; }

        /// <summary>
        /// Nullable, but really shouldn't be returned as null
        /// </summary>
        public Int32? sequence { get; set; }

        /// <summary>
        /// Nullable, but really shouldn't be returned as null
        /// </summary>
        public Int32? pieces { get; set; }

        /// <summary>
        /// Nullable, but really shouldn't be returned as null
        /// </summary>
        public Int32? weight { get; set; }

        /// <summary>
        /// Senarios defined by the below logic, from xutcstop.pgm
        ///    IF this%.stptme2 <> 0 THEN  && Override Stop time for visit
        ///        dstptme = this%.stptme2
        ///    ELSE
        ///        dstptme = this%.stptme + tpadtme
        ///    ENDIF
        /// </summary>
        public DateTime? stopTimePreferredOverride { get; set; }

        /// <summary>
        /// Same interpretation as the above constant, or the (null) constant when the timewindow has not been specified
        /// </summary>
        public DateTime? stopTimeMin { get; set; }

        /// <summary>
        /// Same interpretation as the above constant, or the (null) constant when the timewindow has not been specified
        /// </summary>
        public DateTime? stopTimeMax { get; set; }

        /// <summary>
        /// Nullable, returns DateTime or null representing not-yet-completed stops
        /// </summary>
        public DateTime? completedTime { get; set; }

        public string currentShortRemarks { get; set; }
        public string stopTypeName { get; set; }

        /// <summary>
        /// This stays null unless assigned.
        /// </summary>
        public Address address { get; set; }

        /// <summary>
        /// indicates whether the status of the stop is active
        /// </summary>
        public bool isActive { get; set; }

        /// <summary>
        /// Represents the Estimated Arrival time to a route stop. It is nullable, as it might not be allways possible to calulate an ETA
        /// </summary>
        public DateTime? eta { get; set; }

        /// <summary>
        /// The status enum is nullable and is set apart from the isActive flag. Nothing here keeps
        /// the two in agreement.
        /// </summary>
        public RouteStopEnums.ROUTE_STOP_STATUS? routeStopStatus { get; set; }

        /// <summary>
        /// This is carried as given and stays null unless assigned.
        /// </summary>
        public byte[] rowVersion { get; set; }
    }
}
