using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.Repositories.Intefaces;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Geofence reads and writes go through stored procedures. The highest-priority radius and
    /// grace-period lookup goes through the configured cache.
    /// </summary>
    public class GeofencingService : IGeofencingService
    {
        //Stored Procedures
        private const string SP_GET_PRIORITY_GEOFENCING_DATA = "spWS_GetHighestPriorityGeofencingData";
        public const string GEOFENCE_BASE_CACHE_KEY = "geocache";
        private const string GET_GEOFENCE_BY_ID = "spWS_GetGeofenceById";
        private const string GET_GEOFENCE_IDS_BY_SEARCH = "spWS_GetGeofenceIDsBySearch";
        private const string GET_GEOFENCES_BY_IDS = "spWS_GetGeofencesByIDs";
        private const string UPSERT_GEOFENCE = "spWS_UpsertGeofence";
        private const string DELETE_GEOFENCE = "spWS_DeleteGeofence";
        private const string UPDATE_GEOFENCE = "spWS_UpdateGeofence";
        private const string SQL_UPDATE_EXCEPTION = "The UPDATE statement conflicted with the CHECK constraint \"CHK_tblGeofencing_GracePeriod\".";

        private const string DELETE_GEOFENCES_BY_IDS = "spWS_DeleteGeofencesByIDs";

        //Error Messages
        public const string GeofenceNotFoundException = "No Geofence found for Id: {0}";
        public const string GeofenceCheckConstraintException = "Could not update data for the Geofence due to grace period being out of range.  Allowed values 0-60.";
        private const string GEOFENCE_DETAIL_DOES_NOT_EXIST_FMT = "No geofence with ID '{0}' was found";
        private const string GEOFENCE_DETAIL_OUT_OF_SYNC_FMT = "Geofence ID '{0}' has been modified by another user";

        private static readonly ILog _log = LogManager.GetLogger(typeof(GeofencingService));

        /// <summary>
        /// The Utility class that we're using for database calls. Will be set via IoC for unit testing or be set on initialization to the WinWebDB DbUtility.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        public GeofencingService() : this( new dbUtility( LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString() ) ) {
        }

        /// <summary>
        /// Takes the database utility from the caller, so tests can supply their own. The
        /// parameterless constructor builds one from the configured connection string.
        /// </summary>
        public GeofencingService( LordeVan.Utilities.General.Interfaces.IdbUtility db ) {
            this.db = db;
        }

        public GeofenceDetail GetGeofenceById(int pkid) {
            GeofenceDetail geofencingDetails = null;

            //Set Up Params
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, pkid));

            //Call SP, get results
            using(DataTable table = this.db.FetchSP(GET_GEOFENCE_BY_ID, parameters).Tables[0]) {
                //if there was something there, stick it in the model to be returned
                if(table.Rows.Count > 0) {
                    DataRow retrievedGeofence = table.Rows[0];
                    geofencingDetails = this.GetGeofencingDetailsFromDbRow(retrievedGeofence);
                }
                else {
                    throw new EntityDoesNotExistException(String.Format(GeofencingService.GeofenceNotFoundException, pkid));
                }                
            }

            return geofencingDetails;
        }

        public Tuple<GeofenceDetails, int> GetGeofencesBySearch(int pageNum = 0,
                                                                int pageSize = 0,
                                                                GeofenceEnums.GEOFENCING_SEARCH_TYPE? sortCol = null,
                                                                SqlEnums.SORT_ORDER? sortDir = null,
                                                                GeofenceEnums.GEOFENCING_SEARCH_TYPE? searchCol = null,
                                                                string searchText = "")
        {
            GeofenceDetails geofenceDetails = new GeofenceDetails();
            // Defaults are to sort by TYPE ascending. A missing search column becomes the enum's
            // default value, not "no column".
            GeofenceEnums.GEOFENCING_SEARCH_TYPE sortColumn = sortCol ?? GeofenceEnums.GEOFENCING_SEARCH_TYPE.TYPE;
            SqlEnums.SORT_ORDER sortDirection = sortDir ?? SqlEnums.SORT_ORDER.ASCENDING;
            GeofenceEnums.GEOFENCING_SEARCH_TYPE searchColumn = searchCol.GetValueOrDefault();

            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            
            // Two-step search: matching IDs are gathered into a one-column "ID" table and passed
            // as a table-valued parameter. The column name and type must match the SQL table type.
            DataTable ids = new DataTable();
            ids.Columns.Add("ID", typeof(int));            

            //first we get a list of all geofence ids that match our search criteria
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, searchColumn, -1));
            // When nothing matches, the ID table stays empty and is still sent, so the second call
            // runs and should return no rows.
            using (DataTable idResult = this.db.FetchSP(GeofencingService.GET_GEOFENCE_IDS_BY_SEARCH, parameters).Tables[0]) {

                //if we get actual results back, put them in ids for use in the next sp
                if(idResult.Rows.Count > 0) {
                    foreach(DataRow row in idResult.Rows) {
                        int id = (int)row["ID"];
                        ids.Rows.Add(id);
                    }
                }
            }

            //then we retrieve the results for the geofence ids matching the search
            parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, ids));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            parameters.Add(totalCount);

            using (DataTable table = this.db.FetchSP(GET_GEOFENCES_BY_IDS, parameters).Tables[0]) {                
                if (table.Rows.Count > 0) {
                    foreach (DataRow row in table.Rows) {
                        GeofenceDetail geofencingDetails = GetGeofencingDetailsFromDbRow(row);
                        geofenceDetails.Add(geofencingDetails);
                    }
                }
            }

            // TotalCount is read only after the second procedure has run. The cast assumes that
            // procedure always sets it.
            return new Tuple<GeofenceDetails, int>(geofenceDetails, (int)totalCount.Value);
        }

        /// <summary>
        /// validates a driver, customer, or ordertype associated with a geofence detail if it is set
        /// </summary>
        /// <param name="user">used to search for driver or customer</param>
        /// <param name="detail">the geofence depends on a driver, customer, or ordertype typeid</param>
        private void ValidateGeofenceDetailTypeIdExists(User user, GeofenceDetail detail) {
            //if we have a type id we need to verify it is
            //valid (so, basically, if it's driver, that driver needs to exist, and so on)
            if(detail.typeId.HasValue) {
                //check the typeIds we have for the different geofence types
                switch(detail.type) {
                    case GeofenceEnums.GEOFENCING_TYPE.DRIVER:
                        //for a driver, we need to make sure a driver with that id exists
                        DriverService ds = new DriverService();
                        ds.Get(detail.typeId.Value, user);
                        break;
                    case GeofenceEnums.GEOFENCING_TYPE.CUSTOMER:
                        //for a customer, we need to make sure a customer with that id exists.
                        CustomerService cs = new CustomerService();
                        cs.GetCustomer(detail.typeId.Value, user);
                        break;
                    case GeofenceEnums.GEOFENCING_TYPE.ORDER_TYPE:
                        //for an order type, we need to make sure an order type with that id exists.
                        OrderTypeService ots = new OrderTypeService();
                        OrderType ot = ots.Get(detail.typeId.Value, user);
                        //make sure the order type is actually the odrder type we asked for...
                        if(ot.id != detail.typeId.Value) {
                            throw new EntityDoesNotExistException(
                                string.Format("The Order Type {0} was not found.", detail.typeId.Value));
                        }
                        break;
                    case GeofenceEnums.GEOFENCING_TYPE.BUSINESS_UNIT:
                        //for a business unit, we need to make sure a business unit with that id exists
                        BusinessUnitService bs = new BusinessUnitService();
                        bs.GetBusinessUnitById(user, detail.typeId.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// This function adds a new driver geofence
        /// </summary>
        /// <param name="geofenceRequest">The geofence object data - we use driverId and Priority, to enter a 
        /// driver priority record, if that is what user requested</param>
        /// <param name="user">a user object that will be searched for the driver id associated with the 
        /// driver we are entering a priority record for</param>
        /// <returns>returns the pkid for the new geofence</returns>
        public int UpsertGeofence(GeofenceDetail geofenceRequest, User user) {
            //validate the typeId if there is one - e.g., if it's a driver, does that driver actually exist?
            this.ValidateGeofenceDetailTypeIdExists(user, geofenceRequest);

            //set up sp and params
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@GeofenceTypeId", SqlDbType.Int, (int)geofenceRequest.type));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GeofencePriority", SqlDbType.Int, geofenceRequest.priority));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Distance", SqlDbType.Decimal, geofenceRequest.radius));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ApplyToId", SqlDbType.Int, geofenceRequest.typeId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Caller", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            // TinyInt accepts 0-255, but the CHECK constraint allows only 0-60. Out-of-range
            // values surface as the SqlException handled below.
            parameters.Add(SqlParameterHelper.createSqlParameter("@GracePeriod", SqlDbType.TinyInt, geofenceRequest.gracePeriod));

            //define and add the output parameter to our list
            SqlParameter spidOut = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(spidOut);

            try {
                this.db.FetchSP(UPSERT_GEOFENCE, parameters);
            }
            catch (SqlException e) {
                _log.Debug(e.Message, e);

                //throw a user friendly error (with an extra space since it is going into the message pipeline in customer command center)
                //sql will have a constraint name we dont need to be passing up to the command center
                if (e.Message.StartsWith(SQL_UPDATE_EXCEPTION)) {
                    throw new DataValidationException(GeofenceCheckConstraintException);
                }

                // A bare throw keeps the original stack trace for all other SQL errors.
                throw;
            }            

            // The new or existing key comes back through the @PKID output parameter.
            return (int)spidOut.Value;
        }

        /// <summary>
        ///  Modifies fields for an existing geofence
        /// </summary>
        /// <param name="geofenceUpdate"></param>
        /// <param name="user">will be stored in the updatedby field of the geofence</param>
        /// <param name="skipRowVersionCheck">when false, updated row count is checked for an updated record by pkid and rowversion.
        /// When true, updated row count is checked for just an updated record by pkid alone (for skipping out-of-sync check with row version)</param>
        public void UpdateGeofence(GeofenceDetail geofenceUpdate, User user, bool skipRowVersionCheck = false) {
            //validate the typeId if there is one - e.g., if it's a driver, does that driver actually exist?
            this.ValidateGeofenceDetailTypeIdExists(user, geofenceUpdate);

            //set up and call sp
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, geofenceUpdate.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GeofenceTypeId", SqlDbType.Int, (int)geofenceUpdate.type));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GeofencePriority", SqlDbType.Int, geofenceUpdate.priority));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Distance", SqlDbType.Decimal, geofenceUpdate.radius));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ApplyToId", SqlDbType.Int, geofenceUpdate.typeId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GracePeriod", SqlDbType.TinyInt, geofenceUpdate.gracePeriod));
            // A null row version makes the procedure match on PKID alone and skip the out-of-sync
            // check.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : geofenceUpdate.rowVersion ));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            parameters.Add(recordInSync);


            try {
                this.db.FetchSP(UPDATE_GEOFENCE, parameters);

                // These checks throw exceptions that are not SqlException, so they pass through
                // the catch below unchanged.
                SqlParameterHelper.ValidateSpResult(recordExists, string.Format(GEOFENCE_DETAIL_DOES_NOT_EXIST_FMT, geofenceUpdate.id));
                SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(GEOFENCE_DETAIL_OUT_OF_SYNC_FMT, geofenceUpdate.id));
            }
            catch (SqlException e) {
                _log.Debug(e.Message, e);

                //Throw a user friendly error (with an extra space since it is going into the message pipeline in customer command center)
                if (e.Message.StartsWith(SQL_UPDATE_EXCEPTION)) {
                    throw new DataValidationException(GeofenceCheckConstraintException);
                }

                throw;
            }
        }

        /// <summary>
        /// Reports nothing about whether a row with this key existed.
        /// </summary>
        public void DeleteGeofence(int pkid) {

            // Set SP Params
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, pkid));

            //call the db
            this.db.FetchSP(DELETE_GEOFENCE, parameters);
        }

        /// <summary>
        /// Chunks GeofenceDetails data out of a DataRow and returns it
        /// </summary>
        /// <param name="row">a row from a dataset returned by our stored procedures</param>
        /// <returns>A chunk of data about geofencing</returns>
        private GeofenceDetail GetGeofencingDetailsFromDbRow(DataRow row) {
            GeofenceDetail geofenceDetails = new GeofenceDetail();
            geofenceDetails.id = (int)row["PKID"];
            geofenceDetails.priority = (int)row["GeofencingPriority"];
            geofenceDetails.radius = (decimal)row["Distance"];
            // GLOBAL is passed as the fallback for a GeofencingTypeID the enum does not define.
            geofenceDetails.type = EnumUtility.GetByIndex(((int)row["GeofencingTypeID"]), GeofenceEnums.GEOFENCING_TYPE.GLOBAL);
            // ApplyToID is DBNull for geofence types not tied to a driver, customer, order type or
            // business unit. A non-DBNull value is read as an int.
            geofenceDetails.typeId = (row["ApplyToID"] as DBNull == null) ? ((int?)row["ApplyToID"]) : null; //some geofence types aren't based off a particular driver/customer
            geofenceDetails.typeName = row.GetFromDB("NameCorrespondingToId");
            // Only the "GracePeriod" column name is passed here. The other GetFromDB calls also
            // give the column names that the procedures' result sets must return.
            geofenceDetails.gracePeriod = (byte)row.GetFromDB<byte>("GracePeriod");
            geofenceDetails.createdBy = row.GetFromDB("CreatedBy");
            geofenceDetails.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            geofenceDetails.updatedBy = row.GetFromDB("UpdatedBy");
            geofenceDetails.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // Null here goes into the RowVersion parameter on update, which turns off the
            // out-of-sync check.
            geofenceDetails.rowVersion = row.GetFromDB("RowVersion", (byte[])null);
            return geofenceDetails;
        }

        public Tuple<decimal?, byte> GetHighestPriorityData(int driverId, int customerId, int? orderTypeId = null)
        {
            ICacheManager cacheManager = ConfiguredCacheManager.instance;

            // The key holds three parts in a fixed order. With driver 12, customer 7 and no order
            // type, the parts are "12", "7" and null, which keeps that entry apart from order type
            // 0.
            CacheRequest<Tuple<decimal?, byte>> request = new CacheRequest<Tuple<decimal?, byte>>(GEOFENCE_BASE_CACHE_KEY, new List<string> { driverId.ToString(), customerId.ToString(),
                orderTypeId == null ? null : orderTypeId.ToString() });
            request.cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.GEOFENCE_RADIUS_CACHE_LIFESPAN);
            // The callback reads these by position, so their order must match the casts inside it:
            // driver, customer, order type.
            request.cacheRefreshCallbackParams = new object[] { driverId, customerId, orderTypeId };
            request.cacheRefreshCallback = (object[] parms) =>
            {
                int driverIdConverted = (int)parms[0];
                int customerIdConverted = (int)parms[1];
                int? orderTypeConverted = (int?)parms[2];
                decimal? distance = null;
                byte gracePeriod = 0;

                //Set Up Params
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlParameterHelper.createSqlParameter("DriverID", SqlDbType.Int, driverIdConverted));
                parameters.Add(SqlParameterHelper.createSqlParameter("CustomerID", SqlDbType.Int, customerIdConverted));
                parameters.Add(SqlParameterHelper.createSqlParameter("OrderTypeID", SqlDbType.Int, orderTypeConverted));

                //Call SP, get results
                DataTable table = this.db.FetchSP(SP_GET_PRIORITY_GEOFENCING_DATA, parameters).Tables[0];

                // With no row, the result is (null, 0): no distance and a zero grace period.
                if (table.Rows.Count > 0)
                {
                    DataRow priorityData = table.Rows[0];
                    distance = priorityData["Distance"] as DBNull == null ? ((decimal?)priorityData["Distance"]) : null;
                    // Unlike Distance, GracePeriod is cast directly, so the procedure must never
                    // return it as NULL.
                    gracePeriod = (byte)priorityData["GracePeriod"];
                }

                return new Tuple<decimal?, byte>(distance, gracePeriod);
            };

            return cacheManager.RetrieveCacheData( request, CacheUtility.CachingEnabled() );            
        }

        /// <summary>
        /// Given a list of int point ids
        /// Remove duplicated from the id's
        /// converts the list to a datatable and call stored proccedure
        /// to return a count of rows pulled
        /// </summary>
        /// <param name="idList"></param>
        /// <returns>int</returns>
        public int DeleteGeofences(List<int> idList) {
            int rowCount = 0;

            // A null or empty list returns 0 without calling the database.
            if(idList.IsNullOrEmpty()) {
                return rowCount;
            }

            //convert list of int id's to a datatable
            idList = idList.Distinct().ToList();
            // Duplicates are removed first, so [4, 4, 9] becomes rows 4 and 9. The count returned
            // is whatever the procedure reports as deleted.
            DataTable idDataTable = DataTableUtility.ListToDataTable(idList, "ID");
            
            //Set Up Params
            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter deletedRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idDataTable));
            parameters.Add(deletedRowCount);

            //call the sp that deletes the geofences
            this.db.FetchSP( DELETE_GEOFENCES_BY_IDS, parameters );

            rowCount = (int)deletedRowCount.Value;
            return rowCount;
        }
    }
}
