/*
 * Describes a depot by name, display code and optional address point, with Metadata mapping each
 * property to its column in tblDepots. Depots is a plain List<Depot>.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Depots : List<Depot>
    {
        public Depots() : base() { }
        public Depots(IEnumerable<Depot> depots) : base(depots) { }
    }

    public class Depot: SyradexBase
    {
        public Depot() : base() { }

        [Metadata(columnName: "DepotId", tableName: "tblDepots")]
        public int id { get; set; }

        /// <summary>
        /// Nullable link to tblAddressPoints.PointID, so a depot can exist without an address.
        /// AddressPoint.pointId is likewise a nullable int.
        /// </summary>
        [Metadata(columnName: "PointID", fkColumnName: "PointID", fkTableName: "tblAddressPoints")]
        public int? addressId { get; set; }

        [StringLength(50)]
        [Metadata(columnName: "DepotName")]
        public string name { get; set; }

        /// <summary>
        /// createdBy and updatedBy are marked isExcluded while createdWhen and updatedWhen are not,
        /// so any code that reads Metadata treats the two pairs differently.
        /// </summary>
        [StringLength(50)]
        [Metadata(isExcluded: true)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        [Metadata(isExcluded: true)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        [StringLength(25)]
        public string displayCode { get; set; }

        public byte[] rowVersion { get; set; }
    }

}
