using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models {
    /// <summary>
    /// Representation of current stop order (sequence).
    /// </summary>
    public class DriverOrderSequence : SyradexList<DriverOrderStop> {

        #region Constructors

        public DriverOrderSequence() : base() { }

        public DriverOrderSequence(IEnumerable<DriverOrderStop> driverOrderSequence) : base(driverOrderSequence) { }

        #endregion
    }

    /// <summary>
    /// Representation of the order stop in current sequence.
    /// </summary>
    public class DriverOrderStop : SyradexBase {
        

        /// <summary>
        /// address is not left null, because its initializer runs for this constructor as well.
        /// </summary>
        public DriverOrderStop() {}

        /// <summary>
        /// Order number (e.g. deliveryNumber).
        /// </summary>
        public decimal id { get; set; }

        /// <summary>
        /// Starts as a new SimplifiedAddress. Callers can fill in fields without first checking for
        /// null.
        /// </summary>
        public SimplifiedAddress address { get; set; } = new SimplifiedAddress();
        /// <summary>
        /// Sequence position.
        /// </summary>
        public int sequence { get; set; }

        /// <summary>
        /// Stop type.
        /// </summary>
        public DispatchEnums.ORDER_STOP_TYPE type { get; set; }

        /// <summary>
        /// ETA (estimated time of arrival).
        /// </summary>
        public DateTime? eta { get; set; }

        /// <summary>
        /// FromTime as comes from Schedule table.
        /// </summary>
        public DateTime? fromTime { get; set; }

        /// <summary>
        /// ToTime as comes from Schedule table.
        /// </summary>
        public DateTime? toTime { get; set; }
    }
}
