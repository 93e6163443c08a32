/*
 * Stores and loads the item capabilities assigned to drivers through stored procedures, and checks
 * user permissions before each operation. The batch Get sends driver ids as one table-valued
 * parameter and groups the returned rows by driver; the single-driver Get delegates to it. Edit
 * replaces a driver's whole set by calling Remove and then Create inside one TransactionScope, so
 * both steps commit or roll back together. Every database call goes through the single IdbUtility
 * held in db.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Core.Entities.Drivers;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Parameters;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using System.Web;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class DriverCapabilityService : IDriverCapabilityService
    {
        /// <summary>
        /// Supplied by either constructor and used by every stored procedure call.
        /// </summary>
        private IdbUtility db;
        private const string SP_SELECT_BY_DRIVER_IDS = "spWS_SelectDriverCapabilitiesByDriverIds";
        private const string SP_INSERT = "spWS_InsertDriverCapabilities";
        private const string SP_DELETE_ALL_FOR_DRIVER = "spWS_DeleteAllCapabilitiesForDriver";

        /// <summary>
        /// Builds a dbUtility from the connection string returned by BusinessLogicHelperMethods;
        /// the other constructor accepts any IdbUtility.
        /// </summary>
        public DriverCapabilityService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public DriverCapabilityService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Never returns null: a driver with no capability rows gets a new, empty
        /// DriverCapabilities.
        /// </summary>
        public DriverCapabilities Get(int driverId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadDrivers(user);

            // The read permission is checked again inside the batch overload.
            Dictionary<int, DriverCapabilities> driverCapabilities = Get(new List<int> { driverId }, user);

            if (driverCapabilities.ContainsKey(driverId))
                return driverCapabilities[driverId];

            return new DriverCapabilities();
        }

        /// <summary>
        /// Drivers with no rows are absent from the dictionary, not mapped to empty sets. A null or
        /// empty id list returns an empty dictionary without calling the database.
        /// </summary>
        public Dictionary<int, DriverCapabilities> Get(List<int> driverIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadDrivers(user);

            Dictionary<int, DriverCapabilities> driverCapabilities = new Dictionary<int, DriverCapabilities>();
            if (driverIds.IsNullOrEmpty()) return driverCapabilities;

            List<SqlParameter> parms = new List<SqlParameter>();
            // Ids go in as a one-column table named ID for the structured @DriverIDs parameter.
            DataTable driverIdsDataTable = DataTableUtility.ListToDataTable(driverIds, "ID");

            parms.Add(SqlParameterHelper.createSqlParameter("@DriverIDs", SqlDbType.Structured, driverIdsDataTable));
            DataTable driverCapabilityTable = db.FetchSP(SP_SELECT_BY_DRIVER_IDS, parms).GetFirstTable();

            // Rows are grouped by driverId, so rows for drivers 4, 4 and 9 produce two entries,
            // with two and one capabilities.
            foreach (DataRow row in driverCapabilityTable.Rows)
            {
                DriverCapability capability = FromDbRow(row);
                if (!driverCapabilities.ContainsKey(capability.driverId))
                    driverCapabilities[capability.driverId] = new DriverCapabilities();

                driverCapabilities[capability.driverId].Add(capability);
            }

            return driverCapabilities;
        }

        public void Create(List<int> itemIds, int driverId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // An empty item list returns before any permission check or database call.
            if (itemIds.IsNullOrEmpty()) return;

            // Driver accounts also need the accessorial permission; every caller needs update
            // rights on the driver.
            if (user.IsDriver)
                UserAccessChecks.UserCanAddAccessorials(user);
            UserAccessChecks.UserCanUpdateDriver(driverId, user);

            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            DataTable driverIdsDataTable = DataTableUtility.ListToDataTable(itemIds, "ID");

            parms.Add(SqlParameterHelper.createSqlParameter("@ItemIds", SqlDbType.Structured, driverIdsDataTable));
            // The requestor text is sent as VarChar with a size of 50.
            parms.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            db.FetchSP(SP_INSERT, parms);
        }

        public void Edit(List<int> itemIds, int driverId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanUpdateDriver(driverId, user);
            // If Create throws, Complete is skipped and the delete is rolled back. When itemIds is
            // empty, Create returns early, so Edit only clears the driver's capabilities.
            using (var scope = new TransactionScope())
            {
                Remove(driverId, user);
                Create(itemIds,driverId,user);
                scope.Complete();
            }
        }

        /// <summary>
        /// Deletes every capability row for the driver in one stored procedure call.
        /// </summary>
        public void Remove(int driverId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanUpdateDriver(driverId, user);
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));

            SqlParameter output = SqlParameterHelper.createSqlParameter("@RowCount",SqlDbType.Int,ParameterDirection.Output);
            parms.Add(output);
            db.FetchSP(SP_DELETE_ALL_FOR_DRIVER, parms).GetFirstTable();
        }

        /// <summary>
        /// Maps one result row to a DriverCapability. ID, DriverID, ItemID and CreatedWhen are read
        /// through .Value, while CreatedBy is read without a type argument.
        /// </summary>
        private DriverCapability FromDbRow(DataRow row)
        {
            DriverCapability capability = new DriverCapability();
            capability.id = row.GetFromDB<int>("ID").Value;
            capability.driverId = row.GetFromDB<int>("DriverID").Value;
            capability.itemId = row.GetFromDB<int>("ItemID").Value;
            capability.createdBy = row.GetFromDB("CreatedBy");
            capability.createdWhen = row.GetFromDB<DateTime>("CreatedWhen").Value;
            return capability;
        }
    }
}
