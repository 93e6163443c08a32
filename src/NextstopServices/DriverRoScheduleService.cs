using ExpressMapper.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using static LordeVan.MiddleTier.Enums.TopLevelEnums;

namespace LordeVan.MiddleTier.NextstopServices {

    /// <summary>
    /// Service that allows CRUD operations on DriverRoSchedules table of database
    /// </summary>
    public class DriverRoScheduleService : IDriverRoScheduleService {
        private IdbUtility db;

        #region Constants

        // Stored procedures
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllDriverRoScheduleIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectDriverRoSchedulesByIds";
        private const string SP_INSERT = "spWS_InsertDriverRoSchedule";
        private const string SP_UPDATE = "spWS_UpdateDriverRoSchedule";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteDriverRoSchedulesByIds";

        // Error messages
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No driver ro schedule with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The driver ro schedule with ID '{0}' has been modified by another user";
        public const string OVERLAPPING_DATES_ERR = "Driver RO schedules with overlapping dates are not allowed";
        private const string MISMATCHING_START_STOP_DAY_ERR_FMT = "If startDay is EVERY_DAY/WEEKDAYS/WEEKENDS, then stopDay must also be EVERY_DAY/WEEKDAYS/WEEKENDS, and vice versa";
        private const string TO_TIME_LESS_THAN_FROM_TIME_ERR_FMT = "If startDay/stopDay is EVERY_DAY/WEEKDAYS/WEEKENDS, then toTime cannot be less than fromTime";

        #endregion Constants

        #region Constructors

        /// <inheritdoc cref="DriverRoScheduleService()"/>
        /// <remarks>Opens a database connection using connection string from the DB</remarks>
        public DriverRoScheduleService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) {
        }

        /// <summary>
        /// Constructor for DriverRoScheduleService that allows DB connection to be set explictly
        /// </summary>
        /// <param name="db">dbUtility-type object for allowing DB connections</param>
        public DriverRoScheduleService(IdbUtility db) {
            this.db = db;
        }

        #endregion Constructors

        #region Public Methods

        /// <inheritdoc cref="IDriverRoScheduleService.Get(User)"/>
        public DriverRoSchedules Get(User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDrivers(user);

            //Get all DriverRoScheduleIds from the DB first...
            List<int> ids = new List<int>();
            // Two round trips. This procedure returns only IDs, and the full rows come from
            // Get(ids), which maps them the same way as the other reads.
            var driverRoSchedulesTable = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow row in driverRoSchedulesTable.Rows) {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            //...then call Get(ids)
            return Get(ids, user);
        }

        /// <inheritdoc cref="IDriverRoScheduleService.Get(int, User)"/>
        /// <exception cref="EntityDoesNotExistException">Thrown if no driverRoSchedule with given id exists</exception>
        public DriverRoSchedule Get(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDrivers(user);

            var driverRoSchedule = Get(new List<int> { id }, user);
            // An unknown id yields an empty result, and this turns it into
            // EntityDoesNotExistException rather than returning null.
            if (driverRoSchedule.Count == 0) {
                throw new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return driverRoSchedule[0];

        }

        /// <inheritdoc cref="IDriverRoScheduleService.Get(List{int}, User)"/>
        public DriverRoSchedules Get(List<int> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // A null ids list throws. An empty list returns an empty collection without a database
            // call.
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            PermissionChecks.UserAccessChecks.UserCanReadDrivers(user);

            DriverRoSchedules driverRoSchedules = new DriverRoSchedules();

            if (ids.IsNullOrEmpty()) return driverRoSchedules;

            var parameters = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            var driverRoSchedulesTable = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in driverRoSchedulesTable.Rows) {
                driverRoSchedules.Add(FromDbRow(row));
            }
            return driverRoSchedules;
        }

        /// <inheritdoc cref="IDriverRoScheduleService.Create(DriverRoSchedule, User)"/>
        public int Create(DriverRoSchedule driverRoSchedule, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(driverRoSchedule, "driverRoSchedule");
            PermissionChecks.UserAccessChecks.UserCanCreateDrivers(user);
            ValidationUtility.ValidateObject(driverRoSchedule);
            // Runs after the permission check and attribute validation. It throws
            // DataValidationException for mismatched day groups or reversed group times.
            ValidateRoSchedule(driverRoSchedule);

            var parameters = GetParameters(driverRoSchedule, user);
            var idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParam);
            db.FetchSP(SP_INSERT, parameters);

            // The procedure must set @ID, because the cast throws if the output is left as DBNull.
            return (int)idParam.Value;
        }

        /// <inheritdoc cref="IDriverRoScheduleService.Edit(DriverRoSchedule, User, bool)"/>
        /// <exception cref="EntityDoesNotExistException">Thrown if driverRoSchedule with given Id does not exist</exception>
        /// <exception cref="EntityOutOfDateException">Thrown if driverRoSchedule with given Id exists but has been modified by another user</exception>
        public void Edit(DriverRoSchedule driverRoSchedule, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(driverRoSchedule, "driverRoSchedule");
            PermissionChecks.UserAccessChecks.UserCanUpdateDriver(user);
            ValidationUtility.ValidateObject(driverRoSchedule);
            // The row version is required only when the concurrency check is on. With
            // skipRowVersionCheck the procedure is told to ignore it.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(driverRoSchedule.rowVersion, "rowVersion");
            ValidateRoSchedule(driverRoSchedule);

            var parameters = GetParameters(driverRoSchedule, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, driverRoSchedule.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, driverRoSchedule.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));
            var recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            var recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);
            // Existence is checked before sync, so a deleted row reports "not found" rather than
            // "modified by another user".
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, driverRoSchedule.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, driverRoSchedule.id));
        }


        /// <inheritdoc cref="IDriverRoScheduleService.Remove(int, User)"/>
        /// <exception cref="EntityDoesNotExistException">Thrown if driverRoSchedule with given Id does not exist</exception>
        public int Remove(int id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanUpdateDriver(user);

            var deletedCount = Remove(new List<int> { id }, user);

            // Zero deletions means the id did not exist. The list overload only reports the count
            // and does not throw for missing ids.
            if (deletedCount == 0) {
                throw new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return deletedCount;
        }

        /// <inheritdoc cref="IDriverRoScheduleService.Remove(List{int}, User)"/>
        public int Remove(List<int> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            PermissionChecks.UserAccessChecks.UserCanUpdateDriver(user);

            // An empty list returns 0 without calling the procedure. Otherwise the count comes
            // from the @RowCount output, not from the returned table.
            if (ids.IsNullOrEmpty()) return 0;

            var parameters = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            var rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);
            var result = db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            return (int)rowCount.Value;
        }

        /// <inheritdoc cref="IDriverRoScheduleService.DelUpSert(DriverRoSchedules, int, User)"/>
        public void DelUpSert(DriverRoSchedules driverRoSchedules, int driverId, User user) {
            // All incoming schedules are validated, one by one and against each other, before
            // anything is read or written. A bad item therefore aborts the whole call with nothing
            // changed.
            driverRoSchedules?.ForEach(x => ValidateRoSchedule(x));
            if (!driverRoSchedules.IsNullOrEmpty()) ValidateNoOverlappingDates(driverRoSchedules);

            // Get the 'before' Driver to check for orphaned DriverROSchedule records
            List<int> roIds = new List<int>();
            IDriverService service = new DriverService();
            // The driver's current schedule IDs decide what to delete. Any existing ID absent from
            // the incoming list is removed.
            DataAccess.Models.Driver before = service.Get(driverId, user);

            if (before.roScheduleIds != null) {
                roIds = before.roScheduleIds;
            }

            // An id of 0 marks a new schedule, and any other id is edited in place.
            List<DriverRoSchedule> updateList = driverRoSchedules?.Where(x => x.id != 0).ToList();

            List<int> existingIds = roIds;
            // A null driverRoSchedules gives an empty newIds, so every existing schedule of the
            // driver is deleted and nothing is created.
            List<int> newIds = driverRoSchedules?.Select(x => x.id).ToList() ?? new List<int>();
            List<int> deleteIds = existingIds.Except(newIds).ToList();
            List<DriverRoSchedule> createList = driverRoSchedules?.Where(x => x.id == 0).ToList();

            // Delete, update and create run in one TransactionScope. If any step throws, Complete
            // is skipped and disposing the scope rolls all of them back.
            using (var scope = new TransactionScope()) {
                if (deleteIds.Count > 0) {
                    Remove(deleteIds, user);
                }
                // Each edited or created schedule is reassigned to driverId. Edits keep the row
                // version check on, so every existing schedule must carry its current rowVersion.
                updateList?.ForEach(schedule => { schedule.driverId = driverId; Edit(schedule, user, skipRowVersionCheck: false); });
                createList?.ForEach(schedule => { schedule.driverId = driverId; Create(schedule, user); });
                scope.Complete();
            }

            // The cache is cleared only after the transaction commits, so a failure above leaves
            // it untouched.
            DriverService.ClearCache(driverId);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Performs server-side data validation for driverRoSchedule object
        /// </summary>
        /// <param name="schedule">driverRoSschedule object to be validated</param>
        /// <exception cref="DataValidationException">Thrown if data validation fails</exception>
        private void ValidateRoSchedule(DriverRoSchedule schedule) {
            // If either day is EVERY_DAY, WEEKDAYS or WEEKENDS, both must be that same value; for
            // example, WEEKDAYS to EVERY_DAY is rejected. Specific days can be paired freely.
            if (schedule.startDay == DAY_VALUE.EVERY_DAY && schedule.stopDay != DAY_VALUE.EVERY_DAY ||
                schedule.startDay != DAY_VALUE.EVERY_DAY && schedule.stopDay == DAY_VALUE.EVERY_DAY ||
                schedule.startDay == DAY_VALUE.WEEKDAYS && schedule.stopDay != DAY_VALUE.WEEKDAYS ||
                schedule.startDay != DAY_VALUE.WEEKDAYS && schedule.stopDay == DAY_VALUE.WEEKDAYS ||
                schedule.startDay == DAY_VALUE.WEEKENDS && schedule.stopDay != DAY_VALUE.WEEKENDS ||
                schedule.startDay != DAY_VALUE.WEEKENDS && schedule.stopDay == DAY_VALUE.WEEKENDS)
                throw new DataValidationException(MISMATCHING_START_STOP_DAY_ERR_FMT);

            // Group schedules are projected onto single days, so their window cannot cross
            // midnight, though equal times are allowed. Specific-day schedules may wrap and are
            // split in GetIntervals.
            if ((schedule.startDay == DAY_VALUE.EVERY_DAY || schedule.startDay == DAY_VALUE.WEEKDAYS || schedule.startDay == DAY_VALUE.WEEKENDS)
                && schedule.toTime < schedule.fromTime)
                throw new DataValidationException(TO_TIME_LESS_THAN_FROM_TIME_ERR_FMT);
        }

        /// <summary>
        /// Checks a passed in list of driver RO schedules for overlapping dates
        /// </summary>
        /// <param name="driverRoSchedules">The intended driver RO schedules</param>
        private void ValidateNoOverlappingDates(DriverRoSchedules driverRoSchedules) {
            // Every ordered pair is compared, so each pair is checked twice. The reference
            // comparison skips only the same object, so two distinct entries with identical values
            // overlap each other.
            foreach (var driverRoSchedule in driverRoSchedules) {
                var intervals = GetIntervals(driverRoSchedule);
                foreach (var compare in driverRoSchedules) {
                    if (driverRoSchedule == compare) continue;
                    var compareIntervals = GetIntervals(compare);
                    // Both ends are inclusive, so a window ending at 10:00 and another starting at
                    // 10:00 on the same day count as overlapping. The third clause catches a
                    // window that fully contains the other.
                    if (intervals.Exists(x => compareIntervals.Exists(y => (x.startTime >= y.startTime && x.startTime <= y.endTime) || (x.endTime >= y.startTime && x.endTime <= y.endTime) || (x.startTime <= y.startTime && x.endTime >= y.endTime))))
                        throw new DataValidationException(OVERLAPPING_DATES_ERR);
                }
            }
        }

        /// <summary>
        /// Gets a list of intervals for a given RO schedule object based on the start and end date
        /// </summary>
        /// <param name="schedule">An intended driver RO schedule</param>
        private List<(DateTime startTime, DateTime endTime)> GetIntervals(DriverRoSchedule schedule) {
            // Days are modelled as offsets from DateTime.Today. Every schedule uses the same base
            // date, so the real weekday of today does not change the result.
            List<(DateTime startTime, DateTime endTime)> intervals = new List<(DateTime startTime, DateTime endTime)>();
            // EVERY_DAY covers offsets 1 to 7, WEEKDAYS offsets 2 to 6 and WEEKENDS offsets 1 and
            // 7, each with the same fromTime to toTime window.
            if (schedule.startDay == DAY_VALUE.EVERY_DAY) {
                //This set of dates compares against every day of the following week
                for (int i = 1; i <= 7; i++) {
                    DateTime startInterval = DateTime.Today.AddDays(i).Add(schedule.fromTime);
                    DateTime endInterval = DateTime.Today.AddDays(i).Add(schedule.toTime);
                    intervals.Add((startInterval, endInterval));
                }
            } else if (schedule.startDay == DAY_VALUE.WEEKDAYS) {
                //This set of dates compares against the upcoming weekdays (Monday - Friday)
                for (int i = 2; i <= 6; i++) {
                    DateTime startInterval = DateTime.Today.AddDays(i).Add(schedule.fromTime);
                    DateTime endInterval = DateTime.Today.AddDays(i).Add(schedule.toTime);
                    intervals.Add((startInterval, endInterval));
                }
            } else if (schedule.startDay == DAY_VALUE.WEEKENDS) {
                //The first set of dates compares against the upcoming Saturday
                DateTime startIntervalSat = DateTime.Today.AddDays(7).Add(schedule.fromTime);
                DateTime endIntervalSat = DateTime.Today.AddDays(7).Add(schedule.toTime);
                intervals.Add((startIntervalSat, endIntervalSat));

                //The second set of dates compares against the upcoming Sunday
                DateTime startIntervalSun = DateTime.Today.AddDays(1).Add(schedule.fromTime);
                DateTime endIntervalSun = DateTime.Today.AddDays(1).Add(schedule.toTime);
                intervals.Add((startIntervalSun, endIntervalSun));
            } else {
                // A specific day uses the enum's integer value directly as its day offset.
                DateTime startDate = DateTime.Today.AddDays((int)schedule.startDay).Add(schedule.fromTime);
                DateTime endDate = DateTime.Today.AddDays((int)schedule.stopDay).Add(schedule.toTime);

                // A window that ends before it starts wraps past the end of the week. For example,
                // start offset 6 at 20:00 and stop offset 2 at 06:00 becomes offset 1 00:00 to
                // offset 2 06:00, plus offset 6 20:00 to offset 7 23:59:59.
                if (endDate < startDate) {
                    //This set of dates compares against the beginning of the next week, till end of the specified day
                    DateTime startDateMon = DateTime.Today.AddDays(1);
                    intervals.Add((startDateMon, endDate));

                    //This set of dates compares against the specified day in the previous week, till the end of the week
                    DateTime thisSunEnd = DateTime.Today.AddDays(7).AddHours(23).AddMinutes(59).AddSeconds(59);
                    intervals.Add((startDate, thisSunEnd));
                } else {
                    //This set of dates compares against the specified day in the upcoming week
                    intervals.Add((startDate, endDate));
                }
            }

            return intervals;
        }

        /// <summary>
        /// Gets new DriverRoSchedule object from a DataRow object
        /// </summary>
        /// <param name="row">DataRow object representing driverRoSchedule</param>
        /// <returns>new DriverRoSchedule object</returns>
        private DriverRoSchedule FromDbRow(DataRow row) {
            // Day columns are read as bytes and converted to DAY_VALUE through
            // EnumUtility.GetByIndex. Each .Value throws if its column or conversion yields null,
            // and rowVersion defaults to null when the column is empty.
            DriverRoSchedule driverRoSchedule = new DriverRoSchedule {
                id = row.GetFromDB<int>("DriverROScheduleID").Value,
                driverId = row.GetFromDB<int>("DriverID").Value,
                startDay = EnumUtility.GetByIndex<DAY_VALUE>((int?)row.GetFromDB<byte>("StartDay")).Value,
                fromTime = row.GetFromDB<TimeSpan>("FromTime").Value,
                toTime = row.GetFromDB<TimeSpan>("ToTime").Value,
                stopDay = EnumUtility.GetByIndex<DAY_VALUE>((int?)row.GetFromDB<byte>("StopDay")).Value,
                rowVersion = row.GetFromDB<byte[]>("RowVersion", null),
                createdBy = row.GetFromDB("CreatedBy"),
                createdWhen = row.GetFromDB<DateTime>("CreatedWhen"),
                updatedBy = row.GetFromDB("UpdatedBy"),
                updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen")
            };
            return driverRoSchedule;
        }

        /// <summary>
        /// Gets array of sql parameters for Insert and Update sql procedures using values provided in driverRoSchedule object
        /// </summary>
        /// <param name="driverRoSchedule">driverRoSchedule object based on which parameters are created</param>
        /// <param name="user">server user object for record update tracking</param>
        /// <returns>Array of sql parameters matching parameters for Insert and Udpate sql procedures</returns>
        private List<SqlParameter> GetParameters(DriverRoSchedule driverRoSchedule, User user) {
            var parameterList = new List<SqlParameter>();
            parameterList.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverRoSchedule.driverId));
            parameterList.Add(SqlParameterHelper.createSqlParameter("@StartDay", SqlDbType.TinyInt, driverRoSchedule.startDay));
            parameterList.Add(SqlParameterHelper.createSqlParameter("@FromTime", SqlDbType.Time, driverRoSchedule.fromTime));
            parameterList.Add(SqlParameterHelper.createSqlParameter("@ToTime", SqlDbType.Time, driverRoSchedule.toTime));
            parameterList.Add(SqlParameterHelper.createSqlParameter("@StopDay", SqlDbType.TinyInt, driverRoSchedule.stopDay));
            // Requestor is sized to 50 characters for both insert and update.
            parameterList.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameterList;
        }
        #endregion Private Methods
    }
}
