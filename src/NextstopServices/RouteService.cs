/*
 * Reads, creates, updates and deletes route records through stored procedures on a shared database
 * utility, converting result rows to Route objects and Route objects back to SQL parameters. Every
 * public method validates the user first. Each single-ID call wraps its ID in a one-item list and
 * goes through the list version. Reads pass IDs to the database as one table-valued parameter.
 * Edits rely on a row version and two output flags to detect missing or concurrently changed
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Every operation runs through the injected database utility; the class keeps no other state
    /// between calls.
    /// </summary>
    public class RouteService : IRouteService
    {
        #region Private Members

        /// <summary>
        /// Assigned once by a constructor and used by every public method for stored procedure
        /// calls.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        // Stored Procedure Names
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllRouteIds";
        /// <summary>
        /// Takes the ID list as a table-valued parameter and returns one full route row per
        /// matching ID.
        /// </summary>
        private const string SP_SELECT_BY_IDS = "spWS_SelectRoutesByIds";
        private const string SP_INSERT = "spWS_InsertRoute";
        private const string SP_UPDATE = "spWS_UpdateRoute";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteRoutesByIds";

        // Exception Format
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No route with ID '{0}' was found";
        /// <summary>
        /// Used only by Edit, when the update procedure reports that the stored row version no
        /// longer matches the one sent.
        /// </summary>
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The route with ID '{0}' has been modified by another user";

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the default database utility from the configured connection string and passes it
        /// to the other constructor.
        /// </summary>
        public RouteService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { 
        }

        /// <summary>
        /// Lets the caller supply any IdbUtility implementation instead of the connection-string
        /// default.
        /// </summary>
        public RouteService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
		{
            this.db = db;
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes two round trips: one procedure lists every route ID, then the list overload loads
        /// the full rows for those IDs.
        /// </summary>
        public Routes Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            
            List<string> idList = new List<string>();

            // The ID procedure returns its values in a column named "ID", unlike the "RouteID"
            // column read by FromDbRow.
            DataTable dt = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
            {
                idList.Add(dr.GetFromDB("ID"));
            }   
            
            // If no IDs came back, the list overload returns an empty Routes without a second
            // database call.
            return Get(idList, user);
        }
        
        /// <summary>
        /// Throws EntityDoesNotExistException instead of returning null when the ID matches
        /// nothing, so callers get either a route or an exception.
        /// </summary>
        public Route Get(String id, User user) 
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            Routes routes = Get(new List<string>() { id }, user);
            if(routes.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT,
                    id));
            }
            // With one distinct ID requested, the first element is the only match the procedure
            // can return.
            return routes[0];
        }
        
        /// <summary>
        /// Returns the routes in the order the procedure yields them, not the order of the IDs
        /// passed in.
        /// </summary>
        public Routes Get(List<string> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            Routes routes = new Routes();
            // The list is already known not to be null, so this only catches an empty list, which
            // returns an empty collection without touching the database.
            if(ids.IsNullOrEmpty())
            {
                return routes;
            }

            // Remove duplicates from the id list.
            ids = ids.Distinct().ToList();

            // Duplicates were removed just above, so for the IDs {"A", "A", "B"} the table sent
            // carries two rows, "A" and "B".
            List<SqlParameter> paramList = new List<SqlParameter>();
            // The single column is named "ID", so the table matches the shape the procedure
            // expects for @IDList.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            
            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, paramList).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
            {
                routes.Add(FromDbRow(dr));
            }
            
            return routes;
        }

        /// <summary>
        /// The returned ID is the one already on the route object; the insert procedure's result is
        /// not read.
        /// </summary>
        public String Create(Route route, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(route, "route");
            // Runs object-level validation before any parameters are built, so an invalid route
            // never reaches the insert.
            ValidationUtility.ValidateObject(route);

            List<SqlParameter> parameters = GetParameters(route, user);
            db.FetchSP(SP_INSERT, parameters);

            return route.id;
        }

        public void Edit(Route route, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(route, "route");
            ValidationUtility.ValidateObject(route);
            // A row version is required unless the caller explicitly skips the concurrency check;
            // when skipped, it may be null.
            if(!skipRowVersionCheck)
                ValidationUtility.ValidatePropertyNonNull(route.rowVersion, "rowVersion", null);

            List<SqlParameter> parameters = GetParameters(route, user);
            // These two are appended after the shared parameters because only an update needs the
            // row version and the skip flag.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, route.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Output flag set by the procedure; it is read only after the procedure call has
            // returned.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, so a missing route gets the not-found message
            // instead of the out-of-sync one.
            SqlParameterHelper.ValidateSpResult(recordExists, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, route.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, route.id));
        }

        /// <summary>
        /// Turns a zero count into EntityDoesNotExistException, so a successful return always means
        /// at least one row was removed.
        /// </summary>
        public Int32 Remove(String id, User user) 
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            Int32 removedCount = Remove(new List<String>() { id }, user);
            if (removedCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT,
                    id));
            }
            return removedCount;
        }
        
        /// <summary>
        /// Returns the count the procedure reports; an empty list returns 0 with no database call.
        /// </summary>
        public Int32 Remove(List<String> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            
            if(ids.IsNullOrEmpty())
                return 0;

            List<SqlParameter> paramList = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            
            // Output parameter that the delete procedure fills with the number of rows it removed.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(rowCount);

            // The returned table is not used; the call is made so that the procedure runs and
            // fills @RowCount.
            db.FetchSP(SP_DELETE_BY_IDS, paramList).GetFirstTable();
            // Output values are available only after execution, so this read must stay after the
            // FetchSP call.
            return (Int32)rowCount.Value;
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Maps one result row to a Route by column name, so a column renamed in the procedure
        /// breaks only the field that reads it.
        /// </summary>
        private Route FromDbRow(DataRow row)
		{
			Route item = new Route();
			item.id = row.GetFromDB("RouteID");
			item.groupId = row.GetFromDB<int>("GroupID");
			item.driverId = row.GetFromDB<int>("DriverID");
			// Unwrapped with .Value, like the other flags and DriverSurcharge below, while most
			// other columns are assigned as GetFromDB returns them.
			item.isActive = row.GetFromDB<bool>("IsActive").Value;
			item.description = row.GetFromDB("Description");
			// The stored integer is mapped to the enum by index, matching the Int value
			// GetParameters sends back as @PayStyle.
			item.payStyle = EnumUtility.GetByIndex<RouteEnums.PAY_STYLE>(row.GetFromDB<int>("PayStyle"));
			item.payAmount = row.GetFromDB<decimal>("PayAmount");
			item.createdBy = row.GetFromDB("CreatedBy");
			item.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
			item.updatedBy = row.GetFromDB("UpdatedBy");
			item.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
			item.assignedFleet = row.GetFromDB<int>("AssignedFleet");
			item.scheduledStartTime = row.GetFromDB<DateTime>("ScheduledStartTime");
			item.scheduledEndTime = row.GetFromDB<DateTime>("ScheduledEndTime");
			item.minRoutePayWeekday = row.GetFromDB<decimal>("PayMinWeekday");
			item.maxRoutePayWeekday = row.GetFromDB<decimal>("PayMaxWeekday");
			item.minRoutePayWeekend = row.GetFromDB<decimal>("PayMinWeekend");
			item.maxRoutePayWeekend = row.GetFromDB<decimal>("PayMaxWeekend");
			item.reference = row.GetFromDB("Reference");
			// TrackingLevel is stored as a byte, so it is widened to int? for the index lookup;
			// GetParameters writes it back as TinyInt.
			item.trackingLevel = EnumUtility.GetByIndex<RouteEnums.TRACKING_LEVEL>((int?)row.GetFromDB<byte>("TrackingLevel")).Value;
			item.estimatedMileage = row.GetFromDB<decimal>("EstimatedMileage");
			item.firstStopId = row.GetFromDB<int>("FirstStopID");
			item.recurrencePkid = row.GetFromDB<decimal>("RecurrencePKID");
			item.reversalAmount = row.GetFromDB<decimal>("ReversalAmount");
			item.driverSurcharge = row.GetFromDB<decimal>("DriverSurcharge").Value;
			item.followRunSchedule = row.GetFromDB<bool>("FollowRunSchedule").Value;
			item.runsSunday = row.GetFromDB<bool>("RunsSunday").Value;
			item.runsMonday = row.GetFromDB<bool>("RunsMonday").Value;
			item.runsTuesday = row.GetFromDB<bool>("RunsTuesday").Value;
			item.runsWednesday = row.GetFromDB<bool>("RunsWednesday").Value;
			item.runsThursday = row.GetFromDB<bool>("RunsThursday").Value;
			item.runsFriday = row.GetFromDB<bool>("RunsFriday").Value;
			item.runsSaturday = row.GetFromDB<bool>("RunsSaturday").Value;
			// The column is named HolidayPostSchedule but is stored on the route as an ID.
			item.holidayPostScheduleId = row.GetFromDB<int>("HolidayPostSchedule");
			item.maxReversalPay = row.GetFromDB<decimal>("MaxReversalPay");
			item.maxReversalDeduction = row.GetFromDB<decimal>("MaxReversalDeduction");
			item.calculatePayByScheduleSurcharges = row.GetFromDB<bool>("PayByScheduleSur").Value;
			item.autoOptEnabled = row.GetFromDB<bool>("Auto_Opt_Enabled").Value;
			// Read with an explicit null default; Edit returns this value as @RowVersion so the
			// update can detect changes made by another user.
			item.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

			return item;
		}

        /// <summary>
        /// Builds the parameters shared by insert and update; Edit appends its concurrency
        /// parameters after this list is returned.
        /// </summary>
        private List<SqlParameter> GetParameters(Route route, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The trailing number is the parameter length: 10 for the route ID and 50 for the text
            // fields below.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RouteID", SqlDbType.VarChar, route.id, 10));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GroupID", SqlDbType.Int, route.groupId ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, route.driverId ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@IsActive", SqlDbType.Bit, route.isActive ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, route.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayStyle", SqlDbType.Int, route.payStyle ));
            // PayAmount is sent as SmallMoney, while the other pay limits below use Money.
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayAmount", SqlDbType.SmallMoney, route.payAmount ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AssignedFleet", SqlDbType.Int, route.assignedFleet ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ScheduledStartTime", SqlDbType.DateTime, route.scheduledStartTime ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ScheduledEndTime", SqlDbType.DateTime, route.scheduledEndTime ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayMinWeekday", SqlDbType.Money, route.minRoutePayWeekday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayMaxWeekday", SqlDbType.Money, route.maxRoutePayWeekday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayMinWeekend", SqlDbType.Money, route.minRoutePayWeekend ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayMaxWeekend", SqlDbType.Money, route.maxRoutePayWeekend ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Reference", SqlDbType.VarChar, route.reference, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@TrackingLevel", SqlDbType.TinyInt, route.trackingLevel ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@EstimatedMileage", SqlDbType.Money, route.estimatedMileage ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FirstStopID", SqlDbType.Int, route.firstStopId ));
            // Sent as a decimal with precision 19 and scale 2, matching its decimal read in
            // FromDbRow.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RecurrencePKID", SqlDbType.Decimal, route.recurrencePkid, (byte)19, (byte)2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReversalAmount", SqlDbType.Money, route.reversalAmount ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DriverSurcharge", SqlDbType.Money, route.driverSurcharge ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FollowRunSchedule", SqlDbType.Bit, route.followRunSchedule ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsSunday", SqlDbType.Bit, route.runsSunday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsMonday", SqlDbType.Bit, route.runsMonday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsTuesday", SqlDbType.Bit, route.runsTuesday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsWednesday", SqlDbType.Bit, route.runsWednesday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsThursday", SqlDbType.Bit, route.runsThursday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsFriday", SqlDbType.Bit, route.runsFriday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RunsSaturday", SqlDbType.Bit, route.runsSaturday ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@HolidayPostSchedule", SqlDbType.Int, route.holidayPostScheduleId ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxReversalPay", SqlDbType.Money, route.maxReversalPay ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@MaxReversalDeduction", SqlDbType.Money, route.maxReversalDeduction ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PayByScheduleSur", SqlDbType.Bit, route.calculatePayByScheduleSurcharges ));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AutoOptEnabled", SqlDbType.Bit, route.autoOptEnabled ));
            // The requestor string comes from the user on every insert and update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        #endregion
    }
}
