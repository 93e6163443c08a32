/*
 * Models zones keyed by a ZIP code and a plus-4 range. Zone holds a zip of up to five characters,
 * the from and to plus-4 bounds, a description and region, twelve rate zone and zone minimum
 * pairs, a dispatch zone and depot, coordinates, a priority and audit fields. Metadata tags each
 * column property with its column name, and the table name sits on id. Zones and PaginatedZones
 * give the list and paged forms.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{



    public class Zones : SyradexList<Zone>
    {
        public Zones() : base() { }

        public Zones(System.Collections.Generic.IEnumerable<Zone> zones) : base(zones) { }
    }
    public class PaginatedZones
    {

        public Zones zones { get; set; }
        public int totalCount { get; set; }
    }




    public class Zone : SyradexBase
    {

        public Zone() : base() { }

        /// <summary>
        /// StringLength sets only a maximum, so "123" passes the 5-character limit, while Required
        /// rejects null or empty text.
        /// </summary>
        [Metadata(columnName = "Zip")]
        [Required]
        [StringLength(5)]
        public string zip { get; set; }

        /// <summary>
        /// Paired with plus4To as the from and to ends of a plus-4 range, such as 0000 to 4999.
        /// </summary>
        [Metadata(columnName = "Plus4From")]
        [Required]
        [StringLength(4)]
        public string plus4From { get; set; }

        [Metadata(columnName = "Plus4To")]
        [Required]
        [StringLength(4)]
        public string plus4To { get; set; }

        /// <summary>
        /// StringLength alone allows null, so among the text fields only zip and the two plus-4
        /// bounds must be present.
        /// </summary>
        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        [Metadata(columnName = "RegionCode")]
        [StringLength(14)]
        public string regionCode { get; set; }

        /// <summary>
        /// Rate zones 1 through 6 each pair a string name with a nullable decimal minimum.
        /// </summary>
        [Metadata(columnName = "RateZone1")]
        [StringLength(50)]
        public string rateZone1 { get; set; }

        [Metadata(columnName = "ZoneMin1")]
        public decimal? zoneMin1 { get; set; }

        [Metadata(columnName = "RateZone2")]
        [StringLength(50)]
        public string rateZone2 { get; set; }

        [Metadata(columnName = "ZoneMin2")]
        public decimal? zoneMin2 { get; set; }

        [Metadata(columnName = "RateZone3")]
        [StringLength(50)]
        public string rateZone3 { get; set; }

        [Metadata(columnName = "ZoneMin3")]
        public decimal? zoneMin3 { get; set; }

        [Metadata(columnName = "RateZone4")]
        [StringLength(50)]
        public string rateZone4 { get; set; }

        [Metadata(columnName = "ZoneMin4")]
        public decimal? zoneMin4 { get; set; }

        [Metadata(columnName = "RateZone5")]
        [StringLength(50)]
        public string rateZone5 { get; set; }

        [Metadata(columnName = "ZoneMin5")]
        public decimal? zoneMin5 { get; set; }

        [Metadata(columnName = "RateZone6")]
        [StringLength(50)]
        public string rateZone6 { get; set; }

        [Metadata(columnName = "ZoneMin6")]
        public decimal? zoneMin6 { get; set; }

        /// <summary>
        /// Text of up to 50 characters, not an int like depotId.
        /// </summary>
        [Metadata(columnName = "DispatchZoneID")]
        [StringLength(50)]
        public string dispatchZoneId { get; set; }

        /// <summary>
        /// Precision 9 and scale 6, read as a SQL decimal, allow three digits before the point and
        /// six after, e.g. -122.419416.
        /// </summary>
        [Metadata(columnName = "Lat")]
        [PrecisionAndScale(9, 6)]
        public decimal? lat { get; set; }

        [Metadata(columnName = "Lon")]
        [PrecisionAndScale(9, 6)]
        public decimal? lon { get; set; }

        /// <summary>
        /// Kept separate from lat and lon, with the same precision and scale.
        /// </summary>
        [Metadata(columnName = "CentroidLat")]
        [PrecisionAndScale(9, 6)]
        public decimal? centroidLat { get; set; }

        [Metadata(columnName = "CentroidLon")]
        [PrecisionAndScale(9, 6)]
        public decimal? centroidLon { get; set; }

        [Metadata(columnName = "RateZone7")]
        [StringLength(50)]
        public string rateZone7 { get; set; }

        /// <summary>
        /// From 7 onward, ZoneMin values are strings of up to 50 characters rather than decimals,
        /// so numeric use needs parsing first.
        /// </summary>
        [Metadata(columnName = "ZoneMin7")]
        [StringLength(50)]
        public string zoneMin7 { get; set; }

        [Metadata(columnName = "RateZone8")]
        [StringLength(50)]
        public string rateZone8 { get; set; }

        [Metadata(columnName = "ZoneMin8")]
        [StringLength(50)]
        public string zoneMin8 { get; set; }

        [Metadata(columnName = "RateZone9")]
        [StringLength(50)]
        public string rateZone9 { get; set; }

        [Metadata(columnName = "ZoneMin9")]
        [StringLength(50)]
        public string zoneMin9 { get; set; }

        [Metadata(columnName = "RateZone10")]
        [StringLength(50)]
        public string rateZone10 { get; set; }

        [Metadata(columnName = "ZoneMin10")]
        [StringLength(50)]
        public string zoneMin10 { get; set; }

        [Metadata(columnName = "RateZone11")]
        [StringLength(50)]
        public string rateZone11 { get; set; }

        [Metadata(columnName = "ZoneMin11")]
        [StringLength(50)]
        public string zoneMin11 { get; set; }

        [Metadata(columnName = "RateZone12")]
        [StringLength(50)]
        public string rateZone12 { get; set; }

        [Metadata(columnName = "ZoneMin12")]
        [StringLength(50)]
        public string zoneMin12 { get; set; }

        /// <summary>
        /// Nullable, so a zone can have no depot id.
        /// </summary>
        [Metadata(columnName = "DepotID")]
        public int? depotId { get; set; }

        /// <summary>
        /// Unlike lat and lon, these four are non-nullable, so [Required] cannot fail and an unset
        /// value reads as 0.
        /// </summary>
        [Metadata(columnName = "AdvancedFromLat")]
        [Required]
        [PrecisionAndScale(9, 6)]
        public decimal advancedFromLat { get; set; }

        [Metadata(columnName = "AdvancedFromLon")]
        [Required]
        [PrecisionAndScale(9, 6)]
        public decimal advancedFromLon { get; set; }

        [Metadata(columnName = "AdvancedToLat")]
        [Required]
        [PrecisionAndScale(9, 6)]
        public decimal advancedToLat { get; set; }

        [Metadata(columnName = "AdvancedToLon")]
        [Required]
        [PrecisionAndScale(9, 6)]
        public decimal advancedToLon { get; set; }

        /// <summary>
        /// Carries the table name tblZones, the only property in this class to do so.
        /// </summary>
        [Metadata(columnName = "ZoneID", tableName = "tblZones")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Nullable, and no ordering rule for priority is applied in this class.
        /// </summary>
        [Metadata(columnName = "Priority")]
        public int? priority { get; set; }

        /// <summary>
        /// Carries no Metadata tag, like the audit fields that follow.
        /// </summary>
        public byte[] rowVersion { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public System.DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public System.DateTime? updatedWhen    { get; set; }
    }
}
