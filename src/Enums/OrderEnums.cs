/*
 * Nine enums for orders, most numbered implicitly from 0. Only SETTLEMENT_STATUS and
 * STANDARD_ORDER_ITEM fix their values, and only STANDARD_ORDER_ITEM adds DescriptionAttribute
 * text.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public static class OrderEnums
    {
        public enum LABEL_SEARCH_COLUMN
        {
            LABEL_ID,
            ORDER_ID
        }
        public enum ORDER_LEG_ACTION_TYPE
        {
            PICKUP,
            DELIVERY,
            STOP_DELIVERY
        }
        /// <summary>
        /// Implicit values run from NEW = 0 through SHORTPAID = 7, so member order is the numeric
        /// contract. New statuses go only at the end to keep existing numbers.
        /// </summary>
        public enum ORDER_STATUS
        {
            NEW,
            RATED,
            INVOICED,
            PAID,
            CANCELED,
            INVOICEPROCESSING,
            CREDITCARD,
            SHORTPAID
        }

        public enum ORDER_WEEKDAY
        {
            SAME_DAY,
            NEXT_DAY,
            NEXT_WEEKDAY
        }

        public enum SALES_TAX_EVAL_DATE
        {
            READY_TIME_FROM,
            READY_TIME_TO,
            DUE_TIME_FROM,
            DUE_TIME_TO
        }

        public enum SETTLEMENT_STATUS
        {
            UNSETTLED = 0,
            SETTLED = 1
        }

        /// <summary>
        /// Values are sparse: DISTANCE = -1, BASE_RATE = 0, PIECES = 3, WEIGHT = 4. Casting 1 or 2
        /// yields an unnamed value, and default(STANDARD_ORDER_ITEM) is BASE_RATE.
        /// </summary>
        public enum STANDARD_ORDER_ITEM
        {
            [Description("Distance")]
            DISTANCE = -1,
            [Description("Base Rate")]
            BASE_RATE = 0,
            [Description("Pieces")]
            PIECES = 3,
            [Description("Weight")]
            WEIGHT = 4
        }
        public enum STATUS_EVENT
        {
            CONFIRMED,
            AT_ORIGIN,
            PICKED_UP,
            AT_DESTINATION,
            DELIVERED,
            REJECTED,
            DISPATCHED,
            TRANSMITTED,
            RETRANSMITTED,
            RECEIVED,
            RECEIVED_AT_DOCK,
            RECEIVED_AT_DEPOT
        }

        public enum TRACKING_SEARCH_TYPE
        {
            ALL,
            ID,
            LOCATION,
            ADDRESS,
            CITY,
            STATE,
            POSTAL_CODE,
            REFERENCE,
            PARCEL_BARCODE,
            FLEET,
            DRIVER
        }
    }
}
