/*
 * Reads, creates, edits and deletes custom procedures through stored procedures run on an
 * IdbUtility, and serves both kinds of read through the configured cache manager. A search first
 * asks one procedure for a page of IDs and a total count, then loads the full rows for those IDs
 * through the list Get overload. Users without elevated privileges are limited to the
 * allowedCustomProcedures list on their XdUser record. Create and Remove keep that list in step
 * through XdUserService. Every successful write clears the cache entry for each affected ID and
 * the search entry.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using log4net;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.CompositeModels;
using static LordeVan.MiddleTier.Enums.CustomProcedureEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomProcedureService : ICustomProcedureService 
    {
        /// <summary>
        /// Runs every stored procedure in this class; it comes from the injected constructor or is
        /// built from the configured connection string.
        /// </summary>
        private IdbUtility db;
        
        //SP Constants
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectCustomProcedureIdsBySearch";
        /// <summary>
        /// The search procedure returns only IDs; this procedure turns a list of IDs into full
        /// rows.
        /// </summary>
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomProceduresByIds";
        private const string SP_INSERT = "spWS_InsertCustomProcedure";
        private const string SP_UPDATE = "spWS_UpdateCustomProcedure";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomProceduresByIds";

        /// <summary>
        /// Edit throws this when the ID is below zero, so negative IDs are the ones treated as
        /// standard procedures.
        /// </summary>
        public const string UPDATE_NOT_ALLOWED_ERR = "Standard procedures cannot be edited. Copy the procedure to a new custom one for editing.";
        
        private static readonly ILog _log = LogManager.GetLogger(typeof(CustomProcedureService));

        /// <summary>
        /// Filled with the procedure ID by string.Format before it is thrown.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No custom procedure with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The custom procedure with ID '{0}' has been modified by another user";

        /// <summary>
        /// Entries for loaded procedures are keyed by this base plus each procedure ID; search
        /// entries use the second base and carry no IDs, so ClearCache can only drop them as a
        /// group.
        /// </summary>
        private const string BASE_CACHE_KEY = "CustomProcedure";
        private const string SEARCH_BASE_CACHE_KEY = "CustomProcedureSearch";      

        /// <summary>
        /// Default construction builds its own database utility; the second constructor lets tests
        /// or callers supply one.
        /// </summary>
        public CustomProcedureService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public CustomProcedureService(IdbUtility db)
        { 
            this.db = db;
        }

        /// <summary>
        /// Returns one page of search results with the total match count; pageNum, pageSize and the
        /// search and sort settings are passed straight to the search procedure. A non-elevated
        /// user whose allowed list is empty gets an empty result without any database or cache
        /// call.
        /// </summary>
        public PaginatedCustomProcedures Get(User user, int pageNum = 0, int pageSize = 0, 
            CUSTOM_PROCEDURE_SEARCH_COLUMN? sortColumn = CUSTOM_PROCEDURE_SEARCH_COLUMN.ID, 
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, CUSTOM_PROCEDURE_SEARCH_COLUMN? searchColumn = CUSTOM_PROCEDURE_SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            //build allowed custom procedure ids from user
            List<int> allowedCustomProcedureIds = null;
            // Elevated users skip the lookup, so allowedCustomProcedureIds stays null and the
            // cache key has no ID part.
            if (!user.HasElevatedPrivileges)
            {
                IXdUserService xdUserService = new XdUserService();
                XdUser currentUser = xdUserService.Get(user.GetIdAsString(), user, false);

                if (currentUser.allowedCustomProcedures.IsNullOrEmpty())
                    return new PaginatedCustomProcedures();
                else
                    allowedCustomProcedureIds = currentUser.allowedCustomProcedures;
            }
            //generate dataCacheKey
            string dataCacheKey = String.Empty;
            // Example: allowed IDs 3, 7 and 12 become "3-7-12", so users with different allowed
            // lists never share a cached page.
            if(!allowedCustomProcedureIds.IsNullOrEmpty()) dataCacheKey = string.Join("-", allowedCustomProcedureIds); //incorporate ids into cache key in case of "all list" cache key collision with xd user

            ICacheManager cm = ConfiguredCacheManager.instance;
            // The data key joins the ID part, page, size, enum names, search text and the user's
            // string form with no separators, for example "3-7-12" then "0", "25", "ID",
            // "ASCENDING", "ALL".
            CacheRequest<PaginatedCustomProcedures> cacheRequest = new CacheRequest<PaginatedCustomProcedures>(SEARCH_BASE_CACHE_KEY, (List<string>)null,
                $"{dataCacheKey}{pageNum}{pageSize}{sortColumn}{sortDirection}{searchColumn}{searchText}{user}",
                null);
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.CUSTOM_PROCEDURE_CACHE_LIFESPAN);
            // The callback receives these values back as an object array, so the casts inside it
            // must keep this exact order, indexes 0 to 7.
            cacheRequest.cacheRefreshCallbackParams = new object[] { allowedCustomProcedureIds, pageNum, pageSize, sortColumn, sortDirection, searchColumn, searchText, user };
            // Builds the page from the database when RetrieveCacheDataClone has to load data; it
            // reads only its parameter array, not the enclosing locals.
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {
                List<int> cpIds = (List<int>)parms[0];
                int p = (int)parms[1];
                int ps = (int)parms[2];
                CUSTOM_PROCEDURE_SEARCH_COLUMN? sc = (CUSTOM_PROCEDURE_SEARCH_COLUMN?)parms[3];
                SORT_ORDER? sd = (SORT_ORDER?)parms[4];
                CUSTOM_PROCEDURE_SEARCH_COLUMN? schcol = (CUSTOM_PROCEDURE_SEARCH_COLUMN?)parms[5];
                string schtxt = (string)parms[6];

                User u = (User)parms[7];

                List<SqlParameter> searchParams = new List<SqlParameter>();
                searchParams.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, u.HasElevatedPrivileges));
                // Allowed IDs travel as a structured, table-valued parameter with a single "ID"
                // column.
                DataTable allowedCustomProceduresDT = DataTableUtility.ListToDataTable(cpIds, "ID");
                searchParams.Add(SqlParameterHelper.createSqlParameter("@AllowedCustomProcedureIDs", SqlDbType.Structured, allowedCustomProceduresDT));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, schtxt, -1));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, schcol, -1));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, p));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, ps));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sc, -1));
                // sd.Value on a null sort direction throws InvalidOperationException, so the
                // direction must be set even though the parameter type is nullable.
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sd.Value));
                // An output parameter; its value is readable only after FetchSP has run.
                SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
                searchParams.Add(totalCount);

                          
                List<int> ids = new List<int>();
                // Only the first result table is read, and every row must yield a non-null "ID",
                // since .Value is taken on it.
                DataTable results = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, searchParams).GetFirstTable();

                foreach (DataRow row in results.Rows)
                    ids.Add(row.GetFromDB<int>("ID").Value);

                // A DBNull total, for example when nothing matched, is reported as 0.
                int total = (totalCount.Value is System.DBNull) ? 0 : (int)totalCount.Value;
                // Loads the page's rows through the list overload, which repeats the permission
                // checks and uses its own cache; the sort settings are passed on so the by-IDs
                // procedure gets the same order.
                CustomProcedures customProcedures = Get(ids, u, sc, sd);

                return new PaginatedCustomProcedures() { customProcedures = customProcedures, totalCount = total };
            };

            return cm.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Fetches one procedure after a read-permission check. An empty result throws
        /// EntityDoesNotExistException, and that includes a non-elevated user whose allowed list is
        /// empty.
        /// </summary>
        public CustomProcedure Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadCustomProcedure(user, id);

            CustomProcedures cps = Get(new List<int>() { id }, user);

            //no record found
            if (cps.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return cps[0];
        }
        /// <summary>
        /// Loads full rows for the given IDs. A null list throws, an empty list returns an empty
        /// collection, and non-elevated users must pass a read check for every ID before anything
        /// is fetched.
        /// </summary>
        public CustomProcedures Get(List<int> ids, User user, CUSTOM_PROCEDURE_SEARCH_COLUMN? sortColumn = CUSTOM_PROCEDURE_SEARCH_COLUMN.ID,
            SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {

            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty())
                return new CustomProcedures();

            // Removes duplicates, so [5, 5, 9] becomes [5, 9] and each ID appears once in the
            // procedure call and in the cache key list.
            ids = ids.Distinct().ToList();

            //build allowed custom procedure ids from user
            List<int> allowedCustomProcedureIds = null;
            if (!user.HasElevatedPrivileges)
            {
                // Checks every requested ID before any database call, so one forbidden ID aborts
                // the whole request.
                foreach (int prodId in ids)
                    PermissionChecks.UserAccessChecks.UserCanReadCustomProcedure(user, prodId);

                IXdUserService xdUserService = new XdUserService();
                XdUser currentUser = xdUserService.Get(user.GetIdAsString(), user, false);

                if (currentUser.allowedCustomProcedures.IsNullOrEmpty())
                    return new CustomProcedures();
                else
                    allowedCustomProcedureIds = currentUser.allowedCustomProcedures;
            }


            //generate dataCacheKey
            string dataCacheKey = String.Empty;
            // Gives users with different allowed lists separate cache entries, as in the paged
            // Get.
            if (!allowedCustomProcedureIds.IsNullOrEmpty()) dataCacheKey = string.Join("-", allowedCustomProcedureIds); //incorporate ids into cache key in case of "all list" cache key collision with xd user


            ICacheManager cm = ConfiguredCacheManager.instance;
            // Each ID becomes a string item key under BASE_CACHE_KEY, which is the shape
            // ClearCache deletes by.
            CacheRequest<CustomProcedures> cacheRequest = new CacheRequest<CustomProcedures>(BASE_CACHE_KEY, ids.Select(x => x.ToString()).ToList(),
                $"{dataCacheKey}{sortColumn}{sortDirection}{user}",
                null);
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.CUSTOM_PROCEDURE_CACHE_LIFESPAN);
            // Read back by index in the callback below, so this order must match its casts.
            cacheRequest.cacheRefreshCallbackParams = new object[] { ids, allowedCustomProcedureIds, sortColumn, sortDirection, user };
            cacheRequest.cacheRefreshCallback = (object[] parms) =>
            {
                List<int> cpIds = (List<int>)parms[0];
                List<int> allowedCpIds = (List<int>)parms[1];
                CUSTOM_PROCEDURE_SEARCH_COLUMN? sc = (CUSTOM_PROCEDURE_SEARCH_COLUMN?)parms[2];
                SORT_ORDER? sd = (SORT_ORDER?)parms[3];

                User u = (User)parms[4];

                List<SqlParameter> searchParams = new List<SqlParameter>();
                DataTable cpIdsDT = DataTableUtility.ListToDataTable(cpIds, "ID");
                searchParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, cpIdsDT));
                DataTable allowedCustomProceduresDT = DataTableUtility.ListToDataTable(allowedCpIds, "ID");
                searchParams.Add(SqlParameterHelper.createSqlParameter("@AllowedCustomProcedureIDs", SqlDbType.Structured, allowedCustomProceduresDT));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sc, -1));
                // As in the search callback, a null sort direction throws here.
                searchParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sd.Value));
                searchParams.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, u.HasElevatedPrivileges));

                DataTable results = db.FetchSP(SP_SELECT_BY_IDS, searchParams).GetFirstTable();
                CustomProcedures customProcedures = new CustomProcedures();
                foreach (DataRow row in results.Rows)
                {
                    // Rows are mapped one at a time by FromDbRow, in the order the procedure
                    // returns them.
                    customProcedures.Add(FromDbRow(row));
                }
                return customProcedures;
            };

            return cm.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        public int Create(CustomProcedure customProcedure, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customProcedure, "customProcedure");
            PermissionChecks.UserAccessChecks.UserCanCreateCustomProcedures(user);
            ValidationUtility.ValidateObject(customProcedure);
            // The supplied ID is checked as a positive integer only when syradexVersion has no
            // value; it is sent as @CustomProcedureID apart from the generated @ID.
            if (!customProcedure.syradexVersion.HasValue) ValidationUtility.ValidatePositiveIntVal(customProcedure.id, "id", false);

            List<SqlParameter> insertParms = GetParameters(customProcedure, user);
            insertParms.Add(SqlParameterHelper.createSqlParameter("@CustomProcedureID", SqlDbType.Int, customProcedure.id));

            SqlParameter idParm = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            insertParms.Add(idParm);

            db.FetchSP(SP_INSERT, insertParms);            

            // Read after FetchSP, when the output parameter has been filled.
            int newCpId = (int)idParm.Value;
            //update user's allowed custom procedures
            IXdUserService xdUserService = new XdUserService();
            XdUser currentUser = xdUserService.Get(user.GetIdAsString(), user, false);
            // The Contains check keeps the new ID from being listed twice if it is already
            // present.
            if (!currentUser.allowedCustomProcedures.Contains(newCpId))
                currentUser.allowedCustomProcedures.Add(newCpId);
            xdUserService.Edit(currentUser, user, false);

            ClearCache(newCpId);

            return newCpId;
        }

        /// <summary>
        /// Updates a procedure with optimistic concurrency. rowVersion is required unless
        /// skipRowVersionCheck is true, and negative, standard IDs are refused unless
        /// downloadFromRemote is true.
        /// </summary>
        public void Edit(CustomProcedure customProcedure, User user, bool skipRowVersionCheck = false, bool downloadFromRemote = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customProcedure, "customProcedure");
            PermissionChecks.UserAccessChecks.UserCanUpdateCustomProcedure(user, customProcedure.id);
            ValidationUtility.ValidateObject(customProcedure);

            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(customProcedure.rowVersion, "rowVersion");

            // Example: ID -3 with downloadFromRemote false throws DataValidationException; the
            // same ID with downloadFromRemote true goes on to the update.
            if(customProcedure.id < 0 && !downloadFromRemote) throw new DataValidationException(UPDATE_NOT_ALLOWED_ERR);
            //build sql params from cp
            List<SqlParameter> updateParms = GetParameters(customProcedure, user);
            updateParms.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customProcedure.id));
            // Sent with @SkipRowVersionCheck so the update procedure can compare or ignore the
            // stored row version.
            updateParms.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customProcedure.rowVersion));
            updateParms.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));


            // Filled by the procedure and read only after FetchSP returns.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            updateParms.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            updateParms.Add(recordInSync);

            db.FetchSP(SP_UPDATE, updateParms);

            //Check SP results for errors
            SqlParameterHelper.ValidateSpResult(recordExists, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customProcedure.id));
            // This runs after the existence check, so a missing record is reported as not found
            // rather than as modified by another user.
            SqlParameterHelper.ValidateDataSync(recordInSync, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customProcedure.id));

            // Reached only when both checks pass, so a failed update leaves the cache untouched.
            ClearCache(customProcedure.id);
        }

        /// <summary>
        /// Deletes one procedure. A row count of 0 throws EntityDoesNotExistException, but only
        /// after the list overload has already updated the user's allowed list and cleared the
        /// cache.
        /// </summary>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            PermissionChecks.UserAccessChecks.UserCanDeleteCustomProcedure(user, id);

            int rowCount = Remove(new List<int>() { id }, user);
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }
        /// <summary>
        /// Deletes many procedures at once. A null list throws, an empty list returns 0, and
        /// duplicates are removed before the per-ID delete-permission checks.
        /// </summary>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            if (ids.IsNullOrEmpty())
                return 0;

            ids = ids.Distinct().ToList();

            foreach (int id in ids)
                PermissionChecks.UserAccessChecks.UserCanDeleteCustomProcedure(user, id);

            List<SqlParameter> deleteParams = new List<SqlParameter>();
            // IDs are sent as a one-column "ID" table parameter, as in the reads.
            DataTable procIdsDT = DataTableUtility.ListToDataTable(ids, "ID");
            deleteParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, procIdsDT));

            // Holds the number of rows actually deleted, which can be fewer than ids.Count.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            deleteParams.Add(rowCount);

            //execute the stored proc which deletes the passed CustomProcedures
            db.FetchSP(SP_DELETE_BY_IDS, deleteParams).GetFirstTable();

            //update user's allowed custom procedures
            IXdUserService xdUserService = new XdUserService();
            // The user's record is loaded fresh after the delete, so allowed IDs added by Create
            // are seen here.
            XdUser currentUser = xdUserService.Get(user.GetIdAsString(), user, false);
            // Every requested ID is removed, deleted or not; List.Remove returns false without
            // error for an ID that was not present.
            foreach (int id in ids) currentUser.allowedCustomProcedures.Remove(id);
            xdUserService.Edit(currentUser, user, false);

            // Each call also asks to delete the search entry, so a multi-ID delete repeats that
            // request once per ID.
            ids.ForEach(id => ClearCache(id)); 

            // Reads the @RowCount output parameter set by the delete procedure.
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Maps one result row to a CustomProcedure. .Value is taken on ProcedureID, Type and
        /// OutputFileSpecType, so those columns must yield values, while RowVersion defaults to
        /// null. Type is an index turned into CUSTOM_PROCEDURE_TYPES by EnumUtility.GetByIndex.
        /// </summary>
        private CustomProcedure FromDbRow(DataRow row)
        {
            var cp =  new CustomProcedure
                        {
                            id = row.GetFromDB<int>("ProcedureID").Value,
                            description = row.GetFromDB("Description"),
                            sql = row.GetFromDB("SQL"),
                            type = EnumUtility.GetByIndex<LordeVan.MiddleTier.Enums.CustomReportFormatEnums.CUSTOM_PROCEDURE_TYPES>(row.GetFromDB<int>("Type")).Value,
                            customReportFormatId = row.GetFromDB<int>("CustomReportFormatID"),
                            syradexVersion = row.GetFromDB<decimal>("ServerSYRADEXVersion"),
                            outputFileSpecifier = row.GetFromDB("OutputFileSpecifier"),
                            outputFileSpecType = row.GetFromDB<int>("OutputFileSpecType").Value,
                            rowVersion = row.GetFromDB<byte[]>("RowVersion", null)
                        };
           return cp;
        }

        /// <summary>
        /// Builds the column parameters shared by Create and Edit; each caller appends its own ID
        /// and output parameters afterwards.
        /// </summary>
        private List<SqlParameter> GetParameters(CustomProcedure customProcedure, User user)
        {
                List<SqlParameter> sqlParams = new List<SqlParameter>();
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, customProcedure.description, 100));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@SQL", SqlDbType.VarChar, customProcedure.sql, 500));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, customProcedure.type));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@CustomReportFormatID", SqlDbType.Int, customProcedure.customReportFormatId));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@ServerSYRADEXVersion", SqlDbType.Decimal, customProcedure.syradexVersion, (byte)8, (byte)2));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@OutputFileSpecifier", SqlDbType.VarChar, customProcedure.outputFileSpecifier));
                sqlParams.Add(SqlParameterHelper.createSqlParameter("@OutputFileSpecType", SqlDbType.Int, customProcedure.outputFileSpecType));
                return sqlParams;
            
        }

        /// <summary>
        /// Does nothing when caching is disabled. Otherwise it deletes the entry for this ID and
        /// the search entry by its base key only, because search entries are keyed by page and
        /// filter values, not by procedure ID.
        /// </summary>
        private void ClearCache(int id)
        {
            if(CacheUtility.CachingEnabled())
            {
                ICacheManager cm = ConfiguredCacheManager.instance;
                cm.DeleteCacheData(new CacheRequest<CustomProcedures>(BASE_CACHE_KEY, id.ToString()));
                cm.DeleteCacheData(new CacheRequest<PaginatedCustomProcedures>(SEARCH_BASE_CACHE_KEY));
            }
        }
    }
}
