/*
 * Serves a dispatch board by checking the caller's access, turning filters, paging and sorting
 * into SQL parameters for stored procedures, and mapping each returned row onto order, driver or
 * stop objects. Counts are taken from the first returned row. Order and driver listings return an
 * empty paginated result without querying when no fleet scope (or, for orders, driver id) is
 * given. A driver's stop list comes from GetDriverOrderSequence, which GetDrivers also calls once
 * per listed driver to fill its stop counts. Resequencing, either automatic by time window or from
 * a caller's new order, goes through ValidatePickupBeforeDelivery, renumbers stops from 1, and is
 * written back one stop at a time by UpdateActiveOrderSequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;

using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;

namespace LordeVan.MiddleTier.NextstopServices {
  /// <summary>
  /// An implementation of the <see cref="IDispatchService"/> interface.
  /// <see cref="IDispatchService"/> for more info on implemented methods.
  /// </summary>
  public class DispatchService : IDispatchService {
    #region --SQL Stored Procedures--
    /// <summary>
    /// GetOrders picks between this procedure and the next one using its futureOrders flag.
    /// </summary>
    private const string SP_SELECT_UNCOMPLETED_ORDERS = "spWS_GetUncompletedOrders";
    private const string SP_SELECT_FUTURE_ORDERS = "spWS_GetFutureOrders";
    private const string SP_SELECT_DRIVERS = "spWS_GetDispatchDrivers";
    /// <summary>
    /// The read procedure below feeds every sequencing operation, and the update procedure after it
    /// is called once per stop when a sequence is saved.
    /// </summary>
    private const string SP_GET_ACTIVE_ORDER_SEQUENCE = "spWS_GetActiveOrdersSequencing";
    private const string SP_UPDATE_ACTIVE_ORDER_SEQUENCE = "spWS_UpdateActiveOrdersSequencing";
    #endregion

    #region --Sequencing Error Templates
    /// <summary>
    /// Format arguments are the request's stop count first, then the driver's current stop count,
    /// as passed in UpdateDriverOrderSequence.
    /// </summary>
    public const string SEQUENCE_REQUEST_DOES_NOT_MATCH_ERR_FMT = "The number of stops being sequenced must be equal to the driver's current stop. Request contained {0} stops but driver currently has {1} stops.";
    /// <summary>
    /// {0} receives a comma-separated list of INVALID_PAIR_FMT entries, one for each requested stop
    /// whose id and type match no stop on the driver's current sequence.
    /// </summary>
    public const string INVALID_SEQUENCE_REQUEST_ERR_FMT = "Invalid entries in sequence update request. The following order stops were not found on current driver's sequence: {0}";
    /// <summary>
    /// Filled with a stop's order id and its ORDER_STOP_TYPE value, so a pickup stop renders in the
    /// form (id, PICKUP).
    /// </summary>
    public const string INVALID_PAIR_FMT = "({0}, {1})";
    /// <summary>
    /// {0} receives the comma-separated order ids whose delivery stop comes before its pickup; the
    /// message is raised only when correction is not requested.
    /// </summary>
    public const string PICKUP_MUST_BE_BEFORE_DELIVERY = "Pickups must occur before associated deliveries. The following orders have incorrect sequencing: {0}";

    #endregion

    /// <summary>
    /// Database connection that queries will be executed against.
    /// </summary>
    private IdbUtility db;

    /// <summary>
    /// Instantiates a new DispatchService that executes queries against the database.
    /// </summary>
    public DispatchService() {
      // Builds a concrete dbUtility from the business-logic connection string; the other
      // constructor lets any IdbUtility be supplied instead.
      this.db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
    }


    /// <summary>
    /// Instantiates a new DispatchService.
    /// </summary>
    /// <param name="dbUtil"> Implementation of <see cref="IdbUtility"/> interface that contains method to query database.</param>
    public DispatchService(IdbUtility dbUtil) {
      // The supplied utility is stored as given, and every query in this class runs through it.
      this.db = dbUtil;
    }

    /// <summary>
    /// <see cref="IDispatchService#GetOrders()"/> for more info.
    /// </summary>
    public PaginatedDispatchOrders GetOrders(
      User user,
      List<int> fleetIds = null,
      List<int> driverFleetIds = null,
      DispatchEnums.ORDER_ASSIGNMENT_FILTER assigned = DispatchEnums.ORDER_ASSIGNMENT_FILTER.BOTH,
      int? driverId = null,
      string phone = null,
      bool getOsd = false,
      bool getUserData = false,
      DispatchEnums.DISPLAY_TIMEZONE timeZoneType = DispatchEnums.DISPLAY_TIMEZONE.SERVER_TZ,
      bool isUtc = false,
      bool futureOrders = false,
      List<DispatchEnums.ORDER_COLUMNS> searchColumns = null,
      DispatchEnums.ORDER_COLUMNS sortColumn = DispatchEnums.ORDER_COLUMNS.DRIVER_LAST_NAME,
      SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
      string searchText = "",
      int pageNum = 0, 
      int pageSize = 0) {

      // Validation of parameters.
      ValidationUtility.ValidateArgumentNonNull(user, "user");
      ValidationUtility.ValidateArgumentNonNull(assigned, "assigned");

      // Permission checks
      UserAccessChecks.UserCanAccessVisualDispatch(user);
      // All access checks run before the empty-scope early return, so they apply even when no
      // query is made.
      UserAccessChecks.UserCanAccessOnDemandDispatchBoard(user);
      UserAccessChecks.UserCanAccessFleets(fleetIds, user);
      UserAccessChecks.UserCanAccessFleets(driverFleetIds, user);

      // Determine encompassing zip code
      string displayZipCode;

      // Without fleet ids, driver fleet ids or a driver id the procedure has nothing to scope by,
      // so an empty PaginatedDispatchOrders comes back and the database is not queried.
      if(fleetIds.IsNullOrEmpty() && driverFleetIds.IsNullOrEmpty() && driverId == null) {
        //Need an idea of which fleets the user is assigned to before querying for orders.
        //If fleetIds, driverFleetIds and driverId are all missing, the query will be skipped
        return new PaginatedDispatchOrders();
      } else {

        // Build Parameters
        List<SqlParameter> parameters = new List<SqlParameter>();
        // Both fleet lists become single-column "ID" tables sent as Structured (table-valued)
        // parameters; either list may be null or empty when the other list or driverId supplies
        // the scope.
        var fleetIDsTable = DataTableUtility.ListToDataTable<int>(fleetIds, "ID");
        var driverFleetIDsTable = DataTableUtility.ListToDataTable<int>(driverFleetIds, "ID");
        parameters.Add(SqlParameterHelper.createSqlParameter("@Fleets", SqlDbType.Structured, fleetIDsTable));
        parameters.Add(SqlParameterHelper.createSqlParameter("@DriverFleets", SqlDbType.Structured, driverFleetIDsTable));
        // The assignment filter goes to both procedures, so it is added before the
        // current-orders-only block.
        parameters.Add(SqlParameterHelper.createSqlParameter("@AssignmentFilter", SqlDbType.Int, assigned));
        // The future-orders procedure therefore receives only fleets, assignment filter, search,
        // paging and sort parameters.
        if (!futureOrders) {
          // These params aren't used in GetFutureOrders, so only add them if looking for current orders
          parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
          parameters.Add(SqlParameterHelper.createSqlParameter("@PhoneNumber", SqlDbType.VarChar, phone, 20));
          parameters.Add(SqlParameterHelper.createSqlParameter("@GetOSD", SqlDbType.Bit, getOsd));
          parameters.Add(SqlParameterHelper.createSqlParameter("@TimeZoneType", SqlDbType.Int, timeZoneType));
          parameters.Add(SqlParameterHelper.createSqlParameter("@UTC", SqlDbType.Bit, isUtc));
          parameters.Add(SqlParameterHelper.createSqlParameter("@GetUserData", SqlDbType.Bit, getUserData));
        }
        // Search columns are sent by enum name (for example DRIVER_LAST_NAME) in a one-column
        // table; a null list stays null and is handed to ListToDataTable as is.
        List<string> colListStrings = searchColumns == null ? null : searchColumns.Select(x => x.ToString()).ToList();
        var searchColsTable = DataTableUtility.ListToDataTable<string>(colListStrings, "ID");
        parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCols", SqlDbType.Structured, searchColsTable));
        parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
        parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
        parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
        // sortColumn is passed as the enum under VarChar.
        parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
        // sortDirection is cast to its integer value; it must be non-null, because .Value on an
        // empty nullable throws InvalidOperationException.
        parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

        // determine the zip code to use depending on dispatchTimeEnum
        displayZipCode = timeZoneType.GetDescription();
        // The timezone enum's description is the default display zip, and only SERVER_TZ overrides
        // it: to "00000" when isUtc is set, otherwise to the server profile's postal code.
        // OrderFromDbRow falls back to each order's origin zip when the result is null or empty.
        if (timeZoneType == DispatchEnums.DISPLAY_TIMEZONE.SERVER_TZ) {
          if (isUtc) {
            // if its UTC using 00000 base
            displayZipCode = "00000";
          } else {
            // Get the profile zip for server timezone
            displayZipCode = new ProfileService().GetServerPostalCode();
          }
        }

        // Execute Query
        DispatchOrders orders = new DispatchOrders();
        // Only the first result table is read; it carries both the order rows and the count
        // columns used below.
        string selectSP = futureOrders ? SP_SELECT_FUTURE_ORDERS : SP_SELECT_UNCOMPLETED_ORDERS;
        DataTable data = db.FetchSP(selectSP, parameters).GetFirstTable();

        // Rows are converted one at a time; OrderFromDbRow also fetches the global profile on each
        // call, so this loop makes one profile lookup per returned order.
        foreach (DataRow row in data.Rows) {
          // Parse DataRow into entity collection
          orders.Add(OrderFromDbRow(row, getUserData, futureOrders, displayZipCode));
        }

        // Get total unassigned order count
        int totalCount = data.Rows.Count > 0 ? (int)data.Rows[0].GetFromDBIfExists("TotalCount", 0, 0) : 0;
        // Counts come from the first row only and are treated as totals for the whole filtered
        // set; with no rows every count is 0. Example: TotalCount 50 and TotalUnassignedCount 12
        // give 38 assigned, and CurrentOrderCount 30 gives 20 future orders.
        int unassignedOrders = data.Rows.Count > 0 ? (int)data.Rows[0].GetFromDBIfExists("TotalUnassignedCount", 0, 0) : 0;
        int assignedOrders = totalCount - unassignedOrders;

        // Get the current order count
        int currentOrderCount = data.Rows.Count > 0 ? (int)data.Rows[0].GetFromDBIfExists("CurrentOrderCount", 0, 0) : 0;

        // Calculate the future order count, totalCount - currentOrderCount
        int futureOrderCount = totalCount - currentOrderCount;

        // Gets totalResults for readability and reports
        int totalResults = 0;
        // totalResults is the count that matches the assignment filter, for example 12 for
        // UNASSIGNED in the numbers above; a value outside the three cases leaves it at 0.
        switch (assigned) {
          case DispatchEnums.ORDER_ASSIGNMENT_FILTER.ASSIGNED:
            totalResults = assignedOrders;
            break;
          case DispatchEnums.ORDER_ASSIGNMENT_FILTER.UNASSIGNED:
            totalResults = unassignedOrders;
            break;
          case DispatchEnums.ORDER_ASSIGNMENT_FILTER.BOTH:
            totalResults = totalCount;
            break;
        }

        // Build results
        PaginatedDispatchOrders results = new PaginatedDispatchOrders() {
          dispatchOrders = orders,
          totalCount = totalCount,
          unassignedCount = unassignedOrders,
          assignedCount = assignedOrders,
          currentOrderCount = currentOrderCount,
          futureOrderCount = futureOrderCount,
          totalResults = totalResults
        };

        return results;
      }
    }

    /// <summary>
    /// Converts a DataRow from the db service into an Order object.
    /// </summary>
    /// <param name="row">The row from the data set</param>
    /// <param name="getUserData">Whether or not to get the user fields</param>
    /// <param name="futureOrder">Whether or not this is a future order</param>
    /// <param name="userSelectedZip">the zip code to show the user </param>
    /// <returns>Order object version of row</returns>
    private DispatchOrder OrderFromDbRow(DataRow row, bool getUserData, bool futureOrder, string userSelectedZip) {
      // Nested initializers such as origin = { ... } set members on objects the new DispatchOrder
      // already holds rather than creating new ones, so origin, destination and orderStatus must
      // exist after construction. Columns read with .Value (OrderID, CustID, both countdowns,
      // DepotScan) must be non-null in every row, or the conversion throws.
      DispatchOrder order = new DispatchOrder {
        // ids and stuff
        driverId = row.GetFromDB<int>("DriverID"),
        id = row.GetFromDB<decimal>("OrderID").Value,
        custId = row.GetFromDB<int>("CustID").Value,
        csr = row.GetFromDB("CSR"),
        dispatchPriority = row.GetFromDB<byte>("DispatchPriority"),
        pickupCountdown = row.GetFromDB<decimal>("PickupCountdown").Value,
        deliveryCountdown = row.GetFromDB<decimal>("DeliveryCountdown").Value,
        // origin
        origin = {
          name = (string)row.GetFromDB("OriginName"),
          address1 = (string)row.GetFromDB("OriginAddress"),
          city = (string)row.GetFromDB("OriginCity"),
          state = (string)row.GetFromDB("OriginState"),
          zip = (string)row.GetFromDB("OriginZip"),
          plus4 = (string)row.GetFromDB("OriginPlus4"),
          originComments = (string)row.GetFromDB("OriginComments"),
          validated = EnumUtility.GetByIndex(row.GetFromDB<byte>("OriginValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED),
          lat = (decimal?)row.GetFromDB<decimal>("OriginLat"),
          lon = (decimal?)row.GetFromDB<decimal>("OriginLon")
        },
        // destination
        destination = {
          name = (string)row.GetFromDB("DestName"),
          address1 = (string)row.GetFromDB("DestAddress"),
          city = (string)row.GetFromDB("DestCity"),
          state = (string)row.GetFromDB("DestState"),
          zip = (string)row.GetFromDB("DestZip"),
          plus4 = (string)row.GetFromDB("DestPlus4"),
          destComments = (string)row.GetFromDB("DestComments"),
          validated = EnumUtility.GetByIndex(row.GetFromDB<byte>("DestValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED),
          lat = (decimal?)row.GetFromDB<decimal>("DestLat"),
          lon = (decimal?)row.GetFromDB<decimal>("DestLon")
        },
        // order status
        orderStatus = {
          dispatched = row.GetFromDB<DateTime>("Dispatched"),
          transmitted = row.GetFromDB<DateTime>("Transmitted"),
          received = row.GetFromDB<DateTime>("Received"),
          confirmed = row.GetFromDB<DateTime>("Confirmed"),
          rejectedByDriver = row.GetFromDB<DateTime>("RejectedByDriver"),
          pickedUp = row.GetFromDB<DateTime>("PickedUp"),
          receivedAtDepot = row.GetFromDB<DateTime>("ReceivedAtDepot"),
          delivered = row.GetFromDB<DateTime>("Delivered"),
          verifiedForBilling = row.GetFromDB<DateTime>("VerifiedForBilling"),
          atOrigin = row.GetFromDB<DateTime>("AtOrigin"),
          atDestination = row.GetFromDB<DateTime>("AtDestination"),
          receivedAtDock = row.GetFromDBIfExists<DateTime>("ReceivedAtDock"),
          autoDispatchFlag = row.GetFromDB<bool>("AutoDispatchFlag"),
          depotScan = row.GetFromDB<byte>("DepotScan").Value
        },
        flightManifestId = row.GetFromDBIfExists<decimal>("FlightManifestId")
      };

      // Flight columns are read only for current orders; future orders get flightInfo set to null,
      // so consumers of the result must handle a null flightInfo.
      if (!futureOrder) {
        order.flightInfo.departureTime = row.GetFromDB("DepartureTime");
        order.flightInfo.carrier = row.GetFromDB("DepartureAirline");
        order.flightInfo.flightNumber = row.GetFromDB("DepartureFlightNum");
        order.flightInfo.arrivalTime = row.GetFromDB("ArrivalTime");
        order.flightInfo.destinationCarrier = row.GetFromDB("ArrivalAirline");
        order.flightInfo.destinationFlightNumber = row.GetFromDB("ArrivalFlightNum");
      } else {
        order.flightInfo = null;
      }

      // User data columns 0 through 12 are copied only when getUserData is true, each with null
      // defaults; otherwise userFields is set to null.
      if (getUserData) {
        order.userFields.userData0 = row.GetFromDBIfExists("UserData0", null, null);
        order.userFields.userData1 = row.GetFromDBIfExists("UserData1", null, null);
        order.userFields.userData2 = row.GetFromDBIfExists("UserData2", null, null);
        order.userFields.userData3 = row.GetFromDBIfExists("UserData3", null, null);
        order.userFields.userData4 = row.GetFromDBIfExists("UserData4", null, null);
        order.userFields.userData5 = row.GetFromDBIfExists("UserData5", null, null);
        order.userFields.userData6 = row.GetFromDBIfExists("UserData6", null, null);
        order.userFields.userData7 = row.GetFromDBIfExists("UserData7", null, null);
        order.userFields.userData8 = row.GetFromDBIfExists("UserData8", null, null);
        order.userFields.userData9 = row.GetFromDBIfExists("UserData9", null, null);
        order.userFields.userData10 = row.GetFromDBIfExists("UserData10", null, null);
        order.userFields.userData11 = row.GetFromDBIfExists("UserData11", null, null);
        order.userFields.userData12 = row.GetFromDBIfExists("UserData12", null, null);
      } else {
        order.userFields = null;
      }

      order.reference1 = row.GetFromDB("Ref1");
      order.reference2 = row.GetFromDB("Ref2");
      order.billingGroup = row.GetFromDB("BillingGroup");
      order.readyTimeFrom = row.GetFromDB<DateTime>("ReadyTimeFrom");
      order.readyTimeTo = row.GetFromDB<DateTime>("ReadyTimeTo");
      order.dueTimeFrom = row.GetFromDB<DateTime>("DueTimeFrom");
      order.dueTimeTo = row.GetFromDB<DateTime>("DueTimeTo");
      order.pieces = row.GetFromDB<int>("Pieces");
      order.weight = row.GetFromDB<int>("Weight");
      order.orderType = row.GetFromDB<int>("OrderType");
      order.type = row.GetFromDB("Type");
      // IsParent, AIDispatch, PickupWarning, DeliveryWarning, ServerTime, DisplayWarning,
      // DispatchFlag and Attachments are also read with .Value, so a null in any of them fails the
      // row.
      order.isParent = row.GetFromDB<bool>("IsParent").Value;
      order.caller = row.GetFromDB("Caller");
      order.originDispatchZone = row.GetFromDB("OriginDispatchZone");
      order.destDispatchZone = row.GetFromDB("DestDispatchZone");
      order.aiDispatch = row.GetFromDB<bool>("AIDispatch").Value;
      order.pickupWarning = row.GetFromDB<DateTime>("PickupWarning").Value;
      order.deliveryWarning = row.GetFromDB<DateTime>("DeliveryWarning").Value;
      order.fleetId = row.GetFromDB<int>("FleetID");
      order.fleetName = row.GetFromDBIfExists("FleetName", null, null);
      order.email = row.GetFromDB("Email");
      // NextStop text is looked up by enum description, the same encoding DriverOrderStopFromDbRow
      // uses for the stop Type column.
      order.nextStop = EnumUtility.GetByDescription<DispatchEnums.ORDER_STOP_TYPE>(row.GetFromDB("NextStop"));
      order.driverPercent = row.GetFromDB<decimal>("DriverPercent");
      order.localName = row.GetFromDB("LocalName");
      order.serverTime = row.GetFromDB<DateTime>("ServerTime").Value;
      order.orderComments = row.GetFromDB("OrderComments");
      order.parcelType = row.GetFromDB("ParcelType");
      order.serviceType = row.GetFromDB<int>("ServiceType");
      order.service = row.GetFromDB("Service");
      order.dispatchReminder = row.GetFromDB("DispatchReminder");
      order.displayWarning = row.GetFromDB<int>("DisplayWarning").Value == 1; // matching old functionality - false unless == 1
      order.score = row.GetFromDB<int>("Score");
      order.pickupEta = row.GetFromDB("PickupETA");
      order.deliverEta = row.GetFromDB("DeliverETA");
      order.totalParcels = row.GetFromDBIfExists<int>("TotalParcels");
      order.overParcels = row.GetFromDBIfExists<int>("OverParcels");
      order.shortParcels = row.GetFromDBIfExists<int>("Short");
      order.exceptions = row.GetFromDBIfExists<int>("Exceptions");
      // As with DisplayWarning, the flag is true only when the column is exactly 1.
      order.dispatchFlag = row.GetFromDB<int>("DispatchFlag").Value == 1;
      order.attachments = row.GetFromDB<int>("Attachments").Value;
      order.bol = row.GetFromDBIfExists("BOL", null, null);
      order.masterBol = row.GetFromDBIfExists("MasterBOL", null, null);
      order.batch = row.GetFromDBIfExists("Batch", null, null);
      order.orderCount = row.GetFromDBIfExists<byte>("OrderCount");
      order.dispatchWarningMinutes = row.GetFromDBIfExists<int>("DispatchWarningMinutes");
      order.vehicleId = row.GetFromDB<int>("VehicleID");
      order.vehicleDescription = row.GetFromDB("VehicleDescription");
      order.driverFirstName = row.GetFromDB("DriverFirstName");
      order.driverLastName = row.GetFromDB("DriverLastName");
      // only get account key when alterate lookup is enabled
      bool alternateLookup = new ProfileService().GetGlobalProfile(true).enableAlternateLookup;
      // The profile is fetched again for each row, so GetOrders makes one profile call per
      // returned order in addition to its single stored-procedure call; when the setting is off,
      // accountKey keeps its default.
      if (alternateLookup) {
        order.accountKey = row.GetFromDBIfExists("AccountKey", null, null);
      };
      order.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");

      // Assign display zip code
      if (!string.IsNullOrEmpty(userSelectedZip)) {
        // The zip resolved in GetOrders takes precedence; when it is null or empty, the order's
        // own origin zip decides the display timezone.
        order.zipForTimezone = userSelectedZip;
      } else {
        order.zipForTimezone = order.origin.zip;
      }

      // Stamped from the flag passed in, not from a column, so every row of one call gets the same
      // value.
      order.isFutureOrder = futureOrder;

      return order;
    }

    /// <summary>
    /// <see cref="IDispatchService#GetDrivers()"/> for more info.
    /// </summary>
    public PaginatedDispatchDrivers GetDrivers(
      User user, 
      List<int> fleetIds = null, 
      DispatchEnums.DRIVER_CHECK_IN_STATUS? checkInStatus = DispatchEnums.DRIVER_CHECK_IN_STATUS.ACTIVE,
      int pageNum = 0,
      int pageSize = 0,
      DispatchEnums.DRIVER_SEARCH_COLUMN? sortColumn = DispatchEnums.DRIVER_SEARCH_COLUMN.LAST_NAME,
      SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
      DispatchEnums.DRIVER_SEARCH_COLUMN? searchColumn = DispatchEnums.DRIVER_SEARCH_COLUMN.ALL,
      string searchText = "") {
      // Validation of parameters
      ValidationUtility.ValidateArgumentNonNull(user, "user");

      // Permission checks
      UserAccessChecks.UserCanAccessVisualDispatch(user);
      // Listing drivers requires both visual dispatch and dispatch-driver access, plus access to
      // every requested fleet, all checked before the empty-scope return below.
      UserAccessChecks.UserCanAccessDispatchDrivers(user);
      UserAccessChecks.UserCanAccessFleets(fleetIds, user);

      if (fleetIds.IsNullOrEmpty()) {
        // Need an idea of which drivers we are searching for, if not fleet ids are given, not point to continue.
        return new PaginatedDispatchDrivers();
      } else {
        // Build Parameters
        List<SqlParameter> parameters = new List<SqlParameter>();
        var fleetIDsTable = DataTableUtility.ListToDataTable<int>(fleetIds, "ID");
        parameters.Add(SqlParameterHelper.createSqlParameter("@FleetIDs", SqlDbType.Structured, fleetIDsTable));
        // checkInStatus is nullable but cast straight to int here, and sortDirection is read with
        // .Value below, so both must be supplied or InvalidOperationException is thrown;
        // searchColumn and sortColumn are passed as enums under VarChar.
        parameters.Add(SqlParameterHelper.createSqlParameter("@CheckInStatus", SqlDbType.Int, (int)checkInStatus));
        parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
        parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
        parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
        parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
        parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
        parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

        // Execute Query
        DataTable data = this.db.FetchSP(SP_SELECT_DRIVERS, parameters).GetFirstTable();

        DispatchDrivers drivers = new DispatchDrivers();
        // now is used for computing late pickups on page load
        DateTime now = TimezoneService.GetSyradexNow();
        foreach (DataRow row in data.Rows) {
          // Parse DataRow into entity collection
          DispatchDriver driver = DriverFromDbRow(row);
          drivers.Add(driver);

          // Get full details for order stop sequence for the driver
          DriverOrderSequence sequence = this.GetDriverOrderSequence(driver.id, user);
          driver.stopsCount = sequence.Count;
          // A stop counts as late when the start of its time window has passed: with now at 10:00,
          // stops with fromTime 9:30 and 11:00 give stopsCount 2 and lateStopsCount 1.
          driver.lateStopsCount = sequence.Count(x => x.fromTime < now);
        }

        // Get total count
        int totalCount = data.Rows.Count > 0 ? (int)data.Rows[0].GetFromDBIfExists<Int64>("TotalCount", 0, 0) : 0;

        // Build results
        PaginatedDispatchDrivers results = new PaginatedDispatchDrivers() {
          drivers = drivers,
          totalCount = totalCount
        };

        return results;
      }  
    }

    /// <summary>
    /// Converts a DataRow from the db service into an Driver object.
    /// </summary>
    /// <param name="row">The row from the db.</param>
    /// <returns>Driver object version of row</returns>
    private DispatchDriver DriverFromDbRow(DataRow row) {
      // Maps one row of the drivers procedure. Only DriverID and IsCheckedIn use .Value and must
      // be non-null. OptStatus and Status are mapped by index with NO_OPTIMIZATION and ON_TIME
      // passed as defaults, GPSLocationError has no default passed, and the LastXTReport and
      // CurrentXTVersion columns feed lastMobileReport and mobileVersion.
      DispatchDriver driver = new DispatchDriver() {
        id = row.GetFromDB<int>("DriverID").Value,
        isCheckedIn = row.GetFromDB<bool>("IsCheckedIn").Value,
        workerId = row.GetFromDB<int>("WorkerID"),
        firstName = row.GetFromDB("FirstName"),
        lastName = row.GetFromDB("LastName"),
        fullName = row.GetFromDB("FullName"),
        nickname = row.GetFromDB("Nickname"),
        email = row.GetFromDB("Email"),
        mobilePhone = row.GetFromDB("MobilePhone"),
        photo = row.GetFromDB<byte[]>("Photo"),
        hrInsuranceExpires = row.GetFromDB<DateTime>("HrInsuranceExpires"),
        hrLicenseExpires = row.GetFromDB<DateTime>("HrLicenseExpires"),
        fleetId = row.GetFromDB<int>("FleetID"),
        fleetDescription = row.GetFromDB("FleetDescription"),
        vehicleId = row.GetFromDB<int>("VehicleID"),
        vehicleDescription = row.GetFromDB("VehicleDescription"),
        vehicleClass = row.GetFromDB("VehicleClass"),
        minWeight = row.GetFromDB<int>("MinWeight"),
        maxWeight = row.GetFromDB<int>("MaxWeight"),
        capacity = row.GetFromDB<int>("Capacity"),
        parking = row.GetFromDB<byte>("Parking"),
        relSpeed = row.GetFromDB<byte>("RelSpeed"),
        hazmatClasses = row.GetFromDB<int>("HazmatClasses"),
        vehInsuranceExpires = row.GetFromDB<DateTime>("VehInsuranceExpires"),
        vehRegistrationExpires = row.GetFromDB<DateTime>("VehRegistrationExpires"),
        performance = row.GetFromDB<byte>("Performance"),
        homeZip = row.GetFromDB("HomeZip"),
        preferredEndTime = row.GetFromDB<DateTime>("PreferredEndTime"),
        direction = row.GetFromDB("Direction"),
        optStatus = EnumUtility.GetByIndex(row.GetFromDB<byte>("OptStatus"), ActiveDriverEnums.OPTIMIZATION_STATUS.NO_OPTIMIZATION),
        bearing = row.GetFromDB<short>("Bearing"),
        speed = row.GetFromDB<int>("Speed"),
        fob = row.GetFromDB<int>("FOB"),
        score = row.GetFromDB<short>("Score"),
        totalPieces = row.GetFromDB<int>("TotalPieces"),
        totalWeight = row.GetFromDB<int>("TotalWeight"),
        lastReportLat = row.GetFromDB<decimal>("LastReportLat"),
        lastReportLon = row.GetFromDB<decimal>("LastReportLon"),
        lastReportZip = row.GetFromDB("LastReportZip"),
        lastReportZone = row.GetFromDB("LastReportZone"),
        lastReportTime = row.GetFromDB<DateTime>("LastReportTime"),
        gpsLat = row.GetFromDB<decimal>("GPSLat"),
        gpsLon = row.GetFromDB<decimal>("GPSLon"),
        gpsReportZip = row.GetFromDB("GPSReportZip"),
        gpsReportZone = row.GetFromDB("GPSReportZone"),
        gpsReportTime = row.GetFromDB<DateTime>("GPSReportTime"),
        gpsPostNumber = row.GetFromDB<int>("GPSPostNumber"),
        gpsLocationError = EnumUtility.GetByIndex<GpsEnums.LOCATION_ERROR>(row.GetFromDB<short>("GPSLocationError")),
        gpsLocationErrorDescription = row.GetFromDB("GPSLocationErrorDescription"),
        currentReportLat = row.GetFromDB<decimal>("CurrentReportLat"),
        currentReportLon = row.GetFromDB<decimal>("CurrentReportLon"),
        currentReportZip = row.GetFromDB("CurrentReportZip"),
        currentReportZone = row.GetFromDB("CurrentReportZone"),
        currentReportTime = row.GetFromDB<DateTime>("CurrentReportTime"),
        nextLat = row.GetFromDB<decimal>("NextLat"),
        nextLon = row.GetFromDB<decimal>("NextLon"),
        nextZip = row.GetFromDB("NextZip"),
        nextZone = row.GetFromDB("NextZone"),
        nextReportTime = row.GetFromDB<DateTime>("NextReportTime"),
        furthestLat = row.GetFromDB<decimal>("FurthestLat"),
        furthestLon = row.GetFromDB<decimal>("FurthestLon"),
        furthestZip = row.GetFromDB("FurthestZip"),
        furthestZone = row.GetFromDB("FurthestZone"),
        furthestTime = row.GetFromDB<DateTime>("FurthestTime"),
        status = EnumUtility.GetByIndex(row.GetFromDB<int>("Status"), ActiveDriverEnums.DRIVER_STATUS.ON_TIME),
        comments = row.GetFromDB("Comments"),
        lastMobileReport = row.GetFromDB<DateTime>("LastXTReport"),
        mobileVersion = row.GetFromDB("CurrentXTVersion"),
        minIdle = row.GetFromDB<int>("MinIdle"),
      };

      return driver;
    }

    /// <summary>
    /// Reorders a driver's active stops by the end of each time window, moves any pickup that lands
    /// after its own delivery to just ahead of it, renumbers from 1 and saves every stop. Example:
    /// P7 (to 10:00), D7 (to 9:00), P8 (to 11:00) sort to D7, P7, P8; correction gives P7, D7, P8,
    /// saved as sequences 1, 2, 3.
    /// </summary>
    public void AutoSequenceDriverOrders(int driverId, User user) {
      ValidationUtility.ValidateArgumentNonNull(user, "user");
      // Only visual dispatch access is checked here; GetDriverOrderSequence repeats the same check
      // with the same user.
      UserAccessChecks.UserCanAccessVisualDispatch(user);

      DriverOrderSequence sequence = this.GetDriverOrderSequence(driverId, user);

      // autosort into a new list ordered by the end of each stop's time window
      var thval = new DriverOrderSequence(sequence.OrderBy(x => x.toTime));

      // Need to check if there are any deliveries that have pickups downstream
      // if so its OK to autosequence as normal since we can assume the deliveriy has a sortable TW
      ValidatePickupBeforeDelivery(thval, correctInvalidSequence: true);

      // change sequence numbers
      for (int i = 0; i < thval.Count; i++) {
        // Numbers follow list position after the correction step, so the saved sequence starts at
        // 1 without gaps, whatever values were read from the database.
        thval[i].sequence = i + 1;
      }

      // update db
      this.UpdateActiveOrderSequence(thval);
    }

    /// <summary>
    /// Writes each stop's order id, type description, sequence and ETA with one stored-procedure
    /// call per stop, in list order. The type is sent as its description in a parameter sized to
    /// one character, the same text DriverOrderStopFromDbRow parses back.
    /// </summary>
    private void UpdateActiveOrderSequence(DriverOrderSequence sequence) {
      sequence.ForEach(orderStop => {
        List<SqlParameter> parameters = new List<SqlParameter>();
        parameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderStop.id, 19, 2));
        parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.VarChar, orderStop.type.GetDescription(), 1));
        parameters.Add(SqlParameterHelper.createSqlParameter("@Sequence", SqlDbType.Int, orderStop.sequence));
        parameters.Add(SqlParameterHelper.createSqlParameter("@ETA", SqlDbType.DateTime, orderStop.eta));
        // FetchSP is used for the write, and its returned data is ignored.
        this.db.FetchSP(SP_UPDATE_ACTIVE_ORDER_SEQUENCE, parameters);
      });
    }

    /// <summary>
    /// <see cref="IDispatchService#GetDriverOrderSequence()"/> for more info.
    /// </summary>
    public DriverOrderSequence GetDriverOrderSequence(
      int driverId, User user) {

      // Validation of parameters.
      ValidationUtility.ValidateArgumentNonNull(user, "user");

      // Permission checks
      UserAccessChecks.UserCanAccessVisualDispatch(user);


      // The driver id is the only input; stops are kept in the order the procedure returns them,
      // and an empty result gives an empty sequence.
      List<SqlParameter> parameters = new List<SqlParameter>();
      parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));

      DataTable data = this.db.FetchSP(SP_GET_ACTIVE_ORDER_SEQUENCE, parameters).GetFirstTable();

      DriverOrderSequence fullSequence = new DriverOrderSequence();
      foreach (DataRow row in data.Rows) {
        // Parse DataRow into entity collection
        fullSequence.Add(this.DriverOrderStopFromDbRow(row));
      }

      return fullSequence;
    }

    /// <summary>
    /// <see cref="IDispatchService#UpdateOrderSequence()"/> for more info.
    /// </summary>
    public void UpdateDriverOrderSequence(
      int driverId, 
      DriverOrderSequence newSequence,
      User user) {

      // Validation of parameters.
      ValidationUtility.ValidateArgumentNonNull(user, "user");
      // The request is validated and renumbered by list position, then matched by id and type
      // against the driver's current stops, and the current stops carrying the new numbers are
      // what get saved.
      ValidationUtility.ValidateArgumentNonNull(newSequence, "newSequence");
      // Pickup-before-delivery is checked next on the request's list order, so a stop's position,
      // not its incoming sequence value, decides whether it is valid.
      ValidationUtility.ValidateObject(newSequence);

      // Permission checks
      UserAccessChecks.UserCanAccessVisualDispatch(user);

      // Validation
      this.ValidatePickupBeforeDelivery(newSequence);

      // correct the sequence numbers to prevent 'gaps'
      for (int i = 0; i < newSequence.Count; i ++) {
        // Renumbering changes the caller's own objects: incoming values 2, 5 and 9 on three stops
        // become 1, 2 and 3.
        newSequence[i].sequence = i + 1;
      }

      // Get full sequence
      DriverOrderSequence currentSequence = this.GetDriverOrderSequence(driverId, user.ElevatePrivilege());

      // Validate sequence length
      if (currentSequence.Count != newSequence.Count) {
        // The request must contain exactly as many stops as the driver currently has; sending 3
        // for a driver with 4 produces the message with 3 and 4 and saves nothing.
        string msg = string.Format(SEQUENCE_REQUEST_DOES_NOT_MATCH_ERR_FMT, newSequence.Count, currentSequence.Count);
        throw new DataValidationException(msg);
      }

      // List of invalid (ID,type) pairs in update request for err msg
      List<string> missingOrderStops = new List<string>();

      // Modify Order stop sequence
      foreach (DriverOrderStop stop in newSequence) {
        // Stops match on both order id and stop type, since one order can contribute a pickup and
        // a delivery with the same id.
        var orignalOrderStop = currentSequence.Find(x => {
          return x.id == stop.id && x.type == stop.type;
        });
        if (orignalOrderStop == null) {
          // add to the missing var
          missingOrderStops.Add(string.Format(INVALID_PAIR_FMT, stop.id, stop.type)); 
        } else {
          // Only the number is copied, so the matched current stop keeps its other fields, ETA
          // included, when it is saved.
          orignalOrderStop.sequence = stop.sequence;
        }
      }

      // Throw any request errors
      if (missingOrderStops.Count > 0) {
        // All unmatched pairs are reported together in one exception, and nothing is written when
        // any are missing.
        string msg = string.Format(INVALID_SEQUENCE_REQUEST_ERR_FMT, string.Join(", ", missingOrderStops));
        throw new DataValidationException(msg);
      }

      // We use the modified original full stop sequence here to maintain the original ETAs
      // of the outgoing trailer when an order is first sequenced into it.
      this.UpdateActiveOrderSequence(currentSequence);
    }

    /// <summary>
    /// Raises a data validation exception when the sequence contains deliveries that occur before pickups.
    /// </summary>
    /// <param name="sequence">The order stop sequence to check.</param>
    /// <param name="correctInvalidSequence">When true, pickups found after their deliveries are moved ahead of them instead of raising an exception.</param>
    private void ValidatePickupBeforeDelivery(DriverOrderSequence sequence, bool correctInvalidSequence=false) {
      // A non-pickup stop is flagged when the list holds a pickup with the same id that has not
      // yet been passed; a delivery with no pickup anywhere in the list is never flagged. Example:
      // D5, X, P5 flags 5, while P5, X, D5 flags nothing.
      List<decimal> seenPickupIDs = new List<decimal>();
      // List of delivery ids that have invalid sequences
      List<decimal> invalidIds = new List<decimal>(); 
      // complete list of pickups being sequenced for quick contain checking
      List<decimal> pickupIDs = sequence.FindAll(x => x.type == DispatchEnums.ORDER_STOP_TYPE.PICKUP).
        Select(x => x.id).ToList();                                                                           
      // Iterate over the sequence
      foreach(var orderStop in sequence) {
        if (orderStop.type == DispatchEnums.ORDER_STOP_TYPE.PICKUP) {
          // this id has been found
          seenPickupIDs.Add(orderStop.id);
        } else {
          // is this delivery associated to a pickup and
          // theres no way we have seen this pickup id if its in the list
          // mark it as invalid
          if (pickupIDs.Contains(orderStop.id) && !seenPickupIDs.Contains(orderStop.id)) {
            invalidIds.Add(orderStop.id);
          }
        }
      }
      // With correctInvalidSequence false, any flagged id throws; otherwise the list is edited in
      // place, and with nothing flagged the loop below changes nothing.
      if (invalidIds.Count > 0 && !correctInvalidSequence) {
        throw new DataValidationException(string.Format(PICKUP_MUST_BE_BEFORE_DELIVERY, string.Join(", ", invalidIds)));
      } else {
        // move each out-of-order pickup ahead of its delivery
        foreach (decimal invalidStopId in invalidIds) {
          // The variable delivery is found with type PICKUP, and pickupIndex with type DELIVERY.
          // Because the pickup sits after the delivery, removing it does not shift that index, so
          // inserting there places the pickup directly before its delivery: D5, X, P5 becomes P5,
          // D5, X.
          DriverOrderStop delivery = sequence.Find(x => x.id == invalidStopId && x.type == DispatchEnums.ORDER_STOP_TYPE.PICKUP);
          int pickupIndex = sequence.FindIndex(x => x.id == invalidStopId && x.type == DispatchEnums.ORDER_STOP_TYPE.DELIVERY);
          // Both lookups must succeed; if either fails, that id is left where it is.
          if (delivery != null && pickupIndex != -1) {
            // place the pickup at the delivery's position
            sequence.Remove(delivery);
            sequence.Insert(pickupIndex, delivery);
          }
        }
      }
    }

    /// <summary>
    /// Converts a DataRow from the db service into a DriverOrderStop object.
    /// </summary> 
    /// <param name="row">The row from the db.</param>
    /// <returns>DriverOrderStop object version of row</returns>
    private DriverOrderStop DriverOrderStopFromDbRow(DataRow row) {
      // OrderID and Sequence use .Value and must be non-null, and Type must match an
      // ORDER_STOP_TYPE description, because its lookup result is also read with .Value. FromTime
      // and ToTime supply the window that GetDrivers uses for lateness and
      // AutoSequenceDriverOrders uses for sorting.
      DriverOrderStop orderStop = new DriverOrderStop() {
        id = row.GetFromDB<decimal>("OrderID").Value,
        sequence = row.GetFromDB<int>("Sequence").Value,
        type = EnumUtility.GetByDescription<DispatchEnums.ORDER_STOP_TYPE>(row.GetFromDB("Type")).Value,
        address = {
          name = row.GetFromDB("Name"),
          address1 = row.GetFromDB("Address"),
          address2 = row.GetFromDB("Address2"),
          city = row.GetFromDB("City"),
          state = row.GetFromDB("State"),
          dbZip = row.GetFromDB("Zip")
        },
        eta = row.GetFromDB<DateTime>("ETA"),
        fromTime = row.GetFromDB<DateTime>("FromTime"),
        toTime = row.GetFromDB<DateTime>("ToTime")
      };

      return orderStop;
    }
  }
}
