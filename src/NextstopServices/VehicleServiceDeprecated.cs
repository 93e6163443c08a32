/*
 * Reads and writes vehicle records through stored procedures, all run through the injected
 * IdbUtility. Create and update first check the vehicle's class against the list returned by the
 * class-listing procedure, which costs an extra database call. They then build one parameter list
 * from the vehicle, run the procedure, and read an output parameter from that same list
 * afterwards. Reads turn each result row into a Vehicle, with DBNull columns becoming null.
 * Callers can use the static ValidateVehicleIds to compare the id in a URI with the one in a
 * request body before calling update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;

using Vehicle = LordeVan.MiddleTier.DataAccess.Models.VehicleDeprecated;
using Vehicles = LordeVan.MiddleTier.DataAccess.Models.VehiclesDeprecated;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.NextstopServices
{
	[Obsolete]
	public class VehicleServiceDeprecated : IVehicleServiceDeprecated
	{
		/// <summary>
		/// SP_GET_AVAILABLE_TYPES serves both GetAvailableClasses and the class check that runs
		/// before every create and update, so changing it changes which classes are accepted.
		/// </summary>
		private const String SP_DELETE_VEHICLE = "spWS_DeleteVehicle";
		private const String SP_GET_VEHICLE_BY_ID = "spWS_GetVehicle";
		private const String SP_GET_ALL_VEHICLES = "spWS_ListVehicles";
		private const String SP_UPDATE_VEHICLE = "spWS_UpdateVehicle_Deprecated";
		private const String SP_INSERT_VEHICLE = "spWS_InsertVehicle_Deprecated";
		private const String SP_GET_AVAILABLE_TYPES = "spWS_ListVehicleClasses";

		/// <summary>
		/// Public so callers can build the same messages; {0} is the vehicle id that was asked for.
		/// </summary>
		public const String VEHICLE_NOT_FOUND_FMT = "The vehicle ID {0} was not found";
		/// <summary>
		/// {0} is the id from the URI and {1} is vehicle.id from the body, in that order.
		/// </summary>
		public const String VEHICLE_IDS_DONT_MATCH_FMT = "The vehicle ID in the URI ({0}) does not match the vehicle ID in the request body ({1})";
		public const string VEHICLE_CLASS_INVALID_FMT = "The vehicle class ({0}) is invalid.";
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof (VehicleServiceDeprecated));
		/// <summary>
		/// The only way this class reaches the database; it is set once in a constructor and then
		/// shared by every method.
		/// </summary>
		private IdbUtility db;

		private static log4net.ILog Log
		{
			get { return _log; }
		}

		/// <summary>
		/// Builds a dbUtility from the business-logic connection string; the other constructor lets
		/// a caller pass in its own IdbUtility.
		/// </summary>
		public VehicleServiceDeprecated() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
		{ 
		}

		public VehicleServiceDeprecated(IdbUtility db)
		{
			this.db = db;			
		}

		public int CreateVehicle(Vehicle vehicle)
		{
			int vehicleID = 0;
			ValidateVehicleClass(vehicle);
			var parameters = SqlParametersFromVehicle(vehicle, true);
			using (db.FetchSP(SP_INSERT_VEHICLE, parameters))
			{
				// The output value is read inside the using block and unboxed to int. The list
				// built for create always holds an output @VehicleID, so SingleOrDefault finds
				// exactly one match.
				vehicleID = (int) parameters.SingleOrDefault(param =>  
					param.Direction == ParameterDirection.Output &&
					param.ParameterName == "@VehicleID" 
									).Value;
			}
			return vehicleID;
		}

        public Vehicles GetAllVehicles()
        {
            Vehicles vehicles = new Vehicles();

            // Only the first table of the result is read; if it has no rows, an empty collection
            // is returned.
            using (DataTable table = db.FetchSP(SP_GET_ALL_VEHICLES).Tables[0])
            {
                foreach (DataRow row in table.Rows)
                {
                    vehicles.Add(VehicleFromDbRow(row));
                }
            }

            return vehicles;
        }

        public Vehicle GetVehicleById(int vehicleId)
        {
            // This placeholder is never returned: it is either replaced by the mapped row or an
            // exception is thrown.
            Vehicle vehicle = new Vehicle();

            List<Parameter> parameters = new List<Parameter>() { new Parameter("@VehicleID", SqlDbType.Int, vehicleId) };

            using (DataTable table = db.FetchSP(SP_GET_VEHICLE_BY_ID, parameters).Tables[0]) 
            {
                // If the procedure returns several rows, only the first is used; with no rows,
                // EntityDoesNotExistException carries the requested id.
                if (table.Rows.Count > 0)
                    vehicle = VehicleFromDbRow(table.Rows[0]);
                else
                    throw new EntityDoesNotExistException(String.Format(VEHICLE_NOT_FOUND_FMT, vehicleId));
            }

            return vehicle;
        }

        /// <summary>
        /// The vehicleId argument is used only in the not-found message; the row that gets updated
        /// is chosen by vehicle.id inside the parameter list. Call ValidateVehicleIds first to keep
        /// the two ids the same.
        /// </summary>
        public void UpdateVehicle(int vehicleId, Vehicle vehicle)
        {
	        ValidateVehicleClass(vehicle);
            SqlParameter successParam;
            List<SqlParameter> parameters = SqlParametersFromVehicle(vehicle, false);
            using (db.FetchSP(SP_UPDATE_VEHICLE, parameters))
            {
                 // With isCreate false, the list contains an output @Success, so this finds
                 // exactly one match.
                 successParam = parameters.SingleOrDefault(param => 
						param.Direction == ParameterDirection.Output &&
						param.ParameterName == "@Success" 
		                );
            }
            // Runs after the procedure's result has been disposed, and passes the not-found
            // message built from vehicleId.
            SqlParameterHelper.ValidateSpResult(successParam, String.Format(VEHICLE_NOT_FOUND_FMT, vehicleId));
        }

	    public List<String> GetAvailableClasses()
	    {
			List<string> vehicleClasses = new List<string>();

			using (DataTable table = db.FetchSP(SP_GET_AVAILABLE_TYPES).Tables[0])
			{
				foreach (DataRow row in table.Rows)
				{
					// A DBNull in this column turns into an empty string through ToString, so an
					// empty class name could end up in the list.
					vehicleClasses.Add(row["VehicleClass"].ToString());
				}
			}

		    return vehicleClasses;
	    }

		/// <summary>
		/// Static and makes no database call. For example, a URI id of 5 with a body id of 7 throws
		/// PathMismatchException whose message names 5 as the URI id and 7 as the body id.
		/// </summary>
		public static void ValidateVehicleIds(int vehicleId, Vehicle vehicle)
		{
			if (vehicleId != vehicle.id)
				throw new PathMismatchException(String.Format(VEHICLE_IDS_DONT_MATCH_FMT, vehicleId, vehicle.id));
		}

		private void ValidateVehicleClass(Vehicle vehicle)
	    {
			// Every call fetches the class list again. Contains uses exact, case-sensitive string
			// matching, and a null vehicleClass never matches because each entry comes from
			// ToString.
			if (!GetAvailableClasses().Contains(vehicle.vehicleClass))
				throw new DataValidationException(String.Format(VEHICLE_CLASS_INVALID_FMT, vehicle.vehicleClass));
	    }

        private List<SqlParameter> SqlParametersFromVehicle(Vehicle vehicle, bool isCreate)
        {
            // Built on every call but added to the list only for update.
            SqlParameter success = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);

            List<SqlParameter> parameters = new List<SqlParameter>() 
            {
                isCreate ? SqlParameterHelper.createSqlParameter("@VehicleID", SqlDbType.Int, ParameterDirection.Output) 
                         : SqlParameterHelper.createSqlParameter("@VehicleID", SqlDbType.Int, vehicle.id),
                SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, vehicle.description, 50),
                SqlParameterHelper.createSqlParameter("@VehicleClass", SqlDbType.VarChar, vehicle.vehicleClass, 50),
                SqlParameterHelper.createSqlParameter("@MinWeight", SqlDbType.Int, vehicle.minWeight),
                SqlParameterHelper.createSqlParameter("@MaxWeight", SqlDbType.Int, vehicle.maxWeight),
                SqlParameterHelper.createSqlParameter("@Capacity", SqlDbType.Int, vehicle.capacity),
                SqlParameterHelper.createSqlParameter("@Parking", SqlDbType.TinyInt, vehicle.parking),
                SqlParameterHelper.createSqlParameter("@RelSpeed", SqlDbType.TinyInt, vehicle.relSpeed),
                SqlParameterHelper.createSqlParameter("@HazmatClasses", SqlDbType.Int, vehicle.hazmatClasses),
                SqlParameterHelper.createSqlParameter("@LicensePlate", SqlDbType.VarChar, vehicle.licensePlate, 20),
                SqlParameterHelper.createSqlParameter("@Registration", SqlDbType.VarChar, vehicle.registration, 50),
                SqlParameterHelper.createSqlParameter("@RegExpires", SqlDbType.DateTime, vehicle.regExpires),
                SqlParameterHelper.createSqlParameter("@InsCompany", SqlDbType.VarChar, vehicle.insCompany, 50),
                SqlParameterHelper.createSqlParameter("@InsAgent", SqlDbType.VarChar, vehicle.insAgent, 50),
                SqlParameterHelper.createSqlParameter("@InsPhone", SqlDbType.VarChar, vehicle.insPhone, 50),
                SqlParameterHelper.createSqlParameter("@InsExpires", SqlDbType.DateTime, vehicle.insExpires),
                isCreate ?  SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, vehicle.createdBy, 50)
                        : SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, vehicle.updatedBy, 50),
                SqlParameterHelper.createSqlParameter("@VIN", SqlDbType.VarChar, vehicle.vin, 50),
                SqlParameterHelper.createSqlParameter("@InsPolicy", SqlDbType.VarChar, vehicle.insPolicy, 50),
                SqlParameterHelper.createSqlParameter("@LicenseState", SqlDbType.VarChar, vehicle.licenseState, 50), 
                SqlParameterHelper.createSqlParameter("@UserData1", SqlDbType.VarChar, vehicle.userData1, 150),
                SqlParameterHelper.createSqlParameter("@UserData2", SqlDbType.VarChar, vehicle.userData2, 150),
                SqlParameterHelper.createSqlParameter("@UserData3", SqlDbType.VarChar, vehicle.userData3, 150),
                SqlParameterHelper.createSqlParameter("@UserData4", SqlDbType.VarChar, vehicle.userData4, 150),
                SqlParameterHelper.createSqlParameter("@VehicleOwner", SqlDbType.Int, vehicle.vehicleOwner)
                                           
            };

            if (!isCreate)
                parameters.Add(success);

            return parameters;
        }

        /// <summary>
        /// Most columns go through a DBNull check, but VehicleID and VehicleOwner are unboxed
        /// directly and VehicleClass goes through ToString. Each unboxing cast needs the column's
        /// stored type to match exactly, for example int for (int) and byte for (byte). Every
        /// column named here must be present in the row, or the indexer throws.
        /// </summary>
        private Vehicle VehicleFromDbRow(DataRow row)
        {
            var vehicle = new Vehicle 
            {
                id = (int)row["VehicleID"],
                description = row["Description"] is DBNull ? null : row["Description"].ToString(),
                vehicleClass = row["VehicleClass"].ToString(),
                minWeight = row["MinWeight"] is DBNull ? (int?)null :(int) row["MinWeight"],
                maxWeight = row["MaxWeight"] is DBNull ? (int?)null :(int) row["MaxWeight"],
                capacity = row["Capacity"] is DBNull ? (int?)null :(int) row["Capacity"],
                parking = row["Parking"] is DBNull ? (byte?)null : (byte)row["Parking"],
                relSpeed = row["RelSpeed"] is DBNull ? (byte?)null : (byte)row["RelSpeed"],
                hazmatClasses = row["HazmatClasses"] is DBNull ? (int?)null : (int)row["HazmatClasses"],
                licensePlate = row["LicensePlate"] is DBNull ? null : row["LicensePlate"].ToString(),
                registration = row["Registration"] is DBNull ? null : row["Registration"].ToString(),
                regExpires = row["RegExpires"] is DBNull ? (DateTime?)null : (DateTime)row["RegExpires"],
                insCompany = row["InsCompany"] is DBNull ? null : row["InsCompany"].ToString(),
                insAgent = row["InsAgent"] is DBNull ? null : row["InsAgent"].ToString(),
                insPhone = row["InsPhone"] is DBNull ? null : row["InsPhone"].ToString(),
                insExpires = row["InsExpires"] is DBNull ? (DateTime?)null : (DateTime)row["InsExpires"],
                createdBy = row["CreatedBy"] is DBNull ? null : row["CreatedBy"].ToString(),
                createdWhen = row["CreatedWhen"] is DBNull ? (DateTime?)null : (DateTime)row["CreatedWhen"],
                updatedBy = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString(),
                updatedWhen = row["UpdatedWhen"] is DBNull ? (DateTime?)null : (DateTime)row["UpdatedWhen"],
                vin = row["VIN"] is DBNull ? null : row["VIN"].ToString(),
                insPolicy = row["InsPolicy"] is DBNull ? null : row["InsPolicy"].ToString(),
                licenseState = row["LicenseState"] is DBNull ? null : row["LicenseState"].ToString(),
                userData1 = row["UserData1"] is DBNull ? null : row["UserData1"].ToString(),
                userData2 = row["UserData2"] is DBNull ? null : row["UserData2"].ToString(),
                userData3 = row["UserData3"] is DBNull ? null : row["UserData3"].ToString(),
                userData4 = row["UserData4"] is DBNull ? null : row["UserData4"].ToString(),
                vehicleOwner = (int)row["VehicleOwner"],
            };
            return vehicle;
        }
	}
}
