/*
 * Records one pay entry for a route on a post date, with the total and surcharge pay, style and
 * type codes, a locked flag, and an optional driver, frequency and settlement number.
 */
using LordeVan.MiddleTier.Utilities;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class RoutePay : SyradexBase{
        public RoutePay() { }

        public int pkId { get; set; }
        public string routeId { get; set; }
        public DateTime postDate { get; set; }
        public decimal totalPay { get; set; }
        public byte payStyle { get; set; }
        public int? freqency { get; set; }
        public int? settlementNumber { get; set; }
        public int? driverId { get; set; }
        public string comments { get; set; }
        public bool locked { get; set; }
        public int payType { get; set; }
        public decimal surchargePay { get; set; }
    }
}
