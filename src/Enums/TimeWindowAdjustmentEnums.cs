/*
 * Lists the columns of a time window adjustment search, numbered by position from ALL 0 through
 * UPDATED_WHEN 10. Every member but ALL names a property through SearchSort, each a camel-case
 * form of the member name, and none is marked excluded.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Enums
{
    public static class TimeWindowAdjustmentEnums
    {
        public enum TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN
        {
            /// <summary>
            /// The only member without a SearchSort attribute.
            /// </summary>
            ALL,
            [SearchSort(propertyName = "id")]
            ID,
            [SearchSort(propertyName = "orderTypeId")]
            ORDER_TYPE_ID,
            [SearchSort(propertyName = "originZone")]
            ORIGIN_ZONE,
            [SearchSort(propertyName = "originAdjustment")]
            ORIGIN_ADJUSTMENT,
            [SearchSort(propertyName = "destZone")]
            DEST_ZONE,
            [SearchSort(propertyName = "destAdjustment")]
            DEST_ADJUSTMENT,
            [SearchSort(propertyName = "createdBy")]
            CREATED_BY,
            [SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN,
            [SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
            [SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN,
        }
    }
}
