/*
 * Loads, searches, creates, updates and deletes order type records through stored procedures.
 * Every public method except the two id-filtering ones first validates its arguments and checks
 * the user's permissions before it touches the database. Full reads go through the id-list Get,
 * which sends the ids as a table-valued parameter, maps each row with FromDbRow and then reorders
 * the results to match the request; the paged search gets a page of ids first and passes them to
 * that same method. Create and Edit both build their parameters in GetParameters, and Edit adds
 * row-version parameters and checks output flags afterwards. A separate path returns bare order
 * type ids filtered against a comma-separated service type list, fetched by GetFromDb and filtered
 * by GetOrderTypes.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static LordeVan.MiddleTier.Enums.OrderTypeEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using static LordeVan.MiddleTier.Enums.AddressEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class OrderTypeService : IOrderTypeService
    {
        /// <summary>
        /// Database access used by every query in this class; it is assigned only in a constructor.
        /// </summary>
        private IdbUtility db;
        /// <summary>
        /// Used by GetFromDb when no rate chart id is given; its first table must hold OrderTypeID
        /// and ServiceTypeFilter columns.
        /// </summary>
        private const String SP_GET_ORDER_TYPES_BY_SERVICE_TYPE = "spWS_GetOrderTypeIdsWithServiceFilter";
        /// <summary>
        /// Used by GetFromDb when a rate chart id is given, with the same two columns expected as
        /// the service-type procedure.
        /// </summary>
        private const String SP_GET_ORDER_TYPES_FOR_TIME_WINDOWS = "spWS_GetOrderTypesForTimeWindows";
        /// <summary>
        /// Rows from this procedure go through FromDbRow, so they must carry every column that
        /// method reads by name.
        /// </summary>
        private const String SP_GET_ORDER_TYPE_FOR_CUSTOMER = "spWS_GetOrderTypeForCustomer";

        private const String SP_SELECT_BY_IDS = "spWS_SelectOrderTypesByIds";
        /// <summary>
        /// Returns one page of ID values and reports the full match count through a TotalCount
        /// output parameter.
        /// </summary>
        private const String SP_SELECT_IDS_BY_SEARCH = "spWS_SelectOrderTypeIdsBySearch";
        private const String SP_INSERT = "spWS_InsertOrderType";
        private const String SP_UPDATE = "spWS_UpdateOrderType";
        private const String SP_DELETE_BY_IDS = "spWS_DeleteOrderTypesByIds";

        /// <summary>
        /// Formatted with the requested id and thrown as a not-found error by Get, Remove and Edit.
        /// </summary>
        private const String ENTITY_DOES_NOT_EXIST_ERR_FMT = "No order type with ID '{0}' was found";
        /// <summary>
        /// Formatted with the order type id and passed to ValidateDataSync when Edit's update
        /// reports the stored row has changed.
        /// </summary>
        private const String ENTITY_OUT_OF_SYNC_ERR_FMT = "The order type with ID '{0}' has been modified by another user";

        public const String ORDER_TYPE_NOT_FOUND_FMT  = "The Order Type {0} was not found.";

        /// <summary>
        /// Holds only an id and its raw comma-separated filter text, which is all that the
        /// id-filtering path in GetOrderTypes needs.
        /// </summary>
        private class SimpleOrderType
        {
            public int orderTypeId { get; set; }
            public string serviceTypeFilter { get; set; }
            public SimpleOrderType(int typeId, string serviceFilter)
             {
                orderTypeId = typeId;
                serviceTypeFilter = serviceFilter;
            }
        }

        /// <summary>
        /// Builds a database utility from BusinessLogicHelperMethods.GetConnectionString; the other
        /// constructor lets a caller supply any IdbUtility instead.
        /// </summary>
        public OrderTypeService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public OrderTypeService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Wraps the id in a one-element list for the list overload, so a missing id throws
        /// EntityDoesNotExistException instead of returning null. The list overload repeats the
        /// null and permission checks.
        /// </summary>
        public OrderType Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadOrderTypes(user);

            var orderTypes = Get(new List<int> { id }, user, ORDER_TYPE_SEARCH_COLUMN.ID);

            if (orderTypes.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return orderTypes[0];
        }

        /// <summary>
        /// Returns the loaded order types in the order the ids were requested, not the order the
        /// database returns them. Ids with no row are dropped silently, and each id appears at most
        /// once. Example: ids [5, 3, 5, 9] with rows for 3 and 5 gives [5, 3]; the second 5 is
        /// skipped because it was removed after use, and 9 has no row.
        /// </summary>
        public OrderTypes Get(List<int> ids, User user,
            ORDER_TYPE_SEARCH_COLUMN? sortColumn = ORDER_TYPE_SEARCH_COLUMN.ID,
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            UserAccessChecks.UserCanReadOrderTypes(user);

            OrderTypes orderTypes = new OrderTypes();

            // An empty id list returns an empty collection without calling the database.
            if (ids.Count > 0)
            {
                var parameters = new List<SqlParameter>();

                // Turns the ids into a one-column table named ID so they can be sent as a single
                // Structured parameter.
                var table = ids.ListToDataTable("ID");

                parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, table));

                var result = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();

                // Keyed by id for lookup while reordering; if a later row has the same id, it
                // replaces the earlier one.
                var loaded = new Dictionary<int, OrderType>();

                foreach (DataRow row in result.Rows)
                {
                    var loadedOrderType = FromDbRow(row);
                    loaded[loadedOrderType.id] = loadedOrderType;
                }

                // Walks the caller's ids rather than the result rows, which is what makes the
                // output follow the requested order.
                foreach (int id in ids)
                {
                    OrderType ordered;
                    if (loaded.TryGetValue(id, out ordered))
                    {
                        orderTypes.Add(ordered);
                        // Removing the entry after use means a repeated id in the request finds
                        // nothing the second time.
                        loaded.Remove(id);
                    }
                }
            }

            return orderTypes;
        }

        /// <summary>
        /// Works in two round trips. The search procedure returns one page of ids and a total
        /// count, and the list Get then loads the full rows for those ids in page order. If a row
        /// is deleted between the two calls, the page can hold fewer items than expected while
        /// totalCount is unchanged.
        /// </summary>
        public PaginatedOrderTypes Get(User user, int pageNum = 0, int pageSize = 0,
            ORDER_TYPE_SEARCH_COLUMN? sortColumn = ORDER_TYPE_SEARCH_COLUMN.ID,
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING,
            ORDER_TYPE_SEARCH_COLUMN? searchColumn = ORDER_TYPE_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadOrderTypes(user);

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // The explicit cast of the nullable sortDirection throws InvalidOperationException if
            // a caller passes null.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // An output parameter; its value can be read only after FetchSP has run.
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParam);

            List<int> orderTypeIds = new List<int>();

            var result = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();

            foreach (DataRow row in result.Rows)
            {
                orderTypeIds.Add(row.GetFromDB<int>("ID").Value);
            }

            // A DBNull output becomes a total of 0.
            int totalCount = (totalCountParam.Value is DBNull) ? 0 : (int)totalCountParam.Value;

            // The page's ids go back through the list overload, which keeps the order the search
            // procedure chose.
            OrderTypes orderTypes = Get(orderTypeIds, user, sortColumn, sortDirection);

            return new PaginatedOrderTypes
            {
                orderTypes = orderTypes,
                totalCount = totalCount,
            };
        }

        /// <summary>
        /// Checks arguments, then permission, then the object's own validation, and inserts through
        /// SP_INSERT. It returns the id already on the passed object; nothing in this method reads
        /// an id back from the database.
        /// </summary>
        public int Create(OrderType orderType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(orderType, "orderType");

            UserAccessChecks.UserCanCreateOrderTypes(user);

            // Runs after the permission check, so a user without create rights gets the access
            // error before any validation error.
            ValidationUtility.ValidateObject(orderType);

            var parameters = GetParameters(orderType, user);

            db.FetchSP(SP_INSERT, parameters);

            return orderType.id;
        }

        /// <summary>
        /// Updates with a row-version concurrency check. The procedure reports through two output
        /// flags whether the record exists and whether its version still matches.
        /// skipRowVersionCheck both relaxes the local rowVersion requirement and is sent to the
        /// procedure as a flag.
        /// </summary>
        public void Edit(OrderType orderType, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(orderType, "orderType");

            UserAccessChecks.UserCanUpdateOrderTypes(user);

            ValidationUtility.ValidateObject(orderType);
            // rowVersion is required only when the concurrency check is on; it normally comes from
            // a record loaded through FromDbRow.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(orderType.rowVersion, "rowVersion");

            var parameters = GetParameters(orderType, user);

            // These are added after GetParameters, so only the update call carries the row-version
            // inputs and the two outputs.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, orderType.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked first, so a deleted record reports not found rather than out of
            // sync.
            recordExists.ValidateSpResult(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, orderType.id));
            recordInSync.ValidateDataSync(String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, orderType.id));
        }

        /// <summary>
        /// Deletes one id through the list overload and throws EntityDoesNotExistException when the
        /// reported count is 0, so a successful call returns the procedure's count.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanDeleteOrderTypes(user);

            int count = Remove(new List<int>() { id }, user);

            if (count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return count;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            UserAccessChecks.UserCanDeleteOrderTypes(user);

            if (ids.Count > 0)
            {
                var parameters = new List<SqlParameter>();

                var table = ids.ListToDataTable("ID");

                parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, table));

                SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
                parameters.Add(rowCount);

                db.FetchSP(
                    SP_DELETE_BY_IDS,
                    parameters).GetFirstTable();

                // Read after the call; the cast expects the procedure to have set an integer in
                // @RowCount.
                return (int)rowCount.Value;
            }

            return 0;
        }

        /// <summary>
        /// This method consolidates GetOrderTypesByServiceTypeId & GetOrderTypesForTimeWindows
        /// They both share the goal of getting pretty much the same set of order types but the algorithms differ to get the order type ids
        /// </summary>
        private List<int> GetOrderTypes(List<SimpleOrderType> orderTypeList, int? serviceTypeId)
        {
            // Stays null unless at least one id is added, so both public id-filtering methods
            // return null, not an empty list, when the input is missing or nothing matches.
            List<int> result = null;

            if (orderTypeList != null && orderTypeList.Count > 0)
            {
                foreach (SimpleOrderType orderType in orderTypeList)
                {
                    // A null serviceTypeId means no filtering: every fetched id is returned,
                    // including those with an empty filter.
                    if (serviceTypeId != null)
                    {
                        // When filtering, an order type with an empty or null filter string never
                        // matches any service type.
                        if (!String.IsNullOrEmpty(orderType.serviceTypeFilter))
                        {
                            // Splits on commas without trimming, and a piece must equal the id's
                            // text exactly. Example: filter "1,4,12" matches id 4, and id 1 does
                            // not match the "12" piece. Filter "1, 4" does not match 4, because
                            // the second piece is " 4".
                            var splits = orderType.serviceTypeFilter.Split(new char[] { ',' });
                            if (splits.Length > 0)
                            {
                                bool contains = Array.Exists(splits, x => x == serviceTypeId.ToString());
                                if (contains)
                                {
                                    if (result == null) result = new List<int>();
                                    result.Add(orderType.orderTypeId);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (result == null) result = new List<int>();
                        result.Add(orderType.orderTypeId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a collection of OrderTypeID's filtered by service type (based on supplied serviceTypeId)
        /// </summary>
        /// <param name="serviceTypeId">An Optional parameter - Used for filtering the results</param>
        /// <returns>A List of OrderTypeIds</returns>
        public List<int> GetOrderTypesByServiceTypeId(int? serviceTypeId, Boolean isInet = false)
        {
            // Passing no rate chart id makes GetFromDb use the service-type procedure. The result
            // can be null, as set out in GetOrderTypes.
            var list = GetFromDb(null, isInet);
            return GetOrderTypes(list, serviceTypeId);
        }

        /// <summary>
        /// Returns a collection of OrderTypeID's filtered by service type (based on supplied serviceTypeId)
        /// </summary>
        /// <param name="serviceTypeId">An Optional parameter - Used for filtering the results</param>
        /// <returns>A List of OrderTypeIds</returns>
        public List<int> GetOrderTypesForTimeWindows(int? serviceTypeId, int baseRateChartId, Boolean isInet = false)
        {
            // Supplying a rate chart id makes GetFromDb use the time-window procedure; the service
            // type filtering afterwards is the same as in GetOrderTypesByServiceTypeId.
            var list = GetFromDb(baseRateChartId, isInet);
            return GetOrderTypes(list, serviceTypeId);
        }

        /// <summary>
        /// Requires both the inet-user creation permission and the order type read permission.
        /// Returns every row the customer procedure gives, mapped with FromDbRow and kept in
        /// database order, with no reordering or de-duplication.
        /// </summary>
        public OrderTypes GetOrderTypeByCustomerId(int customerId, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(customerId, "customerId");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanCreateInetUsers(user);
            UserAccessChecks.UserCanReadOrderTypes(user);

            // Get order types
            OrderTypes dispatchOrderTypes = new OrderTypes();

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@customerId", SqlDbType.Int, customerId));

            // The using block disposes the result table once its rows have been mapped into
            // OrderType objects.
            using (var resultTable = db.FetchSP(SP_GET_ORDER_TYPE_FOR_CUSTOMER, parameters).GetFirstTable())
            {
                foreach (DataRow row in resultTable.Rows)
                {
                    dispatchOrderTypes.Add(FromDbRow(row));
                }
            }

            return dispatchOrderTypes;
        }

        /// <summary>
        /// Chooses the procedure by whether baseRateChartId is given and reads only the first
        /// table. It returns null when that table has no rows. This path uses the Parameter
        /// overload of FetchSP, not the SqlParameter overload used elsewhere.
        /// </summary>
        private List<SimpleOrderType> GetFromDb(int? baseRateChartId = null, Boolean isInet = false)
        {
            System.Data.DataSet set;
            List<SimpleOrderType> returnValue = null;

            if (baseRateChartId == null)
            {
                set = db.FetchSP(SP_GET_ORDER_TYPES_BY_SERVICE_TYPE, new List<LordeVan.Utilities.General.Parameter> {
                new LordeVan.Utilities.General.Parameter("@isInet", SqlDbType.Bit, isInet)});
            }
            else
            {
                set = db.FetchSP(SP_GET_ORDER_TYPES_FOR_TIME_WINDOWS,  new List<LordeVan.Utilities.General.Parameter> {
                new LordeVan.Utilities.General.Parameter("@rateChartId", SqlDbType.Int, baseRateChartId.Value),
                new LordeVan.Utilities.General.Parameter("@isInet", SqlDbType.Bit, isInet)});
            }

            // The DataSet is disposed once its rows have been copied into SimpleOrderType objects,
            // so nothing returned depends on it.
            using (set)
            {
                if (set.Tables[0].Rows != null && set.Tables[0].Rows.Count > 0)
                {
                    returnValue = new List<SimpleOrderType>();
                    foreach (System.Data.DataRow row in set.Tables[0].Rows)
                    {
                        // A DBNull filter becomes an empty string through ToString, which
                        // GetOrderTypes treats as matching no service type. OrderTypeID is cast
                        // directly, so that column must not be null.
                        var item = new SimpleOrderType((int)row["OrderTypeID"], row["ServiceTypeFilter"].ToString()); 
                        returnValue.Add(item);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Maps one result row to an OrderType by reading columns by name. Fields read with .Value
        /// need a non-null column. Fields assigned without .Value keep the nullable result of
        /// GetFromDB, so a null column gives a null field. Whole-number codes become enums through
        /// GetByIndex, and a few calls also pass a fallback enum value.
        /// </summary>
        private OrderType FromDbRow(DataRow row)
        {
            var orderType = new OrderType();

            orderType.id = (int)row["OrderTypeID"];
            orderType.businessLine = row.GetFromDB<int>("BusinessLineID").GetByIndex<BUSINESS_LINE>();
            orderType.description = row.GetFromDB("Description");
            orderType.depotId = row.GetFromDB<int>("ThroughDepot");
            orderType.zoneSet = row.GetFromDB<byte>("ZoneSet");
            orderType.pickupWithin = row.GetFromDB<DateTime>("PickupWithin");
            orderType.deliverWithin = row.GetFromDB<DateTime>("DeliverWithin");
            orderType.addDeliveryTime = row.GetFromDB<int>("AddDeliveryTime");
            orderType.addDeliveryMiles = row.GetFromDB<double>("AddDeliveryMiles");
            // The nullable byte is widened to int? so GetByIndex can be called on it; there is no
            // .Value here, so a null column passes straight through.
            orderType.deliverDay = ((int?)row.GetFromDB<byte>("DeliverDay")).GetByIndex<DELIVER_OPTION>();
            orderType.fleetId = row.GetFromDB<int>("FleetID");
            orderType.autoPrintDispatchTicket = row.GetFromDB<Boolean>("PrintDispatchTicket").Value;
            orderType.dispatchTicketId = row.GetFromDB<byte>("DispatchTicketID");
            orderType.autoDispatchAsOrder = row.GetFromDB<Boolean>("AIDispatch").Value;
            orderType.dispatchWarning = row.GetFromDB<DateTime>("DispatchWarning");
            orderType.pickupWarning = row.GetFromDB<DateTime>("PickupWarning").Value;
            orderType.deliveryWarning = row.GetFromDB<DateTime>("DeliveryWarning").Value;
            orderType.isXInternetServiceEnabled = row.GetFromDB<Boolean>("InetOrders").Value;
            orderType.createdBy = row.GetFromDB("CreatedBy");
            orderType.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            orderType.updatedBy = row.GetFromDB("UpdatedBy");
            orderType.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            orderType.driverSplit = row.GetFromDB<decimal>("DriverSplit").Value;
            orderType.requireDeliveryBeforeInvoice = row.GetFromDB<Boolean>("RequireDeliveryBeforeInvoice").Value;
            orderType.addPickupTime = row.GetFromDB<int>("AddPickupTime");
            orderType.addPickupMiles = row.GetFromDB<double>("AddPickupMiles");
            orderType.addPickupPer = row.GetFromDB<double>("AddPickupPer");
            orderType.addDeliveryPer = row.GetFromDB<double>("AddDeliveryPer");
            // Unlike DeliverDay, this takes .Value first, so a null column fails here;
            // SEND_TO_DRIVER.PROMPT is passed as GetByIndex's second argument.
            orderType.sendToDriver = ((int?)row.GetFromDB<byte>("SendToDriver").Value).GetByIndex<SEND_TO_DRIVER>(SEND_TO_DRIVER.PROMPT);
            orderType.sendPod = row.GetFromDB<byte>("SendPOD").Value;
            orderType.requireVerificationBeforeInvoice = row.GetFromDB<Boolean>("RequireVerificationBeforeInvoice").Value;
            orderType.serviceTypeFilter = row.GetFromDB("ServiceTypeFilter");
            orderType.sortOrder = row.GetFromDB<int>("SortOrder");
            orderType.distanceLimit = row.GetFromDB<double>("DistanceLimit");
            orderType.autoAssignPickupRuleId = row.GetFromDB<int>("AutoAssignPickupRuleID");
            orderType.autoAssignDeliverRuleId = row.GetFromDB<int>("AutoAssignDeliverRuleID");
            orderType.dispatcherCanUseOnHolidays = row.GetFromDB<Boolean>("ServiceHolidays").Value;
            orderType.inetCanUseOnHolidays = row.GetFromDB<Boolean>("InetServiceHolidays").Value;
            orderType.isTaxExempt = row.GetFromDB<Boolean>("TaxExempt").Value;
            // Only a stored value of exactly 1 reads as true; 0, 2 or any other value reads as
            // false.
            orderType.usesTimeWindowsContinuation = row.GetFromDB<byte>("ContinuationOrderTimeWindowType").Value == 1;
            orderType.dispatchWarningMinutes = row.GetFromDB<int>("DispatchWarningMinutes");
            orderType.areTimeWindowsIgnored = row.GetFromDB<Boolean>("WebServiceIgnoreTimeWindows").Value;
            orderType.addressRestriction = ((int?)row.GetFromDB<byte>("AddressRestriction").Value).GetByIndex<ADDRESS_RESTRICTIONS>(ADDRESS_RESTRICTIONS.NONE);
            orderType.autoConfirm = row.GetFromDB<Boolean>("AutoConfirm");
            orderType.glAccountId = row.GetFromDB<int>("GLAccount_ID");
            orderType.isActive = row.GetFromDB<Boolean>("IsActive").Value;
            orderType.twAdjRateZone = row.GetFromDB<byte>("TWAdjRateZone");
            orderType.updateTimeWindows = ((int?)row.GetFromDB<byte>("UpdateTimeWindows")).GetByIndex<UPDATE_TIME_WINDOWS>();
            orderType.recurringOrderDriverWarning = ((int?)row.GetFromDB<byte>("RecurringOrderDriverWarning").Value).GetByIndex<RECURRING_ORDER_CONF_WARNING>(RECURRING_ORDER_CONF_WARNING.NEVER);
            orderType.printerLookupString = row.GetFromDB("PrinterLookupString");
            orderType.customProcedureId = row.GetFromDB<int>("CustomProcedureId");
            orderType.autoPrintDispatchTicketCloud = row.GetFromDB<Boolean>("PrintDispatchTicketCloud").Value;
            orderType.isPickupWithinRestricted = row.GetFromDB<Boolean>("UsePickupWithin2").Value;
            orderType.pickupWithinRestrictionTime = row.GetFromDB<DateTime>("PickupWithin2");
            // Defaults to null; Edit sends this value back as @RowVersion for its concurrency
            // check.
            orderType.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            orderType.serviceDays = new ServiceDays();
            orderType.inetServiceDays = new ServiceDays();

            // Column suffixes 1 to 7 map to DayOfWeek by subtracting one, so 1 is Sunday (0) and 7
            // is Saturday (6); GetParameters uses the same numbering.
            for (int i = 1; i < 8; i++)
            {
                ServiceDay day = new ServiceDay();
                day.isEnabled = row.GetFromDB<Boolean>($"ServiceDay{i}").Value;
                day.dayOfWeek = (DayOfWeek)(i - 1);
                day.fromTime = row.GetFromDB<DateTime>($"From{i}");
                day.toTime = row.GetFromDB<DateTime>($"To{i}");
                orderType.serviceDays.Add(day);

                // A new ServiceDay instance is created for the inet schedule, so the two lists
                // share no objects.
                day = new ServiceDay();
                day.isEnabled = row.GetFromDB<Boolean>($"InetServiceDay{i}").Value;
                day.dayOfWeek = (DayOfWeek)(i - 1);
                day.fromTime = row.GetFromDB<DateTime>($"InetFrom{i}");
                day.toTime = row.GetFromDB<DateTime>($"InetTo{i}");

                orderType.inetServiceDays.Add(day);
            }

            return orderType;
        }

        /// <summary>
        /// Builds the parameter list shared by the insert and update procedures; names must match
        /// both procedures. Service days are found by DayOfWeek, so list order does not matter. A
        /// missing day, or a null list, is sent as disabled with null times. If a day appears
        /// twice, Find uses the first one.
        /// </summary>
        private List<SqlParameter> GetParameters(OrderType orderType, User user)
        {
            var parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderTypeID", SqlDbType.Int, orderType.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@BusinessLineID", SqlDbType.Int, orderType.businessLine));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, orderType.description, 53));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ThroughDepot", SqlDbType.Int, orderType.depotId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ZoneSet", SqlDbType.TinyInt, orderType.zoneSet));

            // The null-conditional lookup lets an order type without a schedule be saved; each
            // day's three parameters then become false, null and null.
            var serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Sunday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay1", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From1", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To1", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Monday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay2", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From2", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To2", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Tuesday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay3", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From3", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To3", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Wednesday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay4", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From4", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To4", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Thursday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay5", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From5", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To5", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Friday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay6", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From6", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To6", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.serviceDays?.Find(x => x.dayOfWeek == DayOfWeek.Saturday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceDay7", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@From7", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@To7", SqlDbType.DateTime, serviceDay?.toTime));

            // Time limits and warnings are sent as DateTime values, matching the DateTime reads in
            // FromDbRow.
            parameters.Add(SqlParameterHelper.createSqlParameter("@PickupWithin", SqlDbType.DateTime, orderType.pickupWithin));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeliverWithin", SqlDbType.DateTime, orderType.deliverWithin));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddDeliveryTime", SqlDbType.Int, orderType.addDeliveryTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddDeliveryMiles", SqlDbType.Float, orderType.addDeliveryMiles, 8));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeliverDay", SqlDbType.TinyInt, orderType.deliverDay));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FleetID", SqlDbType.Int, orderType.fleetId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrintDispatchTicket", SqlDbType.Bit, orderType.autoPrintDispatchTicket));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchTicketID", SqlDbType.TinyInt, orderType.dispatchTicketId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AIDispatch", SqlDbType.Bit, orderType.autoDispatchAsOrder));

            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchWarning", SqlDbType.DateTime, orderType.dispatchWarning));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PickupWarning", SqlDbType.DateTime, orderType.pickupWarning));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeliveryWarning", SqlDbType.DateTime, orderType.deliveryWarning));

            parameters.Add(SqlParameterHelper.createSqlParameter("@InetOrders", SqlDbType.Bit, orderType.isXInternetServiceEnabled));

            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverSplit", SqlDbType.Money, orderType.driverSplit));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RequireDeliveryBeforeInvoice", SqlDbType.Bit, orderType.requireDeliveryBeforeInvoice));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddPickupTime", SqlDbType.Int, orderType.addPickupTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddPickupMiles", SqlDbType.Float, orderType.addPickupMiles, 8));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddPickupPer", SqlDbType.Float, orderType.addPickupPer, 8));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddDeliveryPer", SqlDbType.Float, orderType.addDeliveryPer, 8));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SendToDriver", SqlDbType.TinyInt, orderType.sendToDriver));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SendPOD", SqlDbType.TinyInt, orderType.sendPod));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RequireVerificationBeforeInvoice", SqlDbType.Bit, orderType.requireVerificationBeforeInvoice));

            // Sent with int.MaxValue size; this is the comma-separated list that GetOrderTypes
            // splits when filtering ids.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceTypeFilter", SqlDbType.VarChar, orderType.serviceTypeFilter, int.MaxValue));

            // The inet schedule uses the same Sunday-to-Saturday numbering and the same defaults
            // for missing days as the dispatcher schedule above.
            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Sunday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay1", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom1", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo1", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Monday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay2", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom2", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo2", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Tuesday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay3", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom3", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo3", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Wednesday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay4", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom4", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo4", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Thursday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay5", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom5", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo5", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Friday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay6", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom6", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo6", SqlDbType.DateTime, serviceDay?.toTime));

            serviceDay = orderType.inetServiceDays?.Find(x => x.dayOfWeek == DayOfWeek.Saturday);
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceDay7", SqlDbType.Bit, (serviceDay != null && serviceDay.isEnabled)));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetFrom7", SqlDbType.DateTime, serviceDay?.fromTime));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetTo7", SqlDbType.DateTime, serviceDay?.toTime));

            parameters.Add(SqlParameterHelper.createSqlParameter("@SortOrder", SqlDbType.Int, orderType.sortOrder));

            parameters.Add(SqlParameterHelper.createSqlParameter("@DistanceLimit", SqlDbType.Float, orderType.distanceLimit, 8));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoAssignPickupRuleID", SqlDbType.Int, orderType.autoAssignPickupRuleId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoAssignDeliverRuleID", SqlDbType.Int, orderType.autoAssignDeliverRuleId));

            parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceHolidays", SqlDbType.Bit, orderType.dispatcherCanUseOnHolidays));
            parameters.Add(SqlParameterHelper.createSqlParameter("@InetServiceHolidays", SqlDbType.Bit, orderType.inetCanUseOnHolidays));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TaxExempt", SqlDbType.Bit, orderType.isTaxExempt));
            // A boolean goes into a TinyInt parameter; on reading, FromDbRow treats only 1 as
            // true.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ContinuationOrderTimeWindowType", SqlDbType.TinyInt, orderType.usesTimeWindowsContinuation));

            parameters.Add(SqlParameterHelper.createSqlParameter("@DispatchWarningMinutes", SqlDbType.Int, orderType.dispatchWarningMinutes));
            parameters.Add(SqlParameterHelper.createSqlParameter("@WebServiceIgnoreTimeWindows", SqlDbType.Bit, orderType.areTimeWindowsIgnored));

            parameters.Add(SqlParameterHelper.createSqlParameter("@AddressRestriction", SqlDbType.TinyInt, orderType.addressRestriction));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoConfirm", SqlDbType.Bit, orderType.autoConfirm));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GLAccount_ID", SqlDbType.Int, orderType.glAccountId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, orderType.isActive));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TWAdjRateZone", SqlDbType.TinyInt, orderType.twAdjRateZone));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdateTimeWindows", SqlDbType.TinyInt, orderType.updateTimeWindows));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RecurringOrderDriverWarning", SqlDbType.TinyInt, orderType.recurringOrderDriverWarning));

            parameters.Add(SqlParameterHelper.createSqlParameter("@CustomProcedureID", SqlDbType.Int, orderType.customProcedureId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrinterLookupString", SqlDbType.VarChar, orderType.printerLookupString, 150));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PrintDispatchTicketCloud", SqlDbType.Bit, orderType.autoPrintDispatchTicketCloud));

            parameters.Add(SqlParameterHelper.createSqlParameter("@UsePickupWithin2", SqlDbType.Bit, orderType.isPickupWithinRestricted));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PickupWithin2", SqlDbType.DateTime, orderType.pickupWithinRestrictionTime));

            // The only value taken from the user rather than from orderType; it identifies who
            // made the insert or update, limited to 50 characters.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
