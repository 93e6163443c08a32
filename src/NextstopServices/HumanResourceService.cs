/*
 * Reads, creates, edits and deletes worker records through stored procedures, and keeps the labels
 * attached to each worker in step. Each public entry point validates its arguments and runs a
 * permission check before it builds a SqlParameter list; users with IsXdUser set and no elevated
 * privileges are further limited by business unit and by employee and contractor view permissions,
 * which are passed to the procedures. All record reads end in Get(ids), which turns the first
 * result table into HumanResource objects with FromDbRow and attaches linked ids that
 * ExtractLinkedData groups from the later tables. Single-record reads are cached under
 * BASE_CACHE_KEY plus the id, and Edit and Remove call ClearCache afterwards. Create and Edit
 * share GetParameters, run ValidatePhotoAndCompress first, and, for users without advanced HR view
 * rights, pass on only the fields that MapAllowedFields copies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Security;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using Cache = LordeVan.MiddleTier.DataAccess.Cache;

namespace LordeVan.MiddleTier.NextstopServices
{
	/// <summary>
	/// Stateless apart from the database handle, so one instance can serve many calls; caching goes
	/// through the static ConfiguredCacheManager instance, not through fields of this class.
	/// </summary>
	public class HumanResourceService : IHumanResourceService
	{
		/// <summary>
		/// Every stored procedure call in this class goes through this handle, which either
		/// constructor can supply.
		/// </summary>
		IdbUtility db;

		/// <summary>
		/// Returns one page of matching worker IDs and sets the TotalCount output parameter; the
		/// full rows are loaded afterwards by SP_SELECT_BY_IDS.
		/// </summary>
		private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectHumanResourceIdsBySearch";
		/// <summary>
		/// Returns the worker rows in table 0 and, in tables 1 to 7, the linked rows that
		/// ExtractLinkedData reads by index.
		/// </summary>
		private const string SP_SELECT_BY_IDS = "spWS_SelectHumanResourcesByIds";
		private const string SP_INSERT = "spWS_InsertHumanResource";
		private const string SP_UPDATE = "spWS_UpdateHumanResource";
		private const string SP_DELETE_BY_IDS = "spWS_DeleteHumanResourcesByIds";
		/// <summary>
		/// Public, unlike the other procedure names, and used only by GetDriverIdsForWorker here.
		/// </summary>
		public const string SP_GET_DRIVERS = "spWS_RetrieveDriverIdByWorkerId";

		const string SP_GET_LABELS_FOR_WORKER = "spWS_SelectLabelsWorkers";
		const string SP_INSERT_LABEL_WORKER = "spWS_InsertLabelsForWorker";
		const string SP_DELETE_ALL_LABELS_FOR_WORKER = "spWS_DeleteAllLabelsForWorker";
		const string SP_DELETE_LABEL_FOR_WORKER = "spWS_DeleteLabelForWorker";

		#region Response Strings
		/// <summary>
		/// Public so that other code can build the same not-found message that Get(id) and
		/// Remove(id) throw.
		/// </summary>
		public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No human resource with ID '{0}' was found";
		private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The human resource with ID '{0}' has been modified by another user";
		/// <summary>
		/// Filled with the expected and the actual count by the single-label DeleteLabelForWorker
		/// overload.
		/// </summary>
		private const string WORKER_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for worker not deleted correctly. Expected to delete {0} but deleted {1}.";
		/// <summary>
		/// Both photo messages take the configured limit in whole MB as {0} and the photo size
		/// rounded up to whole MB as {1}, as computed in ValidatePhotoAndCompress.
		/// </summary>
		public const string PHOTO_SIZE_EXCEEDS_GLOBAL_OPTION = "Image files greater than {0} MB in size should not be used. The selected image is {1} MB, and cannot be uploaded.";
		public const string PHOTO_NEEDS_TO_BE_COMPRESSED = "Image files greater than {0} MB in size should not be used. The selected image is {1} MB, and will be compressed before being uploaded. If you would like to continue with this upload, please set 'bypassPhotoWarning' to 'true'.";
        #endregion
        /// <summary>
        /// First part of every cache key for a worker; Get(id) and the static ClearCache must build
        /// keys the same way, or cleared entries would not match stored ones.
        /// </summary>
        public const string BASE_CACHE_KEY = "WorkerUser";

        /// <summary>
        /// Builds its own dbUtility from the configured connection string; use the other
        /// constructor to supply a different IdbUtility.
        /// </summary>
        public HumanResourceService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

		public HumanResourceService(IdbUtility db) {
			this.db = db;
		}

		/// <summary>
		/// Paged search in two round trips: the search procedure filters, sorts and pages on the
		/// server and returns only IDs plus a total, then Get(ids) loads the full rows for that
		/// page. A pageNum or pageSize of 0 is passed to the procedure unchanged. The sortDirection
		/// argument is cast to int without a null check, so a caller must not pass null for it.
		/// </summary>
		public PaginatedHumanResources Get(User user, int pageNum = 0, int pageSize = 0,
			HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? sortColumn = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ID,
			SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, 
			HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? searchColumn = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ALL,
			String searchText = "",
			bool bypassAccessPermissionCheck = false
			)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");

			// bypassAccessPermissionCheck skips only the read-permission check; the business-unit
			// and view filters below still apply.
			if (!bypassAccessPermissionCheck)
				PermissionChecks.UserAccessChecks.UserCanReadHumanResources(user);

			List<int> filteredBusinessUnits = null;
			bool permission_canViewEmployees = true;
			bool permission_canViewContractors = true;

			// Restricted-user filter: the XdUser record is loaded with an elevated user so that
			// loading it is not itself blocked by permissions. With no business units assigned the
			// method returns an empty page without touching the database, and a permission key
			// that is missing counts as false.
			if (user.IsXdUser && !user.HasElevatedPrivileges)
			{
				IXdUserService xdUserService = new XdUserService();
				XdUser xdUser = xdUserService.Get((user.GetIdAsString()), user.ElevatePrivilege(), false);

				if (xdUser.filteredBusinessUnits.IsNullOrEmpty())
					return new PaginatedHumanResources();

				filteredBusinessUnits = xdUser.filteredBusinessUnits;

				permission_canViewEmployees = xdUser.permissions.GetValueIfExists("ViewHREmployees", false);
				permission_canViewContractors = xdUser.permissions.GetValueIfExists("ViewHRContractors", false);
			}


			// Every other user keeps a null business-unit list and both view flags true, so only
			// the procedure's own rules narrow the results.
			var sqlParams = new List<SqlParameter>();

			// A size of -1 is passed for the VarChar parameters here, and the enum values for the
			// search and sort columns go in as they are rather than as numbers.
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));

			sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));

			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, user.HasElevatedPrivileges));

			DataTable dtabFilteredBusinessUnits = DataTableUtility.ListToDataTable(filteredBusinessUnits, "ID");
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@FilteredBusinessUnitIDs", SqlDbType.Structured, dtabFilteredBusinessUnits));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@CanViewEmployees", SqlDbType.Bit, permission_canViewEmployees));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@CanViewContractors", SqlDbType.Bit, permission_canViewContractors));

			// @WorkerUserID is sent only for worker logins, so the procedure can limit results for
			// them; for other users the parameter is omitted.
			if (user.IsWorker)
			{
				sqlParams.Add(SqlParameterHelper.createSqlParameter("@WorkerUserID", SqlDbType.Int, user.GetWorkerUserID()));
			}

			// Output parameter; its Value is read only after FetchSP has run the procedure.
			SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
			sqlParams.Add(totalCount);

			DataTable tableWithHumanResourceIds = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, sqlParams).GetFirstTable();

			List<int> humanResourceIds = new List<int>();
			foreach (DataRow row in tableWithHumanResourceIds.Rows)
			{
				// .Value throws if a row has a null ID, so the procedure must return only non-null
				// IDs.
				humanResourceIds.Add(row.GetFromDB<int>("ID").Value);
			}

			// A DBNull total, for example when the procedure never assigns it, is reported as 0
			// rather than failing the cast.
			int count = totalCount.Value is DBNull ? 0 : (int)totalCount.Value;
			// The IDs already passed the permission and business-unit filters in the search query,
			// so the rows are loaded with user.ElevatePrivilege(); the same sort arguments are
			// passed again so that the returned rows follow the page order.
			HumanResources humanResourceForIds = Get(humanResourceIds, user.ElevatePrivilege(), sortColumn, sortDirection);

			PaginatedHumanResources paginatedHumanResource = new PaginatedHumanResources
			{
				humanResources = humanResourceForIds,
				totalCount = count
			};

			return paginatedHumanResource;
		}

		/// <summary>
		/// Single-record read through the cache. The permission check runs on every call, before
		/// the cache is consulted, so a cached record is never returned to a user who fails the
		/// check.
		/// </summary>
		public HumanResource Get(int id, User user) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");

			PermissionChecks.UserAccessChecks.UserCanReadHumanResource(user, id);

			ICacheManager cacheManager = Cache.ConfiguredCacheManager.instance;

			//query for cache, if cache does not exist
			// call stored procedure to get the records for id, sort, etc
            var cacheRequest = new Cache.CacheRequest<HumanResource>(NextstopServices.HumanResourceService.BASE_CACHE_KEY, id.ToString(), null);
            // The lifespan comes from the worker cache setting, so this entry's expiry is set by
            // configuration, not here.
            cacheRequest.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.WORKER_CACHE_LIFESPAN);
			// The id and the calling user are stored with the request, so a refresh reads the
			// record with the same user's permissions and filters as the first load.
			cacheRequest.cacheRefreshCallbackParams = new object[] { id, user };
			// Runs only when the cache has no usable entry or caching is off; it reuses the list
			// query, and an empty result means the record does not exist or the user's filters
			// hide it.
			cacheRequest.cacheRefreshCallback = (object[] parameters) => {
				int resourceId = (int)parameters[0];
				User cachedOriginalUser = (User)parameters[1];
				var result = Get(new List<int>() { resourceId }, cachedOriginalUser, HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);

				if (result.Count == 0)
					throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, resourceId));

				return result[0];
			};

			// The second argument switches caching on or off from configuration; when it is off
			// the callback supplies the data directly.
			return cacheManager.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

		/// <summary>
		/// Loads full records for a list of IDs; duplicates are removed before the query, so each
		/// worker appears at most once. Row order comes from the procedure's sort, not from the
		/// order of ids, and IDs the user may not see or that do not exist are left out without any
		/// error.
		/// </summary>
		public HumanResources Get(List<int> ids, User user, HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? sortColumn = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(ids, "ids");

			PermissionChecks.UserAccessChecks.UserCanReadHumanResources(user);

			HumanResources humanResources = new HumanResources();

			// An empty list returns an empty collection without a database call.
			if (ids.IsNullOrEmpty())
				return humanResources;

			List<int> filteredBusinessUnits = null;
			bool permission_canViewEmployees = true;
			bool permission_canViewContractors = true;

			// Same restricted-user filter as in the paged search: no business units returns an
			// empty collection, and permission keys that are missing count as false.
			if (user.IsXdUser && !user.HasElevatedPrivileges)
			{
				IXdUserService xdUserService = new XdUserService();
				XdUser xdUser = xdUserService.Get((user.GetIdAsString()), user.ElevatePrivilege(), false);

				if (xdUser.filteredBusinessUnits.IsNullOrEmpty())
					return new HumanResources();

				filteredBusinessUnits = xdUser.filteredBusinessUnits;

				permission_canViewEmployees = xdUser.permissions.GetValueIfExists("ViewHREmployees", false);
				permission_canViewContractors = xdUser.permissions.GetValueIfExists("ViewHRContractors", false);
			}

			var sqlParams = new List<SqlParameter>();

			DataTable idTable = DataTableUtility.ListToDataTable(ids.Distinct().ToList(), "ID");
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
			// Unlike the search and delete queries, this flag is also set for users with
			// IsInetUser or IsDriver set, so for them the procedure applies its elevated path.
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, (user.HasElevatedPrivileges || user.IsInetUser) || user.IsDriver));

			DataTable dtabFilteredBusinessUnits = DataTableUtility.ListToDataTable(filteredBusinessUnits, "ID");
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@FilteredBusinessUnitIDs", SqlDbType.Structured, dtabFilteredBusinessUnits));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@CanViewEmployees", SqlDbType.Bit, permission_canViewEmployees));
			sqlParams.Add(SqlParameterHelper.createSqlParameter("@CanViewContractors", SqlDbType.Bit, permission_canViewContractors));

			if (user.IsWorker)
			{
				sqlParams.Add(SqlParameterHelper.createSqlParameter("@WorkerUserID", SqlDbType.Int, user.GetWorkerUserID()));
			}

			// The whole DataSet is kept, because linked data comes from tables after the first and
			// must be grouped before any row is mapped.
			DataSet humanResourceDS = db.FetchSP(SP_SELECT_BY_IDS, sqlParams);
			DataTable table = humanResourceDS.GetFirstTable();

			HumanResourceLinkedDataCollection linkedDataCollection = ExtractLinkedData(humanResourceDS);

			// Each row looks up its linked ids in the grouped dictionaries by worker ID, so
			// mapping does not scan the later tables once per record.
			foreach (DataRow row in table.Rows) {
				humanResources.Add(FromDbRow(row, linkedDataCollection));
			}

			return humanResources;
		}

		public int Create(HumanResource humanResource, User user, bool bypassPhotoWarning = false) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(humanResource, "humanResource");

			PermissionChecks.UserAccessChecks.UserCanCreateHumanResources(user);

			ValidationUtility.ValidateObject(humanResource);
			ValidationUtility.ValidatePropertyNonNull(humanResource.password, "password");
			// This may replace humanResource.photo with a compressed copy, so the photo that is
			// stored can differ from the one passed in.
			ValidatePhotoAndCompress(humanResource, bypassPhotoWarning);

			//Apply the User PII Filter
			if (user.CanViewHumanResourcesAdvanced() == false)
			{
				HumanResource filteredResource = new HumanResource();
				filteredResource.id = humanResource.id;

				MapAllowedFields(filteredResource, humanResource);

				humanResource = filteredResource;
			}

			List<SqlParameter> parameters = GetParameters(humanResource, user);

			// Output parameter that the insert procedure fills with the new worker's ID; it is
			// read only after FetchSP returns.
			SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, ParameterDirection.Output);//return value

			// Callers pass the ID as well; the value that is returned comes from @WorkerID, not
			// from this input.
			parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, humanResource.id));
			parameters.Add(idParameter);

			db.FetchSP(SP_INSERT, parameters);

			// The cast fails if the procedure leaves @WorkerID null.
			int id = (int)idParameter.Value;

			// Insert human Resource Labels
			if (!humanResource.labelGuids.IsNullOrEmpty()) InsertLabelForWorker(humanResource.labelGuids, id);
			return id;
		}

		/// <summary>
		/// Updates a worker with an optimistic concurrency check. The caller's rowVersion must be
		/// set unless skipRowVersionCheck is true, and the procedure reports through two output
		/// flags whether the record exists and whether its version still matches. Labels are then
		/// changed to match labelGuids, and the cached copies are cleared last so that later reads
		/// see the new data.
		/// </summary>
		public void Edit(HumanResource humanResource, User user, bool skipRowVersionCheck = false, bool bypassPhotoWarning = false) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(humanResource, "humanResource");

			PermissionChecks.UserAccessChecks.UserCanUpdateHumanResource(user, humanResource.id);

			ValidationUtility.ValidateObject(humanResource);
			if (!skipRowVersionCheck)
				ValidationUtility.ValidatePropertyNonNull(humanResource.rowVersion, "rowVersion");
			
			ValidatePhotoAndCompress(humanResource, bypassPhotoWarning);

			//Apply the User PII Filter
			if (user.CanViewHumanResourcesAdvanced() == false)
			{
				HumanResource originalHr = Get(humanResource.id, user.ElevatePrivilege());

				// MapAllowedFields also copies rowVersion, so the concurrency check still uses the
				// version the caller sent, not the one just loaded.
				MapAllowedFields(originalHr, humanResource);

				humanResource = originalHr;
			}

			List<SqlParameter> parameters = GetParameters(humanResource, user);
			parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, humanResource.id));
			parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, humanResource.rowVersion));
			parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

			var recordExistsResponse = SqlParameterHelper.createSqlParameter("@RecordExists", SqlDbType.Bit, ParameterDirection.Output);
			parameters.Add(recordExistsResponse);

			var recordInSyncResponse = SqlParameterHelper.createSqlParameter("@RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
			parameters.Add(recordInSyncResponse);

			db.FetchSP(SP_UPDATE, parameters);

			// The existence check runs first: a missing record is reported as not found before any
			// version mismatch is considered.
			SqlParameterHelper.ValidateSpResult(recordExistsResponse, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, humanResource.id));
			SqlParameterHelper.ValidateDataSync(recordInSyncResponse, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, humanResource.id));

			// Labels are changed only after the procedure has confirmed the record exists and is
			// in sync; if either check throws, the labels stay as they were.
			UpdateLabelsForWorker(humanResource.id, humanResource.labelGuids);

			ClearCache(humanResource.id);
		}

		/// <summary>
		/// Copies the 20 fields that a user without advanced HR view rights may set, plus
		/// rowVersion, from humanResource onto original. password is not among them, so a record
		/// filtered through this method carries no new password to GetParameters. A field that must
		/// be editable by such users has to be added here.
		/// </summary>
		private void MapAllowedFields(HumanResource original, HumanResource humanResource)
		{
			original.identificationBadge = humanResource.identificationBadge;
			original.classId = humanResource.classId;
			original.businessUnitId = humanResource.businessUnitId;
			original.doingBusinessAs = humanResource.doingBusinessAs;
			original.lastName = humanResource.lastName;
			original.firstName = humanResource.firstName;
			original.nickname = humanResource.nickname;
			original.taxId = humanResource.taxId;
			original.birthDate = humanResource.birthDate;
			original.address = humanResource.address;
			original.phone = humanResource.phone;
			original.businessPhone = humanResource.businessPhone;
			original.mobilePhone = humanResource.mobilePhone;
			original.mobilePhone2 = humanResource.mobilePhone2;
			original.pagerPhone = humanResource.pagerPhone;
			original.pagerPhone2 = humanResource.pagerPhone2;
			original.fax = humanResource.fax;
			original.email1 = humanResource.email1;
			original.email2 = humanResource.email2;
			original.photo = humanResource.photo;

			original.rowVersion = humanResource.rowVersion;
		}

		/// <summary>
		/// Deletes one worker. It throws EntityDoesNotExistException when nothing was deleted,
		/// whether the record is missing or the business-unit and view filters excluded it.
		/// Otherwise it returns the count from the list overload.
		/// </summary>
		public int Remove(int id, User user) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");

			PermissionChecks.UserAccessChecks.UserCanDeleteHumanResource(user, id);

			int count = Remove(new List<Int32>(){id}, user);

			if (count == 0) {
				throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
			}

			ClearCache(id);

			return count;
		}

		public int Remove(List<int> ids, User user) {
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(ids, "ids");

			PermissionChecks.UserAccessChecks.UserCanDeleteHumanResources(user);

			if (ids.IsNullOrEmpty()) return 0;
			ids = ids.Distinct().ToList();

			List<int> filteredBusinessUnits = null;
			bool permission_canViewEmployees = true;
			bool permission_canViewContractors = true; 

			// Same restricted-user filter as the reads, except that here the XdUser record is
			// loaded with the caller's own user rather than an elevated one.
			if (user.IsXdUser && !user.HasElevatedPrivileges)
			{
				IXdUserService xdUserService = new XdUserService();
				XdUser xdUser = xdUserService.Get((user.GetIdAsString()), user, false);

				if (xdUser.filteredBusinessUnits.IsNullOrEmpty())
					return 0;

				filteredBusinessUnits = xdUser.filteredBusinessUnits;

				permission_canViewEmployees = xdUser.permissions.GetValueIfExists("ViewHREmployees", false);
				permission_canViewContractors = xdUser.permissions.GetValueIfExists("ViewHRContractors", false);
			}


			List<SqlParameter> parameters = new List<SqlParameter>();
			// The ID list has been made distinct above, so @IDList holds each ID once.
			DataTable table = DataTableUtility.ListToDataTable(ids, "id");

			parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, table));

			var rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
			parameters.Add(rowCount);

			parameters.Add(SqlParameterHelper.createSqlParameter("@HasElevatedPrivileges", SqlDbType.Bit, user.HasElevatedPrivileges));

			DataTable dtabFilteredBusinessUnits = DataTableUtility.ListToDataTable(filteredBusinessUnits, "ID");
			parameters.Add(SqlParameterHelper.createSqlParameter("@FilteredBusinessUnitIDs", SqlDbType.Structured, dtabFilteredBusinessUnits));
			parameters.Add(SqlParameterHelper.createSqlParameter("@CanViewEmployees", SqlDbType.Bit, permission_canViewEmployees));
			parameters.Add(SqlParameterHelper.createSqlParameter("@CanViewContractors", SqlDbType.Bit, permission_canViewContractors));

			db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
			// Cache entries are cleared only after the procedure has run, so if FetchSP throws,
			// the cached entries remain.
			foreach (int id in ids) ClearCache(id);

			// The cast fails if the procedure leaves @RowCount null.
			return (int)rowCount.Value;
		}

		/// <summary>
		/// Enforces the global profile's image size limit on humanResource.photo and may replace it
		/// with a compressed copy. A null or empty photo is left alone, and a photo at or under the
		/// limit passes unchanged. Over the limit, with auto-compression off the call always
		/// throws; with it on, the call throws unless bypassPhotoWarning is true, in which case the
		/// photo is compressed toward the limit.
		/// </summary>
		void ValidatePhotoAndCompress(HumanResource humanResource, bool bypassPhotoWarning = false)
		{
			if (humanResource.photo.IsNullOrEmpty()) return;

			IProfileService profileService = new ProfileService();
			var globalProfile = profileService.GetGlobalProfile(true);
			//convert to bytes from mb.
			bool isAutoCompressImageEnabled = globalProfile.isAutoCompressImageEnabled;
			// Example: a maximumImageSize of 2 gives 2 * 1024 * 1024 = 2,097,152 bytes, and only a
			// photo longer than that counts as too large.
			int maximumImageSizeByteValue = globalProfile.maximumImageSize * 1024 * 1024;
			// Rounded up for the messages: a 3,500,000-byte photo gives 3,500,000 / 1,048,576 ≈
			// 3.34, reported as 4 MB.
			int photoSizeMB = (int)Math.Ceiling(humanResource.photo.Length / (1024.0 * 1024.0));

			// Photo Size Needs Compressions
			byte[] compressedPhoto = humanResource.photo;
			if (humanResource.photo.Length > maximumImageSizeByteValue)
			{
				if (isAutoCompressImageEnabled)
				{
					if (bypassPhotoWarning)
					{
						var image = new ImageUtility();
						// The target size is the same byte limit as the check above.
						image.compressImage(maximumImageSizeByteValue, ref compressedPhoto, true, true, 5);
					}
					else
						throw new DataValidationException(String.Format(PHOTO_NEEDS_TO_BE_COMPRESSED, globalProfile.maximumImageSize, photoSizeMB));
				}
				else
					throw new DataValidationException(String.Format(PHOTO_SIZE_EXCEEDS_GLOBAL_OPTION, globalProfile.maximumImageSize, photoSizeMB));
			}
			// Runs on every path that reaches it, so when no compression happened the property
			// gets its own array back.
			humanResource.photo = compressedPhoto;
		}

		#region utilities

		/// <summary>
		/// Maps one row of SP_SELECT_BY_IDS onto a new HumanResource. Most getters return nullable
		/// values that are stored as they are. Columns read with .Value (WorkerID, BusinessUnitID,
		/// NonUsAddress, ShowTotals, HideItems and the nine critical-date levels) must not be null,
		/// or mapping throws. Linked ids come from the grouped dictionaries, and a worker with no
		/// linked rows gets new empty lists, never null.
		/// </summary>
		HumanResource FromDbRow(DataRow row, HumanResourceLinkedDataCollection linkedDataCollection) {
			HumanResource hr = new HumanResource();

			hr.id = row.GetFromDB<int>("WorkerID").Value;
			// Enum columns are turned into enum values by their index through
			// EnumUtility.GetByIndex.
			hr.classId = EnumUtility.GetByIndex<HumanResourceEnums.EMPLOYEE_CLASS>(row.GetFromDB<int>("ClassID"));
			hr.lastName = row.GetFromDB("LastName");
			hr.firstName = row.GetFromDB("FirstName");
			hr.nickname = row.GetFromDB("Nickname");
			// hr.address is written field by field, so the constructor of HumanResource must
			// already have created it.
			hr.address.address1= row.GetFromDB("Address");
			hr.address.city = row.GetFromDB("City");
			hr.address.state = row.GetFromDB("State");
			hr.address.dbZip = row.GetFromDB("Zip");
			hr.address.dbPlus4 = row.GetFromDB("Plus4");
			hr.address.address2 = row.GetFromDB("Address2");
			hr.phone = row.GetFromDB("Phone");
			hr.pagerPhone = row.GetFromDB("PagerPhone");
			hr.mobilePhone = row.GetFromDB("MobilePhone");
			hr.ssn = row.GetFromDB<int>("SSN");
			// Status and empGender are stored as tinyint and read as Byte, then widened to int?
			// for the index lookup.
			hr.status = EnumUtility.GetByIndex<DriverEnums.STATUS>((int?)row.GetFromDB<Byte>("Status"));
			hr.payStyle = EnumUtility.GetByIndex<HumanResourceEnums.PAY_STYLE>(row.GetFromDB<int>("PayStyle"));
			hr.hourlyRate = row.GetFromDB<decimal>("HourlyRate");
			hr.commissionPercent = row.GetFromDB<decimal>("CommissionPercent");
			hr.reimbursementPercent = row.GetFromDB<decimal>("ReimPercent");
			hr.reimbursementPerMile = row.GetFromDB<decimal>("ReimPerMile");
			hr.licenseClass = row.GetFromDB("LicenseClass");
			hr.licenseNumber = row.GetFromDB("LicenseNumber");
			hr.licenseExpiration = row.GetFromDB<DateTime>("LicenseExpires");
			hr.insuranceCompany = row.GetFromDB("InsCompany");
			hr.insuranceAgent = row.GetFromDB("InsAgent");
			hr.insurancePhone = row.GetFromDB("InsPhone");
			hr.insuranceExpiration = row.GetFromDB<DateTime>("InsExpires");
			hr.vehicleMake = row.GetFromDB("VehMake");
			hr.vin = row.GetFromDB("VIN");
			hr.birthDate = row.GetFromDB<DateTime>("Birthdate");
			hr.dmvDate = row.GetFromDB<DateTime>("DMVDate");
			hr.hireDate = row.GetFromDB<DateTime>("HireDate");
			hr.createdBy = row.GetFromDB("CreatedBy");
			hr.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
			hr.updatedBy = row.GetFromDB("UpdatedBy");
			hr.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
			hr.doingBusinessAs = row.GetFromDB("Dba");
			hr.taxId = row.GetFromDB("TaxID");
			hr.terminationDate = row.GetFromDB<DateTime>("TerminationDate");
			hr.terminationReason = row.GetFromDB("TerminationReason");
			hr.insurancePolicy = row.GetFromDB("InsPolicy");
			hr.licenseState = row.GetFromDB("LicenseState");
			hr.userData1 = row.GetFromDB("UserData1");
			hr.userData2 = row.GetFromDB("UserData2");
			hr.userData3 = row.GetFromDB("UserData3");
			hr.userData4 = row.GetFromDB("UserData4");
			hr.userData5 = row.GetFromDB("UserData5");
			hr.userData6 = row.GetFromDB("UserData6");
			hr.userData7 = row.GetFromDB("UserData7");
			hr.userData8 = row.GetFromDB("UserData8");
			hr.payChartId = row.GetFromDB<int>("PayChart");
			hr.eligibleForRehire = row.GetFromDB<bool>("EligibleForRehire");
			hr.firstDayWorked = row.GetFromDB<DateTime>("FirstDayWorked");
			hr.lastDayWorked = row.GetFromDB<DateTime>("LastDayWorked");
			hr.lastReview = row.GetFromDB<DateTime>("LastReview");
			hr.nextReview = row.GetFromDB<DateTime>("NextReview");
			hr.gender = EnumUtility.GetByIndex<TopLevelEnums.GENDER>((int?)row.GetFromDB<Byte>("empGender"));
			hr.nationOfOrigin = row.GetFromDB("empNationalOrigin");
			hr.branch = row.GetFromDB("Branch");
			hr.department = row.GetFromDB("Department");
			hr.jobTitle = row.GetFromDB("JobTitle");
			hr.immigrationCard = row.GetFromDB("ImmigrationCard");
			hr.immigrationCardExpiration = row.GetFromDB<DateTime>("ImmigrationCardExpires");
			hr.identificationBadge = row.GetFromDB("IdentificationBadge");
			hr.dotPhysicalExpiration = row.GetFromDB<DateTime>("DOTPhysicalExpires");
			hr.percentCommissionForRoutes = row.GetFromDB<decimal>("CommissionPercentRoute");
			hr.mobilePhone2 = row.GetFromDB("MobilePhone2");
			hr.pagerPhone2 = row.GetFromDB("PagerPhone2");
			hr.businessPhone = row.GetFromDB("BusinessPhone");
			hr.fax = row.GetFromDB("FaxPhone");
			hr.email1 = row.GetFromDB("Email1");
			hr.email2 = row.GetFromDB("Email2");
			// Photo and RowVersion fall back to null when the column is null.
			hr.photo = row.GetFromDB<byte[]>("Photo", null);
			hr.itemPayChartId = row.GetFromDB<int>("ItemPayChart");
			hr.surchargePayChartId = row.GetFromDB<int>("SurchargePayChart");
			hr.agentId = row.GetFromDB<int>("AgentID");
			hr.isApproved = row.GetFromDB<bool>("Approved");
			hr.canViewWorkOrderPrice = row.GetFromDB<bool>("ShowPrice");
			hr.canViewDriverSplit = row.GetFromDB<bool>("ShowDriverSplit"); 
			hr.canViewOrderPercentage = row.GetFromDB<bool>("ShowPercentOrder");
			hr.canViewAddresses = row.GetFromDB<bool>("ShowAddresses");
			hr.canViewNames = row.GetFromDB<bool>("ShowNames");
			hr.canViewBaseAmount = row.GetFromDB<bool>("ShowBaseAmount");
			hr.businessUnitId = row.GetFromDB<int>("BusinessUnitID").Value;
			hr.address.lat = row.GetFromDB<decimal>("Lat");
			hr.address.lon = row.GetFromDB<decimal>("Lon");
			// The bit column is stored as an int: true becomes 1 and false becomes 0.
			hr.address.nonUsAddress = row.GetFromDB<bool>("NonUsAddress").Value ? 1:0;
			hr.canViewTotals = row.GetFromDB<bool>("ShowTotals").Value;
			// The column holds the opposite flag, so it is negated; GetParameters negates it again
			// when saving.
			hr.canViewItems = !row.GetFromDB<bool>("HideItems").Value;
			// These view flags fall back to false when the column is null, unlike ShowTotals and
			// HideItems above, which throw.
			hr.canViewPieces = row.GetFromDB<bool>("ShowPieces", false);
			hr.canViewWeight = row.GetFromDB<bool>("ShowWeight", false);
			hr.canViewOrderType = row.GetFromDB<bool>("ShowOrderType", false);
			hr.canViewGroup = row.GetFromDB<bool>("ShowGroup", false);
			hr.canViewReference = row.GetFromDB<bool>("ShowReference", false);
			hr.canViewZip = row.GetFromDB<bool>("ShowZip", false);
			hr.notes = row.GetFromDB("Notes");
			hr.settlementEmailMessageFormatId = row.GetFromDB<int>("SettlementEmailMessageFormat");
			hr.numLoginAttempts = row.GetFromDB<int>("NumLoginAttempts");
			hr.lockoutTime = row.GetFromDB<DateTime>("LockoutTime");
			hr.lastLoginAttempt = row.GetFromDB<DateTime>("LastLoginAttempt");
			hr.licenseCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("LicenseExpiresCritDate")).Value;
			hr.insuranceCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("InsExpiresCritDate")).Value;
			hr.immigrationCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("ImmigrationCardExpiresCritDate")).Value;
			hr.hireCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("HireDateCritDate")).Value;
			hr.dotPhysicalCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("DOTPhysicalExpiresCritDate")).Value;
			hr.dmvCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("DMVDateCritDate")).Value;
			hr.lastReviewCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("LastReviewCritDate")).Value;
			hr.nextReviewCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("NextReviewCritDate")).Value;
			hr.lastDayWorkedCriticalDateEnforcement = EnumUtility.GetByIndex<TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL>((int?)row.GetFromDB<Byte>("LastDayWorkedCritDate")).Value;
			hr.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
			// The stored hash goes into hashedPassword; password stays empty, so saving a record
			// that was read here sends no @Password unless the caller sets one.
			hr.hashedPassword = row.GetFromDB("Password");

			// Each lookup uses the worker ID as key; the defaults are new lists for each record,
			// so records never share a list.
			hr.labelGuids = linkedDataCollection.labels.GetValueIfExists(hr.id, new List<Guid>());
			hr.customHrDateIds = linkedDataCollection.customHrDates.GetValueIfExists(hr.id, new List<int>());
			hr.settlementDeductionsIds = linkedDataCollection.settlementDeductions.GetValueIfExists(hr.id, new List<int>());
			hr.recurringOrderIds = linkedDataCollection.recurringOrders.GetValueIfExists(hr.id, new List<Tuple<decimal, int>>());
			hr.assignedRouteIds = linkedDataCollection.assignedRoutes.GetValueIfExists(hr.id, new List<string>());
			hr.attachmentIds = linkedDataCollection.attachments.GetValueIfExists(hr.id, new List<int>());
			hr.taskIds = linkedDataCollection.tasks.GetValueIfExists(hr.id, new List<int>());

			return hr;
		}

		List<SqlParameter> GetParameters(HumanResource humanResource, User user) {
			var sqlParameters = new List<SqlParameter>();

			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ClassID", SqlDbType.Int, humanResource.classId));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastName", SqlDbType.VarChar, humanResource.lastName, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@FirstName", SqlDbType.VarChar, humanResource.firstName, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Nickname", SqlDbType.VarChar, humanResource.nickname, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, humanResource.address.address1, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, humanResource.address.city, 50));
			// State, Zip and Plus4 are fixed-length Char parameters of 2, 5 and 4 characters.
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, humanResource.address.state, 2));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, humanResource.address.dbZip, 5));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, humanResource.address.dbPlus4, 4));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, humanResource.phone, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PagerPhone", SqlDbType.VarChar, humanResource.pagerPhone, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MobilePhone", SqlDbType.VarChar, humanResource.mobilePhone, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SSN", SqlDbType.Int, humanResource.ssn));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Status", SqlDbType.TinyInt, humanResource.status));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PayStyle", SqlDbType.Int, humanResource.payStyle));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@HourlyRate", SqlDbType.SmallMoney, humanResource.hourlyRate));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@CommissionPercent", SqlDbType.SmallMoney, humanResource.commissionPercent));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReimPercent", SqlDbType.SmallMoney, humanResource.reimbursementPercent));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReimPerMile", SqlDbType.SmallMoney, humanResource.reimbursementPerMile));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LicenseClass", SqlDbType.VarChar, humanResource.licenseClass, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LicenseNumber", SqlDbType.VarChar, humanResource.licenseNumber, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LicenseExpires", SqlDbType.DateTime, humanResource.licenseExpiration));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsCompany", SqlDbType.VarChar, humanResource.insuranceCompany, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsAgent", SqlDbType.VarChar, humanResource.insuranceAgent, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsPhone", SqlDbType.VarChar, humanResource.insurancePhone, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsExpires", SqlDbType.DateTime, humanResource.insuranceExpiration));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@VehMake", SqlDbType.VarChar, humanResource.vehicleMake, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@VIN", SqlDbType.VarChar, humanResource.vin, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Birthdate", SqlDbType.DateTime, humanResource.birthDate));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DMVDate", SqlDbType.DateTime, humanResource.dmvDate));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@HireDate", SqlDbType.DateTime, humanResource.hireDate));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Dba", SqlDbType.VarChar, humanResource.doingBusinessAs, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TaxID", SqlDbType.VarChar, humanResource.taxId, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TerminationDate", SqlDbType.DateTime, humanResource.terminationDate));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@TerminationReason", SqlDbType.VarChar, humanResource.terminationReason, 500));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsPolicy", SqlDbType.VarChar, humanResource.insurancePolicy, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LicenseState", SqlDbType.VarChar, humanResource.licenseState, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData1", SqlDbType.VarChar, humanResource.userData1, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData2", SqlDbType.VarChar, humanResource.userData2, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData3", SqlDbType.VarChar, humanResource.userData3, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData4", SqlDbType.VarChar, humanResource.userData4, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData5", SqlDbType.VarChar, humanResource.userData5, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData6", SqlDbType.VarChar, humanResource.userData6, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData7", SqlDbType.VarChar, humanResource.userData7, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@UserData8", SqlDbType.VarChar, humanResource.userData8, 150));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PayChart", SqlDbType.Int, humanResource.payChartId));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@EligibleForRehire", SqlDbType.Bit, humanResource.eligibleForRehire));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@FirstDayWorked", SqlDbType.DateTime, humanResource.firstDayWorked));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastDayWorked", SqlDbType.DateTime, humanResource.lastDayWorked));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastReview", SqlDbType.DateTime, humanResource.lastReview));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@NextReview", SqlDbType.DateTime, humanResource.nextReview));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@empGender", SqlDbType.TinyInt, humanResource.gender));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@empNationalOrigin", SqlDbType.VarChar, humanResource.nationOfOrigin, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Branch", SqlDbType.VarChar, humanResource.branch, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Department", SqlDbType.VarChar, humanResource.department, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@JobTitle", SqlDbType.VarChar, humanResource.jobTitle, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ImmigrationCard", SqlDbType.VarChar, humanResource.immigrationCard, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ImmigrationCardExpires", SqlDbType.DateTime, humanResource.immigrationCardExpiration));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IdentificationBadge", SqlDbType.VarChar, humanResource.identificationBadge, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DOTPhysicalExpires", SqlDbType.DateTime, humanResource.dotPhysicalExpiration));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@CommissionPercentRoute", SqlDbType.SmallMoney, humanResource.percentCommissionForRoutes));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MobilePhone2", SqlDbType.VarChar, humanResource.mobilePhone2, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PagerPhone2", SqlDbType.VarChar, humanResource.pagerPhone2, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@BusinessPhone", SqlDbType.VarChar, humanResource.businessPhone, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@FaxPhone", SqlDbType.VarChar, humanResource.fax, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Email1", SqlDbType.VarChar, humanResource.email1, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Email2", SqlDbType.VarChar, humanResource.email2, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Photo", SqlDbType.VarBinary, humanResource.photo, -1));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ItemPayChart", SqlDbType.Int, humanResource.itemPayChartId));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SurchargePayChart", SqlDbType.Int, humanResource.surchargePayChartId));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@AgentID", SqlDbType.Int, humanResource.agentId));

			// A password is sent only when it is not blank, and it is hashed with scrypt first;
			// without @Password the procedures receive no password value.
			if (!string.IsNullOrWhiteSpace(humanResource.password))
				sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Password", SqlDbType.VarChar, Crypto.ScryptHash(humanResource.password), 500));

			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Approved", SqlDbType.Bit, humanResource.isApproved));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowPrice", SqlDbType.Bit, humanResource.canViewWorkOrderPrice));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowDriverSplit", SqlDbType.Bit, humanResource.canViewDriverSplit));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowPercentOrder", SqlDbType.Bit, humanResource.canViewOrderPercentage));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowAddresses", SqlDbType.Bit, humanResource.canViewAddresses));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowNames", SqlDbType.Bit, humanResource.canViewNames));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowBaseAmount", SqlDbType.Bit, humanResource.canViewBaseAmount));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@BusinessUnitID", SqlDbType.Int, humanResource.businessUnitId));
			// Latitude and longitude use precision 9 and scale 6, for example 40.712776.
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, humanResource.address.lat, 9, 6));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, humanResource.address.lon, 9, 6));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@NonUsAddress", SqlDbType.Bit, humanResource.address.nonUsAddress));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowTotals", SqlDbType.Bit, humanResource.canViewTotals));
			// The inverse of the read in FromDbRow: canViewItems true is stored as HideItems 0.
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@HideItems", SqlDbType.Bit, !humanResource.canViewItems));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowPieces", SqlDbType.Bit, humanResource.canViewPieces));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowWeight", SqlDbType.Bit, humanResource.canViewWeight));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowOrderType", SqlDbType.Bit, humanResource.canViewOrderType));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowGroup", SqlDbType.Bit, humanResource.canViewGroup));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowReference", SqlDbType.Bit, humanResource.canViewReference));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ShowZip", SqlDbType.Bit, humanResource.canViewZip));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Notes", SqlDbType.VarChar, humanResource.notes, -1));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, humanResource.address.address2, 50));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SettlementEmailMessageFormat", SqlDbType.Int, humanResource.settlementEmailMessageFormatId));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LicenseExpiresCritDate", SqlDbType.TinyInt, humanResource.licenseCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@InsExpiresCritDate", SqlDbType.TinyInt, humanResource.insuranceCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ImmigrationCardExpiresCritDate", SqlDbType.TinyInt, humanResource.immigrationCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@HireDateCritDate", SqlDbType.TinyInt, humanResource.hireCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DOTPhysicalExpiresCritDate", SqlDbType.TinyInt, humanResource.dotPhysicalCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DMVDateCritDate", SqlDbType.TinyInt, humanResource.dmvCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastReviewCritDate", SqlDbType.TinyInt, humanResource.lastReviewCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@NextReviewCritDate", SqlDbType.TinyInt, humanResource.nextReviewCriticalDateEnforcement));
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastDayWorkedCritDate", SqlDbType.TinyInt, humanResource.lastDayWorkedCriticalDateEnforcement));

			// Records who made the change, taken from the calling user, not from the record.
			sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

			return sqlParameters;
		}

		/// <summary>
		/// Returns the driver IDs linked to a worker, or an empty array when there are none. It
		/// performs no permission check, and it builds its parameter directly instead of through
		/// SqlParameterHelper.
		/// </summary>
		public int[] GetDriverIdsForWorker(int workerId)
		{
			IList<int> driverId = new List<int>();

			List<SqlParameter> parameters = new List<SqlParameter>()
			{
				new SqlParameter("@WorkerID", workerId)
			};

			// The DataSet is disposed when the block ends, so the IDs are copied into a list
			// inside it.
			using (var ds = db.FetchSP(SP_GET_DRIVERS, parameters))
			{
				if (ds.Tables[0] != null)
				{
					if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
					{
						foreach (DataRow dr in ds.Tables[0].Rows)
						{
							// A direct cast, so a null DriverID throws.
							driverId.Add((int)dr["DriverID"]);
						}
					}
				}
			}

			return driverId.ToArray();
		}

		/// <summary>
		/// Returns the label GUIDs linked to one worker. UpdateLabelsForWorker uses this as the
		/// current state when it works out which labels to add or remove.
		/// </summary>
		public List<Guid> GetLabelGuidsForWorker(int workerId)
		{
			// workerId is a value type, so this check does not reject any value.
			ValidationUtility.ValidateArgumentNonNull(workerId, "workerId");

			List<Guid> labels = new List<Guid>();

			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, HumanResourceEnums.LABEL_SEARCH_COLUMN.WORKER_ID));
			parameters.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, workerId));


			DataTable labelRows = db.FetchSP(SP_GET_LABELS_FOR_WORKER, parameters).GetFirstTable();
			// Reads the raw column with a direct cast, so a null LabelGUID throws.
			foreach (DataRow row in labelRows.Rows) labels.Add((Guid)row["LabelGUID"]);
			return labels;
		}

		public List<Int32> GetWorkersIdsForLabel(Guid labelId)
		{
			ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

			List<Int32> workerIds = new List<Int32>();

			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, HumanResourceEnums.LABEL_SEARCH_COLUMN.LABEL_ID));
			parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

			DataTable labelRows = db.FetchSP(SP_GET_LABELS_FOR_WORKER, parameters).GetFirstTable();
			foreach (DataRow row in labelRows.Rows) workerIds.Add((int)row["WorkerID"]);
			return workerIds;
		}

		public void InsertLabelForWorker(Guid labelId, int workerId) => InsertLabelForWorker(new List<Guid>() { labelId }, workerId);

		/// <summary>
		/// Links labels to a worker after removing duplicates; an empty list returns before any
		/// database call. Create calls this directly, and UpdateLabelsForWorker calls it with only
		/// the labels that are new.
		/// </summary>
		public void InsertLabelForWorker(List<Guid> labelIds, int workerId)
		{
			ValidationUtility.ValidateArgumentNonNull(labelIds, "labelIds");
			if (labelIds.Count == 0) return;
			labelIds = labelIds.Distinct().ToList();

			List<SqlParameter> parameters = new List<SqlParameter>();
			// Passed as a table-valued parameter with one GUID column, so all labels go in one
			// call.
			var dt = DataTableUtility.ListToDataTable(labelIds, "GUID");

			parameters.Add(SqlParameterHelper.createSqlParameter("@LabelIDs", SqlDbType.Structured, dt));
			parameters.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, workerId));

			db.FetchSP(SP_INSERT_LABEL_WORKER, parameters).GetFirstTable();
		}

		/// <summary>
		/// Single-label removal that treats zero deleted rows as not found, with a message that
		/// gives the expected 1 and the actual 0. Any count above zero is returned as it is.
		/// </summary>
		public int DeleteLabelForWorker(Guid labelId, int workerId)
		{
			int result = DeleteLabelForWorker(new List<Guid>() { labelId }, workerId);
			if (result == 0) throw new EntityDoesNotExistException(String.Format(WORKER_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, result));
			return result;
		}

		public int DeleteLabelForWorker(List<Guid> labelIds, int workerId)
		{
			ValidationUtility.ValidateArgumentNonNull(labelIds, "labelIds");
			if (labelIds.Count == 0) return 0;

			var rows = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

			List<SqlParameter> parameters = new List<SqlParameter>();
			var dt = DataTableUtility.ListToDataTable(labelIds, "GUID");

			parameters.Add(SqlParameterHelper.createSqlParameter("@LabelIDs", SqlDbType.Structured, dt));
			parameters.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, workerId));
			parameters.Add(rows);

			db.FetchSP(SP_DELETE_LABEL_FOR_WORKER, parameters);
			// Read after FetchSP has run; the cast fails if the procedure leaves @RowCount null.
			var response = (int)rows.Value;

			return response;
		}

		public int DeleteAllLabelsForWorker(int workerId)
		{
			var rows = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(SqlParameterHelper.createSqlParameter("@WorkerID", SqlDbType.Int, workerId));
			parameters.Add(rows);

			db.FetchSP(SP_DELETE_ALL_LABELS_FOR_WORKER, parameters);
			var response = (int)rows.Value;

			return response;
		}

		/// <summary>
		/// Makes the worker's labels match newLabelIds by set difference. For example, current {A,
		/// B} and new {B, C} gives C to add and A to remove, and B is left untouched. A null list
		/// counts as empty, so every current label is removed. New links are inserted before old
		/// ones are deleted.
		/// </summary>
		void UpdateLabelsForWorker(int humanResourceId, List<Guid> newLabelIds)
		{
			if(newLabelIds == null) newLabelIds = new List<Guid>();
			var currLabelIds = GetLabelGuidsForWorker(humanResourceId);

			var labelsToRemove = currLabelIds != null ? currLabelIds.Except(newLabelIds).ToList() : null;
			var labelsToAdd = newLabelIds != null ? newLabelIds.Except(currLabelIds).ToList() : null;

			if (!labelsToAdd.IsNullOrEmpty()) InsertLabelForWorker(labelsToAdd, humanResourceId);
			if (!labelsToRemove.IsNullOrEmpty()) DeleteLabelForWorker(labelsToRemove, humanResourceId);
		}

		/// <summary>
		/// Static so that other services can clear a worker's cache entries without an instance. It
		/// removes both entries for the worker's ID, the one whose third key part is
		/// bool.TrueString and the one with bool.FalseString, and it does nothing when caching is
		/// disabled.
		/// </summary>
		public static void ClearCache(int workerId)
		{
			if (CacheUtility.CachingEnabled())
			{
				ICacheManager cacheManager = Cache.ConfiguredCacheManager.instance;
				cacheManager.DeleteCacheData(new Cache.CacheRequest<HumanResource>(NextstopServices.HumanResourceService.BASE_CACHE_KEY, workerId.ToString(), bool.TrueString));
				cacheManager.DeleteCacheData(new Cache.CacheRequest<HumanResource>(NextstopServices.HumanResourceService.BASE_CACHE_KEY, workerId.ToString(), bool.FalseString));
			}
        }

		/// <summary>
		/// Compresses a photo toward a fixed 1 MB target, whatever the global profile's limit. A
		/// null photo, or one of 1,048,576 bytes or less, is returned as the same array.
		/// </summary>
		public static byte[] CompressHumanResourcePhoto(byte[] photo)
		{
			int MB = 1024 * 1024;
			byte[] compressed = photo;
			if (photo != null && photo.Length > MB)
			{
				var image = new ImageUtility();
				image.compressImage(MB, ref compressed, true, true, 5);
			}

			return compressed;
		}

		#endregion

		/// <summary>
		/// Groups the rows of one result table by WorkerID into lists of one value type. A missing
		/// or empty table gives an empty dictionary, so FromDbRow falls back to empty lists. Both
		/// WorkerID and the value column are read with .Value, so neither may be null.
		/// </summary>
		private Dictionary<Int32, List<T>> ExtractLinkedDataIdsFromDataSet<T>(DataSet ds, int tableIndex, string columnName) where T : struct
		{
			Dictionary<int, List<T>> resultDict = new Dictionary<Int32, List<T>>(); ;
			var dt = ds.GetNthTable(tableIndex);
			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow dr in dt.Rows)
				{
					Int32 id = dr.GetFromDB<Int32>("WorkerID").Value;
					T linkedResource = dr.GetFromDB<T>(columnName).Value;

					// Creates the list for a worker the first time its ID appears; later rows add
					// to it in table order.
					resultDict.AddDefaultIfKeyIsMissing(id);
					resultDict[id].Add(linkedResource);
				}
			}
			return resultDict;
		}

		/// <summary>
		/// String version of the grouping above. The value is read without .Value, so a null column
		/// adds a null entry to the worker's list instead of throwing.
		/// </summary>
		private Dictionary<Int32, List<String>> ExtractLinkedDataIdsFromDataSet(DataSet ds, int tableIndex, string columnName)
		{
			Dictionary<int, List<String>> resultDict = new Dictionary<Int32, List<String>>(); ;
			var dt = ds.GetNthTable(tableIndex);
			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow dr in dt.Rows)
				{
					Int32 id = dr.GetFromDB<Int32>("WorkerID").Value;
					String linkedResource = dr.GetFromDB(columnName);

					resultDict.AddDefaultIfKeyIsMissing(id);
					resultDict[id].Add(linkedResource);
				}
			}
			return resultDict;
		}

		/// <summary>
		/// Holds, for each linked table, a dictionary from worker ID to that worker's linked ids.
		/// Because it is a struct built without new, ExtractLinkedData must assign every field
		/// before returning it, or it will not compile; a field added here must be filled there as
		/// well.
		/// </summary>
		private struct HumanResourceLinkedDataCollection
		{
			public Dictionary<Int32, List<Guid>> labels;
			public Dictionary<Int32, List<Int32>> customHrDates;
			public Dictionary<Int32, List<Int32>> settlementDeductions;
			/// <summary>
			/// Each entry pairs a recurring order ID, which is decimal, with the driver ID from the
			/// same row.
			/// </summary>
			public Dictionary<Int32, List<Tuple<decimal, Int32>>> recurringOrders;
			public Dictionary<Int32, List<String>> assignedRoutes;
			public Dictionary<Int32, List<Int32>> attachments;
			public Dictionary<Int32, List<Int32>> tasks;
		}


		/// <summary>
		/// Reads tables 1 to 7 of the SP_SELECT_BY_IDS result by position: labels, custom HR dates,
		/// settlement deductions, recurring orders, assigned routes, attachments and tasks. If the
		/// procedure's table order changes, these indexes must change with it, or ids end up in the
		/// wrong lists.
		/// </summary>
		private HumanResourceLinkedDataCollection ExtractLinkedData(DataSet ds) {
			HumanResourceLinkedDataCollection hrLinkedData;
			hrLinkedData.labels = ExtractLinkedDataIdsFromDataSet<Guid>(ds, 1, "LabelGUID");
			hrLinkedData.customHrDates = ExtractLinkedDataIdsFromDataSet<Int32>(ds, 2, "PKID");
			hrLinkedData.settlementDeductions = ExtractLinkedDataIdsFromDataSet<Int32>(ds, 3, "PKID");

			Dictionary<int, List<Tuple<decimal, Int32>>> recurringOrders = new Dictionary<Int32, List<Tuple<decimal, Int32>>>();
			// Recurring orders need two values per row, so they are grouped here directly instead
			// of through the single-column helpers.
			var dt = ds.GetNthTable(4);
			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow dr in dt.Rows)
				{
					Int32 id = dr.GetFromDB<Int32>("WorkerID").Value;
					decimal recurringOrderId = dr.GetFromDB<decimal>("OrderID").Value;
					Int32 driverId = dr.GetFromDB<Int32>("DriverID").Value;

					recurringOrders.AddDefaultIfKeyIsMissing(id);
					recurringOrders[id].Add(new Tuple<decimal, int>(recurringOrderId, driverId));
				}
			}
			hrLinkedData.recurringOrders = recurringOrders;

			// Route IDs are strings, so this uses the non-generic overload, which keeps null
			// values.
			hrLinkedData.assignedRoutes = ExtractLinkedDataIdsFromDataSet(ds, 5, "RouteID");
			hrLinkedData.attachments = ExtractLinkedDataIdsFromDataSet<Int32>(ds, 6, "AttachmentID");
			hrLinkedData.tasks = ExtractLinkedDataIdsFromDataSet<Int32>(ds, 7, "PKID");

			return hrLinkedData;
		}
	}
}
