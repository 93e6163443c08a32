/*
 * Records how many of one parcel item belong to a parcel assignment in tblParcelAssignedItems,
 * with audit stamps. ParcelAssignmentItems collects the rows through SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ParcelAssignmentItems : SyradexList<ParcelAssignmentItem>
    {
        public ParcelAssignmentItems() : base() { }
        public ParcelAssignmentItems(IEnumerable<ParcelAssignmentItem> items) : base(items) { }
    }
    public class ParcelAssignmentItem : SyradexBase
    {
        public ParcelAssignmentItem() : base() { }
        [Metadata(columnName: "PKID", tableName: "tblParcelAssignedItems")]
        public int id { get; set; }

        /// <summary>
        /// Required on these ints never fails, so a zero key is not caught by validation.
        /// </summary>
        [Metadata(fkColumnName: "PKID", fkTableName: "tblParcelAssigned")]
        [Required()]
        public int parcelAssignmentId { get; set; }

        [Metadata(fkColumnName: "PKID", fkTableName: "tblParcelItems")]
        [Required()]
        public int parcelItemId { get; set; }

        /// <summary>
        /// Allows 0 through int.MaxValue, so a quantity of -1 fails the Range check and 0 passes.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int quantity { get; set; }

        [StringLength(maximumLength: 50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(maximumLength: 50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
