/*
 * Defines the customer enumerations: billing states, record creator types, search types, status
 * codes, ID creation methods, invoice e-mail formats and label search columns. Members that carry
 * display text have it in a Description attribute. Each status code also carries an AdditionalData
 * attribute naming the TopLevelEnums.TYPE_SELECTOR it is compatible with. No member here has an
 * explicit value, so each enum numbers from 0 in declaration order, and any reordering shifts the
 * integer of every later member.
 */
namespace LordeVan.MiddleTier.Enums
{
    using LordeVan.MiddleTier.Utilities;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Static holder class, so these enums are referenced through it, as
    /// CustomerEnums.BILLING_STATUS and so on.
    /// </summary>
    public static class CustomerEnums
    {
        /// <summary>
        /// Six states, ACTIVE = 0 through PROSPECT = 5. The Description gives the readable form, so
        /// PAST_DUE reads "Past Due" and BLACKLISTED reads "Black Listed".
        /// </summary>
        public enum BILLING_STATUS
        {
            [Description("Active")]
            ACTIVE,
            [Description("Inactive")]
            INACTIVE,
            [Description("Past Due")]
            PAST_DUE,
            [Description("Credit Hold")]
            CREDIT_HOLD,
            [Description("Black Listed")]
            BLACKLISTED,
            [Description("Prospect")]
            PROSPECT,
        }

        /// <summary>
        /// No Description attributes here, so only the names CUSTOMER (0) and WORKER (1) are
        /// available as text.
        /// </summary>
        public enum BU_CREATED_BY_TYPE
        {
            CUSTOMER,
            WORKER,
        }

        /// <summary>
        /// BILLING_STATUS here is a member of this enum with value 3; it shares only its name with
        /// the BILLING_STATUS enum above.
        /// </summary>
        public enum CUSTOMER_SEARCH_TYPE
        {
            ALL,
            ID,
            NAME,
            BILLING_STATUS,
        }

        /// <summary>
        /// 38 codes, numbered 0 (SU) to 37 (RC) in declaration order, of which 25 are tagged
        /// ON_DEMAND and 13 ROUTE_STOP. The two kinds interleave, and a code added anywhere but the
        /// end would renumber every code after it.
        /// </summary>
        public enum CUSTOMER_STATUS_CODE
        {
            // Order Codes
            
            [Description("Order - Status Update")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            SU,
            [Description("Order - Placed")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OP,
            [Description("Order - Picked Up")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QP,
            [Description("Order - Delivered")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QD,
            [Description("Order - Confirmed By Driver")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QY,
            [Description("Order - Next Pickup")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QNP,
            [Description("Order - At Pickup")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QAP,
            [Description("Order - Next Delivery")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QND,
            [Description("Order - At Delivery")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QAD,
            [Description("Order - Rejected By Driver")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QR,
            [Description("Order - Invoiced")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            INV,
            [Description("Order - Received At Dock")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QRD,
            [Description("Order - Verified for Billing")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QV,
            /// <summary>
            /// QS is 13 and closes the first run of order codes; the route-stop codes RSP, RSS and
            /// RSC follow as 14, 15 and 16.
            /// </summary>
            [Description("Order - Delivery Signature")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QS,
            // Route Stop Only Codes
            [Description("Route Stop - POD")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RSP,
            [Description("Route Stop - Signature")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RSS,
            [Description("Route Stop - Completed")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RSC,
            /// <summary>
            /// APP (17) and NEW (18) have descriptions without an "Order" or "Route Stop" prefix,
            /// yet both are tagged ON_DEMAND. Their kind comes from the attribute, not from the
            /// description text.
            /// </summary>
            [Description("Inet User Approved")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            APP,
            [Description("New Internet User")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            NEW,
            // More Order Codes
            [Description("Order - Cancelled")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QC,
            // More Route Stop Only Codes
            [Description("Route Stop - Arrived")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RSA,
            // More Order Codes
            [Description("Order - Rate Change")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            QRC,
            // More Route Stop Only Codes
            [Description("Route Stop - Created")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RSD,
            // More Order Codes
            [Description("Order - Dispatched/Assigned")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            ODA,
            [Description("Order - Driver Unassigned")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            ODU,
            [Description("Order - Address Changed")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OAC,
            // More Route Stop Only Codes
            [Description("Route Stop - Activated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SA,
            [Description("Route Stop - Deactivated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SD,
            /// <summary>
            /// Several events exist in a route-stop form and an order form, each tagged with its
            /// own TYPE_SELECTOR: SSC (28) and OSC (29), SSU and OSU, RPE and OPE, RC and OC.
            /// </summary>
            [Description("Route Stop - Status Code Added")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SSC,
            [Description("Order - Status Code Added")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OSC,
            [Description("Route Stop - Assigned To Driver")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SAD,
            [Description("Route Stop - Status Code Updated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SSU,
            [Description("Order - Status Code Updated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OSU,
            [Description("Route Stop - Unassigned From Driver")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            SUD,
            [Description("Route Stop - Parcel Exception Added")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RPE,
            [Description("Order - Parcel Exception Added")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OPE,
            [Description("Order - Consolidated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)]
            OC,
            /// <summary>
            /// RC is 37, the last value; adding codes after it leaves every existing value
            /// unchanged.
            /// </summary>
            [Description("Route Stop - Consolidated")]
            [AdditionalData(compatibleWith = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)]
            RC,
        }

        /// <summary>
        /// Two choices, MAX_ID_PLUS_ONE = 0 and NEXT_AVAILABLE_ID = 1. Neither carries a
        /// Description, so any display text has to come from the member name.
        /// </summary>
        public enum CUST_ID_CREATION_METHOD
        {
            MAX_ID_PLUS_ONE,
            NEXT_AVAILABLE_ID
        }

        /// <summary>
        /// Plain sequential values 0 to 3, with no Flags attribute.
        /// USE_PRINT_FORMAT_AND_CUSTOM_PROCEDURE is its own member (3), even though that equals
        /// USE_PRINT_FORMAT (1) OR USE_CUSTOM_PROCEDURE (2) bitwise.
        /// </summary>
        public enum EMAIL_INVOICE_FORMAT
        {
            SPREADSHEET,
            USE_PRINT_FORMAT,
            USE_CUSTOM_PROCEDURE,
            USE_PRINT_FORMAT_AND_CUSTOM_PROCEDURE,
        }

        /// <summary>
        /// Columns for customer label search
        /// </summary>
        public enum LABEL_SEARCH_COLUMN
        {
            /// <summary>
            /// CUSTOMER_ID is 0 and LABEL_ID is 1. DriverEnums.LABEL_SEARCH_COLUMN lists LABEL_ID
            /// first, so the same name has different values in the two enums.
            /// </summary>
            CUSTOMER_ID,
            LABEL_ID,
        }

    }
}
