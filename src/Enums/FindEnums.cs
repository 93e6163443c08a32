/*
 * Defines the fixed vocabulary of a search feature: the entity kinds a user can search
 * (FIND_OPTIONS), the query and function names behind them, one column enum per entity, the
 * operators and preset values, and SQL fragments for building a query. Each column member carries
 * a Description label and an AdditionalData correspondingType. Each OPERATOR and VALUE member
 * carries displayForAll or a displayFor list of types, so a column's type can be matched against
 * those lists. STRING_N appears here only as a type inside displayFor lists. All enums use
 * implicit numbering, so a member's integer value is its position in its enum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// Enums for Finds - easier to cast this way.
    /// </summary>
    public static class FindEnums
    {
        /// <summary>
        /// Pairs each searchable FIND_OPTIONS member with a string, one entry for each of the eight
        /// options other than NO_TABLE. A search of this list for NO_TABLE, or for any option added
        /// later without an entry here, finds nothing. Entries are sorted by name, not by enum
        /// value, so the list must be searched rather than indexed. For example, FIND_ORDERS has
        /// value 1 but sits at index 4. Being a List of tuples, it does not stop duplicate keys,
        /// and a linear search returns the first match.
        /// </summary>
        public static List<(FIND_OPTIONS, string)> findTablePermissionMapping = new List<(FIND_OPTIONS, string)>()
        {
            (FIND_OPTIONS.FIND_ADDRESSES, "FindAddress"),
            (FIND_OPTIONS.FIND_CONTRACT_STOPS, "FindContractStops"),
            (FIND_OPTIONS.FIND_CUSTOMERS, "FindCustomer"),
            (FIND_OPTIONS.FIND_DRIVERS, "FindDriver"),
            (FIND_OPTIONS.FIND_ORDERS, "FindOrders"),
            (FIND_OPTIONS.FIND_RECURRING_ORDERS, "FindRecurringOrders"),
            (FIND_OPTIONS.FIND_ROUTE_STOPS, "FindRouteStop"),
            (FIND_OPTIONS.FIND_TASKS, "FindTask")
        };
        /// <summary>
        /// Used as a distinct Type token in the displayFor lists of BEGINS_WITH, CONTAINS, NULL and
        /// EMPTY. This lets a column declared with this type match those entries without matching
        /// anything listed only for string.
        /// </summary>
        public class STRING_N
        {
            /// <summary>
            /// Has no initializer, and the class has no static constructor, so it holds null.
            /// </summary>
            public static readonly string STRING;
        }
        /// <summary>
        /// Reserved for table names only
        /// </summary>
        public enum BASE_TABLE { ADDRESS, AGENT, CONTRACT_STOP, CONTRACT, CUSTOMER, DEPOT, DRIVER, INTERNET_ADDRESS, INTERNET_USER, MESSAGE_FORMAT, ORDER_STATUS, ORDER_TYPE, ORDER, PERMISSIONS, RECURRING_ORDER, ROUTE_STOP, ROUTE, TASK, VEHICLE, WORKER };
        /// <summary>
        /// Reserved for conjunction operators between searches only
        /// </summary>
        public enum CONJUNCTION { [Description("")] NO_OP, [Description("AND")] AND, [Description("OR")] OR }
        /// <summary>
        /// Actual search options that user can alter
        /// </summary>
        public enum FIND_OPTIONS { [Description("")] NO_TABLE, [Description("Order")] FIND_ORDERS, [Description("Recurring Order")] FIND_RECURRING_ORDERS, [Description("Customer")] FIND_CUSTOMERS, [Description("Driver")] FIND_DRIVERS, [Description("Address")] FIND_ADDRESSES, [Description("Route Stop")] FIND_ROUTE_STOPS, [Description("Task")] FIND_TASKS, [Description("Contract Stops")] FIND_CONTRACT_STOPS }
        /// <summary>
        /// All database table names
        /// </summary>
        public enum FIND_TABLE_NAMES { [Description("qryWS_AddressPoints")] ADDRESS, [Description("qryWS_ContractStop")] CONTRACT_STOP, [Description("qryWS_Customer")] CUSTOMER, [Description("qryWS_Drivers")] DRIVER, [Description("qryWS_Order")] ORDER, [Description("qryWS_OrderByDriver")] ORDER_BY_DRIVER, [Description("qryWS_OrderRecurring")]RECURRING_ORDER, [Description("qryWS_OrderRouteStops")]ROUTE_STOP, [Description("qryWS_Tasks")] TASK }
        /// <summary>
        /// All database function names for mobile labels
        /// </summary>
        public enum FIND_LABEL_FUNCTIONS { [Description("getAddressPkidsByLabel")] ADDRESS, [Description("getContractStopPkidsByLabel")] CONTRACT_STOP, [Description("getCustomerPkidsByLabel")] CUSTOMER, [Description("getDriverPkidsByLabel")] DRIVER, [Description("getOrderPkidsByLabel")] ORDER, [Description("getRecurringOrderPkidsByLabel")] RECURRING_ORDER, [Description("getOrderRouteStopPkidsByLabel")] ROUTE_STOP }
        /// <summary>
        /// All columns to search on from the Customer table
        /// </summary>
        public enum FIND_CUSTOMERS { [Description("Alternate Lookup"), AdditionalData(correspondingType = typeof(string))] ALTERNATE_LOOKUP, [Description("Billing Cycle"), AdditionalData(correspondingType = typeof(int))] BILLING_CYCLE, [Description("Billing Status"), AdditionalData(correspondingType = typeof(byte?))] BILLING_STATUS, [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))] CUSTOMER_ID, [Description("Customer Name"), AdditionalData(correspondingType = typeof(string))] CUSTOMER_NAME, [Description("Customer Type"), AdditionalData(correspondingType = typeof(int?))] CUSTOMER_TYPE, [Description("Date/Time Created"), AdditionalData(correspondingType = typeof(DateTime?))] DATE_CREATED, [Description("Date/Time First Order"), AdditionalData(correspondingType = typeof(DateTime?))] DATE_FIRST_ORDER, [Description("Date/Time Last Order"), AdditionalData(correspondingType = typeof(DateTime?))] DATE_LAST_ORDER, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Local Zip"), AdditionalData(correspondingType = typeof(string))] LOCAL_ZIP, [Description("Rate Chart ID"), AdditionalData(correspondingType = typeof(int))] RATE_CHART_ID, [Description("User Field 1"), AdditionalData(correspondingType = typeof(string))] USER_FIELD_1 }
        /// <summary>
        /// All columns to search on from the Driver table
        /// </summary>
        public enum FIND_DRIVERS { [Description("Business Unit"), AdditionalData(correspondingType = typeof(int?))] BUSINESS_UNIT_ID, [Description("Driver ID"), AdditionalData(correspondingType = typeof(int))] DRIVER_ID, [Description("Driving Record Date"), AdditionalData(correspondingType = typeof(DateTime?))] DMV_DATE, [Description("Email Address"), AdditionalData(correspondingType = typeof(string))] EMAIL, [Description("First Name"), AdditionalData(correspondingType = typeof(string))] FIRST_NAME, [Description("Fleet ID"), AdditionalData(correspondingType = typeof(int?))] FLEET_ID, [Description("Hire Date"), AdditionalData(correspondingType = typeof(DateTime?))] HIRE_DATE, [Description("Home Zip"), AdditionalData(correspondingType = typeof(string))] HOME_ZIP, [Description("Insurance Expiration Date"), AdditionalData(correspondingType = typeof(DateTime?))] INS_EXPIRES, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Last Name"), AdditionalData(correspondingType = typeof(string))] LAST_NAME, [Description("License Expiration Date"), AdditionalData(correspondingType = typeof(DateTime?))] LICENSE_EXPIRES, [Description("Nickname"), AdditionalData(correspondingType = typeof(string))] NICKNAME, [Description("Status"), AdditionalData(correspondingType = typeof(byte?))] STATUS, [Description("Vehicle Class"), AdditionalData(correspondingType = typeof(string))] VEHICLE_CLASS, [Description("Vehicle Description"), AdditionalData(correspondingType = typeof(string))] VEHICLE_DESCRIPTION, [Description("Vehicle ID"), AdditionalData(correspondingType = typeof(int?))] VEHICLE_ID, [Description("Worker ID"), AdditionalData(correspondingType = typeof(int?))] WORKER_ID }
        /// <summary>
        /// All columns to search on from the Order table
        /// </summary>
        public enum FIND_ORDERS
        {
            /// <summary>
            /// Members have no explicit values, so each one's integer is its position. AIRBILL is
            /// 0, ASSIGNED_FLEET 1, CUST_ID 14, and WEIGHT, the eightieth member, is 79. Inserting
            /// or removing a member shifts every later value. AIRBILL is string, which appears in
            /// the lists of BEGINS_WITH, CONTAINS, NULL and EMPTY but in none of the four
            /// comparison operators.
            /// </summary>
            [Description("Airbill Number"), AdditionalData(correspondingType = typeof(string))]
            AIRBILL,
            /// <summary>
            /// int? is in the comparison lists, the BEGINS_WITH and CONTAINS lists and the NULL
            /// value list, so this column matches all three groups.
            /// </summary>
            [Description("Assigned Fleet"), AdditionalData(correspondingType = typeof(int?))]
            ASSIGNED_FLEET,
            /// <summary>
            /// DateTime? is in the comparison lists, the seven date preset values and NULL, but not
            /// in the BEGINS_WITH or CONTAINS lists.
            /// </summary>
            [Description("At Destination"), AdditionalData(correspondingType = typeof(DateTime?))]
            AT_DESTINATION,
            [Description("At Origin"), AdditionalData(correspondingType = typeof(DateTime?))]
            AT_ORIGIN,
            [Description("Barcode"), AdditionalData(correspondingType = typeof(string))]
            BARCODE,
            /// <summary>
            /// Unlike ASSIGNED_FLEET above, this is plain int. int is in the comparison and
            /// BEGINS_WITH lists but not in the NULL value list, so NULL does not match this
            /// column.
            /// </summary>
            [Description("Business Unit"), AdditionalData(correspondingType = typeof(int))]
            BUSINESS_UNIT_ID,
            [Description("Caller"), AdditionalData(correspondingType = typeof(string))]
            CALLER,
            /// <summary>
            /// Plain decimal, not decimal?, so it matches the comparison operators and BEGINS_WITH
            /// and CONTAINS, but not the NULL value.
            /// </summary>
            [Description("Carrier Charges"), AdditionalData(correspondingType = typeof(decimal))]
            CARRIER_CHARGES,
            [Description("Changed"), AdditionalData(correspondingType = typeof(DateTime?))]
            CHANGED,
            [Description("Confirmed"), AdditionalData(correspondingType = typeof(DateTime?))]
            CONFIRMED,
            [Description("Created By"), AdditionalData(correspondingType = typeof(string))]
            CREATED_BY,
            [Description("Created When"), AdditionalData(correspondingType = typeof(DateTime?))]
            CREATED_WHEN,
            [Description("CSR"), AdditionalData(correspondingType = typeof(string))]
            CSR,
            [Description("Customer Billing Group"), AdditionalData(correspondingType = typeof(string))]
            CUSTOMER_BILLING_GROUP,
            /// <summary>
            /// The member name and its label differ here and in many places below (CUST_ID shown as
            /// "Customer ID"). Code that looks members up by name and code that shows labels see
            /// different text for the same member.
            /// </summary>
            [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))]
            CUST_ID,
            /// <summary>
            /// The label "Customer Name" belongs to LOCAL_NAME, so a search by label text has to go
            /// through the Description, not the member name.
            /// </summary>
            [Description("Customer Name"), AdditionalData(correspondingType = typeof(string))]
            LOCAL_NAME,
            /// <summary>
            /// The only short? column in this enum. short? appears in the comparison, BEGINS_WITH,
            /// CONTAINS and NULL lists.
            /// </summary>
            [Description("Customer Source"), AdditionalData(correspondingType = typeof(short?))]
            CUST_SOURCE,
            [Description("Customer Type"), AdditionalData(correspondingType = typeof(int?))]
            CUSTOMER_TYPE,
            [Description("Date Delivered"), AdditionalData(correspondingType = typeof(DateTime?))]
            DELIVERED,
            /// <summary>
            /// Labelled "Date Due" while being the _TO end. DUE_TIME_FROM appears further down
            /// under its own label "Due Time From", so the two ends of the range sort apart.
            /// </summary>
            [Description("Date Due"), AdditionalData(correspondingType = typeof(DateTime?))]
            DUE_TIME_TO,
            [Description("Date Ordered"), AdditionalData(correspondingType = typeof(DateTime?))]
            ORDER_DATE,
            [Description("Date Paid"), AdditionalData(correspondingType = typeof(DateTime?))]
            PAID,
            /// <summary>
            /// Labelled "Date Ready" while being the _FROM end. READY_TIME_TO appears further down
            /// as "Ready Time To".
            /// </summary>
            [Description("Date Ready"), AdditionalData(correspondingType = typeof(DateTime?))]
            READY_TIME_FROM,
            [Description("Date Verified"), AdditionalData(correspondingType = typeof(DateTime?))]
            VERIFIED_FOR_BILLING,
            [Description("Destination Address"), AdditionalData(correspondingType = typeof(string))]
            DEST_ADDRESS,
            [Description("Destination City"), AdditionalData(correspondingType = typeof(string))]
            DEST_CITY,
            [Description("Destination Name"), AdditionalData(correspondingType = typeof(string))]
            DEST_NAME,
            [Description("Destination Phone"), AdditionalData(correspondingType = typeof(string))]
            DEST_PHONE,
            [Description("Destination Remarks"), AdditionalData(correspondingType = typeof(string))]
            DEST_COMMENTS,
            [Description("Destination State"), AdditionalData(correspondingType = typeof(string))]
            DEST_STATE,
            /// <summary>
            /// Plain byte: it matches the comparison operators and BEGINS_WITH and CONTAINS, but
            /// not the NULL value, whose list has byte? only. ORIGIN_VALIDATED below has the same
            /// type.
            /// </summary>
            [Description("Destination Validated"), AdditionalData(correspondingType = typeof(byte))]
            DEST_VALIDATED,
            [Description("Destination Zip Plus 4"), AdditionalData(correspondingType = typeof(string))]
            DEST_ZIP_PLUS_4,
            [Description("Destination Zip"), AdditionalData(correspondingType = typeof(string))]
            DEST_ZIP,
            [Description("Dispatched"), AdditionalData(correspondingType = typeof(DateTime?))]
            DISPATCHED,
            [Description("Distance"), AdditionalData(correspondingType = typeof(decimal?))]
            DISTANCE,
            /// <summary>
            /// The member name PAID_TO_DRIVERS is shown as "Driver Commission". Its type is
            /// decimal?, so NULL is listed for it, unlike OVERRIDE_PAY, which is plain decimal.
            /// </summary>
            [Description("Driver Commission"), AdditionalData(correspondingType = typeof(decimal?))]
            PAID_TO_DRIVERS,
            [Description("Driver Count"), AdditionalData(correspondingType = typeof(int?))]
            DRIVER_COUNT,
            [Description("Driver ID"), AdditionalData(correspondingType = typeof(int))]
            DRIVER_ID,
            [Description("Driver Pay Chart"), AdditionalData(correspondingType = typeof(int))]
            DRIVER_PAY_CHART,
            [Description("Due Time From"), AdditionalData(correspondingType = typeof(DateTime?))]
            DUE_TIME_FROM,
            /// <summary>
            /// EMAIL_POD is labelled just "Email". The route stop enum uses the same member name
            /// with the label "Alert Email".
            /// </summary>
            [Description("Email"), AdditionalData(correspondingType = typeof(string))]
            EMAIL_POD,
            [Description("Import PKID"), AdditionalData(correspondingType = typeof(int?))]
            IMPORT_PKID,
            [Description("Invoice Batch ID"), AdditionalData(correspondingType = typeof(int?))]
            INVOICE_BATCH_ID,
            /// <summary>
            /// decimal? here, so NULL matches. ORDER_ID below is plain decimal, so NULL does not.
            /// </summary>
            [Description("Invoice Number"), AdditionalData(correspondingType = typeof(decimal?))]
            INVOICE_NUMBER,
            [Description("Invoiced"), AdditionalData(correspondingType = typeof(DateTime?))]
            INVOICED,
            /// <summary>
            /// Every column enum in this class except FIND_TASKS has a string LABELS member.
            /// FIND_LABEL_FUNCTIONS likewise has no task entry.
            /// </summary>
            [Description("Labels"), AdditionalData(correspondingType = typeof(string))]
            LABELS,
            /// <summary>
            /// Plain decimal: it matches all four comparison operators and BEGINS_WITH and
            /// CONTAINS. None of the preset values list decimal, so NULL, EMPTY and the date
            /// presets do not match.
            /// </summary>
            [Description("Order ID"), AdditionalData(correspondingType = typeof(decimal))]
            ORDER_ID,
            [Description("Order Type"), AdditionalData(correspondingType = typeof(int?))]
            ORDER_TYPE,
            [Description("Ordered"), AdditionalData(correspondingType = typeof(DateTime?))]
            ORDERED,
            [Description("Origin Address"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_ADDRESS,
            [Description("Origin City"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_CITY,
            [Description("Origin Name"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_NAME,
            [Description("Origin Phone"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_PHONE,
            [Description("Origin Remarks"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_COMMENTS,
            [Description("Origin State"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_STATE,
            /// <summary>
            /// Plain byte, like DEST_VALIDATED, with the same operator and value matches.
            /// </summary>
            [Description("Origin Validated"), AdditionalData(correspondingType = typeof(byte))]
            ORIGIN_VALIDATED,
            [Description("Origin Zip Plus 4"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_ZIP_PLUS_4,
            [Description("Origin Zip"), AdditionalData(correspondingType = typeof(string))]
            ORIGIN_ZIP,
            [Description("Override Pay"), AdditionalData(correspondingType = typeof(decimal))]
            OVERRIDE_PAY,
            [Description("Paid Document"), AdditionalData(correspondingType = typeof(string))]
            PAID_DOCUMENT,
            /// <summary>
            /// byte? is in the NULL value list, so NULL matches here, unlike the plain byte
            /// validated columns.
            /// </summary>
            [Description("Parcel Type"), AdditionalData(correspondingType = typeof(byte?))]
            PARCEL_TYPE,
            /// <summary>
            /// Plain bool, labelled "Parent Stop Status". bool is in no operator displayFor list,
            /// so only the displayForAll operators apply. Among values, it matches TRUE and FALSE
            /// but not NULL, which lists only bool?.
            /// </summary>
            [Description("Parent Stop Status"), AdditionalData(correspondingType = typeof(bool))]
            IS_PARENT,
            [Description("Picked Up"), AdditionalData(correspondingType = typeof(DateTime?))]
            PICKED_UP,
            [Description("Pieces"), AdditionalData(correspondingType = typeof(int?))]
            PIECES,
            [Description("POD Comments"), AdditionalData(correspondingType = typeof(string))]
            POD_COMMENTS,
            [Description("POD"), AdditionalData(correspondingType = typeof(string))]
            POD,
            [Description("Price"), AdditionalData(correspondingType = typeof(decimal?))]
            PRICE,
            [Description("Ready Time To"), AdditionalData(correspondingType = typeof(DateTime?))]
            READY_TIME_TO,
            [Description("Received at Dock"), AdditionalData(correspondingType = typeof(DateTime?))]
            RECEIVED_AT_DOCK,
            [Description("Received"), AdditionalData(correspondingType = typeof(DateTime?))]
            RECEIVED,
            [Description("Reference 1"), AdditionalData(correspondingType = typeof(string))]
            REFERENCE1,
            [Description("Reference 2"), AdditionalData(correspondingType = typeof(string))]
            REFERENCE2,
            /// <summary>
            /// Plain bool, so like IS_PARENT it matches only NO_OPERATOR, EQUALS and NOT_EQUALS,
            /// and the TRUE and FALSE values.
            /// </summary>
            [Description("Scanned at Delivery"), AdditionalData(correspondingType = typeof(bool))]
            SCANNED_AT_DELIVERY,
            [Description("Scanned at Pickup"), AdditionalData(correspondingType = typeof(bool))]
            SCANNED_AT_PICKUP,
            [Description("Special Instructions"), AdditionalData(correspondingType = typeof(string))]
            SPECIAL_INST,
            /// <summary>
            /// byte?, so it matches comparisons, BEGINS_WITH, CONTAINS and NULL. The same label
            /// "Status" is used with byte? in the customer and driver enums.
            /// </summary>
            [Description("Status"), AdditionalData(correspondingType = typeof(byte?))]
            STATUS,
            [Description("Transmitted"), AdditionalData(correspondingType = typeof(DateTime?))]
            TRANSMITTED,
            [Description("Updated By"), AdditionalData(correspondingType = typeof(string))]
            UPDATED_BY,
            [Description("Updated When"), AdditionalData(correspondingType = typeof(DateTime?))]
            UPDATED_WHEN,
            /// <summary>
            /// The last member, with integer value 79. A new column appended after it gets 80 and
            /// leaves earlier values unchanged.
            /// </summary>
            [Description("Weight"), AdditionalData(correspondingType = typeof(int?))]
            WEIGHT
        };
        /// <summary>
        /// All columns to search on from the Recurring Order table
        /// </summary>
        public enum FIND_RECURRING_ORDERS { [Description("Airbill Number"), AdditionalData(correspondingType = typeof(string))] AIRBILL, [Description("Caller"), AdditionalData(correspondingType = typeof(string))] CALLER, [Description("Carrier Charges"), AdditionalData(correspondingType = typeof(decimal?))] CARRIER_CHARGES, [Description("CSR"), AdditionalData(correspondingType = typeof(string))] CSR, [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))] CUSTOMER_ID, [Description("Date Ordered"), AdditionalData(correspondingType = typeof(DateTime?))] DATE_ORDERED, [Description("Destination Name"), AdditionalData(correspondingType = typeof(string))] DESTINATION_NAME, [Description("Destination Zip"), AdditionalData(correspondingType = typeof(string))] DESTINATION_ZIP, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Order ID"), AdditionalData(correspondingType = typeof(decimal))] ORDER_ID, [Description("Origin Name"), AdditionalData(correspondingType = typeof(string))] ORIGIN_NAME, [Description("Origin Zip"), AdditionalData(correspondingType = typeof(string))] ORIGIN_ZIP, [Description("Reference 1"), AdditionalData(correspondingType = typeof(string))] REFERENCE_1, [Description("Reference 2"), AdditionalData(correspondingType = typeof(string))] REFERENCE_2 }
        /// <summary>
        /// All columns to search on from the Route Stops table
        /// </summary>
        public enum FIND_ROUTE_STOPS { [Description("Active Status"), AdditionalData(correspondingType = typeof(bool))] IS_ACTIVE, [Description("Alert Email"), AdditionalData(correspondingType = typeof(string))] EMAIL_POD, [Description("Arrived"), AdditionalData(correspondingType = typeof(DateTime?))] ARRIVAL_TIME, [Description("Billing Status"), AdditionalData(correspondingType = typeof(int))] BILLING_STATUS, [Description("Booked Amount"), AdditionalData(correspondingType = typeof(decimal?))] BOOKED_AMOUNT, [Description("Business Unit"), AdditionalData(correspondingType = typeof(int))] BUSINESS_UNIT_ID, [Description("Completed Time"), AdditionalData(correspondingType = typeof(DateTime?))] COMPLETED_TIME, [Description("Completion Type"), AdditionalData(correspondingType = typeof(byte?))] COMPLETION_TYPE, [Description("Contract Billing Group"), AdditionalData(correspondingType = typeof(string))] BILLING_GROUP, [Description("Contract ID"), AdditionalData(correspondingType = typeof(int?))] CONTRACT_ID, [Description("Contract Stop ID"), AdditionalData(correspondingType = typeof(int?))] CONTRACT_STOP_ID, [Description("Contract Stop Long Remarks"), AdditionalData(correspondingType = typeof(string))] LONG_REMARKS, [Description("Contract Stop Short Remarks"), AdditionalData(correspondingType = typeof(string))] SHORT_REMARKS, [Description("Current Long Remarks"), AdditionalData(correspondingType = typeof(string))] CURRENT_LONG_REMARKS, [Description("Current Short Remarks"), AdditionalData(correspondingType = typeof(string))] CURRENT_SHORT_REMARKS, [Description("Customer Account ID"), AdditionalData(correspondingType = typeof(string))] CUSTOMER_ACCOUNT_ID, [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))] CUST_ID, [Description("Customer Route ID"), AdditionalData(correspondingType = typeof(string))] CUSTOMER_ROUTE_ID, [Description("Customer Stop ID"), AdditionalData(correspondingType = typeof(string))] CUSTOMER_STOP_ID, [Description("Driver ID"), AdditionalData(correspondingType = typeof(int?))] DRIVER_ID, [Description("ETA"), AdditionalData(correspondingType = typeof(DateTime?))] ETA, [Description("Fleet ID"), AdditionalData(correspondingType = typeof(int?))] FLEET_ID, [Description("Import PKID"), AdditionalData(correspondingType = typeof(int?))] IMPORT_PKID, [Description("Invoice Batch"), AdditionalData(correspondingType = typeof(int?))] INVOICE_BATCH, [Description("Invoice Number"), AdditionalData(correspondingType = typeof(decimal?))] INVOICE_NUMBER, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Latitude"), AdditionalData(correspondingType = typeof(decimal?))] LAT, [Description("Location Address"), AdditionalData(correspondingType = typeof(string))] ADDRESS, [Description("Location City"), AdditionalData(correspondingType = typeof(string))] CITY, [Description("Location Name"), AdditionalData(correspondingType = typeof(string))] NAME, [Description("Location Plus 4"), AdditionalData(correspondingType = typeof(string))] PLUS4, [Description("Location State"), AdditionalData(correspondingType = typeof(string))] STATE, [Description("Location Zip"), AdditionalData(correspondingType = typeof(string))] ZIP, [Description("Longitude"), AdditionalData(correspondingType = typeof(decimal?))] LON, [Description("Max Time"), AdditionalData(correspondingType = typeof(DateTime?))] STOP_TIME_MAX, [Description("Min Time"), AdditionalData(correspondingType = typeof(DateTime?))] STOP_TIME_MIN, [Description("Misc. Item 1 Quantity"), AdditionalData(correspondingType = typeof(decimal?))] MISC_QTY1, [Description("Misc. Item 1 Rate"), AdditionalData(correspondingType = typeof(decimal?))] MISC_CHARGE1, [Description("Misc. Item 1"), AdditionalData(correspondingType = typeof(int?))] MISC_ITEM1, [Description("Misc. Item 2 Quantity"), AdditionalData(correspondingType = typeof(decimal?))] MISC_QTY2, [Description("Misc. Item 2 Rate"), AdditionalData(correspondingType = typeof(decimal?))] MISC_CHARGE2, [Description("Misc. Item 2"), AdditionalData(correspondingType = typeof(int?))] MISC_ITEM2, [Description("Notes"), AdditionalData(correspondingType = typeof(string))] STOP_NOTES, [Description("Original Post Date"), AdditionalData(correspondingType = typeof(DateTime?))] ORIGINAL_POST_DATE, [Description("Override Detail"), AdditionalData(correspondingType = typeof(byte?))] OVERRIDE_DETAIL, [Description("Override GL Account"), AdditionalData(correspondingType = typeof(int?))] OVERRIDE_GL_ACCOUNT_ID, [Description("Parent Stop Name"), AdditionalData(correspondingType = typeof(int?))] PARENT_STOP, [Description("Parent Stop Status"), AdditionalData(correspondingType = typeof(bool?))] IS_PARENT, [Description("Pieces Rate"), AdditionalData(correspondingType = typeof(decimal?))] PIECES_CHARGE, [Description("Pieces"), AdditionalData(correspondingType = typeof(int?))] PIECES, [Description("POD"), AdditionalData(correspondingType = typeof(string))] POD, [Description("Post Date"), AdditionalData(correspondingType = typeof(DateTime))] POST_DATE, [Description("Preferred Time Override"), AdditionalData(correspondingType = typeof(DateTime?))] STOP_TIME_PREFERRED_OVERRIDE, [Description("Rate"), AdditionalData(correspondingType = typeof(decimal?))] RATE, [Description("Reference 1"), AdditionalData(correspondingType = typeof(string))] REFERENCE1, [Description("Reference 2"), AdditionalData(correspondingType = typeof(string))] REFERENCE2, [Description("Route Description"), AdditionalData(correspondingType = typeof(string))] DESCRIPTION, [Description("Route ID"), AdditionalData(correspondingType = typeof(string))] ROUTE_ID, [Description("Route Reference"), AdditionalData(correspondingType = typeof(string))] REFERENCE, [Description("Route Stop ID"), AdditionalData(correspondingType = typeof(int))] PKID, [Description("Secondary Lookup"), AdditionalData(correspondingType = typeof(string))] XMOBILE_SECONDARY_LOOKUP, [Description("Sequence"), AdditionalData(correspondingType = typeof(int?))] SEQUENCE, [Description("Settlement Override"), AdditionalData(correspondingType = typeof(bool))] OVERRIDE_COMMISSION, [Description("Settlement Status"), AdditionalData(correspondingType = typeof(int))] SETTLEMENT_STATUS, [Description("Settlement"), AdditionalData(correspondingType = typeof(decimal?))] SETTLEMENT, [Description("Stamp ID"), AdditionalData(correspondingType = typeof(decimal?))] STAMP_ID, [Description("Stop Class"), AdditionalData(correspondingType = typeof(byte?))] STOP_CLASS, [Description("Stop Type"), AdditionalData(correspondingType = typeof(byte?))] STOP_TYPE, [Description("Surcharge Item"), AdditionalData(correspondingType = typeof(int?))] ROUTE_SURCHARGE_ITEM, [Description("Surcharge Rate"), AdditionalData(correspondingType = typeof(decimal?))] ROUTE_SURCHARGE_PRICE, [Description("Updated By"), AdditionalData(correspondingType = typeof(string))] UPDATED_BY, [Description("Updated When"), AdditionalData(correspondingType = typeof(DateTime?))] UPDATED_WHEN, [Description("User Field 1"), AdditionalData(correspondingType = typeof(string))] USER_FIELD1, [Description("User Field 2"), AdditionalData(correspondingType = typeof(string))] USER_FIELD2, [Description("User Field 3"), AdditionalData(correspondingType = typeof(string))] USER_FIELD3, [Description("User Field 4"), AdditionalData(correspondingType = typeof(string))] USER_FIELD4, [Description("User Field 5"), AdditionalData(correspondingType = typeof(string))] USER_FIELD5, [Description("User Field 6"), AdditionalData(correspondingType = typeof(string))] USER_FIELD6, [Description("Validation Status"), AdditionalData(correspondingType = typeof(byte?))] VALIDATION, [Description("Weight Rate"), AdditionalData(correspondingType = typeof(decimal?))] WEIGHT_CHARGE, [Description("Weight"), AdditionalData(correspondingType = typeof(int?))] WEIGHT };
        /// <summary>
        /// All columns to search on from the Address table
        /// </summary>
        public enum FIND_ADDRESSES { [Description("Address"), AdditionalData(correspondingType = typeof(string))] ADDRESS, [Description("City"), AdditionalData(correspondingType = typeof(string))] CITY, [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))] CUSTOMER_ID, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Name"), AdditionalData(correspondingType = typeof(string))] NAME, [Description("Point ID"), AdditionalData(correspondingType = typeof(int))] POINT_ID, [Description("State"), AdditionalData(correspondingType = typeof(string))] STATE, [Description("Zip Code"), AdditionalData(correspondingType = typeof(string))] ZIP }
        /// <summary>
        /// All columns to search on from the Contract_Stop table
        /// </summary>      
        public enum FIND_CONTRACT_STOPS { [Description("Address"), AdditionalData(correspondingType = typeof(string))] ADDRESS, [Description("Billing Group"), AdditionalData(correspondingType = typeof(string))] BILLING_GROUP, [Description("Contract ID"), AdditionalData(correspondingType = typeof(int))] CONTRACT_ID, [Description("Contract Stop ID"), AdditionalData(correspondingType = typeof(int))] CONTRACT_STOP_ID, [Description("Created By"), AdditionalData(correspondingType = typeof(string))] CREATED_BY, [Description("Created When"), AdditionalData(correspondingType = typeof(DateTime?))] CREATED_WHEN, [Description("Customer ID"), AdditionalData(correspondingType = typeof(int))] CUSTOMER_ID, [Description("Group ID"), AdditionalData(correspondingType = typeof(int))] GROUP_ID, [Description("Labels"), AdditionalData(correspondingType = typeof(string))] LABELS, [Description("Name"), AdditionalData(correspondingType = typeof(string))] NAME, [Description("Reference 1"), AdditionalData(correspondingType = typeof(string))] REFERENCE_1, [Description("Route ID"), AdditionalData(correspondingType = typeof(string))] ROUTE_ID, [Description("State"), AdditionalData(correspondingType = typeof(string))] STATE, [Description("Updated When"), AdditionalData(correspondingType = typeof(DateTime?))] UPDATED_WHEN, [Description("Zip Code"), AdditionalData(correspondingType = typeof(string))] ZIP }
        /// <summary>
        /// All columns to search on from the Task View
        /// </summary>
        public enum FIND_TASKS { [Description("Action ID"), AdditionalData(correspondingType = typeof(decimal))] ACTION_ID, [Description("Assigned To"), AdditionalData(correspondingType = typeof(string))] ASSIGNED_TO, [Description("Completed By"), AdditionalData(correspondingType = typeof(string))] COMPLETED_BY, [Description("Completion Comments"), AdditionalData(correspondingType = typeof(string))] COMPLETION_COMMENTS, [Description("Completion Date"), AdditionalData(correspondingType = typeof(DateTime?))] COMPLETION_DATE, [Description("Created By"), AdditionalData(correspondingType = typeof(string))] CREATED_BY, [Description("Created When"), AdditionalData(correspondingType = typeof(DateTime?))] CREATED_WHEN, [Description("Description"), AdditionalData(correspondingType = typeof(string))] DESCRIPTION, [Description("Due Date"), AdditionalData(correspondingType = typeof(DateTime?))] DUE_DATE, [Description("Fleet ID"), AdditionalData(correspondingType = typeof(int?))] FLEET_ID, [Description("Fleet"), AdditionalData(correspondingType = typeof(string))] FLEET, [Description("Task Name"), AdditionalData(correspondingType = typeof(string))] TASK_NAME, [Description("Task Type Description"), AdditionalData(correspondingType = typeof(string))] TASK_TYPE_DESCRIPTION, [Description("To Do Comments"), AdditionalData(correspondingType = typeof(string))] TO_DO_COMMENTS };
        /// <summary>
        /// All operators
        /// </summary>
        public enum OPERATOR
        {
            /// <summary>
            /// NO_OPERATOR, EQUALS and NOT_EQUALS are the only members with displayForAll = true,
            /// and they set no displayFor list. Every column type is therefore marked for them,
            /// including bool columns, which appear in no displayFor list below. The values run
            /// from NO_OPERATOR = 0 to CONTAINS = 8.
            /// </summary>
            [Description(""), AdditionalData(displayForAll = true)]
            NO_OPERATOR,
            /// <summary>
            /// Marked for all types, so it is the one non-empty operator shared by bool, string,
            /// numeric and DateTime columns.
            /// </summary>
            [Description("Equals"), AdditionalData(displayForAll = true)]
            EQUALS,
            /// <summary>
            /// Marked for all types, like EQUALS.
            /// </summary>
            [Description("Does not equal"), AdditionalData(displayForAll = true)]
            NOT_EQUALS,
            /// <summary>
            /// The list covers decimal, int, short, byte and long, DateTime, and the nullable form
            /// of each: twelve types. string, bool and STRING_N are absent, so a string column such
            /// as AIRBILL does not match.
            /// </summary>
            [Description("Greater than"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(DateTime), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?), typeof(DateTime?) })]
            GREATER,
            /// <summary>
            /// Same twelve types as GREATER. Each attribute builds its own array, so a change to
            /// one comparison operator's list does not carry over to the other three.
            /// </summary>
            [Description("Greater than or equal to"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(DateTime), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?), typeof(DateTime?) })]
            GREATER_OR_EQUAL,
            /// <summary>
            /// Same twelve types as GREATER and GREATER_OR_EQUAL.
            /// </summary>
            [Description("Less than"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(DateTime), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?), typeof(DateTime?) })]
            LESS,
            /// <summary>
            /// Same twelve types as the other three comparison operators.
            /// </summary>
            [Description("Less than or equal to"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(DateTime), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?), typeof(DateTime?) })]
            LESS_OR_EQUAL,
            /// <summary>
            /// Covers string, STRING_N and the integer and decimal types with their nullable forms,
            /// but neither DateTime nor bool. A DateTime? column such as CREATED_WHEN matches the
            /// comparisons but not this. A decimal column such as ORDER_ID matches both this and
            /// the comparisons.
            /// </summary>
            [Description("Begins with"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(string), typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(STRING_N), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?) })]
            BEGINS_WITH,
            /// <summary>
            /// Carries the same twelve-type list as BEGINS_WITH, in its own array.
            /// </summary>
            [Description("Contains"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(string), typeof(decimal), typeof(int), typeof(short), typeof(byte), typeof(long), typeof(STRING_N), typeof(decimal?), typeof(int?), typeof(short?), typeof(byte?), typeof(long?) })]
            CONTAINS
        };
        /// <summary>
        /// All values to search for
        /// </summary>
        public enum VALUE
        {
            /// <summary>
            /// displayForAll is false and the displayFor array is empty, so no column type appears
            /// in this member's list. Values run from NO_VALUE = 0 to EMPTY = 11.
            /// </summary>
            [Description(""), AdditionalData(displayForAll = false, displayFor = new Type[] { })]
            NO_VALUE,
            /// <summary>
            /// Listed for DateTime and DateTime?, like the six date presets that follow, so date
            /// columns of either form match all seven.
            /// </summary>
            [Description("Current server time"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            CURRENT_SERVER_TIME,
            [Description("Today"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            TODAY,
            [Description("Tomorrow"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            TOMORROW,
            [Description("Yesterday"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            YESTERDAY,
            /// <summary>
            /// Value 5. Like the other date presets, it is listed only for DateTime and DateTime?,
            /// so numeric and string columns do not match it.
            /// </summary>
            [Description("Last Week"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            LAST_WEEK,
            [Description("Last Month"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            LAST_MONTH,
            [Description("Last Year"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime), typeof(DateTime?) })]
            LAST_YEAR,

            /// <summary>
            /// Listed for bool and bool?, the only values a plain bool column such as
            /// SCANNED_AT_PICKUP matches. TRUE is 8 and FALSE is 9.
            /// </summary>
            [Description("True"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(bool), typeof(bool?) })]
            TRUE,
            /// <summary>
            /// Carries the same two-type list as TRUE.
            /// </summary>
            [Description("False"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(bool), typeof(bool?) })]
            FALSE,

            /// <summary>
            /// Lists DateTime?, bool?, string, STRING_N, int?, decimal?, byte? and short?. Plain
            /// value types such as decimal ORDER_ID or bool IS_PARENT do not match, while
            /// INVOICE_NUMBER, a decimal?, does.
            /// </summary>
            [Description("NULL"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(DateTime?), typeof(bool?), typeof(string), typeof(STRING_N), typeof(int?), typeof(decimal?), typeof(byte?), typeof(short?) })]
            NULL,
            /// <summary>
            /// Listed only for string and STRING_N, so numeric, date and bool columns never match
            /// it. It is value 11, the last in the enum.
            /// </summary>
            [Description("EMPTY"), AdditionalData(displayForAll = false, displayFor = new Type[] { typeof(STRING_N), typeof(string) })]
            EMPTY
        }
        /// <summary>
        /// All options for building a query for a db.ExecuteQuery command
        /// </summary>
        public enum QUERY_BUILDER_OPTIONS { [Description("SELECT <<ColumnList>>")] SELECT, [Description("DISTINCT")] DISTINCT, [Description("FROM")] FROM, [Description("INNER JOIN <<TableName>> ON <<TableName>>.<<FieldName>> = <<TableName>>.<<FieldName>>")] INNER_JOIN, [Description("LEFT OUTER JOIN <<TableName>> ON <<TableName>>.<<FieldName>> = <<TableName>>.<<FieldName>>")] LEFT_JOIN, [Description("RIGHT OUTER JOIN <<TableName>> ON <<TableName>>.<<FieldName>> = <<TableName>>.<<FieldName>>")] RIGHT_JOIN, [Description("WHERE <<Conditions>>")] WHERE, [Description("BETWEEN")] BETWEEN, [Description("AND")] AND, [Description("OR")] OR, [Description("IS NULL")] NULL, [Description("IS NOT NULL")] NOT_NULL, [Description("LIKE")] LIKE, [Description("ORDER BY")] ORDER_BY, [Description("%")] WILD_CARD, [Description("=")] EQUALS, [Description(">")] GREATER_THAN, [Description(">=")] GREATER_THAN_OR_EQUAL, [Description("<")] LESS_THAN, [Description("<=")] LESS_THAN_OR_EQUAL, [Description("<>")] NOT_EQUAL, [Description("'")] QUOTE };
    }
}
