/*
 * Models time window adjustments, each linking an order type to an origin zone and a destination
 * zone, with an integer adjustment for each zone. Each also carries a row version and created and
 * updated audit fields. TimeWindowAdjustments is a SyradexList of them, and
 * PaginatedTimeWindowAdjustments pairs such a list with a totalCount.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TimeWindowAdjustments : SyradexList<TimeWindowAdjustment>
    {

        public TimeWindowAdjustments() : base() { }

        public TimeWindowAdjustments(IEnumerable<TimeWindowAdjustment> timeWindowAdjustments) : base(timeWindowAdjustments) { }
    }

    /// <summary>
    /// totalCount is set independently and is not derived from timeWindowAdjustments, which stays
    /// null until assigned.
    /// </summary>
    public class PaginatedTimeWindowAdjustments
    {
        public TimeWindowAdjustments timeWindowAdjustments { get; set; }

        public int totalCount { get; set; }
    }

    /// <summary>
    /// originZone and destZone use Required with AllowEmptyStrings, so null fails validation but an
    /// empty string passes, and either fails beyond 50 characters. originAdjustment and
    /// destAdjustment carry no range attribute, so negative values pass.
    /// </summary>
    public class TimeWindowAdjustment : SyradexBase
    {
        public TimeWindowAdjustment() : base() { }

        /// <summary>tblTimeWindowAdjustments => PKID</summary>
        [Metadata(columnName = "PKID", tableName = "tblTimeWindowAdjustments")]
        [Required]
        public int id { get; set; }

        /// <summary>tblTimeWindowAdjustments => OrderTypeID</summary>
        [Metadata(columnName = "OrderTypeID")]
        [Required]
        public int orderTypeId { get; set; }

        /// <summary>tblTimeWindowAdjustments => LocationID</summary>
        [Metadata(columnName = "LocationID")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string originZone { get; set; }

        /// <summary>tblTimeWindowAdjustments => Adjustment</summary>
        [Metadata(columnName = "Adjustment")]
        [Required]
        public int originAdjustment { get; set; }

        /// <summary>tblTimeWindowAdjustments => DestLocationID</summary>
        [Metadata(columnName = "DestLocationID")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string destZone { get; set; }

        /// <summary>tblTimeWindowAdjustments => DestAdjustment</summary>
        [Metadata(columnName = "DestAdjustment")]
        [Required]
        public int destAdjustment { get; set; }

        /// <summary>tblTimeWindowAdjustments => RowVersion</summary>
        public byte[] rowVersion { get; set; }

        /// <summary>tblTimeWindowAdjustments => CreatedBy</summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>tblTimeWindowAdjustments => CreatedWhen</summary>
        public System.DateTime? createdWhen { get; set; }

        /// <summary>tblTimeWindowAdjustments => LastUpdatedBy</summary>
        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>tblTimeWindowAdjustments => LastUpdatedWhen</summary>
        public System.DateTime? updatedWhen { get; set; }
    }
}
