using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models.Extensions;

namespace LordeVan.MiddleTier.NextstopServices {
    /// <summary>
    /// This provider perform CRUD operations on the table containing our Holidays, and enforce any business logic
    /// associated with those operations.
    /// </summary>
    public class HolidayService : IHolidayService {

        // DB Utility used for database interaction
        private IdbUtility db;

        // Stored procedure names
        private const string SP_INSERT_HOLIDAY           = "spWS_InsertHoliday";
        private const string SP_GET_HOLIDAYS_BY_IDS      = "spWS_RetrieveHolidaysByIds";
        private const string SP_GET_ALL_HOLIDAYS         = "spWS_RetrieveAllHolidays";
        private const string SP_UPDATE_HOLIDAY           = "spWS_UpdateHoliday";
        private const string SP_DELETE_HOLIDAYS_BY_IDS   = "spWS_DeleteHolidaysByIds";

        // Common exception and log messages
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No Holiday with ID '{0}' was found";
        public const string HOLIDAY_OUT_OF_SYNC_FMT       = "Holiday ID '{0}' has been modified by another user";

        // Date format
        public const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// No-arg constructor, used when dependency injection is not being done (i.e. mostly non-test environment).
        /// Initialises its own utilities.
        /// </summary>
        public HolidayService() : this(new dbUtility( BusinessLogicHelperMethods.GetConnectionString())) {

        }

        /// <summary>
        /// Constructor that allows dependency injection of utilities, others initialised at construction time.
        /// (Mostly used for testing).
        /// </summary>
        /// <param name="db">dbUtility to use</param>
        public HolidayService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns all of the Holidays from the database
        /// </summary>
        /// <returns>All Holidays, in no specific order.</returns>
        public Holidays GetAllHolidays(User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadHolidays(user);
            Holidays table = new Holidays();
            List<int> holidayIds = new List<int>();
            using (DataSet ds = db.FetchSP(SP_GET_ALL_HOLIDAYS)) {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null) {
                    foreach (DataRow dr in dt.Rows) {
                        // Every row must carry a non-null PKID, because .Value is taken directly.
                        holidayIds.Add(dr.GetFromDB<int>("PKID").Value);
                    }
                    // Only the IDs come from the all-holidays procedure. The full rows are fetched
                    // again through GetHolidaysByIds, so every Holiday is built by the same
                    // FromDbRow mapping. If no table comes back, an empty Holidays is returned.
                    table = this.GetHolidaysByIds(holidayIds, user);
                }
            }
            return table;
        }

        /// <summary>
        /// Retrieves a single Holiday by ID, taking the applicable permissions of the applying user into account
        /// </summary>
        /// <param name="id">The ID of the Holiday to retrieve</param>
        /// <param name="user">User requesting the Holiday</param>
        /// <returns>The single Holiday, if it exists</returns>
        public Holiday GetHolidayById(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadHolidays(user);
            Holidays entities = GetHolidaysByIds(new List<int>() { id }, user);
            // An empty result means the ID matched nothing, which is raised as not found rather
            // than returned as null.
            if (entities.Count == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return entities[0];
        }

        /// <summary>
        /// Retrieves a collection of Holidays with specified IDs, taking the applicable permissions of the applying user into account
        /// </summary>
        /// <param name="idList">The IDs of the Holidays to retrieve</param> 
        /// <param name="user">User requesting the Holidays</param>
        /// <returns>Collection of Holidays requested, in no particular order</returns>
        public Holidays GetHolidaysByIds(List<int> idList, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(idList, "idList");
            UserAccessChecks.UserCanReadHolidays(user);
            // Null was already rejected above, so this only short-circuits an empty list and
            // returns an empty collection without calling the database.
            if (idList.IsNullOrEmpty()) return new Holidays();
            // remove any duplicates from the list of IDs
            idList = idList.Distinct().ToList();
            Holidays entities = new Holidays();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The structured @IDList parameter takes a single-column table whose column is named
            // "id".
            DataTable tvpIDList = DataTableUtility.ListToDataTable(idList, "id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, tvpIDList));

            // The first result set holds one row per Holiday found. IDs with no match simply yield
            // no row, so the result can be shorter than idList.
            using (DataTable dt = db.FetchSP(SP_GET_HOLIDAYS_BY_IDS, parameters).Tables[0]) {
                if (dt.Rows.Count > 0) {
                    foreach (DataRow dr in dt.Rows) {
                        Holiday entity = FromDbRow(dr);
                        // add the entity to the Holidays
                        entities.Add(entity);
                    }
                }
            }

            return entities;
        }

        /// <summary>
        /// Insert a new Holiday record in the database, returning the ID of the inserted record
        /// </summary>
        /// <param name="Holiday">The Holiday to insert, upon insertion the ID will be set as well</param>
        /// <param name="user">User making the request requesting the insert of the Holiday</param>
        /// <returns>The inserted ID for this Holiday</returns>
        public int InsertHoliday(Holiday holiday, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(holiday, "holiday");
            ValidationUtility.ValidateObject(holiday);
            UserAccessChecks.UserCanCreateHolidays(user);
            SqlParameter idOutputParameter = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = GetCommonParameters(holiday, user);
            parameters.Add(idOutputParameter);
            db.FetchSP(SP_INSERT_HOLIDAY, parameters);
            // The output parameter is populated only once the procedure call has returned, so it
            // must be read after FetchSP.
            return (int) idOutputParameter.Value;
        }

        /// <summary>
        /// Updates a particular Holiday in the database.
        /// </summary>
        /// <param name="Holiday">The Holiday in its updated state, { ID, Holiday.rowVersion } are used to match this Holiday against the DB.</param>
        /// <param name="user">User requesting the update</param>
        /// <param name="skipRowVersionCheck">Optional, defaults false, set to true if you want to skip RowVersion checking. Clients should not do this as it implies a loss of data.</param>
        public void UpdateHoliday(Holiday holiday, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(holiday, "holiday");
            ValidationUtility.ValidateObject(holiday);
            UserAccessChecks.UserCanUpdateHolidays(user);

            List<SqlParameter> parameters = GetCommonParameters(holiday, user);
            // Common parameters plus extra
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, holiday.id));
            // When skipRowVersionCheck is true, null is sent instead of the holiday's row version.
            // This is how the skip reaches the procedure. Otherwise the row version the caller
            // last read is matched against the stored record.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : holiday.rowVersion));            
            // Results
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);
            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParam);

            db.FetchSP(SP_UPDATE_HOLIDAY, parameters); // no dataset to dispose

            // evaluate attempt to update
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, holiday.id));
            // Existence is validated before sync, so a deleted record is reported as not found
            // rather than as modified by another user.
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(HOLIDAY_OUT_OF_SYNC_FMT, holiday.id));

        }

        /// <summary>
        /// Deletes a single Holiday with the specified ID
        /// </summary>
        /// <param name="id">ID of the Holiday to delete</param>
        /// <param name="user">User requesting deletion</param>
        /// <returns>1 if the Holiday was deleted</returns> 
        public int DeleteHoliday(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteHolidays(user);
            int rowCount = DeleteHolidaysByIds(new List<int>() { id }, user);
            // A count of zero means nothing matched the ID. The method throws instead of returning
            // 0, so a successful call returns 1.
            if (rowCount == 0) {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }

        /// <summary>
        /// Deletes the given Holidays provided they exist in the database. If they're
        /// associated with anything then the deletion will cascade everywhere.
        /// </summary>
        /// <param name="idList">List of IDs of Holidays to delete</param>
        /// <param name="user">User requesting deletion</param>
        /// <returns>Number of records Holidays were succsesfully deleted</returns>
        public int DeleteHolidaysByIds(List<int> idList, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(idList, "idList");
            UserAccessChecks.UserCanDeleteHolidays(user);
            if (idList.IsNullOrEmpty()) return 0;
            // remove any duplicates from the list of IDs
            idList = idList.Distinct().ToList();
            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter idOutputParameter = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idOutputParameter);
            DataTable tvpIDList = DataTableUtility.ListToDataTable(idList, "id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, tvpIDList));
            db.FetchSP(SP_DELETE_HOLIDAYS_BY_IDS, parameters);
            // @RowCount is filled by the procedure and read only after FetchSP has run.
            return (int) idOutputParameter.Value;
        }

        /// <summary>
        /// Converts a row readable using the fieldnames of our database into a Holiday object
        /// </summary>
        /// <param name="row">DataRow object representing a single row from a DataTable retrieved from the database</param>
        /// <returns>Holiday generated from the row</returns>
        private Holiday FromDbRow(DataRow row) {
            Holiday Holiday = new Holiday();
            // PKID and holidayDate are taken with .Value, so a null in either column throws here.
            Holiday.id = row.GetFromDB<int>("PKID").Value;
            Holiday.date = row.GetFromDB<DateTime>("holidayDate").Value;
            Holiday.name = row.GetFromDB("Name");
            // SurchargeFactor stays nullable, unlike id and date.
            Holiday.surchargeFactor = row.GetFromDB<decimal>("SurchargeFactor");
            Holiday.createdBy = row.GetFromDB("CreatedBy");
            Holiday.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            Holiday.updatedBy = row.GetFromDB("UpdatedBy");
            Holiday.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // OpenForBusiness is stored as a tinyint and mapped by index onto OPEN_TYPE, with
            // FOLLOW_ORDER_TYPE given as the default.
            Holiday.openForBusiness = EnumUtility.GetByIndex<RatingEnums.OPEN_TYPE>((int?)row.GetFromDB<byte>("OpenForBusiness").Value, RatingEnums.OPEN_TYPE.FOLLOW_ORDER_TYPE);
            // The row version is kept on the entity so that UpdateHoliday can send it back for the
            // concurrency check.
            Holiday.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return Holiday;
        }

        /// <summary>
        /// Retrieves a collection of parameters for SQL statements which are common to Insert + Update (those that deal with the fields of the Holiday type).
        /// </summary>
        /// <param name="Holiday">The Holiday entity from which to grab our SQL parameters</param>
        /// <returns>A collection of Holiday parameters</returns>
        private List<SqlParameter> GetCommonParameters(Holiday holiday, User user) {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Only the date part is stored, e.g. a value at 14:30 is sent as midnight of the same
            // day.
            parameters.Add(SqlParameterHelper.createSqlParameter("@HolidayDate", SqlDbType.SmallDateTime, holiday.date.Date));
            // The name parameter is declared as VarChar of size 50.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, holiday.name, 50));
            // The requesting user's created/updated-by string is recorded for both insert and
            // update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString()));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OpenForBusiness", SqlDbType.TinyInt, holiday.openForBusiness));
            // When surchargeFactor is null, the parameter is left out entirely rather than sent as
            // a database null.
            if (holiday.surchargeFactor.HasValue)  parameters.Add(SqlParameterHelper.createSqlParameter("@SurchargeFactor", SqlDbType.SmallMoney, holiday.surchargeFactor));


            return parameters;
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(HolidayService));
    }
}
