using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Represents a filtered set of receive tasks
    /// </summary>
    public class ReceiveStops : List<ReceiveStop>
    {
        public ReceiveStops() : base() { }
        public ReceiveStops(IEnumerable<ReceiveStop> stops) : base(stops) { }
    }
    /// <summary>
    /// Represents a single receive task
    /// </summary>
    public class ReceiveStop : SyradexBase
    {
        public ReceiveStop() { }

        public int id { get; set; }
        public SimplifiedAddress address { get; set; }
        public Geopoint geopoint { get; set; }
        public string customerName { get; set; }
        /// <summary>
        /// This reads 0 when unset.
        /// </summary>
        public int numberOfParcels { get; set; }
        /// <summary>
        /// status and timings stay null unless assigned.
        /// </summary>
        public ReceiveStopStatus status { get; set; }
        public ReceiveStopTimings timings { get; set; }

        /// <summary>
        /// Unlike the other models, this nested type does not derive from SyradexBase.
        /// </summary>
        public class ReceiveStopTimings
        {
            public ReceiveStopTimings() { }

            /// <summary>
            /// The datetime of the earliest pickup for the task.  This is nullable to protect the interface against bugs if they occur.
            /// </summary>
            public DateTime? min { get; set; }
            /// <summary>
            /// The datetime of the latest pickup for the task.  This is nullable to protect the interface against bugs if they occur.
            /// </summary>
            public DateTime? max { get; set; }
        }
    }

    public class ReceiveStopStatus : SyradexBase
    {
        public ReceiveStopStatus() { }

        /// <summary>
        /// The timestamp of the arrival time.  Nullable.
        /// </summary>
        public DateTime? arrivalTime { get; set; }

        /// <summary>
        /// The timestamp of the departure / completion time.  Becomes non-null when the receive task is completed, otherwise null.
        /// </summary>
        public DateTime? completedTime { get; set; }
    }
}
