/*
 * Lists the columns of a zone search, numbered by position from ALL 0 through UPDATED_WHEN 45. ALL
 * and the four audit members at the end carry no SearchSort attribute; every member between them
 * names a property through propertyName. Because the numbers come from position, inserting a
 * member shifts every value after it; ID, for example, is 40 and would become 41 after one
 * insertion above it.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Enums
{
    public static class ZoneEnums
    {
        public enum ZONE_SEARCH_COLUMN
        {
            ALL,
            [SearchSort(propertyName = "zip")]
            ZIP,
            [SearchSort(propertyName = "plus4From")]
            PLUS4_FROM,
            [SearchSort(propertyName = "plus4To")]
            PLUS4_TO,
            [SearchSort(propertyName = "description")]
            DESCRIPTION,
            [SearchSort(propertyName = "regionCode")]
            REGION_CODE,
            /// <summary>
            /// Rate zones and minimums run in pairs 1 to 6 here, values 6 to 17; pairs 7 to 12
            /// follow later at values 23 to 34, after the dispatch zone and coordinate columns.
            /// </summary>
            [SearchSort(propertyName = "rateZone1")]
            RATE_ZONE1,
            [SearchSort(propertyName = "zoneMin1")]
            ZONE_MIN1,
            [SearchSort(propertyName = "rateZone2")]
            RATE_ZONE2,
            [SearchSort(propertyName = "zoneMin2")]
            ZONE_MIN2,
            [SearchSort(propertyName = "rateZone3")]
            RATE_ZONE3,
            [SearchSort(propertyName = "zoneMin3")]
            ZONE_MIN3,
            [SearchSort(propertyName = "rateZone4")]
            RATE_ZONE4,
            [SearchSort(propertyName = "zoneMin4")]
            ZONE_MIN4,
            [SearchSort(propertyName = "rateZone5")]
            RATE_ZONE5,
            [SearchSort(propertyName = "zoneMin5")]
            ZONE_MIN5,
            [SearchSort(propertyName = "rateZone6")]
            RATE_ZONE6,
            [SearchSort(propertyName = "zoneMin6")]
            ZONE_MIN6,
            [SearchSort(propertyName = "dispatchZoneId")]
            DISPATCH_ZONE_ID,
            [SearchSort(propertyName = "lat")]
            LAT,
            [SearchSort(propertyName = "lon")]
            LON,
            [SearchSort(propertyName = "centroidLat")]
            CENTROID_LAT,
            [SearchSort(propertyName = "centroidLon")]
            CENTROID_LON,
            [SearchSort(propertyName = "rateZone7")]
            RATE_ZONE7,
            [SearchSort(propertyName = "zoneMin7")]
            ZONE_MIN7,
            [SearchSort(propertyName = "rateZone8")]
            RATE_ZONE8,
            [SearchSort(propertyName = "zoneMin8")]
            ZONE_MIN8,
            [SearchSort(propertyName = "rateZone9")]
            RATE_ZONE9,
            [SearchSort(propertyName = "zoneMin9")]
            ZONE_MIN9,
            [SearchSort(propertyName = "rateZone10")]
            RATE_ZONE10,
            [SearchSort(propertyName = "zoneMin10")]
            ZONE_MIN10,
            [SearchSort(propertyName = "rateZone11")]
            RATE_ZONE11,
            [SearchSort(propertyName = "zoneMin11")]
            ZONE_MIN11,
            [SearchSort(propertyName = "rateZone12")]
            RATE_ZONE12,
            [SearchSort(propertyName = "zoneMin12")]
            ZONE_MIN12,
            [SearchSort(propertyName = "depotId")]
            DEPOT_ID,
            [SearchSort(propertyName = "advancedFromLat")]
            ADVANCED_FROM_LAT,
            [SearchSort(propertyName = "advancedFromLon")]
            ADVANCED_FROM_LON,
            [SearchSort(propertyName = "advancedToLat")]
            ADVANCED_TO_LAT,
            [SearchSort(propertyName = "advancedToLon")]
            ADVANCED_TO_LON,
            /// <summary>
            /// ID sits near the end rather than first, so its number is 40 and PRIORITY is 41.
            /// </summary>
            [SearchSort(propertyName = "id")]
            ID,
            [SearchSort(propertyName = "priority")]
            PRIORITY,
            /// <summary>
            /// These four members, values 42 to 45, have no SearchSort attribute, unlike the
            /// matching members in the time window adjustment enum, which name createdBy,
            /// createdWhen, updatedBy and updatedWhen.
            /// </summary>
            CREATED_BY,
            CREATED_WHEN,
            UPDATED_BY,
            UPDATED_WHEN
        }
    }
}
