/*
 * Reports the result of stop time adjustments. Each entry gives a stop id and zip, the old and new
 * min, max and preferred times, an int change for each time, and a message. The contract variant
 * inherits all of that and adds old, new and change values for the min, max and preferred offsets.
 * Each type has a List-based collection.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteStopTimeAdjustmentResponses : List<RouteStopTimeAdjustmentResponse>
    {
        public RouteStopTimeAdjustmentResponses()
        {
        }

        public RouteStopTimeAdjustmentResponses(IEnumerable<RouteStopTimeAdjustmentResponse> responses) : base(responses)
        {
        }
    }

    public class RouteStopTimeAdjustmentResponse
    {
        public int id { get; set; }
        public string zip { get; set; }
        public DateTime oldStopTimeMin { get; set; }
        public DateTime newStopTimeMin { get; set; }
        /// <summary>
        /// The change fields are plain ints set by whoever fills the response, and nothing here
        /// derives them from the old and new times.
        /// </summary>
        public int stopTimeMinChange { get; set; }
        public DateTime oldStopTimeMax { get; set; }
        public DateTime newStopTimeMax { get; set; }
        public int stopTimeMaxChange { get; set; }
        public DateTime oldStopTimePreferred { get; set; }
        public DateTime newStopTimePreferred { get; set; }
        public int stopTimePreferredChange { get; set; }
        public string message { get; set; }

        public RouteStopTimeAdjustmentResponse()
        {
        }
    }

    public class ContractStopTimeAdjustmentResponses : List<ContractStopTimeAdjustmentResponse>
    {
        public ContractStopTimeAdjustmentResponses()
        {
        }

        public ContractStopTimeAdjustmentResponses(IEnumerable<ContractStopTimeAdjustmentResponse> responses) :
            base(responses)
        {
        }
    }

    /// <summary>
    /// Inherits every stop time field, so one contract response holds both the time values and the
    /// offset values for min, max and preferred.
    /// </summary>
    public class ContractStopTimeAdjustmentResponse : RouteStopTimeAdjustmentResponse
    {
        public ContractStopTimeAdjustmentResponse()
        {
        }

        public int oldMinOffset { get; set; }
        public int newMinOffset { get; set; }
        public int minOffsetChange { get; set; }
        public int oldMaxOffset { get; set; }
        public int newMaxOffset { get; set; }
        public int maxOffsetChange { get; set; }
        public int oldPreferredOffset { get; set; }
        public int newPreferredOffset { get; set; }
        public int preferredOffsetChange { get; set; }
    }
}
