/*
 * Reads import audit records through stored procedures. It also unposts the orders or route stops
 * an import created, then records that cancellation as a new audit row. Both Get overloads check
 * the caller's access, run a select procedure and map each row with FromDbRow.
 * UnpostImportedOrdersOrStops calls the single-record Get first, so it has the original audit's
 * type and success count. It then runs the unpost procedure for the requested type and inserts an
 * audit holding the resulting counts. All database work goes through the IdbUtility held in db.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.BusinessLogic;
using System.Data;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.Enums;


namespace LordeVan.MiddleTier.NextstopServices
{
	/// <summary>
	/// Provides functionality associated with 
	/// import audits.
	/// </summary>
	public class ImportAuditService : IImportAuditService
	{
		/// <summary>
		/// Set once by a constructor: the default constructor builds one from the configured
		/// connection string, and the other accepts any IdbUtility, such as a test double.
		/// </summary>
		private IdbUtility db;

		// StoreProcedures
		private const string SP_SELECT_BY_SEARCH = "spWS_SelectXImportAuditsBySearch";
		private const string SP_SELECT_BY_IMPORTPKID = "spWS_SelectXImportAuditByImportPKID";
		private const string SP_UNPOST_IMPORTED_ORDERS = "spWS_UnpostOrdersByImportPKID";
		private const string SP_UNPOST_IMPORTED_ROUTE_STOPS = "spWS_UnpostRouteASNsByPKID";
		private const string SP_INSERT_CANCELLATION_AUDIT = "spWS_InsertXImportAudit";

		/// <summary>
		/// Thrown when an on-demand cancellation is requested for an import whose stored type is
		/// not on demand.
		/// </summary>
		public const string ONLY_ONDEMAND_CAN_BE_CANCELED_ERR = "Only imports of type 'On Demand' can be canceled";
		public const string ENTITY_DOES_NOT_EXIST_FMT = "Import audit with id: {0} does not exist";
		/// <summary>
		/// File name written to the cancellation audit: {0} is the original import id and {1} the
		/// process date, so import 42 gives "42, Imported: " followed by the date's default string
		/// form.
		/// </summary>
		public const string importFileName = "{0}, Imported: {1}";



		/// <summary>
		/// Default contructor setups the connection to the database with the database string 
		/// stored in the web.config
		/// </summary>
		public ImportAuditService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
		{

		}


		/// <summary>
		///  Used by Unit Tests specifically to setup a dataase connection
		/// </summary>
		/// <param name="db"></param>
		public ImportAuditService(IdbUtility db)
		{
			this.db = db;
		}

		/// <summary>
		/// Sends search, paging and sort settings to the search procedure and returns the page's
		/// rows with the total match count; sortDirection must be non-null because it is cast to
		/// int.
		/// </summary>
		public LordeVan.MiddleTier.DataAccess.Models.PaginatedImportAudits Get(
			LordeVan.MiddleTier.DataAccess.Models.User user,
			int pageNum = 0,
			int pageSize = 0,
			ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN? sortColumn = ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN.ALL,
			LordeVan.MiddleTier.Enums.SqlEnums.SORT_ORDER? sortDirection = LordeVan.MiddleTier.Enums.SqlEnums.SORT_ORDER.ASCENDING,
			ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN? searchColumn = ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN.ALL,
			string searchText = "")
		{
			// Both checks run before any database call, so a null or unauthorized user never
			// reaches the procedure.
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			UserAccessChecks.UserCanAccessXStream(user);

			ImportAudits results = new ImportAudits();

			List<SqlParameter> args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText),
				SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn),
				SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum),
				SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize),
				SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn),
				SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection)
			};

			// Tells us how many total records are in the search, excluding the pagination limit
			SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount",SqlDbType.Int, ParameterDirection.Output);
			// The output parameter is filled by the procedure and is only read after FetchSP has
			// returned.
			args.Add(totalCountParam);

			// Only the first result table is mapped; each of its rows becomes one ImportAudit.
			DataTable resultTable = db.FetchSP(SP_SELECT_BY_SEARCH, args).GetFirstTable();

			foreach (DataRow row in resultTable.Rows)
			{
				results.Add(FromDbRow(row));
			}
	
			// A total the procedure left unset comes back as DBNull and is reported as 0.
			int totalCount = (totalCountParam.Value is System.DBNull) ? 0 : (int)totalCountParam.Value;

			return new PaginatedImportAudits
			{
				importAudits = results,
				totalCount = totalCount
			};
		}

		/// <summary>
		/// Never returns null: a missing import id raises EntityDoesNotExistException instead.
		/// </summary>
		public ImportAudit Get(int importPkid, User user)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			UserAccessChecks.UserCanAccessXStream(user);

			ImportAudit audit = null;

			List<SqlParameter> args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@ImportPKID", SqlDbType.Int, importPkid)
			};

			DataRow row = db.FetchSP(SP_SELECT_BY_IMPORTPKID, args).GetFirstRow();
			if (row != null)
				audit = FromDbRow(row);
			else
				throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_FMT, importPkid));

			return audit;
		}


		// note that this method DELETES the posted rows in the XZoneOrders and XAsnItems table
		public void UnpostImportedOrdersOrStops(int importPkid, int custId, LordeVan.MiddleTier.Enums.TopLevelEnums.TYPE_SELECTOR auditType, User user,
			bool scannedParcelBypass = false)
		{
			UserAccessChecks.UserCanAccessXStream(user);

			int orderPostedCount = 0;
			// Fetched before any unpost call, so an unknown id throws before rows are deleted, and
			// the stored type and success count are available below.
			ImportAudit importAudit = Get(importPkid, user);
			List<SqlParameter> args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@ImportPKID", SqlDbType.Int, importPkid),
				SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId)
			};

			// If auditType is neither ON_DEMAND nor ROUTE_STOP, both branches are skipped,
			// orderPostedCount stays 0 and a cancellation audit is still inserted.
			if (auditType == LordeVan.MiddleTier.Enums.TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
			{
				UserAccessChecks.UserCanDeleteImportedOrders(user);
				// Checked after the delete permission, so a user lacking that permission is
				// refused whatever the import's type.
				if (importAudit.type != ImportAuditEnums.IMPORT_TYPE.ON_DEMAND)
				{
					throw new DataValidationException(ONLY_ONDEMAND_CAN_BE_CANCELED_ERR);
				}

				DataRow row = db.FetchSP(SP_UNPOST_IMPORTED_ORDERS, args).GetFirstRow();
				// A missing result row leaves the count at 0, as does a null RecordCount.
				if (row != null)
					orderPostedCount = row.GetFromDB<int>("RecordCount", 0);
			}
			if (auditType == LordeVan.MiddleTier.Enums.TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
			{
				// The bypass flag is added only for route stops, to the same list that already
				// holds the import and customer ids.
				args.Add(SqlParameterHelper.createSqlParameter("@ScannedParcelBypass", SqlDbType.Bit, scannedParcelBypass));
				DataRow row = db.FetchSP(SP_UNPOST_IMPORTED_ROUTE_STOPS, args).GetFirstRow();
				if (row != null)
					orderPostedCount = row.GetFromDB<int>("RecordCount", 0);
			}

			// number failed to cancel count
			int numFailed = importAudit.totalSuccessful.HasValue ? importAudit.totalSuccessful.Value - orderPostedCount : 0;

			// TotalFailed is the original success count minus the records unposted, e.g. 10
			// successful and 7 removed gives 3; a null success count gives 0.
			args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId),
				SqlParameterHelper.createSqlParameter("@TotalSuccessful", SqlDbType.Int, orderPostedCount),
				SqlParameterHelper.createSqlParameter("@TotalFailed", SqlDbType.Int, numFailed),
				SqlParameterHelper.createSqlParameter("@ImportFileName", SqlDbType.VarChar, String.Format(importFileName, importAudit.importId, importAudit.processDate), 300),
				SqlParameterHelper.createSqlParameter("@IPAddress", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 20),
				SqlParameterHelper.createSqlParameter("@Complete", SqlDbType.Bit, true),
				SqlParameterHelper.createSqlParameter("@Type", SqlDbType.VarChar, importAudit.type?.GetDescription() ?? String.Empty, 10)
			};

			// Runs last so the new audit records the counts from the unpost step; the returned
			// data is not used.
			db.FetchSP(SP_INSERT_CANCELLATION_AUDIT, args);
		}

		/// <summary>
		/// CustID and ProcessDate are read with .Value, so a row missing either cannot be mapped.
		/// The global profile is loaded for every row mapped. AlternateLookUp is read only when
		/// that profile enables alternate lookup; otherwise alternateLookup is null.
		/// </summary>
		private ImportAudit FromDbRow(DataRow row)
		{
			var audit = new ImportAudit();
			audit.custId = row.GetFromDB<int>("CustID").Value;
			audit.type = EnumUtility.GetByDescription<ImportAuditEnums.IMPORT_TYPE>(row.GetFromDB("Type"));
			audit.totalSuccessful = row.GetFromDB<int>("TotalSuccessful");
			audit.totalFailed = row.GetFromDB<int>("TotalFailed");
			audit.processDate = row.GetFromDB<DateTime>("ProcessDate").Value;
			audit.fileName = row.GetFromDB("ImportFileName");
			audit.ipAddress = row.GetFromDB("IPAddress");
			audit.errorText = row.GetFromDB("ErrorText");
			audit.importId = row.GetFromDB<int>("ImportPKID");
			audit.isComplete = row.GetFromDB<bool>("Complete");
			IProfileService profileService = new ProfileService();
			GlobalProfile profile = profileService.GetGlobalProfile(true);
			audit.alternateLookup = profile.enableAlternateLookup ? row.GetFromDB("AlternateLookUp") : null;

			return audit;
		}

	}
}
