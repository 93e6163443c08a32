/*
 * Assigns a driver to an order with a percentage share, a pay amount, an optional settlement
 * number and audit fields; OnDemandDrivers is a list of them.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandDrivers : List<OnDemandDriver>
    {
        public OnDemandDrivers() : base()
        {
        }

        public OnDemandDrivers(IEnumerable<OnDemandDriver> drivers) : base(drivers)
        {
        }
    }

    public class OnDemandDriver : SyradexBase
    {
        public OnDemandDriver()
        {
        }

        public int id { get; set; }
        public decimal? orderId { get; set; }
        public int? driverId { get; set; }
        public decimal? driverPercent { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public int? settlementNumber { get; set; }
        /// <summary>
        /// Unlike the nullable fields around it, payAmount always has a value and reads 0 when
        /// never set.
        /// </summary>
        public decimal payAmount { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
