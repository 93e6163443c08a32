/*
 * Holds one adjustment row for a chart and order type: a location id, origin and destination
 * flags, an adjustment marked as a percentage by isPercent, an optional minimum and an optional
 * effective date range.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateGeographicAdjustments : SyradexBase
    {
        public RateGeographicAdjustments()
        {
        }

        public int pkid { get; set; }
        public int chartId { get; set; }
        public int orderTypeId { get; set; }
        public int type { get; set; }
        public string locationId { get; set; }
        public bool applyOnOrigin { get; set; }
        public bool applyOnDestination { get; set; }
        public decimal adjustment { get; set; }
        public bool isPercent { get; set; }
        public decimal? minimum { get; set; }
        public DateTime? effectiveDateFrom { get; set; }
        public DateTime? effectiveDateTo { get; set; }
    }
}
