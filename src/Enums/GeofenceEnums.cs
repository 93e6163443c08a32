/*
 * Declares search types, column numbers and target types for geofencing records.
 */
using System;
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class GeofenceEnums
    {
        public enum GEOFENCING_SEARCH_TYPE
        {
            ALL = 0,
            ID = 1,
            TYPE = 2,
            TYPE_ID = 3,
            TYPE_NAME = 4,
            RADIUS = 5,
            PRIORITY = 6
        }

        /// <summary>
        /// Numbering starts at 1 with no zero member, so default(GEOFENCING_COLUMNS) names no
        /// column.
        /// </summary>
        public enum GEOFENCING_COLUMNS
        {
            PKID = 1,
            GEOFENCING_TYPE_ID = 2,
            APPLY_TO_ID = 3,
            DISTANCE = 4,
            GEOFENCING_PRIORITY = 5,
            APPLY_TO_NAME = 6,

        }

        public enum GEOFENCING_TYPE
        {
            [Description("Driver")]
            DRIVER = 0,
            [Description("Customer")]
            CUSTOMER = 1,
            [Description("Order Type")]
            ORDER_TYPE = 2,
            [Description("Business Unit")]
            BUSINESS_UNIT = 3,
            [Description("Global")]
            GLOBAL = 4
        }
    }
}
