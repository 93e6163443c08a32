// Stands in for LordeVan.Utilities.General.ClassObjects.Enums.FindEnums of the maker's utility library (not
// published): the data types of find columns and, per basic find, its columns (name, display name, data type).
// The column lists are taken from the middle tier's own find enums (LordeVan.MiddleTier.Enums.FindEnums.FIND_*:
// member name, [Description], AdditionalData correspondingType). OPERATOR, VALUE, FIND_* and CALLER are the
// middle tier's own and are not repeated here (FindUtility imports both classes).
using System;
using System.Collections.Generic;

namespace LordeVan.Utilities.General.ClassObjects.Enums
{
    public static class FindEnums
    {
        /// <summary>Data types of find columns.</summary>
        public enum DATA_TYPE
        {
            boolean,
            intExp,
            longExpSize32,
            longExpSize64,
            doubleExp,
            dateExp,
            stringExp,
            nullableBoolean,
            nullableIntExp,
            nullableLongExpSize32,
            nullableLongExpSize64,
            nullableDoubleExp,
            nullableDateExp,
            nullableStringExp
        }

        /// <summary>Conjunctions between find conditions.</summary>
        public enum CONJUNCTIONS
        {
            NO_CONJUNCTION,
            AND,
            OR
        }

        public static readonly List<Tuple<string, string, DATA_TYPE>> driverColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("BUSINESS_UNIT_ID", "Business Unit", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("DRIVER_ID", "Driver ID", DATA_TYPE.longExpSize32),
            Tuple.Create("DMV_DATE", "Driving Record Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("EMAIL", "Email Address", DATA_TYPE.stringExp),
            Tuple.Create("FIRST_NAME", "First Name", DATA_TYPE.stringExp),
            Tuple.Create("FLEET_ID", "Fleet ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("HIRE_DATE", "Hire Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("HOME_ZIP", "Home Zip", DATA_TYPE.stringExp),
            Tuple.Create("INS_EXPIRES", "Insurance Expiration Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("LAST_NAME", "Last Name", DATA_TYPE.stringExp),
            Tuple.Create("LICENSE_EXPIRES", "License Expiration Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("NICKNAME", "Nickname", DATA_TYPE.stringExp),
            Tuple.Create("STATUS", "Status", DATA_TYPE.nullableIntExp),
            Tuple.Create("VEHICLE_CLASS", "Vehicle Class", DATA_TYPE.stringExp),
            Tuple.Create("VEHICLE_DESCRIPTION", "Vehicle Description", DATA_TYPE.stringExp),
            Tuple.Create("VEHICLE_ID", "Vehicle ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("WORKER_ID", "Worker ID", DATA_TYPE.nullableLongExpSize32)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> orderColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("AIRBILL", "Airbill Number", DATA_TYPE.stringExp),
            Tuple.Create("ASSIGNED_FLEET", "Assigned Fleet", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("AT_DESTINATION", "At Destination", DATA_TYPE.nullableDateExp),
            Tuple.Create("AT_ORIGIN", "At Origin", DATA_TYPE.nullableDateExp),
            Tuple.Create("BARCODE", "Barcode", DATA_TYPE.stringExp),
            Tuple.Create("BUSINESS_UNIT_ID", "Business Unit", DATA_TYPE.longExpSize32),
            Tuple.Create("CALLER", "Caller", DATA_TYPE.stringExp),
            Tuple.Create("CARRIER_CHARGES", "Carrier Charges", DATA_TYPE.doubleExp),
            Tuple.Create("CHANGED", "Changed", DATA_TYPE.nullableDateExp),
            Tuple.Create("CONFIRMED", "Confirmed", DATA_TYPE.nullableDateExp),
            Tuple.Create("CREATED_BY", "Created By", DATA_TYPE.stringExp),
            Tuple.Create("CREATED_WHEN", "Created When", DATA_TYPE.nullableDateExp),
            Tuple.Create("CSR", "CSR", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_BILLING_GROUP", "Customer Billing Group", DATA_TYPE.stringExp),
            Tuple.Create("CUST_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("LOCAL_NAME", "Customer Name", DATA_TYPE.stringExp),
            Tuple.Create("CUST_SOURCE", "Customer Source", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("CUSTOMER_TYPE", "Customer Type", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("DELIVERED", "Date Delivered", DATA_TYPE.nullableDateExp),
            Tuple.Create("DUE_TIME_TO", "Date Due", DATA_TYPE.nullableDateExp),
            Tuple.Create("ORDER_DATE", "Date Ordered", DATA_TYPE.nullableDateExp),
            Tuple.Create("PAID", "Date Paid", DATA_TYPE.nullableDateExp),
            Tuple.Create("READY_TIME_FROM", "Date Ready", DATA_TYPE.nullableDateExp),
            Tuple.Create("VERIFIED_FOR_BILLING", "Date Verified", DATA_TYPE.nullableDateExp),
            Tuple.Create("DEST_ADDRESS", "Destination Address", DATA_TYPE.stringExp),
            Tuple.Create("DEST_CITY", "Destination City", DATA_TYPE.stringExp),
            Tuple.Create("DEST_NAME", "Destination Name", DATA_TYPE.stringExp),
            Tuple.Create("DEST_PHONE", "Destination Phone", DATA_TYPE.stringExp),
            Tuple.Create("DEST_COMMENTS", "Destination Remarks", DATA_TYPE.stringExp),
            Tuple.Create("DEST_STATE", "Destination State", DATA_TYPE.stringExp),
            Tuple.Create("DEST_VALIDATED", "Destination Validated", DATA_TYPE.intExp),
            Tuple.Create("DEST_ZIP_PLUS_4", "Destination Zip Plus 4", DATA_TYPE.stringExp),
            Tuple.Create("DEST_ZIP", "Destination Zip", DATA_TYPE.stringExp),
            Tuple.Create("DISPATCHED", "Dispatched", DATA_TYPE.nullableDateExp),
            Tuple.Create("DISTANCE", "Distance", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("PAID_TO_DRIVERS", "Driver Commission", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("DRIVER_COUNT", "Driver Count", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("DRIVER_ID", "Driver ID", DATA_TYPE.longExpSize32),
            Tuple.Create("DRIVER_PAY_CHART", "Driver Pay Chart", DATA_TYPE.longExpSize32),
            Tuple.Create("DUE_TIME_FROM", "Due Time From", DATA_TYPE.nullableDateExp),
            Tuple.Create("EMAIL_POD", "Email", DATA_TYPE.stringExp),
            Tuple.Create("IMPORT_PKID", "Import PKID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("INVOICE_BATCH_ID", "Invoice Batch ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("INVOICE_NUMBER", "Invoice Number", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("INVOICED", "Invoiced", DATA_TYPE.nullableDateExp),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("ORDER_ID", "Order ID", DATA_TYPE.doubleExp),
            Tuple.Create("ORDER_TYPE", "Order Type", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("ORDERED", "Ordered", DATA_TYPE.nullableDateExp),
            Tuple.Create("ORIGIN_ADDRESS", "Origin Address", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_CITY", "Origin City", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_NAME", "Origin Name", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_PHONE", "Origin Phone", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_COMMENTS", "Origin Remarks", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_STATE", "Origin State", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_VALIDATED", "Origin Validated", DATA_TYPE.intExp),
            Tuple.Create("ORIGIN_ZIP_PLUS_4", "Origin Zip Plus 4", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_ZIP", "Origin Zip", DATA_TYPE.stringExp),
            Tuple.Create("OVERRIDE_PAY", "Override Pay", DATA_TYPE.doubleExp),
            Tuple.Create("PAID_DOCUMENT", "Paid Document", DATA_TYPE.stringExp),
            Tuple.Create("PARCEL_TYPE", "Parcel Type", DATA_TYPE.nullableIntExp),
            Tuple.Create("IS_PARENT", "Parent Stop Status", DATA_TYPE.boolean),
            Tuple.Create("PICKED_UP", "Picked Up", DATA_TYPE.nullableDateExp),
            Tuple.Create("PIECES", "Pieces", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("POD_COMMENTS", "POD Comments", DATA_TYPE.stringExp),
            Tuple.Create("POD", "POD", DATA_TYPE.stringExp),
            Tuple.Create("PRICE", "Price", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("READY_TIME_TO", "Ready Time To", DATA_TYPE.nullableDateExp),
            Tuple.Create("RECEIVED_AT_DOCK", "Received at Dock", DATA_TYPE.nullableDateExp),
            Tuple.Create("RECEIVED", "Received", DATA_TYPE.nullableDateExp),
            Tuple.Create("REFERENCE1", "Reference 1", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE2", "Reference 2", DATA_TYPE.stringExp),
            Tuple.Create("SCANNED_AT_DELIVERY", "Scanned at Delivery", DATA_TYPE.boolean),
            Tuple.Create("SCANNED_AT_PICKUP", "Scanned at Pickup", DATA_TYPE.boolean),
            Tuple.Create("SPECIAL_INST", "Special Instructions", DATA_TYPE.stringExp),
            Tuple.Create("STATUS", "Status", DATA_TYPE.nullableIntExp),
            Tuple.Create("TRANSMITTED", "Transmitted", DATA_TYPE.nullableDateExp),
            Tuple.Create("UPDATED_BY", "Updated By", DATA_TYPE.stringExp),
            Tuple.Create("UPDATED_WHEN", "Updated When", DATA_TYPE.nullableDateExp),
            Tuple.Create("WEIGHT", "Weight", DATA_TYPE.nullableLongExpSize32)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> routeStopColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("IS_ACTIVE", "Active Status", DATA_TYPE.boolean),
            Tuple.Create("EMAIL_POD", "Alert Email", DATA_TYPE.stringExp),
            Tuple.Create("ARRIVAL_TIME", "Arrived", DATA_TYPE.nullableDateExp),
            Tuple.Create("BILLING_STATUS", "Billing Status", DATA_TYPE.longExpSize32),
            Tuple.Create("BOOKED_AMOUNT", "Booked Amount", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("BUSINESS_UNIT_ID", "Business Unit", DATA_TYPE.longExpSize32),
            Tuple.Create("COMPLETED_TIME", "Completed Time", DATA_TYPE.nullableDateExp),
            Tuple.Create("COMPLETION_TYPE", "Completion Type", DATA_TYPE.nullableIntExp),
            Tuple.Create("BILLING_GROUP", "Contract Billing Group", DATA_TYPE.stringExp),
            Tuple.Create("CONTRACT_ID", "Contract ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("CONTRACT_STOP_ID", "Contract Stop ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("LONG_REMARKS", "Contract Stop Long Remarks", DATA_TYPE.stringExp),
            Tuple.Create("SHORT_REMARKS", "Contract Stop Short Remarks", DATA_TYPE.stringExp),
            Tuple.Create("CURRENT_LONG_REMARKS", "Current Long Remarks", DATA_TYPE.stringExp),
            Tuple.Create("CURRENT_SHORT_REMARKS", "Current Short Remarks", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_ACCOUNT_ID", "Customer Account ID", DATA_TYPE.stringExp),
            Tuple.Create("CUST_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("CUSTOMER_ROUTE_ID", "Customer Route ID", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_STOP_ID", "Customer Stop ID", DATA_TYPE.stringExp),
            Tuple.Create("DRIVER_ID", "Driver ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("ETA", "ETA", DATA_TYPE.nullableDateExp),
            Tuple.Create("FLEET_ID", "Fleet ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("IMPORT_PKID", "Import PKID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("INVOICE_BATCH", "Invoice Batch", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("INVOICE_NUMBER", "Invoice Number", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("LAT", "Latitude", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("ADDRESS", "Location Address", DATA_TYPE.stringExp),
            Tuple.Create("CITY", "Location City", DATA_TYPE.stringExp),
            Tuple.Create("NAME", "Location Name", DATA_TYPE.stringExp),
            Tuple.Create("PLUS4", "Location Plus 4", DATA_TYPE.stringExp),
            Tuple.Create("STATE", "Location State", DATA_TYPE.stringExp),
            Tuple.Create("ZIP", "Location Zip", DATA_TYPE.stringExp),
            Tuple.Create("LON", "Longitude", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("STOP_TIME_MAX", "Max Time", DATA_TYPE.nullableDateExp),
            Tuple.Create("STOP_TIME_MIN", "Min Time", DATA_TYPE.nullableDateExp),
            Tuple.Create("MISC_QTY1", "Misc. Item 1 Quantity", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("MISC_CHARGE1", "Misc. Item 1 Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("MISC_ITEM1", "Misc. Item 1", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("MISC_QTY2", "Misc. Item 2 Quantity", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("MISC_CHARGE2", "Misc. Item 2 Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("MISC_ITEM2", "Misc. Item 2", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("STOP_NOTES", "Notes", DATA_TYPE.stringExp),
            Tuple.Create("ORIGINAL_POST_DATE", "Original Post Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("OVERRIDE_DETAIL", "Override Detail", DATA_TYPE.nullableIntExp),
            Tuple.Create("OVERRIDE_GL_ACCOUNT_ID", "Override GL Account", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("PARENT_STOP", "Parent Stop Name", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("IS_PARENT", "Parent Stop Status", DATA_TYPE.nullableBoolean),
            Tuple.Create("PIECES_CHARGE", "Pieces Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("PIECES", "Pieces", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("POD", "POD", DATA_TYPE.stringExp),
            Tuple.Create("POST_DATE", "Post Date", DATA_TYPE.dateExp),
            Tuple.Create("STOP_TIME_PREFERRED_OVERRIDE", "Preferred Time Override", DATA_TYPE.nullableDateExp),
            Tuple.Create("RATE", "Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("REFERENCE1", "Reference 1", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE2", "Reference 2", DATA_TYPE.stringExp),
            Tuple.Create("DESCRIPTION", "Route Description", DATA_TYPE.stringExp),
            Tuple.Create("ROUTE_ID", "Route ID", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE", "Route Reference", DATA_TYPE.stringExp),
            Tuple.Create("PKID", "Route Stop ID", DATA_TYPE.longExpSize32),
            Tuple.Create("XMOBILE_SECONDARY_LOOKUP", "Secondary Lookup", DATA_TYPE.stringExp),
            Tuple.Create("SEQUENCE", "Sequence", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("OVERRIDE_COMMISSION", "Settlement Override", DATA_TYPE.boolean),
            Tuple.Create("SETTLEMENT_STATUS", "Settlement Status", DATA_TYPE.longExpSize32),
            Tuple.Create("SETTLEMENT", "Settlement", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("STAMP_ID", "Stamp ID", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("STOP_CLASS", "Stop Class", DATA_TYPE.nullableIntExp),
            Tuple.Create("STOP_TYPE", "Stop Type", DATA_TYPE.nullableIntExp),
            Tuple.Create("ROUTE_SURCHARGE_ITEM", "Surcharge Item", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("ROUTE_SURCHARGE_PRICE", "Surcharge Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("UPDATED_BY", "Updated By", DATA_TYPE.stringExp),
            Tuple.Create("UPDATED_WHEN", "Updated When", DATA_TYPE.nullableDateExp),
            Tuple.Create("USER_FIELD1", "User Field 1", DATA_TYPE.stringExp),
            Tuple.Create("USER_FIELD2", "User Field 2", DATA_TYPE.stringExp),
            Tuple.Create("USER_FIELD3", "User Field 3", DATA_TYPE.stringExp),
            Tuple.Create("USER_FIELD4", "User Field 4", DATA_TYPE.stringExp),
            Tuple.Create("USER_FIELD5", "User Field 5", DATA_TYPE.stringExp),
            Tuple.Create("USER_FIELD6", "User Field 6", DATA_TYPE.stringExp),
            Tuple.Create("VALIDATION", "Validation Status", DATA_TYPE.nullableIntExp),
            Tuple.Create("WEIGHT_CHARGE", "Weight Rate", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("WEIGHT", "Weight", DATA_TYPE.nullableLongExpSize32)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> addressColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("ADDRESS", "Address", DATA_TYPE.stringExp),
            Tuple.Create("CITY", "City", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("NAME", "Name", DATA_TYPE.stringExp),
            Tuple.Create("POINT_ID", "Point ID", DATA_TYPE.longExpSize32),
            Tuple.Create("STATE", "State", DATA_TYPE.stringExp),
            Tuple.Create("ZIP", "Zip Code", DATA_TYPE.stringExp)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> contractStopsColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("ADDRESS", "Address", DATA_TYPE.stringExp),
            Tuple.Create("BILLING_GROUP", "Billing Group", DATA_TYPE.stringExp),
            Tuple.Create("CONTRACT_ID", "Contract ID", DATA_TYPE.longExpSize32),
            Tuple.Create("CONTRACT_STOP_ID", "Contract Stop ID", DATA_TYPE.longExpSize32),
            Tuple.Create("CREATED_BY", "Created By", DATA_TYPE.stringExp),
            Tuple.Create("CREATED_WHEN", "Created When", DATA_TYPE.nullableDateExp),
            Tuple.Create("CUSTOMER_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("GROUP_ID", "Group ID", DATA_TYPE.longExpSize32),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("NAME", "Name", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE_1", "Reference 1", DATA_TYPE.stringExp),
            Tuple.Create("ROUTE_ID", "Route ID", DATA_TYPE.stringExp),
            Tuple.Create("STATE", "State", DATA_TYPE.stringExp),
            Tuple.Create("UPDATED_WHEN", "Updated When", DATA_TYPE.nullableDateExp),
            Tuple.Create("ZIP", "Zip Code", DATA_TYPE.stringExp)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> customersColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("ALTERNATE_LOOKUP", "Alternate Lookup", DATA_TYPE.stringExp),
            Tuple.Create("BILLING_CYCLE", "Billing Cycle", DATA_TYPE.longExpSize32),
            Tuple.Create("BILLING_STATUS", "Billing Status", DATA_TYPE.nullableIntExp),
            Tuple.Create("CUSTOMER_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("CUSTOMER_NAME", "Customer Name", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_TYPE", "Customer Type", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("DATE_CREATED", "Date/Time Created", DATA_TYPE.nullableDateExp),
            Tuple.Create("DATE_FIRST_ORDER", "Date/Time First Order", DATA_TYPE.nullableDateExp),
            Tuple.Create("DATE_LAST_ORDER", "Date/Time Last Order", DATA_TYPE.nullableDateExp),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("LOCAL_ZIP", "Local Zip", DATA_TYPE.stringExp),
            Tuple.Create("RATE_CHART_ID", "Rate Chart ID", DATA_TYPE.longExpSize32),
            Tuple.Create("USER_FIELD_1", "User Field 1", DATA_TYPE.stringExp)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> recurringOrderColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("AIRBILL", "Airbill Number", DATA_TYPE.stringExp),
            Tuple.Create("CALLER", "Caller", DATA_TYPE.stringExp),
            Tuple.Create("CARRIER_CHARGES", "Carrier Charges", DATA_TYPE.nullableDoubleExp),
            Tuple.Create("CSR", "CSR", DATA_TYPE.stringExp),
            Tuple.Create("CUSTOMER_ID", "Customer ID", DATA_TYPE.longExpSize32),
            Tuple.Create("DATE_ORDERED", "Date Ordered", DATA_TYPE.nullableDateExp),
            Tuple.Create("DESTINATION_NAME", "Destination Name", DATA_TYPE.stringExp),
            Tuple.Create("DESTINATION_ZIP", "Destination Zip", DATA_TYPE.stringExp),
            Tuple.Create("LABELS", "Labels", DATA_TYPE.stringExp),
            Tuple.Create("ORDER_ID", "Order ID", DATA_TYPE.doubleExp),
            Tuple.Create("ORIGIN_NAME", "Origin Name", DATA_TYPE.stringExp),
            Tuple.Create("ORIGIN_ZIP", "Origin Zip", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE_1", "Reference 1", DATA_TYPE.stringExp),
            Tuple.Create("REFERENCE_2", "Reference 2", DATA_TYPE.stringExp)
        };

        public static readonly List<Tuple<string, string, DATA_TYPE>> tasksColumnNameTranslationsToDisplay = new List<Tuple<string, string, DATA_TYPE>>
        {
            Tuple.Create("ACTION_ID", "Action ID", DATA_TYPE.doubleExp),
            Tuple.Create("ASSIGNED_TO", "Assigned To", DATA_TYPE.stringExp),
            Tuple.Create("COMPLETED_BY", "Completed By", DATA_TYPE.stringExp),
            Tuple.Create("COMPLETION_COMMENTS", "Completion Comments", DATA_TYPE.stringExp),
            Tuple.Create("COMPLETION_DATE", "Completion Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("CREATED_BY", "Created By", DATA_TYPE.stringExp),
            Tuple.Create("CREATED_WHEN", "Created When", DATA_TYPE.nullableDateExp),
            Tuple.Create("DESCRIPTION", "Description", DATA_TYPE.stringExp),
            Tuple.Create("DUE_DATE", "Due Date", DATA_TYPE.nullableDateExp),
            Tuple.Create("FLEET_ID", "Fleet ID", DATA_TYPE.nullableLongExpSize32),
            Tuple.Create("FLEET", "Fleet", DATA_TYPE.stringExp),
            Tuple.Create("TASK_NAME", "Task Name", DATA_TYPE.stringExp),
            Tuple.Create("TASK_TYPE_DESCRIPTION", "Task Type Description", DATA_TYPE.stringExp),
            Tuple.Create("TO_DO_COMMENTS", "To Do Comments", DATA_TYPE.stringExp)
        };
    }
}
