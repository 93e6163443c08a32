/*
 * Reads, creates, updates, deletes and status-updates route stops by building parameter lists for
 * stored procedures, which it runs through the injected IdbUtility. Before each database call it
 * runs a permission check for each stop id involved. Insert and Update share one parameter
 * builder. Update and status events send a row version and read the RecordExists and RecordInSync
 * output flags, so a missing row or one changed by someone else is rejected. Reads go through
 * SelectMany, which first collects side data into dictionaries keyed by stop id, then maps each
 * result row with FromDbRow and attaches the matching entries. The paged search and the driver
 * lookup fetch only stop ids first and then pass them to SelectMany, which maps each row using a
 * stop-type id-to-name map loaded once when the instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.NextstopServices.Permissions;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models.Interfaces;
using LordeVan.MiddleTier.Utilities;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    /// <summary>
    /// An instance stays bound to the IdbUtility it was built with, and it keeps the stop-type map
    /// it loaded at construction for its whole lifetime, so stop types added later are not seen by
    /// an existing instance.
    /// </summary>
    internal class OrderRouteStop : IOrderRouteStop
    {
        /// <summary>
        /// Runs every stored procedure in this class, and SelectMany also passes it to the
        /// status-code helper so both read through the same database utility.
        /// </summary>
        private IdbUtility _syradex;
        /// <summary>
        /// Stored procedure names used by the methods below; parameters are bound by name, so each
        /// procedure must accept exactly the parameter names these methods add.
        /// </summary>
        private const string SP_UPDATE_ROUTE_STOP = "spWS_UpdateRouteStop";
        private const string SP_INSERT_ROUTE_STOP = "spWS_InsertRouteStop";
        private const string SP_GET_TODAYS_AND_OPTIONAL_COMPLETED_ROUTE_STOPS_BY_DRIVER = "spWS_GetTodaysAndOptionalCompletedRouteStopsByDriverID";
        private const string SP_PROCESS_ROUTE_STOP_STATUS_EVENT = "spWS_ProcessRouteStopStatusEvent";
        private const string SP_GET_ROUTE_STOP_OVERVIEWS = "spWS_GetRouteStopOverviews";
        private const string SP_SELECT_ROUTE_STOPS = "spWS_SelectRouteStops";
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectRouteStopIdsBySearch";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteRouteStopsByIds";
        private const string SP_GET_PARCEL_REQD_TYPE_COUNTS_BY_STOP_IDS = "spWS_GetParcelRequiredTypesWithCountsByStopIds";

        /// <summary>
        /// One log4net logger per type, shared by all instances and exposed through the Log
        /// property.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(OrderRouteStop));

        private static ILog Log
        {
            get
            {
                return _log;
            }
        }

        /// <summary>
        /// Starts empty and is replaced by PopulateStopTypeMapping in the constructor; FromDbRow
        /// indexes it directly, so a row whose stop type id is not a key here raises
        /// KeyNotFoundException.
        /// </summary>
        private IDictionary<byte, string> stopTypeMapping = new Dictionary<byte, string>();
        /// <summary>
        /// Per-instance profile service; both row mappers ask it for the global profile on every
        /// row to decide whether the ETA may be shown.
        /// </summary>
        private IProfileService profSvc = new ProfileService();

        /// <summary>
        /// The utility must be assigned before the map is loaded. Loading the map here means that
        /// building an instance already calls the stop type service.
        /// </summary>
        public OrderRouteStop(IdbUtility syradex)
        {
            _syradex = syradex;
            PopulateStopTypeMapping();
        }

        public void Update(RouteStop stop, User user, bool skipRowVersionCheck = false)
        {
            UserAccessChecks.UserCanUpdateRouteStop(stop, user);

            // The common field list comes first, then the key and row version that only an update
            // needs.
            List<SqlParameter> sqlParams = PopulateCommonParams(stop, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ORSID", SqlDbType.Int, stop.id));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : stop.rowVersion));

            // The helper reads these output parameter objects after FetchSP returns. They must be
            // the same instances that were added to the list, or their values are never filled.
            SqlParameter spResult = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spResult);

            SqlParameter dataSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(dataSync);

            _syradex.FetchSP(SP_UPDATE_ROUTE_STOP, sqlParams);
            // Each validator raises when its flag is not set. Checking existence first means a
            // deleted stop never produces the misleading modified-by-another-user message.
            SqlParameterHelper.ValidateSpResult(spResult, $"Route Stop not found for ID '{stop.id}'");
            SqlParameterHelper.ValidateDataSync(dataSync, $"Route Stop ID '{stop.id}' has been modified by another user");

        }

        public int Insert(RouteStop stop, User user)
        {
            UserAccessChecks.UserCanCreateRouteStop(stop, user);

            SqlParameter result = SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> sqlParams = PopulateCommonParams(stop, user);

            sqlParams.Add(result);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            _syradex.FetchSP(SP_INSERT_ROUTE_STOP, sqlParams);

            // A direct cast of the output value; if the procedure leaves PKID as DBNull, this
            // throws InvalidCastException rather than returning a key.
            return (int)result.Value;
        }

        private List<SqlParameter> PopulateCommonParams(RouteStop stop, User user)
        {
            var sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PostDate", SqlDbType.DateTime, stop.postDate));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RouteID", SqlDbType.VarChar, stop.routeId, 10));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SettlementStatus", SqlDbType.Int, stop.settlementStatus));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OverrideMinMaxReady", SqlDbType.Bit, stop.overrideMinMaxReady));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OverRideCommission", SqlDbType.Bit, stop.overrideCommission));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, stop.custId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, stop.isActive));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ContractStopID", SqlDbType.Int, stop.contractStopId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StampID", SqlDbType.Decimal, stop.stampId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@BillingStatus", SqlDbType.Int, stop.billingStatus));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@BillingGroup", SqlDbType.VarChar, stop.billingGroup, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Sequence", SqlDbType.Int, stop.sequence));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Pieces", SqlDbType.Int, stop.pieces));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Weight", SqlDbType.Int, stop.weight));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Reference1", SqlDbType.VarChar, stop.reference1, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Reference2", SqlDbType.VarChar, stop.reference2, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Rate", SqlDbType.Money, stop.rate));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Settlement", SqlDbType.Money, stop.settlement));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, stop.driverId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@InvoiceBatch", SqlDbType.Int, stop.invoiceBatch));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@InvoiceNumber", SqlDbType.Decimal, stop.invoiceNumber));
            // The name, street, city, state, zip and plus-4 values all come from the nested
            // address. The zip and plus-4 use its db-formatted properties, sized to the fixed 5-
            // and 4-character columns.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, stop.address.name, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, stop.address.address1, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, stop.address.city, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, stop.address.state, 3));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, stop.address.dbZip, 5));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, stop.address.dbPlus4, 4));
            // Stop type and stop class are sent as TinyInt, which matches the byte that FromDbRow
            // reads back for stop type.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopType", SqlDbType.TinyInt, stop.stopType));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Validated", SqlDbType.TinyInt, stop.address.validated));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PiecesCharge", SqlDbType.Money, stop.piecesCharge));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@WeightCharge", SqlDbType.Money, stop.weightCharge));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CompletedTime", SqlDbType.DateTime, stop.completedTime));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@POD", SqlDbType.VarChar, stop.pod, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PODComments", SqlDbType.VarChar, stop.podComments, 150));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscQty1", SqlDbType.Money, stop.miscQty1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscQty2", SqlDbType.Money, stop.miscQty2));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscItem1", SqlDbType.Int, stop.miscItem1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscItem2", SqlDbType.Int, stop.miscItem2));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscCharge1", SqlDbType.Money, stop.miscCharge1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@MiscCharge2", SqlDbType.Money, stop.miscCharge2));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ContractID", SqlDbType.Int, stop.contractId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopNotes", SqlDbType.VarChar, stop.stopNotes, 2000));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopClass", SqlDbType.TinyInt, stop.stopClass));
            // The updater is taken from the calling user, not from the stop, so any updatedBy
            // value already on the model is ignored on write.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OverRideDetail", SqlDbType.TinyInt, stop.overrideDetail));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CurrentLongRemarks", SqlDbType.VarChar, stop.currentLongRemarks, 200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CurrentShortRemarks", SqlDbType.VarChar, stop.currentShortRemarks, 200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargeItem", SqlDbType.Int, stop.routeSurchargeItem));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RouteSurchargePrice", SqlDbType.Money, stop.routeSurchargePrice));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopTimePreferredOverride", SqlDbType.SmallDateTime, stop.stoptimePreferredOverride));
            // Latitude and longitude are sent as decimals with no size or precision set here.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, stop.address.lat));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, stop.address.lon));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CompletionType", SqlDbType.TinyInt, stop.completionType));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ImportPKID", SqlDbType.Int, stop.importPkid));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField1", SqlDbType.VarChar, stop.userField1, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField2", SqlDbType.VarChar, stop.userField2, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField3", SqlDbType.VarChar, stop.userField3, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField4", SqlDbType.VarChar, stop.userField4, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField5", SqlDbType.VarChar, stop.userField5, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@UserField6", SqlDbType.VarChar, stop.userField6, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@EmailPod", SqlDbType.VarChar, stop.emailPod, 1200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopTimeMin", SqlDbType.SmallDateTime, stop.stopTimeMin));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@StopTimeMax", SqlDbType.SmallDateTime, stop.stopTimeMax));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ETA", SqlDbType.DateTime, stop.eta));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ArrivalTime", SqlDbType.DateTime, stop.arrivalTime));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@XMobileSecondaryLookup", SqlDbType.VarChar, stop.xMobileSecondaryLookup, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustomerRouteID", SqlDbType.VarChar, stop.customerRouteId, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustomerStopID", SqlDbType.VarChar, stop.customerStopId, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustomerAccountID", SqlDbType.VarChar, stop.customerAccountId, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IsParent", SqlDbType.Bit, stop.isParent));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ParentStop", SqlDbType.Int, stop.parentStop));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OverrideGLAccountID", SqlDbType.Int, stop.overrideGlAccountId));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@OriginalPostDate", SqlDbType.DateTime, stop.originalPostDate));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@BookedAmount", SqlDbType.Money, stop.bookedAmount));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, stop.address.address2, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RateChartOverrideLookup", SqlDbType.VarChar, stop.ratechartOverrideLookup, 200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@BOL", SqlDbType.VarChar, stop.bol, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AdvancedFallbackLookup1", SqlDbType.VarChar, stop.advancedFallbackLookup1, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AdvancedFallbackLookup2", SqlDbType.VarChar, stop.advancedFallbackLookup2, 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RemoteOPKID", SqlDbType.Int, stop.remoteOpkid));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ImmediateScanEvent", SqlDbType.Bit, stop.immediateScanEvent));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RateChartSecondaryLookup", SqlDbType.VarChar, stop.rateChartSecondaryLookup, 200));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ParcelShortageAcknowledged", SqlDbType.DateTime, stop.parcelShortageAcknowledged));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@ForceLocationScan", SqlDbType.Int, stop.forceLocationScan));


            return sqlParams;
        }

        public int Delete(int pkid, User user)
        {
            UserAccessChecks.UserCanDeleteRouteStop(pkid, user);

            int deleteResult = Delete(new List<int>() { pkid }, user);

            if (deleteResult == 0)
            {
                throw new EntityDoesNotExistException($"Route Stop not found for ID '{pkid}'");
            }

            return deleteResult;
        }

        /// <summary>
        /// A null user or null list is rejected by the argument validators. An empty list returns 0
        /// without a database call. Duplicates are removed, so [5, 5, 7] becomes [5, 7], and each
        /// id is checked once. All permission checks run before the procedure, so a failing check
        /// stops the method before any stop is deleted.
        /// </summary>
        public int Delete(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty()) return 0;

            ids = ids.Distinct().ToList();

            foreach (var id in ids)
            {
                UserAccessChecks.UserCanDeleteRouteStop(id, user);
            }

            List<SqlParameter> sqlParams = new List<SqlParameter>();

            // The ids become a one-column DataTable named ID so they can be sent as a single
            // table-valued parameter.
            DataTable idsTable = DataTableUtility.ListToDataTable(ids, "ID");

            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));

            var resultSet = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(resultSet);

            var dataSet = _syradex.FetchSP(SP_DELETE_BY_IDS, sqlParams);
            var table = dataSet.GetFirstTable();

            // The result is the procedure's @RowCount output, cast directly, so it reflects what
            // the procedure reports as deleted rather than the number of ids passed in.
            return (int)resultSet.Value;
        }

        /// <summary>
        /// Paged search in two steps. The first procedure returns only the matching ids for the
        /// requested page and the total match count. SelectMany then loads full rows for those ids,
        /// with no optional side data, using the same sort column and direction so the page keeps
        /// its order.
        /// </summary>
        public PaginatedRouteStops Select(User user, int pageNum = 0, int pageSize = 0, ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, ROUTE_STOP_SEARCH_COLUMN? searchColumn = ROUTE_STOP_SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            IXdUserService xdService = new XdUserService();

            // The user's allowed business units are looked up through the user service. They limit
            // which stops the search procedure may return.
            XdUser xdUserLookup = xdService.Get(user.GetIdAsString(), user, false);

            DataTable dtAllowedBU = DataTableUtility.ListToDataTable(xdUserLookup.allowedBusinessUnits, "ID");

            // With no allowed business units, an empty page with a total of 0 is returned and
            // neither procedure is run.
            if (dtAllowedBU.Rows.Count == 0)
                return new PaginatedRouteStops
                {
                    routeStops = new RouteStops(),
                    totalCount = 0
                };

            var sqlParams = new List<SqlParameter>();
            // A size of -1 gives a VarChar(max) parameter. The search column and sort column enum
            // values are handed to the helper as VarChar.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // sortDirection.Value throws InvalidOperationException when null is passed, so callers
            // must give a direction even though the parameter is nullable.
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@AllowedBusinessUnits", SqlDbType.Structured, dtAllowedBU));

            var countSqlParameter = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(countSqlParameter);

            var ids = new List<int>();

            var serialized = _syradex.FetchSP(SP_SELECT_IDS_BY_SEARCH, sqlParams).GetFirstTable();
            foreach (DataRow row in serialized.Rows)
            {
                // Each row must have a non-null ID, because .Value on a null result throws.
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // A DBNull total, which the procedure can leave when it does not set the output, is
            // read as a count of 0 instead of failing the cast.
            int totalCount = countSqlParameter.Value is System.DBNull ? 0 : (int)countSqlParameter.Value;

            // SelectMany checks read permission again for each returned id before loading the
            // rows.
            var routeStops = SelectMany(ids, false, false, false, false, user, false, false, sortColumn, sortDirection);

            return new PaginatedRouteStops
            {
                routeStops = routeStops,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Loads one stop through SelectMany with the chosen extras. If no row comes back, it
        /// throws EntityDoesNotExistException instead of returning null.
        /// </summary>
        public RouteStop Select(int pkid, User user, bool includeStatusCodes = false, bool includeParcels = false, bool includeSig = false, bool includeRouteChain = false, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false)
        {
            UserAccessChecks.UserCanReadRouteStop(pkid, user);

            RouteStops selectResult = SelectMany(new List<int> { pkid }, includeStatusCodes, includeParcels, includeSig, includeRouteChain, user, includeSimpleAttachments, includeParcelAssignmentItems);

            if (selectResult.Count > 0) return selectResult[0];

            throw new EntityDoesNotExistException($"Route Stop not found for ID '{pkid}'");

        }

        /// <summary>
        /// The side data is fetched in bulk for all ids before the main query, then joined to each
        /// mapped row through dictionaries keyed by stop id. Each optional flag controls both
        /// whether its lookup runs and whether the matching model property is set, so with a flag
        /// off that property is left untouched on the model.
        /// </summary>
        public RouteStops SelectMany(List<int> pkids, bool includeStatusCodes, bool includeParcels, bool includeSig, bool includeRouteChain, User user, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false, ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(pkids, "id list");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // A null list fails validation above, and an empty list returns an empty result
            // without touching the database.
            if (pkids.IsNullOrEmpty()) return new RouteStops();

            // Duplicate ids are removed so that each id is checked and sent only once; the list
            // passed to every later lookup and to the procedure is this distinct copy.
            pkids = pkids.Distinct().ToList();

            foreach (var pkid in pkids)
            {
                UserAccessChecks.UserCanReadRouteStop(pkid, user);
            }

            IRequiredDriverInputService svc = new RequiredDriverInputService();

            // Required driver input is always loaded, whatever the flags. ToDictionary keys it by
            // parentId and throws ArgumentException if two containers share a parent id.
            var rdiDict = svc.Get(pkids.Select(x => (decimal)x).ToList(), RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ROUTE_STOP, user, RequiredDriverInputEnums.SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING).ToDictionary(x => x.parentId);
            // Required parcel counts are also always loaded, one procedure call for the whole id
            // set.
            var requiredCounts = GetRequiredParcelCountsAsDictionary(pkids);
            // This single instance is the fallback used for every stop that has no required-count
            // rows.
            var requiredCount = new RequiredParcelTypeCounts();

            IDictionary<int, AssignedStatusCodes> assignedStatusCodeDict = null;
            // Status codes arrive as one flat list for all stops and are grouped here by their
            // orsid, creating a container the first time each stop id is seen.
            if (includeStatusCodes)
            {
                OrderRouteStopStatusCode statusSvc = new OrderRouteStopStatusCode(_syradex);
                var allCodes = statusSvc.SelectCodes(pkids, user);
                assignedStatusCodeDict = new Dictionary<int, AssignedStatusCodes>();
                foreach (var code in allCodes)
                {
                    if (!assignedStatusCodeDict.ContainsKey(code.orsid.Value))
                    {
                        assignedStatusCodeDict.Add(code.orsid.Value, new AssignedStatusCodes());
                    }

                    assignedStatusCodeDict[code.orsid.Value].Add(code);
                }
            }

            IDictionary<decimal, string> signatures = null;
            // Signatures are keyed by parent id using Dictionary.Add, so two signatures for the
            // same stop throw ArgumentException.
            if (includeSig)
            {
                signatures = new Dictionary<decimal, string>();
                ISignatureService signSvc = new SignatureService();
                var sigs = signSvc.GetSignatures(TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, pkids.Select(x => (decimal)x).ToList(), user);
                foreach (var sig in sigs)
                {
                    signatures.Add(sig.parentId, sig.base64EncodedSignature);
                }
            }

            IDictionary<decimal, Parcels> parcelsDict = null;

            // Parcels are fetched once for all stops and indexed by each stop they are assigned
            // to, so one parcel can appear under several stop ids.
            if (includeParcels)
            {
                IParcelLookupService parcelSvc = new ParcelLookupService();
                var parcels = parcelSvc.GetParcelsFromRouteStops(pkids, user, includeParcelAssignmentItems);
                parcelsDict = new Dictionary<decimal, Parcels>();
                foreach (var parcel in parcels)
                {
                    // Grouping by parcelParentId and keeping each group's key gives the distinct
                    // stop ids for the parcel. For example, assignments to stops 10, 10 and 11
                    // give [10, 11], so the parcel is added once under each. A null parcel or null
                    // assignment list gives null and is skipped.
                    var routeStopLinks = parcel?.assignments?
                        .GroupBy(a => a.parcelParentId)
                        .Select(grp => grp.First())
                        .Select(a => a.parcelParentId).ToList();

                    routeStopLinks?.ForEach(id =>
                    {
                        // Assignments with no parent id are ignored rather than indexed.
                        if (id != null)
                        {
                            if (!parcelsDict.ContainsKey(id.Value))
                            {
                                parcelsDict.Add(id.Value, new Parcels());
                            }

                            parcelsDict[id.Value].Add(parcel);
                        }
                    });
                }
            }

            RouteStops list = new RouteStops();
            // The distinct ids are sent as a one-column table named StopIDs, along with the
            // route-chain flag and the same sort settings the paged search used.
            DataTable stopIds = DataTableUtility.ListToDataTable(pkids, "StopIDs");

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, stopIds));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@includeRouteChain", SqlDbType.Bit, includeRouteChain));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            // The using block disposes the DataSet once every row has been mapped into models.
            using (DataSet ds = _syradex.FetchSP(SP_SELECT_ROUTE_STOPS, sqlParams))
            {
                // If the procedure returns no table or no rows, the attachment lookup is skipped
                // and an empty list is returned.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    IFileService svcFile = new FileService();
                    // Attachments are fetched only when asked for, in one call for all ids, and
                    // only once there are rows to attach them to.
                    IDictionary<decimal, SimpleAttachments> atts = includeSimpleAttachments ?
                        svcFile.ListAttachmentsAsDictionary(pkids.Select(x => (decimal)x).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user) :
                        null;

                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // FromDbRow maps the columns and joins the driver input. The lines below
                        // attach each enabled extra, using an empty container when the dictionary
                        // has no entry for this stop.
                        RouteStop model = FromDbRow(row, rdiDict, user);

                        model.requiredTypeCounts = requiredCounts.GetValueIfExists(model.id, requiredCount);

                        if (includeSimpleAttachments) model.simpleAttachments = atts != null ? atts.GetValueIfExists<decimal, SimpleAttachments>(model.id, new SimpleAttachments()) : null;

                        if (includeStatusCodes)
                        {
                            model.statusCodes = assignedStatusCodeDict.GetValueIfExists(model.id, new AssignedStatusCodes());
                        }

                        if (includeSig)
                        {
                            // A stop with no signature gets null rather than an empty string.
                            model.base64EncodedSignature = signatures.GetValueIfExists(model.id, null);
                        }

                        if (includeParcels)
                        {
                            // The stop's parcels are wrapped in a new Parcels instance. A stop
                            // with no linked parcels gets an empty collection, not null.
                            model.parcels = new Parcels(parcelsDict.GetValueIfExists(model.id, new Parcels()));
                        }

                        list.Add(model);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Runs the required-counts procedure for the distinct ids. A null DataSet yields an empty
        /// dictionary rather than an exception.
        /// </summary>
        private Dictionary<int, RequiredParcelTypeCounts> GetRequiredParcelCountsAsDictionary(List<int> pkids)
        {
            if (pkids.IsNullOrEmpty()) return new Dictionary<int, RequiredParcelTypeCounts>();

            pkids = pkids.Distinct().ToList();

            Dictionary<int, RequiredParcelTypeCounts> result = new Dictionary<int, RequiredParcelTypeCounts>();

            DataTable stopIds = DataTableUtility.ListToDataTable(pkids, "StopIDs");

            // This lookup uses the Parameter type instead of SqlParameter, so it goes through the
            // FetchSP overload that takes that type.
            List<Parameter> sqlParams = new List<Parameter>()
            {
                new Parameter("@IDList", SqlDbType.Structured, stopIds)
            };

            DataSet dataSet = _syradex.FetchSP(SP_GET_PARCEL_REQD_TYPE_COUNTS_BY_STOP_IDS, sqlParams);
            var dtReqTypesCounts = dataSet != null ? dataSet.GetFirstTable() : null;
            result = PopulateRequiredCountsDict(dtReqTypesCounts);

            return result;
        }

        /// <summary>
        /// Groups count rows by StopId. For example, rows (7, type A), (7, type B) and (9, type A)
        /// give 7 mapped to [A, B] and 9 mapped to [A]. A null table gives an empty dictionary, and
        /// a row with a null StopId throws.
        /// </summary>
        private Dictionary<int, RequiredParcelTypeCounts> PopulateRequiredCountsDict(DataTable dt)
        {
            Dictionary<int, RequiredParcelTypeCounts> reqCountsDict = new Dictionary<int, RequiredParcelTypeCounts>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int pkid = row.GetFromDB<int>("StopId").Value;
                    var countObj = RequiredParcelTypeFromDbRow(row);

                    if (reqCountsDict.ContainsKey(pkid))
                    {
                        var requiredCounts = reqCountsDict[pkid];
                        requiredCounts.Add(countObj);
                    }
                    else
                    {
                        RequiredParcelTypeCounts requiredCounts = new RequiredParcelTypeCounts();
                        requiredCounts.Add(countObj);
                        reqCountsDict.Add(pkid, requiredCounts);
                    }
                }
            }
            return reqCountsDict;
        }

        /// <summary>
        /// Negative look-back minutes are rejected before any query. The optional dates are sent as
        /// dates only, with the time of day dropped, and are left out entirely when null. The
        /// procedure returns only ids, which are then loaded in full with parcels and route chains.
        /// </summary>
        public RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverID(int driverID, DateTime? additionalDate, int completedLookBackMinutes, bool includeStopsFromOrderSortRules, DateTime? currentDate, User user)
        {
            if (completedLookBackMinutes < 0)
            {
                throw new DataValidationException($"The number of minutes to look back for completed route stops cannot be negative: {completedLookBackMinutes}");
            }

            RouteStops model = new RouteStops();

            List<Parameter> sqlParams = new List<Parameter>()
            {
                new Parameter("@DriverID", SqlDbType.Int, driverID),
                new Parameter("@MinutesLookBack", SqlDbType.Int, completedLookBackMinutes),
                new Parameter("@IncludeStopsFromOrderSortRules", SqlDbType.Bit, includeStopsFromOrderSortRules),
            };

            if (additionalDate.HasValue) sqlParams.Add(new Parameter("@AdditionalDate", SqlDbType.Date, additionalDate.Value.Date));

            if (currentDate.HasValue) sqlParams.Add(new Parameter("@CurrentDate", SqlDbType.Date, currentDate.Value.Date));

            DataSet dataSet = _syradex.FetchSP(SP_GET_TODAYS_AND_OPTIONAL_COMPLETED_ROUTE_STOPS_BY_DRIVER, sqlParams);

            DataTable table = dataSet.GetFirstTable();

            List<int> pkids = new List<int>();

            foreach (DataRow row in table.Rows) pkids.Add(row.GetFromDB<int>("pkid").Value);

            // Users without elevated privileges keep only the ids their route stop permissions
            // mark as readable, so SelectMany's own per-id check runs only on ids the user can
            // read.
            if(!user.HasElevatedPrivileges) pkids = pkids.Where(s => user.GetRouteStopPermissions(s).canRead).ToList();

            // Arguments in order: no status codes, with parcels, no signature, with route chain.
            model = SelectMany(pkids, false, true, false, true, user);

            // Rebuilds each stop's parcel list from clones of parcels that have at least one
            // assignment to that stop. A parcel shared by two stops therefore becomes a separate
            // object in each stop's list.
            foreach (var m in model)
            {
                var p = new Parcels();

                foreach (var parcel in m.parcels)
                {
                    if (parcel.assignments.Count(a => a.parcelParentId == m.id) > 0)
                    {
                        p.Add(parcel.Clone() as Parcel);
                    }
                }

                m.parcels = p;
            }

            return model;
        }

        /// <summary>
        /// A user id must be given. The route id must be 1 to 10 characters, matching the
        /// VarChar(10) parameter, so an 11-character route id is rejected before the query. Rows
        /// from the procedure's first table are mapped with the lighter overview mapper.
        /// </summary>
        public RouteStopOverviews GetRouteStopOverviews(string userID, string routeID, DateTime postDate, User user)
        {
            if (String.IsNullOrEmpty(userID))
            {
                throw new DataValidationException($"The userID field must be populated");
            }

            if (String.IsNullOrEmpty(routeID) || routeID.Length > 10)
            {
                throw new DataValidationException($"The routeID '{routeID}' must have a length between 1 and 10 characters");
            }

            RouteStopOverviews model = new RouteStopOverviews();

            List<Parameter> sqlParams = new List<Parameter>()
            {
                new Parameter("@UserID", SqlDbType.VarChar, userID, 50),
                new Parameter("@RouteID", SqlDbType.VarChar, routeID, 10),
                new Parameter("@PostDate", SqlDbType.DateTime, postDate)
            };

            var results = _syradex.FetchSP(SP_GET_ROUTE_STOP_OVERVIEWS, sqlParams);
            foreach (DataRow row in results.Tables[0].Rows)
            {
                model.Add(GetRouteStopOverviewfromDbRow(row, user));
            }

            return model;
        }

        /// <summary>
        /// The permission check runs first. The event-specific parameters come first, followed by
        /// the key, the updater, the row version and the two output flags. The flags are then
        /// validated in the same order as in Update: existence first, then sync.
        /// </summary>
        public void ProcessStatusEvent(int routeStopID, User user, RouteStopStatusEvent statusEvent, bool skipRowVersionCheck = false)
        {
            new RouteStopPermissions().UpdateRouteStatusEventsPermissionsCheck(user, routeStopID);

            List<SqlParameter> sqlParams = GetStatusEventParameters(statusEvent, user);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, routeStopID));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : statusEvent.rowVersion));

            SqlParameter spResult = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(spResult);

            SqlParameter dataSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParams.Add(dataSync);

            _syradex.FetchSP(SP_PROCESS_ROUTE_STOP_STATUS_EVENT, sqlParams);
            SqlParameterHelper.ValidateSpResult(spResult, $"The Work Order ID '{routeStopID}' was not found");
            SqlParameterHelper.ValidateDataSync(dataSync, $"The Work Order ID '{routeStopID}' has been modified by another user");
        }

        /// <summary>
        /// Builds one count entry from a required-counts row. ParcelTypeID must be non-null because
        /// .Value is taken, while pieces and ScannedWhen stay nullable.
        /// </summary>
        private static RequiredParcelTypeCount RequiredParcelTypeFromDbRow(DataRow row)
        {
            RequiredParcelTypeCount count = new RequiredParcelTypeCount();

            ParcelRequiredType reqType = new ParcelRequiredType();
            var pktId = row.GetFromDB<byte>("ParcelTypeID").Value;
            reqType.id = pktId;
            reqType.description = row.GetFromDB("Description");

            count.parcelType = reqType;

            count.count = row.GetFromDB<int>("pieces");
            count.capturedWhen = row.GetFromDB<DateTime>("ScannedWhen");

            return count;
        }

        /// <summary>
        /// Chooses parameters by event type. ARRIVED sends only ArrivalTime. COMPLETED sends
        /// CompletedTime, adds a CompletionType of 5 for inet users, and adds pod only when it is
        /// not blank. Any other event value adds nothing, so only the common parameters from
        /// ProcessStatusEvent reach the procedure.
        /// </summary>
        private List<SqlParameter> GetStatusEventParameters(RouteStopStatusEvent statusEvent, User user)
        {
            List<SqlParameter> spParameters = new List<SqlParameter>();
            switch(statusEvent.statusEvent)
            {
                case RouteStopEnums.STATUS_EVENT.ARRIVED:
                    spParameters.Add(SqlParameterHelper.createSqlParameter("ArrivalTime", SqlDbType.DateTime, statusEvent.occurredAt));
                    break;
                case RouteStopEnums.STATUS_EVENT.COMPLETED:
                    spParameters.Add(SqlParameterHelper.createSqlParameter("CompletedTime", SqlDbType.DateTime, statusEvent.occurredAt));
                    if (user.IsInetUser) spParameters.Add(SqlParameterHelper.createSqlParameter("CompletionType", SqlDbType.Int, 5));
                    if (!string.IsNullOrWhiteSpace(statusEvent.pod))
                    {
                        spParameters.Add(SqlParameterHelper.createSqlParameter("pod", SqlDbType.VarChar, statusEvent.pod));
                    }
                    break;
            }

            return spParameters;
        }

        /// <summary>
        /// Maps one stop row. Columns cast directly, such as pkid, postdate, billingStatus,
        /// settlementStatus, overrideCommission, custid, isactive and timestamp, must be present
        /// and non-null, or the cast throws. A new customer service and a global profile lookup are
        /// created for every row mapped.
        /// </summary>
        private RouteStop FromDbRow(DataRow row, Dictionary<decimal, RequiredDriverInputContainer> rdiDict, User user)
        {

            var model = new RouteStop();
            ICustomerService custSvc = new CustomerService();
            GlobalProfile ctProf = profSvc.GetGlobalProfile(true);

            model.id = (int)row["pkid"];
            // True only when the ReceiveStopPKID column exists and holds a value; a missing column
            // or null value gives false.
            model.isReceiveStop = row.GetFromDBIfExists<int>("ReceiveStopPKID") != null;
            model.contractStopId = row["contractStopId"] is DBNull ? (int?)null : (int)row["contractStopId"];
            model.stampId = row["StampId"] is DBNull ? (decimal?)null : (decimal)row["StampId"];
            model.postDate = (DateTime)row["postdate"];
            model.billingStatus = (int)row["billingStatus"];
            model.settlementStatus = (int)row["settlementStatus"];
            model.billingGroup = row["billingGroup"] is DBNull ? null : row["billingGroup"].ToString();
            model.routeId = row["routeid"].ToString();
            model.sequence = row["sequence"] is DBNull ? (int?)null : (int)row["sequence"];
            model.overrideCommission = (bool)row["overrideCommission"];
            model.pieces = row["pieces"] is DBNull ? (int?)null : (int)row["pieces"];
            model.weight = row["weight"] is DBNull ? (int?)null : (int)row["weight"];
            model.reference1 = row["reference1"] is DBNull ? null : row["reference1"].ToString();
            model.reference2 = row["reference2"] is DBNull ? null : row["reference2"].ToString();
            model.rate = row["rate"] is DBNull ? (decimal?)null : (decimal)row["rate"];
            model.settlement = row["settlement"] is DBNull ? (decimal?)null : (decimal)row["settlement"];
            model.driverId = row["driverid"] is DBNull ? (int?)null : (int)row["driverid"];
            model.invoiceNumber = row["invoicenumber"] is DBNull ? (decimal?)null : (decimal)row["invoicenumber"];
            model.invoiceBatch = row["invoicebatch"] is DBNull ? (int?)null : (int)row["invoicebatch"];
            model.stopType = row.GetFromDB<byte>("stoptype");
            model.piecesCharge = row["piecesCharge"] is DBNull ? (decimal?)null : (decimal)row["piecesCharge"];
            model.weightCharge = row["weightCharge"] is DBNull ? (decimal?)null : (decimal)row["weightCharge"];
            model.custId = (int)row["custid"];
            model.completedTime = row["completedTime"] is DBNull ? (DateTime?)null : (DateTime)row["completedTime"];
            model.pod = row["pod"] is DBNull ? null : row["pod"].ToString();
            model.miscQty1 = row["miscQty1"] is DBNull ? (decimal?)null : (decimal)row["miscQty1"];
            model.miscQty2 = row["miscQty2"] is DBNull ? (decimal?)null : (decimal)row["miscQty2"];
            model.miscItem1 = row["miscitem1"] is DBNull ? (int?)null : (int)row["miscitem1"];
            model.miscItem2 = row["miscitem2"] is DBNull ? (int?)null : (int)row["miscitem2"];
            model.miscCharge1 = row["misccharge1"] is DBNull ? (decimal?)null : (decimal)row["misccharge1"];
            model.miscCharge2 = row["misccharge2"] is DBNull ? (decimal?)null : (decimal)row["misccharge2"];
            model.contractId = row["contractid"] is DBNull ? (int?)null : (int)row["contractid"];
            // DBNull.ToString() returns an empty string, so null notes become "" here instead of
            // null. The customer route, stop and account ids further down are read the same way.
            model.stopNotes = row["stopnotes"].ToString();
            // Stop class and completion type are stored as numbers and turned into enum values by
            // index; completion type goes through Convert.ToInt32 so both tinyint and int columns
            // work.
            model.stopClass = EnumUtility.GetByIndex<RouteStopEnums.STOP_CLASS>(row.GetFromDB<byte>("stopclass"));
            model.updatedBy = row["updatedby"] is DBNull ? null : row["updatedby"].ToString();
            model.overrideDetail = row["overrideDetail"] is DBNull ? (byte?)null : (byte)row["overrideDetail"];
            model.currentLongRemarks = row.GetFromDBIfExists("LongRemarks");
            model.currentShortRemarks = row.GetFromDBIfExists("ShortRemarks");
            model.routeSurchargeItem = row["routesurchargeitem"] is DBNull ? (int?)null : (int)row["routesurchargeitem"];
            model.routeSurchargePrice = row["routesurchargeprice"] is DBNull ? (decimal?)null : (decimal)row["routesurchargeprice"];
            model.stoptimePreferredOverride = row["stoptimepreferredoverride"] is DBNull ? (DateTime?)null : (DateTime)row["stoptimepreferredoverride"];
            model.completionType = row["completionType"] is DBNull ? (WorkOrderEnums.COMPLETION_TYPE?)null : EnumUtility.GetByIndex<WorkOrderEnums.COMPLETION_TYPE>(Convert.ToInt32(row["completionType"]));
            model.isActive = (bool)row["isactive"];
            model.importPkid = row["importPkid"] is DBNull ? (int?)null : (int)row["importPkid"];
            model.userField1 = row["userfield1"] is DBNull ? null : row["userfield1"].ToString();
            model.userField2 = row["userfield2"] is DBNull ? null : row["userfield2"].ToString();
            model.userField3 = row["userfield3"] is DBNull ? null : row["userfield3"].ToString();
            model.userField4 = row["userfield4"] is DBNull ? null : row["userfield4"].ToString();
            model.userField5 = row["userfield5"] is DBNull ? null : row["userfield5"].ToString();
            model.userField6 = row["userfield6"] is DBNull ? null : row["userfield6"].ToString();
            model.emailPod = row["emailpod"] is DBNull ? null : row["emailpod"].ToString();
            // The window is filled from the StopTimeMinActual and StopTimeMaxActual columns, not
            // from columns named StopTimeMin and StopTimeMax.
            model.stopTimeMin = row["StopTimeMinActual"] is DBNull ? null : (DateTime?)row["StopTimeMinActual"];
            model.stopTimeMax = row["StopTimeMaxActual"] is DBNull ? null : (DateTime?)row["StopTimeMaxActual"];

            // The ETA is exposed when the global profile allows it or the user is not an inet
            // user; otherwise it stays unset on the model.
            if (ctProf.displayETA || !user.IsInetUser)
            {
                model.eta = row["ETA"] is DBNull ? null : (DateTime?)row["ETA"];
            }
            model.arrivalTime = row["ArrivalTime"] is DBNull ? null : (DateTime?)row["ArrivalTime"];
            model.updatedWhen = row["updatedWhen"] is DBNull ? null : (DateTime?)row["updatedwhen"];
            model.xMobileSecondaryLookup = row["xmobilesecondarylookup"] is DBNull ? null : row["xmobilesecondarylookup"].ToString();
            model.customerRouteId = row["customerRouteID"].ToString();
            model.customerStopId = row["customerStopID"].ToString();
            model.customerAccountId = row["customeraccountid"].ToString();
            model.isParent = row["isParent"] is DBNull ? (bool?)null : (bool)row["isParent"];
            model.parentStop = row["parentStop"] is DBNull ? (int?)null : (int)row["parentStop"];
            model.overrideGlAccountId = row["overrideglaccountid"] is DBNull ? (int?)null : (int)row["overrideglaccountid"];
            model.originalPostDate = row["originalpostdate"] is DBNull ? (DateTime?)null : (DateTime)row["originalpostdate"];
            model.bookedAmount = row["bookedAmount"] is DBNull ? (decimal?)null : (decimal)row["bookedAmount"];
            model.rowVersion = (Byte[])row["timestamp"];
            model.createdBy = row["CreatedBy"] is DBNull ? null : row["CreatedBy"].ToString();
            model.createdWhen = row["CreatedWhen"] is DBNull ? null : (DateTime?)row["CreatedWhen"];
            model.ratechartOverrideLookup = row["RateChartOverrideLookup"] is DBNull ? null : row["RateChartOverrideLookup"].ToString();
            model.bol = row["bol"] is DBNull ? null : row["bol"].ToString();
            model.advancedFallbackLookup1 = row["advancedfallbacklookup1"] is DBNull ? null : row["advancedfallbacklookup1"].ToString();
            model.advancedFallbackLookup2 = row["advancedfallbacklookup2"] is DBNull ? null : row["advancedfallbacklookup2"].ToString();
            model.remoteOpkid = row["remoteOpkid"] is DBNull ? (int?)null : (int)row["remoteOpkid"];
            model.immediateScanEvent = row["immediatescanevent"] is DBNull ? (bool?)null : (bool)row["immediatescanevent"];
            model.rateChartSecondaryLookup = row["ratechartsecondarylookup"] is DBNull ? null : row["ratechartsecondarylookup"].ToString();
            // A force-location-scan value is mapped by index, falling back to NONE when there is
            // no value to map.
            model.forceLocationScan = EnumUtility.GetByIndex<WorkOrderEnums.LOCATION_SCANS>(row.GetFromDB<int>("ForceLocationScan"), WorkOrderEnums.LOCATION_SCANS.NONE);

            // Status is read only if the result set includes it; null becomes index 0, and the
            // enum's name is stored as a string.
            if (row.Table.Columns.Contains("StopStatus"))
            {
                var status = row["StopStatus"] is DBNull ? 0 : (int)row["StopStatus"];
                model.routeStopStatus = EnumUtility.GetByIndex<RouteStopEnums.ROUTE_STOP_STATUS>(status).ToString();
            }

            if (row.Table.Columns.Contains("podComments")) model.podComments = row["podComments"] is DBNull ? null : row["podComments"].ToString();

            var add = new Address();
            add.name = row["name"] is DBNull ? null : row["name"].ToString();
            add.address1 = row["address"] is DBNull ? null : row["address"].ToString();
            add.address2 = row["address2"] is DBNull ? null : row["address2"].ToString();
            add.city = row["city"] is DBNull ? null : row["city"].ToString();
            add.state = row["state"] is DBNull ? null : row["state"].ToString().Trim();
            add.dbZip = row["zip"] is DBNull ? null : row["zip"].ToString().Trim();
            add.dbPlus4 = row["plus4"] is DBNull ? null : row["plus4"].ToString().Trim();
            add.validated = EnumUtility.GetByIndex<AddressEnums.ADDRESS_VALIDATION>(row.GetFromDB<byte>("validated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            // Coordinates are set only when both are present, so a row with a latitude but no
            // longitude leaves both unset.
            if (row["Lat"] is DBNull == false && row["Lon"] is DBNull == false)
            {
                add.lat = (decimal?)row["Lat"];
                add.lon = (decimal?)row["Lon"];
            }

            model.address = add;

            // The customer is looked up again from custid by a separate service call for each row.
            model.customer = custSvc.GetSimplifiedCustomer((int)row["custid"], user);
            // The driver-input dictionary is keyed by decimal, so the int id is cast before the
            // lookup; a stop without an entry gets null.
            model.requiredDriverInput = rdiDict.GetValueIfExists((decimal)model.id, null);
            // A null stop type gives the literal text NULL; any other value must be a key in the
            // stop-type map.
            model.stopTypeName = model.stopType != null ? stopTypeMapping[(byte)model.stopType] : "NULL";
            model.chainToStops = GetRouteChain(row);
            model.parcelShortageAcknowledged = row.GetFromDBIfExists<DateTime>("ParcelShortageAcknowledged");

            // OverrideMinMaxReady must be non-null, because .Value throws on a missing value.
            model.overrideMinMaxReady = row.GetFromDB<bool>("OverrideMinMaxReady").Value;

            return model;
        }

        /// <summary>
        /// Merges whichever of the route chain, forward chain and return stop columns exist into
        /// one array of ids. For example, Route_Chain "12,13,,14", Forward_Chain "14,15" and
        /// ReturnStop 9 give 12, 13, 14, 15 and r9, with the empty piece and the repeated 14
        /// removed. Pieces are not trimmed, so " 14" and "14" count as different.
        /// </summary>
        private String[] GetRouteChain(DataRow row)
        {
            IEnumerable<string> GetList(string s)
            {
                return s?.Split(',').Where(i => !string.IsNullOrWhiteSpace(i));
            }

            IEnumerable<string> list = null;
            if (row.Table.Columns.Contains("Route_Chain"))
            {
                string chain = row["Route_Chain"] is DBNull ? null : (string)row["Route_Chain"];
                list = GetList(chain);
            }
            if (row.Table.Columns.Contains("Forward_Chain"))
            {
                var forward = row["Forward_Chain"] is DBNull ? null : (string)row["Forward_Chain"];
                var  forwardList = GetList(forward);
                // Either side may be null here. The lists are joined only when both exist;
                // otherwise whichever one exists is used.
                list = list?.Concat(forwardList ?? Enumerable.Empty<string>()) ?? forwardList;
            }
            if (row.Table.Columns.Contains("ReturnStop"))
            {
                // The return stop is prefixed with r so it can be told apart from plain chain ids
                // in the same array.
                string returnValue = row["ReturnStop"] is DBNull ? null : $"r{row.GetFromDB<int>("ReturnStop")}";
                if (!String.IsNullOrWhiteSpace(returnValue))
                {
                    var retList = new List<string>();
                    retList.Add(returnValue);
                    list = list?.Concat(retList) ?? retList; 
                }
            }

            // When no chain column exists or every value is null, an empty array is returned,
            // never null.
            return list?.Distinct().ToArray() ?? new String[] { };
        }

        /// <summary>
        /// Maps a lighter overview row. Unlike FromDbRow, it reads StopStatus through a helper with
        /// defaults and stores the enum value, not its name. It reads lat and lon independently, so
        /// one can be set without the other. It applies the same ETA visibility rule.
        /// </summary>
        private RouteStopOverview GetRouteStopOverviewfromDbRow(DataRow row, User user)
        {
            GlobalProfile ctProf = profSvc.GetGlobalProfile(true);
            var model = new RouteStopOverview();
            model.id = (int)row["PKID"];
            // The as cast turns DBNull into null without a type check exception.
            model.sequence = row["sequence"] as int?;
            model.pieces = row["pieces"] is DBNull ? (int?)null : (int)row["pieces"];
            model.weight = row["weight"] is DBNull ? (int?)null : (int)row["weight"];
            model.stopTimePreferredOverride = row["StopTimePreferredOverride"] is DBNull ? (DateTime?)null : (DateTime)row["StopTimePreferredOverride"];
            model.stopTimeMin = row["StopTimeMin"] is DBNull ? (DateTime?)null : (DateTime)row["StopTimeMin"];
            model.stopTimeMax = row["StopTimeMax"] is DBNull ? (DateTime?)null : (DateTime)row["StopTimeMax"];
            model.completedTime = row["completedTime"] is DBNull ? (DateTime?)null : (DateTime)row["completedTime"];
            model.currentShortRemarks = row["currentShortremarks"] is DBNull ? null : row["currentShortremarks"].ToString();
            model.stopTypeName = row["stopTypeName"] is DBNull ? null : row["stopTypeName"].ToString();
            model.isActive = (bool)row["IsActive"];
            if (ctProf.displayETA || !user.IsInetUser) model.eta = row.GetFromDBIfExists<DateTime>("ETA");

            int status = row.GetFromDBIfExists<int>("StopStatus", 0, 0);
            model.routeStopStatus = EnumUtility.GetByIndex<RouteStopEnums.ROUTE_STOP_STATUS>(status);

            model.rowVersion = row.GetFromDB<Byte[]>("Timestamp");


            var add = new Address();
            add.name = row["name"] is DBNull ? null : row["name"].ToString();
            add.address1 = row["address"] is DBNull ? null : row["address"].ToString();
            add.address2 = row["address2"] is DBNull ? null : row["address2"].ToString();
            add.city = row["city"] is DBNull ? null : row["city"].ToString();
            add.state = row["state"] is DBNull ? null : row["state"].ToString().Trim();
            add.dbZip = row["zip"] is DBNull ? null : row["zip"].ToString().Trim();
            add.dbPlus4 = row["plus4"] is DBNull ? null : row["plus4"].ToString().Trim();
            add.lat = row.GetFromDBIfExists<decimal>("lat");
            add.lon = row.GetFromDBIfExists<decimal>("lon");
            model.address = add;

            return model;
        }

        /// <summary>
        /// Loads the stop-type id-to-name map using a privilege-elevated xdUser built from a fixed
        /// name. The lookup therefore does not depend on any calling user, which the constructor
        /// does not have.
        /// </summary>
        private void PopulateStopTypeMapping()
        {
            IStopTypeService svc = new StopTypeService();
            var stopTypeLookup = svc.Get(new xdUser("OrderRouteStop").ElevatePrivilege());
            stopTypeMapping = stopTypeLookup.PropertiesToDictionary(x => x.id, x => x.name);
        }

    }
}
