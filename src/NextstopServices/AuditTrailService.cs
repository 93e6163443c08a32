/*
 * Fetches audit-trail records for one table and data key in two stored-procedure round trips. The
 * first call searches for matching IDs, and the second returns the full rows for those IDs. Each
 * row is then mapped into one of four audit-trail shapes according to the table. Before any query
 * runs, the user must have IsXdUser set and pass a per-table access check. The table enum drives
 * three parallel switches (search procedure and key parameters, fetch procedure, row mapper), and
 * these must stay in agreement.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using static LordeVan.MiddleTier.Enums.AuditTrailEnums;
using System.Data;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class AuditTrailService : IAuditTrailService
    {
        /// <summary>
        /// Database helper used for every stored-procedure call; it is set once by whichever
        /// constructor runs.
        /// </summary>
        private readonly IdbUtility db;

        /// <summary>
        /// Procedures come in pairs: a search procedure returning rows with an ID column, and a
        /// by-IDs partner returning full rows for those IDs; SelectSearchSpNameAndSetParameters and
        /// SelectGetSpName choose the partners by table.
        /// </summary>
        const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectTableAuditTrailIdsByOrderIdAndTableName";
        const string SP_SELECT_BY_IDS = "spWS_SelectTableAuditTrailsByIds";
        const string SP_SELECT_TEXT_IDS_BY_SEARCH = "spWS_SelectTextIdAuditTrailIdsByTextId";
        const string SP_SELECT_TEXT_IDS_BY_IDS = "spWS_SelectTextIdAuditTrailsByIds";
        const string SP_SELECT_RATES_IDS_BY_SEARCH = "spWS_SelectRatesAuditTrailIdsByChartId";
        const string SP_SELECT_RATES_BY_IDS = "spWS_SelectRatesAuditTrailsByIds";
        const string SP_SELECT_ROUTES_IDS_BY_SEARCH = "spWS_SelectRoutePlanningAuditTrailIdsByRouteId";
        const string SP_SELECT_ROUTES_BY_IDS = "spWS_SelectRoutePlanningAuditTrailsByIds";
        const string SP_SELECT_POST_HISTORY_IDS_BY_SEARCH = "spWS_SelectPostHistoryAuditTrailIdsByPostDate";
        const string SP_SELECT_POST_HISTORY_BY_IDS = "spWS_SelectPostHistoryAuditTrailsByIds";
        const string SP_SELECT_ROUTE_HISTORY_IDS_BY_SEARCH = "spWS_SelectRouteHistoryAuditTrailIdsByRouteIdAndPostDate";
        const string SP_SELECT_ROUTE_HISTORY_BY_IDS = "spWS_SelectRouteHistoryAuditTrailsByIds";

        /// <summary>
        /// Passed to ParseUtility as the message when reading secondaryDataId for the rate chart
        /// tables and route history respectively.
        /// </summary>
        public const string RATE_CHART_REQUIRES_ORDER_TYPE_ERR = "Rate chart audit trail data requires order type to be defined as secondaryDataId.";
        public const string ROUTE_HISTORY_REQUIRES_POST_DATE_ERR = "Route history audit trail data requires post date to be defined as secondaryDataId.";

        private const string AUDIT_TRAILS_ONLY_ACCESSIBLE_TO_XD_USERS = "Audit trails are only accessible to Dispatcher users.";

        /// <summary>
        /// Builds a dbUtility from the business-logic connection string; the other overload accepts
        /// any IdbUtility instead.
        /// </summary>
        public AuditTrailService() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) {}

        public AuditTrailService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// What dataId means depends on tableName: an order ID parsed as decimal by default, a
        /// chart ID for rate charts, a route ID for route planning and history, a post date for
        /// post history, or a text ID for permissions. secondaryDataId is read only for rate charts
        /// (order type) and route history (post date).
        /// </summary>
        public AuditTrails Get(User user, string dataId, string secondaryDataId, AUDIT_TRAIL_TABLE_NAME tableName, TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN ? sortColumn = TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN.TIME_STAMP, SORT_ORDER ? sortDirection = SORT_ORDER.ASCENDING, string userFilter = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(dataId, "dataId");

            // Runs before any parameter is built or query is sent, so a user who fails the check
            // causes no database work; some tables also parse dataId here.
            ValidateUserPermissions(tableName, dataId, secondaryDataId, user);

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TableName", SqlDbType.VarChar, tableName.GetDescription()));
            // The same sort column and direction are sent again to the fetch procedure in the
            // private Get, so the returned rows follow this sort.
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            // The route history search never receives @UserFilter, so userFilter has no effect for
            // that table.
            if (tableName != AUDIT_TRAIL_TABLE_NAME.ROUTE_HISTORY) sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserFilter", SqlDbType.VarChar, userFilter));

            // Appends the table-specific key parameters to sqlParameters and returns the matching
            // search procedure name, so it must run after the common parameters are added and
            // before FetchSP.
            string sqlSp = SelectSearchSpNameAndSetParameters(tableName, sqlParameters, dataId, secondaryDataId);

            List<int> ids = new List<int>();
            // Only the first result table is read, and each row's ID must be non-null because
            // .Value is taken.
            foreach (DataRow row in db.FetchSP(sqlSp, sqlParameters).GetFirstTable().Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // When the search finds nothing, the private Get returns an empty AuditTrails without
            // a second query.
            AuditTrails auditTrail = Get(ids, user, tableName, sortColumn, sortDirection);
            return auditTrail;
        }

        /// <summary>
        /// Loads full audit rows for the given IDs from the fetch procedure chosen by table and
        /// maps each row with the mapper for that table.
        /// </summary>
        AuditTrails Get(List<int> ids, User user, AUDIT_TRAIL_TABLE_NAME tableName, TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN? sortColumn = TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN.TIME_STAMP, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING )
        {
            // validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Null ids is rejected here, so the IsNullOrEmpty check below only short-circuits the
            // empty list.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty()) return new AuditTrails();

            // get rid of id dups
            ids = ids.Distinct().ToList();

            AuditTrails auditTrails = new AuditTrails();

            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            // IDs go to the procedure as a table-valued parameter: a one-column DataTable named
            // ID, so [5, 7] becomes two rows.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            // Must pick the procedure whose columns the mapper chosen below reads.
            string sqlSp = SelectGetSpName(tableName);

            // The mapper choice must mirror SelectGetSpName: each mapper reads column names that
            // only its procedure returns, for example PKID and ChartID for rates, and ID and
            // ORSPKID for route history.
            foreach (DataRow row in db.FetchSP(sqlSp, sqlParameters).GetFirstTable().Rows)
            {
                switch (tableName)
                {
                    case AUDIT_TRAIL_TABLE_NAME.POST_HISTORY:
                        auditTrails.Add(AuditTrailForPostHistoryFromDbRow(row));
                        break;
                    case AUDIT_TRAIL_TABLE_NAME.ROUTE_HISTORY:
                        auditTrails.Add(AuditTrailForRouteHistoryFromDbRow(row));
                        break;
                    case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_BASE_RATES:
                    case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_ITEMS:
                    case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_SURCHARGES:
                        auditTrails.Add(AuditTrailForRatesFromDbRow(row));
                        break;
                    // Every other table, including PERMISSIONS and ROUTE_PLANNING with their own
                    // procedures, uses the generic mapper, so those procedures' rows carry PKID,
                    // DataID, TableName, FieldName, OldValue, NewValue, UserID and TimeStamp.
                    default:
                        auditTrails.Add(AuditTrailFromDbRow(row));
                        break;
                }
            }

            return auditTrails;
        }

        /// <summary>
        /// The IsXdUser gate applies to every table; a second, table-specific check follows. Tables
        /// with no case below, such as POST_HISTORY and ROUTE_HISTORY, get only the first gate.
        /// Some cases parse dataId into the type their check needs.
        /// </summary>
        void ValidateUserPermissions(AUDIT_TRAIL_TABLE_NAME tableName, string dataId, string secondaryDataId, User user)
        {
            if (!user.IsXdUser) throw new PermissionDeniedException(AUDIT_TRAILS_ONLY_ACCESSIBLE_TO_XD_USERS);

            switch (tableName)
            {
                case AUDIT_TRAIL_TABLE_NAME.CONTRACT_STOPS:
                    UserAccessChecks.UserCanReadContractStops(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.CUSTOMER:
                    // Customer, driver, stop and worker IDs are parsed as int, while the ORDER
                    // case below parses a decimal, matching the decimal @OrderID the default
                    // search sends.
                    int customerId = ParseUtility.GetParamAsInt("dataId", dataId);
                    UserAccessChecks.UserCanReadCustomer(customerId, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.CUSTOMER_CONTRACTS:
                    UserAccessChecks.UserCanReadContracts(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.DRIVERS:
                    int driverId = ParseUtility.GetParamAsInt("dataId", dataId);
                    UserAccessChecks.UserCanReadDriver(driverId, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.IMPORT_EXPORT_CONFIG:
                case AUDIT_TRAIL_TABLE_NAME.RECURRING_TASK_SCHEDULE:
                case AUDIT_TRAIL_TABLE_NAME.PLUGINS:
                    UserAccessChecks.UserCanAccessXStream(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.INET_USERS:
                    // INET_USERS and PERMISSIONS pass dataId through unparsed, as a text key.
                    UserAccessChecks.UserCanReadInetUser(dataId, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ORDER:
                    decimal decimalStopId = ParseUtility.GetParamAsDecimal("dataId", dataId);
                    UserAccessChecks.UserCanReadOrder(decimalStopId, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ORDER_RECURRING:
                    UserAccessChecks.UserCanReadRecurringOrders(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ORDER_ROUTE_STOPS:
                case AUDIT_TRAIL_TABLE_NAME.SCAN_HISTORY:
                    int stopId = ParseUtility.GetParamAsInt("dataId", dataId);
                    UserAccessChecks.UserCanReadRouteStop(stopId, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ORDER_TYPES:
                    UserAccessChecks.UserCanReadOrderTypes(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.PARCEL:
                    int parcelId = ParseUtility.GetParamAsInt("dataId", dataId);
                    // The parcel is loaded with user.ElevatePrivilege() rather than user. The
                    // check that follows then tests the original user against that parcel's
                    // parent.
                    IParcelService parcelService = new ParcelService();
                    Parcel parcel = parcelService.Get(parcelId, user.ElevatePrivilege());
                    ParcelUtility.ValidateUserCanReadParcelParent(parcel, user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_BASE_RATES:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_ITEMS:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_SURCHARGES:
                    UserAccessChecks.UserCanReadRateCharts(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_PAY:
                    UserAccessChecks.UserCanReadRoutePay(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_PLANNING:
                    UserAccessChecks.UserCanAccessRoutePlanning(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.WORKER:
                    int workerId = ParseUtility.GetParamAsInt("dataId", dataId);
                    UserAccessChecks.UserCanReadHumanResource(user, workerId);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.SETTLEMENT_DEDUCTIONS:
                    UserAccessChecks.UserCanReadDeductionItems(user);
                    break;
                case AUDIT_TRAIL_TABLE_NAME.PERMISSIONS:
                    UserAccessChecks.UserCanReadXdUser(dataId, user);
                    break;
            }
        }

        /// <summary>
        /// Generic mapper; PKID and TimeStamp must be non-null because .Value is taken, while the
        /// other fields are read through the non-generic GetFromDB.
        /// </summary>
        AuditTrail AuditTrailFromDbRow(DataRow row)
        {
            AuditTrail auditTrail = new AuditTrail();
            auditTrail.id = row.GetFromDB<int>("PKID").Value;
            auditTrail.dataId = row.GetFromDB("DataID");
            auditTrail.dataType = row.GetFromDB("TableName");
            auditTrail.fieldName = row.GetFromDB("FieldName");
            auditTrail.oldValue = row.GetFromDB("OldValue");
            auditTrail.newValue = row.GetFromDB("NewValue");
            auditTrail.userId = row.GetFromDB("UserID");        
            auditTrail.timeStamp = row.GetFromDB<DateTime>("TimeStamp").Value;

            return auditTrail;
        }

        /// <summary>
        /// dataId holds ChartID converted to text, for example 42 becomes "42", and the order type
        /// is kept separately in orderTypeId. PKID, ChartID, OrderType and TimeStamp must all be
        /// non-null.
        /// </summary>
        AuditTrailForRate AuditTrailForRatesFromDbRow(DataRow row)
        {
            AuditTrailForRate auditTrailForRates = new AuditTrailForRate
            {
                id = row.GetFromDB<int>("PKID").Value,
                dataId = row.GetFromDB<int>("ChartID").Value.ToString(),
                orderTypeId = row.GetFromDB<int>("OrderType").Value,
                dataType = row.GetFromDB("TableName"),
                fieldName = row.GetFromDB("FieldName"),
                oldValue = row.GetFromDB("OldValue"),
                newValue = row.GetFromDB("NewValue"),
                userId = row.GetFromDB("UserID"),
                timeStamp = row.GetFromDB<DateTime>("TimeStamp").Value
            };

            return auditTrailForRates;
        }

        /// <summary>
        /// No id or dataId is set here; ActionType and PostType are read as bytes and turned into
        /// POST_ACTION and POST_TYPE members through EnumUtility.GetByIndex.
        /// </summary>
        AuditTrailForPostHistory AuditTrailForPostHistoryFromDbRow(DataRow row)
        {
            AuditTrailForPostHistory auditTrailForPostHistory = new AuditTrailForPostHistory
            {
                businessUnitId = row.GetFromDB<int>("BusinessUnitID").Value,
                userId = row.GetFromDB("CreatedBy"),
                timeStamp = row.GetFromDB<DateTime>("CreatedWhen").Value,
                actionType = EnumUtility.GetByIndex<AuditTrailEnums.POST_ACTION>(row.GetFromDB<byte>("ActionType").Value),
                postType = EnumUtility.GetByIndex<AuditTrailEnums.POST_TYPE>(row.GetFromDB<byte>("PostType").Value),
                postDate = row.GetFromDB<DateTime>("PostDate").Value
            };

            return auditTrailForPostHistory;
        }

        /// <summary>
        /// ID, PostDate, UpdatedWhen, ORSPKID and CustID are taken with .Value and must be
        /// non-null. The contract, stamp, rate, driver and invoice fields are assigned without
        /// .Value, so a null in those columns is not forced to a value here.
        /// </summary>
        AuditTrailForRouteHistory AuditTrailForRouteHistoryFromDbRow(DataRow row)
        {
            AuditTrailForRouteHistory auditTrailForRouteHistory = new AuditTrailForRouteHistory
            {
                id = row.GetFromDB<int>("ID").Value,
                dataId = row.GetFromDB("RouteID"),
                postDate = row.GetFromDB<DateTime>("PostDate").Value,
                timeStamp = row.GetFromDB<DateTime>("UpdatedWhen").Value,
                routeStopId = row.GetFromDB<int>("ORSPKID").Value,
                custId = row.GetFromDB<int>("CustID").Value,
                contractId = row.GetFromDB<int>("ContractID"),
                contractStopId = row.GetFromDB<int>("ContractStopID"),
                stampId = row.GetFromDB<decimal>("StampID"),
                rate = row.GetFromDB<decimal>("Rate"),
                driverId = row.GetFromDB<int>("DriverID"),
                invoiceNumber = row.GetFromDB<decimal>("InvoiceNumber"),
            };

            return auditTrailForRouteHistory;
        }

        string SelectSearchSpNameAndSetParameters(AUDIT_TRAIL_TABLE_NAME table, List<SqlParameter> parameters, string dataId, string secondaryDataId = null)
        {
            switch (table)
            {
                case AUDIT_TRAIL_TABLE_NAME.PERMISSIONS:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@TextID", SqlDbType.VarChar, dataId, 50));
                    return SP_SELECT_TEXT_IDS_BY_SEARCH;
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_BASE_RATES:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_ITEMS:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_SURCHARGES:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@ChartID", SqlDbType.Int, ParseUtility.GetParamAsInt("dataId", dataId)));
                    parameters.Add(SqlParameterHelper.createSqlParameter("@OrderType", SqlDbType.Int, ParseUtility.GetParamAsInt("secondaryDataId", secondaryDataId, RATE_CHART_REQUIRES_ORDER_TYPE_ERR)));
                    return SP_SELECT_RATES_IDS_BY_SEARCH;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_PLANNING:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@RouteID", SqlDbType.VarChar, dataId, 10));
                    return SP_SELECT_ROUTES_IDS_BY_SEARCH;
                case AUDIT_TRAIL_TABLE_NAME.POST_HISTORY:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@PostDate", SqlDbType.DateTime, ParseUtility.GetParamAsDateTime("dataId", dataId)));
                    return SP_SELECT_POST_HISTORY_IDS_BY_SEARCH;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_HISTORY:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@RouteID", SqlDbType.VarChar, dataId, 10));
                    parameters.Add(SqlParameterHelper.createSqlParameter("@PostDate", SqlDbType.DateTime, ParseUtility.GetParamAsDateTime("secondaryDataId", secondaryDataId, ROUTE_HISTORY_REQUIRES_POST_DATE_ERR)));
                    return SP_SELECT_ROUTE_HISTORY_IDS_BY_SEARCH;
                default:
                    parameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, ParseUtility.GetParamAsDecimal("dataId", dataId)));
                    return SP_SELECT_IDS_BY_SEARCH;
            }
        }

        /// <summary>
        /// Must stay paired with SelectSearchSpNameAndSetParameters, so that the IDs from a table's
        /// search procedure are fetched by that same table's by-IDs procedure.
        /// </summary>
        string SelectGetSpName(AUDIT_TRAIL_TABLE_NAME table)
        {
            switch (table)
            {
                case AUDIT_TRAIL_TABLE_NAME.PERMISSIONS:
                    return SP_SELECT_TEXT_IDS_BY_IDS;
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_BASE_RATES:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_ITEMS:
                case AUDIT_TRAIL_TABLE_NAME.RATE_CHART_SURCHARGES:
                    return SP_SELECT_RATES_BY_IDS;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_PLANNING:
                    return SP_SELECT_ROUTES_BY_IDS;
                case AUDIT_TRAIL_TABLE_NAME.POST_HISTORY:
                    return SP_SELECT_POST_HISTORY_BY_IDS;
                case AUDIT_TRAIL_TABLE_NAME.ROUTE_HISTORY:
                    return SP_SELECT_ROUTE_HISTORY_BY_IDS;
                default:
                    return SP_SELECT_BY_IDS;
            }
        }
    }
}
