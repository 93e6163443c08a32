/*
 * Describes rate chart headers. RateChartHeader holds one chart's id, type, description and
 * optional default flag, and Metadata tags each of these with its column name. RateChartHeaders is
 * the list form, built empty or from any sequence.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.ComponentModel.DataAnnotations;
using static LordeVan.MiddleTier.Enums.FindEnums;
using static LordeVan.MiddleTier.Enums.RatingEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateChartHeaders : SyradexList<RateChartHeader>
    {
        public RateChartHeaders() : base() { }

        public RateChartHeaders(System.Collections.Generic.IEnumerable<RateChartHeader> rateChartHeaders) : base(rateChartHeaders) { }
    }

    public class RateChartHeader : SyradexBase
    {
        public RateChartHeader() : base() { }

        [Metadata(columnName = "ChartID")]
        [Required]
        public int chartId { get; set; }

        /// <summary>
        /// The table name is tagged on this property, not on chartId.
        /// </summary>
        [Metadata(columnName = "RateChartType", tableName = "tblRateChartHeader")]
        [Required]
        public CHART_TYPES rateChartType { get; set; }

        [Metadata(columnName = "ChartDescription")]
        [StringLength(50)]
        public string chartDescription { get; set; }

        /// <summary>
        /// Nullable, so a header can leave the default flag unset rather than false.
        /// </summary>
        [Metadata(columnName = "DefaultFlag")]
        public bool? defaultFlag { get; set; }
    }
}
