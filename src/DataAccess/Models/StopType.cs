/*
 * Models a stop type keyed by a byte id, which RouteStopBase.stopType refers to, with a required
 * name of at most 50 characters and an optional description.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class StopTypes : SyradexList<StopType>
    {
        public StopTypes()
        {
        }

        public StopTypes(IEnumerable<StopType> stopTypes) : base(stopTypes) { }
    }

    public class StopType : SyradexBase
    {
        public StopType()
        {
        }

        [Metadata(columnName = "PKID", tableName = "tblStopTypes")]
        [Range(0, 255)]
        public byte id { get; set; }

        /// <summary>
        /// Required rejects both a null and an empty name.
        /// </summary>
        [Required]
        [StringLength(50)]
        [Metadata(columnName = "StopTypeName")]
        public string name { get; set; }

        [StringLength(200)]
        public string description { get; set; }

        [Metadata(isExcluded = true)]
        public bool hasHistoricalAssociations { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
