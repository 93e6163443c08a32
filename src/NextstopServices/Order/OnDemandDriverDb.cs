/*
 * Reads and writes the driver rows attached to on-demand orders by calling stored procedures
 * through one shared IdbUtility. Most public methods first turn the nullable order id into a
 * value, which throws when that fails, and then run a read or update permission check before any
 * database call. FromDbRow turns result rows into OnDemandDriver objects and hides pay figures
 * from users without permission. DelUpsertDriversOnOrder ties the parts together: it reads the
 * order's current rows, then updates, inserts and deletes so they match a requested list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.UnityServices.Dependencies;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public class OnDemandDriverDb : IOnDemandDriverDb
    {
        private const string SP_SELECT_ORDER_DRIVER = "spWS_RetrieveOrderDriversByDriverIdAndOrderId";
        private const string SP_SELECT_ALL_DRIVERS_FOR_ORDER = "spWS_RetrieveOrderDriversByOrderId";
        private const string SP_SELECT_ORDER_DRIVER_BY_PKID = "spWS_RetrieveOrderDriversByPkid";
        private const string SP_INSERT_ORDER_DRIVER = "spWS_InsertOrderDriver";
        private const string SP_UPDATE_ORDER_DRIVER = "spWS_UpdateOrderDriver";
        private const string SP_DELETE_ALL_DRIVERS_FOR_ORDER = "spWS_DeleteOrderDriversByOrderId";
        private const string SP_DELETE_ORDER_DRIVER = "spWS_DeleteOrderDriver";
        private const string SP_DELETE_ORDER_DRIVER_BY_PKID = "spWS_DeleteOrderDriverByPkid";
        private const string SP_GET_ROUTE_OD_DRIVERS = "spWS_GetRouteODDrivers";
        /// <summary>
        /// Every method sends its stored procedure call through this field. The parameterless
        /// constructor builds it from the business-logic connection string, and the other
        /// constructor lets a caller supply any IdbUtility.
        /// </summary>
        private IdbUtility _syradex;

        public OnDemandDriverDb()
        {
            _syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public OnDemandDriverDb(IdbUtility syradex)
        {
            _syradex = syradex;
        }

        /// <summary>
        /// Returns the integer in column 0 of each row of the first result table. It returns null,
        /// not an empty list, when the procedure yields no rows, so callers must check for null.
        /// </summary>
        public List<int> GetRouteOnDemandDrivers(decimal? orderId, User user)
        {
            decimal orderIDValue = orderId.GetOrderIdValueOrThrowException();
            UserAccessChecks.UserCanReadOrder(orderId, user, true, false);

            List<int> drivers = null;

            List<Parameter> parameters = new List<Parameter>
            {
                new Parameter("@OrderID", SqlDbType.Decimal, orderIDValue)
            };

            using (DataSet ds = _syradex.FetchSP(SP_GET_ROUTE_OD_DRIVERS, parameters))
            {
                var dt = ds.Tables[0];
                if (dt.Rows != null && dt.Rows.Count > 0)
                {
                    drivers = new List<int>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A direct unboxing cast, so a DBNull or a non-int value in column 0
                        // throws InvalidCastException.
                        drivers.Add((int)dr[0]);
                    }
                }
            }
            return drivers;
        }

        /// <summary>
        /// Unlike Insert and the Delete overloads, this does not convert orderDriver.orderId first
        /// and hands it straight to the update permission check.
        /// </summary>
        public void Update(OnDemandDriver orderDriver, User user, bool isValidated = true, bool skipRowVersionCheck = false)
        {
            UserAccessChecks.UserCanUpdateOrder(orderDriver.orderId, user, false);

            // These output bits are filled in by the procedure and read only when isValidated is
            // true.
            var recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            var recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);

            _syradex.FetchSP(SP_UPDATE_ORDER_DRIVER, new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, orderDriver.id),
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, orderDriver.orderId),
                SqlParameterHelper.createSqlParameter("DriverID", SqlDbType.Int, orderDriver.driverId),
                SqlParameterHelper.createSqlParameter("DriverPercent", SqlDbType.Decimal, orderDriver.driverPercent),
                SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                SqlParameterHelper.createSqlParameter("SettlementNumber", SqlDbType.Int, orderDriver.settlementNumber),
                SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : orderDriver.rowVersion),
                recordExists,
                recordInSync
            });

            // With isValidated false, a missing or out-of-sync row does not raise an error here.
            if (isValidated)
            {
                 SqlParameterHelper.ValidateSpResult(recordExists, string.Format(OnDemandService.ORDER_DRIVER_NOT_FOUND_FMT, orderDriver.id));
                 SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(OnDemandService.ORDER_DRIVER_OUT_OF_SYNC_FMT, orderDriver.id));
            }
        }

        /// <summary>
        /// Returns the new row's PKID, which the procedure writes to an output parameter. When
        /// isNewOrder is true, the update permission check is skipped, but the order id is still
        /// converted.
        /// </summary>
        public int Insert(OnDemandDriver orderDriver, User user, bool isNewOrder = false)
        {
            var orderId = orderDriver.orderId.GetOrderIdValueOrThrowException();

            if (!isNewOrder) UserAccessChecks.UserCanUpdateOrder(orderDriver.orderId, user, false);

            var outparm = SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, ParameterDirection.Output);

            var parameters = new List<SqlParameter>() 
            {
                outparm,
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, orderId),
                SqlParameterHelper.createSqlParameter("DriverID", SqlDbType.Int, orderDriver.driverId),
                SqlParameterHelper.createSqlParameter("DriverPercent", SqlDbType.Decimal, orderDriver.driverPercent),
                SqlParameterHelper.createSqlParameter("CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                SqlParameterHelper.createSqlParameter("SettlementNumber", SqlDbType.Int, orderDriver.settlementNumber)
            };

            _syradex.FetchSP(SP_INSERT_ORDER_DRIVER, parameters);

            // Unboxes the output value, so this throws if the procedure leaves PKID as DBNull.
            return (int)outparm.Value;
        }

        /// <summary>
        /// The pkid alone does not name an order, so the row is read and mapped first, and only
        /// then is read permission checked against the order id stored on that row. When no row is
        /// found, it throws EntityDoesNotExistException.
        /// </summary>
        public OnDemandDriver Select(int pkid, User user)
        {
            using (DataTable dt = _syradex.FetchSP(SP_SELECT_ORDER_DRIVER_BY_PKID,
                new List<Parameter>() 
                {
                    new Parameter("PKID", SqlDbType.Int, pkid)
                }).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    var driver = FromDbRow(dt.Rows[0], user);
                    UserAccessChecks.UserCanReadOrder(driver.orderId, user, true, false);
                    return driver;
                }
                throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_DRIVER_NOT_FOUND_FMT, pkid));
            }
        }

        /// <summary>
        /// Returns an empty OnDemandDrivers, never null, when the order has no driver rows.
        /// </summary>
        public OnDemandDrivers SelectAllOnOrder(decimal? orderId, User user)
        {
            var orderIDValue = orderId.GetOrderIdValueOrThrowException();

            UserAccessChecks.UserCanReadOrder(orderId, user, true, false);

            using (DataTable dt = _syradex.FetchSP(SP_SELECT_ALL_DRIVERS_FOR_ORDER, new List<Parameter>() { new Parameter("OrderID", SqlDbType.Decimal, orderIDValue) }).Tables[0])
            {
                OnDemandDrivers drivers = new OnDemandDrivers();

                foreach (DataRow currentRow in dt.Rows)
                {
                    drivers.Add(FromDbRow(currentRow, user));
                }

                return drivers;
            }
        }

        public int Delete(decimal? orderId, int driverID, User user)
        {
            var orderIdValue = orderId.GetOrderIdValueOrThrowException();

            UserAccessChecks.UserCanUpdateOrder(orderIdValue, user, false);

            var outParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            var parameters = new List<SqlParameter>()
            { 
                outParam,
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderIdValue),
                SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverID)
            };

            _syradex.FetchSP(SP_DELETE_ORDER_DRIVER, parameters);

            SqlParameterHelper.ValidateSpRowsResult(outParam, string.Format(OnDemandService.ORDER_DRIVER_AND_ORDER_NOT_FOUND_FMT, driverID, orderIdValue));

            return (int)outParam.Value;
        }

        /// <summary>
        /// Users without elevated privileges need the row's order id before they can be checked. It
        /// is read through Select with an elevated copy of the user, so the read check cannot block
        /// the lookup, and update permission is then checked with the original user. A missing pkid
        /// makes Select throw before anything is deleted. Elevated users skip both steps.
        /// </summary>
        public int Delete(int pkid, User user)
        {

            if (!user.HasElevatedPrivileges)
            {
                var orderId = Select(pkid, user.ElevatePrivilege()).orderId;

                UserAccessChecks.UserCanUpdateOrder(orderId, user, false);
            }

            var outParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            var parameters = new List<SqlParameter>()
            { 
                outParam,
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, pkid)
            };

            _syradex.FetchSP(SP_DELETE_ORDER_DRIVER_BY_PKID, parameters);

            SqlParameterHelper.ValidateSpRowsResult(outParam, string.Format(OnDemandService.ORDER_DRIVER_NOT_FOUND_FMT, pkid));

            return (int)outParam.Value;
        }

        /// <summary>
        /// Does not validate the row count, so an order with no drivers returns 0 rather than
        /// throwing.
        /// </summary>
        public int DeleteAllOnOrder(decimal? orderId, User user)
        {
            var orderIdValue = orderId.GetOrderIdValueOrThrowException();

            UserAccessChecks.UserCanUpdateOrder(orderIdValue, user, false);

            var outParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            var parameters = new List<SqlParameter>()
            {
                outParam,
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, orderIdValue)
            };

            _syradex.FetchSP(SP_DELETE_ALL_DRIVERS_FOR_ORDER, parameters);

            return (int)outParam.Value;
        }

        /// <summary>
        /// Example: existing ids {5, 7} and request ids {0, 7, 9}. Row 7 is updated, the id-0 entry
        /// is inserted, and row 5 is deleted. Id 9 is neither existing nor 0, so it is ignored.
        /// Steps run in that order: updates, inserts, deletes.
        /// </summary>
        public void DelUpsertDriversOnOrder(decimal? orderId, OnDemandDrivers requestDrivers, User user, bool skipRowVersionCheck = false, bool isNewOrder = false)
        {
            // Runs before the empty check, so the order id conversion and read permission check
            // apply even when everything will be deleted.
            var existingDrivers = this.SelectAllOnOrder(orderId, user);

            // A null or empty request clears all drivers on the order.
            if (requestDrivers.IsNullOrEmpty())
            {

                DeleteAllOnOrder(orderId, user);

            }
            else
            {

                IAssignDriverService assignedService = new AssignDriverService();

                var newDrivers = new OnDemandDrivers(requestDrivers.Where(x => x.id == 0));
                // Intersect and Except return distinct ids, so a duplicated id in the request is
                // updated only once.
                var existingDriverIds = existingDrivers.Where(x => x != null).Select(x => x.id).ToList();
                var requestDriverIds = requestDrivers.Where(x => x != null).Select(x => x.id).ToList();
                var goingToUpdate = existingDriverIds.Intersect(requestDriverIds).ToList();
                var goingToDelete = existingDriverIds.Except(goingToUpdate).ToList();

                foreach (var updateId in goingToUpdate)
                {
                    // Find returns the first request entry with this id. Later duplicates are not
                    // used.
                    var driver = requestDrivers.Find(x => x.id == updateId);
                    // Every entry is rewritten to the target order, whatever order id it arrived
                    // with.
                    driver.orderId = orderId;
                    Update(driver, user, true, skipRowVersionCheck);
                }

                foreach (var driver in newDrivers)
                {
                    driver.orderId = orderId;
                    Insert(driver, user, isNewOrder);
                }

                foreach (var id in goingToDelete)
                {
                    var driver = existingDrivers.Find(x => x.id == id);
                    // The audit row is written before the delete. A null driverId is recorded as
                    // -1.
                    assignedService.InsertOrderDriverDeletionAudit(orderId, driver.driverId ?? -1, user.GetIdAsString());
                    // For a user without elevated privileges, this repeats the Select lookup
                    // inside Delete(int, User).
                    Delete(id, user);
                }
            }
        }

        /// <summary>
        /// Builds an OnDemandDriver from a row of the driver procedures. PKID is required: .Value
        /// throws if it is null. Without the matching permission, driverPercent is left at its
        /// default and payAmount is forced to 0. PayAmount also becomes 0 when the column is null.
        /// rowVersion is null when the column is null, and Update sends it as the concurrency
        /// value.
        /// </summary>
        private OnDemandDriver FromDbRow(DataRow row, User user)
        {
            var driver = new OnDemandDriver();

            driver.id = row.GetFromDB<int>("PKID").Value;
            driver.orderId = row.GetFromDB<decimal>("OrderID");
            driver.driverId = row.GetFromDB<int>("DriverID");
            if (user.CanViewDriverPayPercentage()) driver.driverPercent = row.GetFromDB<decimal>("DriverPercent");
            driver.settlementNumber = row.GetFromDB<int>("SettlementNumber");
            if (user.CanViewDriverPayAmount()) driver.payAmount = row.GetFromDB<decimal>("PayAmount", 0.0M);
            else driver.payAmount = 0.0M;
            driver.createdBy = row.GetFromDB("CreatedBy");
            driver.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            driver.updatedBy = row.GetFromDB("UpdatedBy");
            driver.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            driver.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return driver;
        }

        /// <summary>
        /// isRecurring is passed only to the read permission check. If several rows match, only the
        /// first is mapped, and EntityDoesNotExistException reports both ids when none do.
        /// </summary>
        public OnDemandDriver Select(decimal? orderID, int driverID, User user, bool isRecurring = false)
        {

            var orderIDValue = orderID.GetOrderIdValueOrThrowException();

            UserAccessChecks.UserCanReadOrder(orderIDValue, user, true, isRecurring);

            using (DataTable dt = _syradex.FetchSP(SP_SELECT_ORDER_DRIVER,
                new List<Parameter>() {
                    new Parameter("@OrderID", SqlDbType.Decimal, orderIDValue),
                    new Parameter("@DriverID", SqlDbType.Int, driverID)
                }).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    return FromDbRow(dt.Rows[0], user);

                }
                throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_DRIVER_AND_ORDER_NOT_FOUND_FMT, driverID, orderIDValue));
            }
        }
    }
}
