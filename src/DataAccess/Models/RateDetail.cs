/*
 * Models one rate chart row, keyed by chart, order type and an origin and destination zone pair.
 * CustomRateDetail is a reduced record holding only rate and add-on amount.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateDetail : SyradexBase
    {
        public RateDetail()
        {
        }

        public int recordId { get; set; }
        public int chartId { get; set; }
        public int orderTypeId { get; set; }
        public string originZoneId { get; set; }
        public string destinationZoneId { get; set; }
        /// <summary>
        /// These nullable rate fields have no Val companions, so callers must handle null
        /// chartTypeId, rate, ratePer and addOnAmount themselves.
        /// </summary>
        public byte? chartTypeId { get; set; }
        public decimal? rate { get; set; }
        public int? ratePer { get; set; }
        public decimal? addOnAmount { get; set; }
        public bool useHigherWeight { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
    }

    public class CustomRateDetail : SyradexBase
    {
        public CustomRateDetail()
        {
        }

        public decimal? addOnAmount { get; set; }
        public decimal? rate { get; set; }
    }
}
