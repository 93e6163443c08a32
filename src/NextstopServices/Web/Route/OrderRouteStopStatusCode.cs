/*
 * Reads, inserts, updates and deletes status codes attached to route stops through stored
 * procedures, running every call through the IdbUtility held in _syradex. Public methods check
 * access through UserAccessChecks around each database call. FromDbRow turns each result row into
 * an AssignedStatusCode, or into null when the row's display flags hide it from a driver or
 * internet user. Delete and Update first load the stored record with Select to learn its stop, so
 * permission checks also cover the stored stop and not only the caller's input. Insert and Update
 * send the new code through ValidateStatusCodeIsAllowed, which looks up the stop's customer only
 * when the code text changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    internal class OrderRouteStopStatusCode : IOrderRouteStopsStatusCode
    {

        /// <summary>
        /// Database access used by every method; set once by a constructor.
        /// </summary>
        private IdbUtility _syradex;
        /// <summary>
        /// Used both for a single delete and for the per-code loop in DeleteByStopId.
        /// </summary>
        public static readonly string SP_DELETE_STATUS_CODE_BY_PKID = "spWS_DeleteRouteStopStatusCodesByPkid";
        private const string SP_UPDATE_STOP_STATUS_CODES = "spWS_UpdateRouteStopStatusCode";
        private const string SP_INSERT_STOP_STATUS_CODES = "spWS_InsertRouteStopStatus";
        private const string SP_SELECT_STATUS_CODES_FOR_STOPS = "spWS_GetStatusCodesForStops";

        /// <summary>
        /// Serves two lookups: by a single PKID in Select and by a table of ORSIDS in the List
        /// overload of SelectCodes.
        /// </summary>
        private const string GET_ROUTE_STATUS_CODES = "spWS_GetRouteStatusCodes";

        private static readonly ILog _log = LogManager.GetLogger(typeof(OrderRouteStopStatusCode));

        /// <summary>
        /// Builds a dbUtility from the configured connection string and hands it to the injecting
        /// constructor.
        /// </summary>
        public OrderRouteStopStatusCode() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public OrderRouteStopStatusCode(IdbUtility syradex)
        {
            _syradex = syradex;
        }

        public int Delete(int pkid, User user)
        {
            // The stored record is loaded with user.ElevatePrivilege() rather than the caller,
            // because the ORSID needed for the update check is only known after the lookup.
            try
            {
                // Get status code to find ORSID
                AssignedStatusCode statusCode = Select(pkid, user.ElevatePrivilege());

                // Flow into UserCanUpdateRouteStop handles the driver access checks and RDC level status code checks
                UserAccessChecks.UserCanUpdateRouteStop(statusCode.orsid.Value, user);
            }
            catch (PermissionDeniedException e)
            {
                // Any permission failure from the lookup or the stop check is logged at debug
                // level and replaced by a delete-specific message naming the user and pkid. A
                // missing record's EntityDoesNotExistException is not caught here and passes
                // through unchanged.
                _log.Debug(e.Message, e);
                throw new PermissionDeniedException(string.Format(StatusCodesService.STATUS_CODE_DELETE_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), pkid));
            }

            var parameters = new List<Parameter>()
            {
                new Parameter("PKID", SqlDbType.Int, pkid)
            };

            DataSet ds = _syradex.FetchSP(SP_DELETE_STATUS_CODE_BY_PKID, parameters);

            // The procedure's first result cell is read as the number of rows removed and handed
            // to ValidatePositiveRowCount with a not-found message for pkid.
            int rows = (int)ds.Tables[0].Rows[0][0];
            SqlParameterHelper.ValidatePositiveRowCount(rows, string.Format("Route Stop Status Code not found for ID '{0}'", pkid));

            return rows;
        }

        public int DeleteByStopId(int ORSID, User user)
        {
            // Update rights on the stop are checked before anything is read or deleted.
            UserAccessChecks.UserCanUpdateRouteStop(ORSID, user);

            // A List<int> argument binds to the List overload, so each stop goes through
            // UserCanReadRouteStop. Rows that FromDbRow hides from this user are not returned and
            // so are neither deleted nor counted.
            AssignedStatusCodes codes = SelectCodes(new List<int> { ORSID }, user);

            // Delete each status code of the stop one by one
            foreach (var code in codes)
            {
                var parameters = new List<Parameter>()
                {
                    new Parameter("PKID", SqlDbType.Int, code.id)
                };
                _syradex.FetchSP(SP_DELETE_STATUS_CODE_BY_PKID, parameters);
            }

            // Returns the number of codes sent for deletion, not a row count reported by the
            // procedure.
            return codes.Count();
        }

        private AssignedStatusCode FromDbRow(DataRow row, User user)
        {
            // Internet cannot view a driver only status code otherwise return all status codes for that ORS ID
            bool displayInInternetOnly = false;
            AssignedStatusCode statusCode = null;
            // A row is hidden only for a driver or internet user. A driver alone is blocked when
            // MobileDisplay is false, and an internet user alone when InternetDisplay is false. A
            // user who is both is blocked only when both flags are false. A missing flag column
            // counts as true, so such a row stays visible.
            if (user != null && (user.IsDriver || user.IsInetUser) && (!user.IsDriver || !row.GetFromDBIfExists("MobileDisplay", true)) && (!user.IsInetUser || !row.GetFromDBIfExists("InternetDisplay", true)))
            {
                displayInInternetOnly = true;
            }
            if (!displayInInternetOnly)
            {
                // Reached for visible rows; hidden rows leave statusCode null so callers can skip
                // or reject them.
                statusCode = new AssignedStatusCode();
                statusCode.id = (int)row["PKID"];
                statusCode.createdBy = row["CreatedBy"].ToString();
                statusCode.createdWhen = (DateTime)row["CreatedWhen"];
                statusCode.updatedWhen = (DateTime)row["UpdatedWhen"];
                statusCode.updatedBy = row["UpdatedBy"].ToString();
                statusCode.orsid = (int)row["ORSID"];
                statusCode.statusComment = row["StatusComment"].ToString();
                statusCode.statusCode = row["StatusCode"].ToString();
                // ExceptionDesc and RowVersion are read through helpers, while the other columns
                // are read with direct casts.
                statusCode.statusCodeDesc = row.GetFromDBIfExists("ExceptionDesc", (string)null);
                statusCode.rowVersion = row.GetFromDB<byte[]>("RowVersion");
            }
            return statusCode;
        }

        public int Insert(AssignedStatusCode statusCode, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(statusCode, nameof(statusCode));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidatePropertyNonNull(statusCode.orsid, "Stop ID");

            // Do permissions check to see if driver
            UserAccessChecks.UserCanUpdateRouteStop(statusCode.orsid.Value, user);

            // If an external User they are allowed to add status codes
            MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(user);

            // Do internet user permission
            ValidateStatusCodeIsAllowed(statusCode, user);

            // PKID is an output parameter that carries the new record's key back after the insert.
            SqlParameter retModel = SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, ParameterDirection.Output);
            // The same user string fills both CreatedBy and UpdatedBy. The sizes 50, 10 and 50
            // bound the VarChar parameters.
            List<SqlParameter> param = new List<SqlParameter>
            {
                retModel,
                SqlParameterHelper.createSqlParameter("CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                SqlParameterHelper.createSqlParameter("ORSID", SqlDbType.Int, statusCode.orsid),
                SqlParameterHelper.createSqlParameter("StatusCode", SqlDbType.VarChar, statusCode.statusCode, 10),
                SqlParameterHelper.createSqlParameter("StatusComment", SqlDbType.VarChar, statusCode.statusComment, 50)
            };

            _syradex.FetchSP(SP_INSERT_STOP_STATUS_CODES, param);

            // The key is read from the output parameter only after FetchSP has run.
            return (int)retModel.Value;
        }

        public AssignedStatusCode Select(int PKID, User user)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("PKID", SqlDbType.Int, PKID)
            };

            using (DataSet ds = _syradex.FetchSP(GET_ROUTE_STATUS_CODES, parameters))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    AssignedStatusCode statusCode = this.FromDbRow(ds.Tables[0].Rows[0], user);
                    // A row hidden by FromDbRow is reported as a permission denial rather than as
                    // missing. A visible row still needs read rights on its stop before it is
                    // returned.
                    if (statusCode != null && statusCode.orsid.HasValue)
                    {
                        UserAccessChecks.UserCanReadRouteStop(statusCode.orsid.Value, user);
                        return statusCode;
                    }
                    else
                    {
                        throw new PermissionDeniedException(string.Format(StatusCodesService.STATUS_CODE_VIEW_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), PKID));
                    }
                }

                // Reached when the procedure returns no table or no rows for the PKID.
                throw new EntityDoesNotExistException(string.Format("Route Stop Status Code not found for ID '{0}'", PKID));
            }
        }

        public AssignedStatusCodes SelectCodes(List<int> ORSIDS, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ORSIDS, nameof(ORSIDS));
            // An empty list returns an empty collection without checking permissions or querying.
            if (ORSIDS.Count == 0)
            {
                return new AssignedStatusCodes();
            }

            // Duplicates are removed so each stop is checked once and sent once in the table
            // parameter. Every distinct stop goes through UserCanReadRouteStop before the query
            // runs.
            ORSIDS = ORSIDS.Distinct().ToList();
            foreach (int orsid in ORSIDS)
            {
                UserAccessChecks.UserCanReadRouteStop(orsid, user);
            }

            AssignedStatusCodes statusCodes = new AssignedStatusCodes();

            // The IDs travel as a single-column "ID" table in a structured parameter.
            DataTable idTable = DataTableUtility.ListToDataTable(ORSIDS, "ID");

            var parameters = new List<Parameter>
            {
                new Parameter("ORSIDS", SqlDbType.Structured, idTable)
            };

            using (DataSet ds = _syradex.FetchSP(GET_ROUTE_STATUS_CODES, parameters))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        AssignedStatusCode statusCode = this.FromDbRow(row, user);
                        if (statusCode != null)
                            statusCodes.Add(statusCode);
                    }
                }
            }

            return statusCodes;
        }

        /// <summary>
        /// With skipRowVersionCheck set, RowVersion is sent as null instead of the caller's value.
        /// </summary>
        public void Update(AssignedStatusCode statusCode, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(statusCode, nameof(statusCode));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidatePropertyNonNull(statusCode.orsid, "Stop ID");

            // Do permissions check
            UserAccessChecks.UserCanUpdateRouteStop(statusCode.orsid.Value, user);

            // If an external User they are allowed update status codes
            MobileOptionStatusCodeHelper.AllowStopLevelStatusCodes(user);
            AssignedStatusCode existing = null;
            try
            {
                // If it doesn't exist it will throw the exception for us
                existing = this.Select(statusCode.id, user);
                // The first check covers the stop given in the input, and this one covers the stop
                // the record is stored under. Moving a code between stops therefore needs update
                // rights on both.
                UserAccessChecks.UserCanUpdateRouteStop(existing.orsid.Value, user);
            }
            catch (PermissionDeniedException e)
            {
                _log.Debug(e.Message, e);
                // The rethrown message names the status code text rather than the record ID.
                throw new PermissionDeniedException(string.Format(StatusCodesService.STATUS_CODE_UPDATE_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), statusCode.statusCode));
            }

            // The stored record is passed so that an unchanged code text skips the customer
            // lookup.
            ValidateStatusCodeIsAllowed(statusCode, user, existing);

            SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter recordsInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            this._syradex.FetchSP(SP_UPDATE_STOP_STATUS_CODES, new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, statusCode.id),
                SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                SqlParameterHelper.createSqlParameter("@ORSID", SqlDbType.Int, statusCode.orsid),
                SqlParameterHelper.createSqlParameter("@StatusCode", SqlDbType.VarChar, statusCode.statusCode, 10),
                SqlParameterHelper.createSqlParameter("@StatusComment", SqlDbType.VarChar, statusCode.statusComment, 50),
                SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : statusCode.rowVersion),
                exists,
                recordsInSync
            });

            // Both output flags are checked after the call, existence first and then row-version
            // sync, each with its own message.
            SqlParameterHelper.ValidateSpResult(exists, string.Format("Route Stop Status Code not found for ID '{0}'", statusCode.id));
            SqlParameterHelper.ValidateDataSync(recordsInSync, string.Format("Route Stop Status Code ID '{0}' has been modified by another user", statusCode.id));
        }

        /// <summary>
        /// List&lt;int&gt; arguments bind to the other overload. This one serves other enumerables,
        /// runs a different procedure and sends its IDs as StopIDs.
        /// </summary>
        public AssignedStatusCodes SelectCodes(IEnumerable<int> ORSIDS, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ORSIDS, nameof(ORSIDS));

            // Only remove if they don't have full access
            if (!user.HasElevatedPrivileges)
            {
                // Stops the user cannot read are dropped from the list rather than rejected. Users
                // with elevated privileges keep every ID.
                ORSIDS = ORSIDS.Where(o => user.GetRouteStopPermissions(o).canRead);
            }

            // When filtering leaves no IDs, an empty collection is returned and no query runs.
            if (ORSIDS.IsNullOrEmpty())
            {
                return new AssignedStatusCodes();
            }

            AssignedStatusCodes statusCodes = new AssignedStatusCodes();

            // Sending large parameter values slows down a query but using a table valued parameter
            // doesn't have this issue. 
            DataTable idsToSearch = DataTableUtility.ListToDataTable(ORSIDS.Distinct().ToList(), "ID");
            var orsParam = new List<Parameter>()
            {
                new Parameter("StopIDs", SqlDbType.Structured, idsToSearch)
            };

            // Execute query.
            using (DataSet ds = _syradex.FetchSP(SP_SELECT_STATUS_CODES_FOR_STOPS, orsParam))
            {
                // For each row returned in the dataset
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Translate row to object
                    AssignedStatusCode code = FromDbRow(row, user);

                    // Add object to in memory collection
                    if (code != null)
                        statusCodes.Add(code);
                }
            }

            // Return collection.
            return statusCodes;
        }

        /// <summary>
        /// Compares the code text ignoring case. For example, an existing "ABC" updated to "abc"
        /// counts as unchanged and skips the check. For Insert, existing is null, so any non-null
        /// code is checked.
        /// </summary>
        private void ValidateStatusCodeIsAllowed(AssignedStatusCode statusCode, User user, AssignedStatusCode existing = null)
        {
            // If there is an existing code and it has the same description then permission has already been granted to update
            if (!string.Equals(statusCode.statusCode, existing?.statusCode, StringComparison.OrdinalIgnoreCase))
            {
                // We haven't got permissions to update this status code so now retrieve the both the
                // RouteStop and the RouteStopStatusCode so we can check what the user is allowed to update
                IRouteStopService _routeStopService = new RouteStopService();
                // A new RouteStopService fetches the stop with the caller's identity to get its
                // custId.
                RouteStop routeStop = _routeStopService.GetRouteStop(statusCode.orsid.Value, user);
                // The code text is validated against the stop's customer and the user.
                StatusCodeUtility.ValidateStatusCodeIsAllowedForCustomerAndUser(statusCode.statusCode, routeStop.custId, user);
            }
        }
    }
}
