/*
 * Reads, creates, edits and deletes vehicle records through SQL Server stored procedures, reached
 * via an injected IdbUtility. Every public method first checks that its arguments are not null and
 * that the user holds the matching vehicle permission, and only then touches the database. A
 * search runs in two steps: one procedure returns one page of matching IDs plus a total count, and
 * the ID-list overload then loads the full rows, which FromDbRow maps into Vehicle objects. Create
 * and Edit build the shared column parameters with GetParameters and then add their own id,
 * row-version and output parameters. The single-id Get and Remove wrap the list overloads and
 * throw EntityDoesNotExistException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
	/// <summary>
	/// The only state is the db field, so each call is independent, and one instance holds no data
	/// between calls.
	/// </summary>
	public class VehicleService : IVehicleService
	{
		const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectVehicleIdsBySearch";
		const string SP_SELECT_BY_IDS = "spWS_SelectVehiclesByIds";
		const string SP_INSERT = "spWS_InsertVehicle";
		const string SP_UPDATE = "spWS_UpdateVehicle";
		const string SP_DELETE_BY_IDS = "spWS_DeleteVehiclesByIds";
		/// <summary>
		/// The {0} placeholder takes the vehicle id; Get, Remove and Edit all format this message.
		/// </summary>
		const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No vehicle with ID '{0}' was found";
        const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The vehicle with ID '{0}' has been modified by another user";
        /// <summary>
        /// All database work in this class goes through db.FetchSP with a stored-procedure name and
        /// a parameter list.
        /// </summary>
        private IdbUtility db;

		/// <summary>
		/// The parameterless constructor builds a dbUtility from the configured connection string;
		/// the second constructor lets callers supply any IdbUtility instead.
		/// </summary>
		public VehicleService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
		{
		}
		public VehicleService(IdbUtility db)
		{
			this.db = db;
		}

		/// <summary>
		/// Gets all vehicles that satisfy the specified criteria.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="pageNum"></param>
		/// <param name="pageSize"></param>
		/// <param name="sortColumn"></param>
		/// <param name="sortDirection"></param>
		/// <param name="searchColumn"></param>
		/// <param name="searchText"></param>
		/// <returns></returns>
		public PaginatedVehicles Get(User user, int pageNum = 0, int pageSize = 0, VehicleEnums.VEHICLE_SEARCH_COLUMN? sortColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ID, Enums.SqlEnums.SORT_ORDER? sortDirection = Enums.SqlEnums.SORT_ORDER.ASCENDING, VehicleEnums.VEHICLE_SEARCH_COLUMN? searchColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ALL, string searchText = "")
		{
			// The user and permission checks run before any parameter is built, so an unauthorised
			// caller never reaches the database.
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			UserAccessChecks.CanReadVehicles(user);

			// Select the vehicle ids matching our search.
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText ));
			parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn));
			parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
			parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
			parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
			// sortDirection must not be null here, because calling .Value on a null nullable
			// throws InvalidOperationException.
			parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
			// TotalCount is an output parameter, so its value can only be read after FetchSP has
			// run the procedure.
			SqlParameter pCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
			parameters.Add(pCount);
			List<int> ids = new List<int>();
			// Only the ID column of the first result table is used; the full vehicle data is
			// loaded later by the ID-list overload.
			DataTable table = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
			foreach (DataRow row in table.Rows)
			{
				ids.Add(row.GetFromDB<int>("ID").Value);
			}
			// A DBNull total is reported as 0, so a search the procedure leaves uncounted still
			// returns a valid PaginatedVehicles.
			int totalCount = (pCount.Value is DBNull)? 0 : (int)pCount.Value;

			// Now that we know our matching ids, convert them into actual vehicles.
			Vehicles vehicles = Get(ids, user, sortColumn, sortDirection);

			// Return vehicles with count
			return new PaginatedVehicles { vehicles = vehicles, totalCount = totalCount };
		}

		/// <summary>
		/// Gets the vehicle specified by the given id.
		/// </summary>
		/// <param name="id">The database, not public unique id.</param>
		/// <param name="user"></param>
		/// <returns></returns>
		public Vehicle Get(int id, User user)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			UserAccessChecks.CanReadVehicles(user);
			// With a single id the sort arguments make no difference; they are passed only to
			// satisfy the overload.
			Vehicles vehicles = Get(new List<int> { id }, user, VehicleEnums.VEHICLE_SEARCH_COLUMN.ID, Enums.SqlEnums.SORT_ORDER.ASCENDING);
			// An id that matches no row throws instead of returning null, so callers can always
			// use the result directly.
			if (vehicles.Count == 0)
			{
				throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
			}
			return vehicles[0];
		}

		/// <summary>
		/// Gets vehicle(s) specified by the given list of database ids.
		/// </summary>
		/// <param name="ids">The database, not public unique ids.</param>
		/// <param name="user"></param>
		/// <param name="sortColumn"></param>
		/// <param name="sortDirection"></param>
		/// <returns></returns>
		public Vehicles Get(List<int> ids, User user, VehicleEnums.VEHICLE_SEARCH_COLUMN? sortColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ID, Enums.SqlEnums.SORT_ORDER? sortDirection = Enums.SqlEnums.SORT_ORDER.ASCENDING)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(ids, "ids");
			UserAccessChecks.CanReadVehicles(user);
			Vehicles vehicles = new Vehicles();
			// An empty id list returns an empty Vehicles without calling the database.
			if (ids.Count < 1) return vehicles;

			List<SqlParameter> parameters = new List<SqlParameter>();
			// Duplicates are removed before the table is built, so [5, 5, 7] sends two rows, 5 and
			// 7, and each vehicle comes back at most once.
			DataTable idTable = DataTableUtility.ListToDataTable(ids.Distinct().ToList(), "ID");
			// SqlDbType.Structured sends the DataTable as a table-valued parameter, so all ids
			// travel in one call.
			parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
			parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn));
			parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
			// Rows are mapped in the order the procedure returns them, which sets the sort of the
			// result.
			DataTable table = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
			foreach (DataRow row in table.Rows)
			{
				vehicles.Add(FromDbRow(row));
			}
			return vehicles;
		}

		/// <summary>
		/// Creates a new Vehicle in the database.
		/// </summary>
		/// <param name="vehicle">The Vehicle to create.</param>
		/// <param name="user"></param>
		/// <returns>The database, not public unique id of the created vehicle.</returns>
		public int Create(Vehicle vehicle, User user)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(vehicle, "vehicle");
			UserAccessChecks.CanCreateVehicles(user);
			// The object is validated only after the permission check, so an unauthorised user
			// gets a permission failure rather than a validation error.
			ValidationUtility.ValidateObject(vehicle);
			List<SqlParameter> parameters = GetParameters(vehicle, user);
			// vehicle.id goes in as the @VehicleID input, while the value returned comes from the
			// separate @ID output parameter.
			SqlParameter vehicleId = SqlParameterHelper.createSqlParameter("@VehicleID", SqlDbType.Int, vehicle.id);
			SqlParameter id = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
			parameters.Add(id);
			parameters.Add(vehicleId);
			db.FetchSP(SP_INSERT, parameters);
			// The id is read only after FetchSP returns, because the procedure fills in the output
			// parameter during the call.
			return (int)id.Value;
		}

		/// <summary>
		/// Edits an existing Vehicle in the database.
		/// </summary>
		/// <param name="vehicle">The Vehicle to update.</param>
		/// <param name="user"></param>
		public void Edit(Vehicle vehicle, User user, bool skipRowVersionCheck = false)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(vehicle, "vehicle");
			UserAccessChecks.CanUpdateVehicles(user);
			ValidationUtility.ValidateObject(vehicle);
			// A row version is required unless the caller skips the concurrency check; it is the
			// value FromDbRow read earlier, passed back so the procedure can compare it.
			if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(vehicle.rowVersion, "rowVersion");
			List<SqlParameter> parameters = GetParameters(vehicle, user);
			parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, vehicle.id));
			parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, vehicle.rowVersion));
			// The skip flag is sent to the procedure as well, so the decision to bypass the
			// row-version comparison is made on the database side.
			parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
			// RecordExists and RecordInSync are outputs set by the update procedure and are
			// checked after the call.
			SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
			parameters.Add(exists);
			SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
			parameters.Add(inSync);
			db.FetchSP(SP_UPDATE, parameters);
			// Existence is tested before sync, so a missing vehicle is reported with the
			// does-not-exist message and not as a conflict.
			SqlParameterHelper.ValidateSpResult(exists, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, vehicle.id));
			SqlParameterHelper.ValidateDataSync(inSync, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, vehicle.id)); 
		}

		/// <summary>
		/// Removes the vehicle specified by the given id.
		/// </summary>
		/// <param name="id">The database, not public unique id.</param>
		/// <param name="user"></param>
		/// <returns>The number of vehicles removed from the database.</returns>
		public int Remove(int id, User user)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			UserAccessChecks.CanDeleteVehicles(user);
			// The single-id delete reuses the list overload with a one-element list.
			int rowCount = Remove(new List<int>{id}, user);
			// A count of zero means no vehicle had that id, so this is treated as an error rather
			// than returned as 0.
			if (rowCount == 0) 
			{
				throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
			}
			return rowCount;
		}

		/// <summary>
		/// Removes the vehicle(s) specified by the given list of database ids.
		/// </summary>
		/// <param name="ids">List of database, not public unique ids.</param>
		/// <param name="user"></param>
		/// <returns>The number of vehicles removed from the database.</returns>
		public int Remove(List<int> ids, User user)
		{
			ValidationUtility.ValidateArgumentNonNull(user, "user");
			ValidationUtility.ValidateArgumentNonNull(ids, "ids");
			UserAccessChecks.CanDeleteVehicles(user);
			// An empty list returns 0 without a database call.
			if (ids.Count() < 1) return 0;

			// Delete everything at the same time.
			List<SqlParameter> parameters = new List<SqlParameter>();
			// Duplicates are removed first, so [3, 3] deletes vehicle 3 once and the returned
			// count is at most 1.
			DataTable idTable = DataTableUtility.ListToDataTable(ids.Distinct().ToList(), "ID");
			parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
			SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
			parameters.Add(rowCount);
			// The result table is ignored; the number of deleted rows comes only from the
			// @RowCount output parameter.
			db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
			return (int)rowCount.Value;
		}

		/// <summary>
		/// Maps one row from the select procedure to a Vehicle; column names here must match what
		/// spWS_SelectVehiclesByIds returns.
		/// </summary>
		private Vehicle FromDbRow(DataRow row)
		{
			Vehicle vehicle = new Vehicle();
			// VehicleID is read with .Value, so every row must carry a non-null VehicleID.
			vehicle.id = row.GetFromDB<int>("VehicleID").Value;
			vehicle.description = row.GetFromDB("Description");
			// The class is stored as its description text, the same form GetParameters writes with
			// GetDescription; CAR is the default passed to the lookup.
			vehicle.vehicleClass = row.GetFromDB("VehicleClass").GetByDescription(VehicleEnums.VEHICLE_CLASS.CAR);
			vehicle.minWeight = row.GetFromDB<int>("MinWeight");
			vehicle.maxWeight = row.GetFromDB<int>("MaxWeight");
			vehicle.capacity = row.GetFromDB<int>("Capacity");
			vehicle.parking = row.GetFromDB<byte>("Parking");
			vehicle.relativeSpeed = row.GetFromDB<byte>("RelSpeed");
			vehicle.hazmatClass = row.GetFromDB<int>("HazmatClasses");
			vehicle.licensePlate = row.GetFromDB("LicensePlate");
			vehicle.registration = row.GetFromDB("Registration");
			vehicle.registrationExpiration = row.GetFromDB<DateTime>("RegExpires");
			vehicle.insuranceCompany = row.GetFromDB("InsCompany");
			vehicle.insuranceAgent = row.GetFromDB("InsAgent");
			vehicle.insurancePhone = row.GetFromDB("InsPhone");
			vehicle.insuranceExpiration = row.GetFromDB<DateTime>("InsExpires");
			vehicle.createdBy = row.GetFromDB("CreatedBy");
			vehicle.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
			vehicle.updatedBy = row.GetFromDB("UpdatedBy");
			vehicle.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
			vehicle.vin = row.GetFromDB("VIN");
			vehicle.insurancePolicy = row.GetFromDB("InsPolicy");
			vehicle.licenseState = row.GetFromDB("LicenseState");
			vehicle.userData1 = row.GetFromDB("UserData1");
			vehicle.userData2 = row.GetFromDB("UserData2");
			vehicle.userData3 = row.GetFromDB("UserData3");
			vehicle.userData4 = row.GetFromDB("UserData4");
			// The owner is stored as an integer index, with COMPANY as the default passed to the
			// lookup.
			vehicle.vehicleOwner = row.GetFromDB<int>("VehicleOwner").GetByIndex(VehicleEnums.VEHICLE_OWNER.COMPANY);
			// Both critical-date settings are stored as smallint indexes, with USE_GLOBAL_OPTION
			// as the default passed to the lookup.
			vehicle.licenseCriticalDateEnforcement = EnumUtility.GetByIndex(row.GetFromDB<short>("CheckLicenseCriticalDate"), Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.USE_GLOBAL_OPTION);
			vehicle.insuranceCriticalDateEnforcement = EnumUtility.GetByIndex(row.GetFromDB<short>("CheckInsuranceCriticalDate"), Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL.USE_GLOBAL_OPTION);
			// The row version defaults to null; Edit needs it back unless the check is skipped.
			vehicle.rowVersion = row.GetFromDB("RowVersion", (byte[])null);
			return vehicle;
		}

		/// <summary>
		/// Builds the column parameters that Create and Edit share; each caller then adds its own
		/// id and output parameters.
		/// </summary>
		private List<SqlParameter> GetParameters(Vehicle vehicle, User user)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			// The trailing number gives the declared size of each varchar parameter, for example
			// 50 for most text fields, 20 for the plate and 150 for the user-data fields.
			parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, vehicle.description, 50));
			// Writing the description text keeps the round trip with FromDbRow, which reads the
			// class back with GetByDescription.
			parameters.Add(SqlParameterHelper.createSqlParameter("@VehicleClass", SqlDbType.VarChar, vehicle.vehicleClass.GetDescription(), 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@MinWeight", SqlDbType.Int, vehicle.minWeight));
			parameters.Add(SqlParameterHelper.createSqlParameter("@MaxWeight", SqlDbType.Int, vehicle.maxWeight));
			parameters.Add(SqlParameterHelper.createSqlParameter("@Capacity", SqlDbType.Int, vehicle.capacity));
			parameters.Add(SqlParameterHelper.createSqlParameter("@Parking", SqlDbType.TinyInt, vehicle.parking));
			parameters.Add(SqlParameterHelper.createSqlParameter("@RelSpeed", SqlDbType.TinyInt, vehicle.relativeSpeed));
			parameters.Add(SqlParameterHelper.createSqlParameter("@HazmatClasses", SqlDbType.Int, vehicle.hazmatClass));
			parameters.Add(SqlParameterHelper.createSqlParameter("@LicensePlate", SqlDbType.VarChar, vehicle.licensePlate, 20));
			parameters.Add(SqlParameterHelper.createSqlParameter("@Registration", SqlDbType.VarChar, vehicle.registration, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@RegExpires", SqlDbType.DateTime, vehicle.registrationExpiration));
			parameters.Add(SqlParameterHelper.createSqlParameter("@InsCompany", SqlDbType.VarChar, vehicle.insuranceCompany, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@InsAgent", SqlDbType.VarChar, vehicle.insuranceAgent, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@InsPhone", SqlDbType.VarChar, vehicle.insurancePhone, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@InsExpires", SqlDbType.DateTime, vehicle.insuranceExpiration));
			parameters.Add(SqlParameterHelper.createSqlParameter("@VIN", SqlDbType.VarChar, vehicle.vin, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@InsPolicy", SqlDbType.VarChar, vehicle.insurancePolicy, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@LicenseState", SqlDbType.VarChar, vehicle.licenseState, 50));
			parameters.Add(SqlParameterHelper.createSqlParameter("@UserData1", SqlDbType.VarChar, vehicle.userData1, 150));
			parameters.Add(SqlParameterHelper.createSqlParameter("@UserData2", SqlDbType.VarChar, vehicle.userData2, 150));
			parameters.Add(SqlParameterHelper.createSqlParameter("@UserData3", SqlDbType.VarChar, vehicle.userData3, 150));
			parameters.Add(SqlParameterHelper.createSqlParameter("@UserData4", SqlDbType.VarChar, vehicle.userData4, 150));
			parameters.Add(SqlParameterHelper.createSqlParameter("@VehicleOwner", SqlDbType.Int, vehicle.vehicleOwner));
			parameters.Add(SqlParameterHelper.createSqlParameter("@CheckLicenseCriticalDate", SqlDbType.SmallInt, vehicle.licenseCriticalDateEnforcement));
			parameters.Add(SqlParameterHelper.createSqlParameter("@CheckInsuranceCriticalDate", SqlDbType.SmallInt, vehicle.insuranceCriticalDateEnforcement));
			// The requestor string comes from the user, so the procedure can record who made the
			// change.
			parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
			return parameters;
		}
	}
}
