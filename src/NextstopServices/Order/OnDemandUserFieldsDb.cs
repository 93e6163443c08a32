/*
 * Stores and reads the thirteen free-text user data fields of an on-demand order through four
 * stored procedures, with all database work going through the helper held in _syradex. Delete,
 * Insert and Update check the user's update rights before calling the database. Select checks read
 * rights, or, when showError is false, filters out orders the user may not read. The single-order
 * Select delegates to the list Select, which maps each returned row through FromDbRow. Update
 * relies on a row version and two output flags to tell a missing record apart from one changed
 * since it was read.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Database;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    internal class OnDemandUserFieldsDb : IOnDemandUserFields
    {
        /// <summary>
        /// Database helper used for every stored procedure call; it is either built from the
        /// connection string or supplied by the caller.
        /// </summary>
        private IdbUtility _syradex;

        /// <summary>
        /// These procedure names are paired with the parameter names built below, so a rename on
        /// either side must be matched on the other.
        /// </summary>
        private const string SP_INSERT_USER_FIELDS   = "spWS_InsertOnDemandUserData";
        private const string SP_UPDATE_USER_FIELDS   = "spWS_UpdateOnDemandUserData";
        private const string SP_DELETE_USER_FIELDS   = "spWS_DeleteOrderUserDataByOrderId";
        private const string SP_SELECT_USER_FIELDS   = "spWS_RetrieveOrderUserDataByOrderIds";

        public OnDemandUserFieldsDb()
        {
            _syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public OnDemandUserFieldsDb(IdbUtility syradex)
        {
            // No null check is made here, so a null helper only fails at the first database call.
            _syradex = syradex;
        }

        public int Delete(decimal? orderId, User user)
        {
            // The order id is validated first, so a null id throws here before the access check
            // runs.
            decimal validatedOrderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanUpdateOrder(orderId, user, false);

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("OrderID", SqlDbType.Decimal, validatedOrderIdVal));
            // The delete procedure reports its affected row count as the first column of the first
            // row of the first table; the int cast fails if that column has another type.
            DataSet dataSet = _syradex.FetchSP(SP_DELETE_USER_FIELDS, parameters);
            int rowAffected = (int)dataSet.Tables[0].Rows[0][0];
            // A count of zero means the order had no user data row, and it is checked with the
            // not-found message that names this order.
            SqlParameterHelper.ValidatePositiveRowCount(rowAffected, string.Format(OnDemandService.ORDER_USER_DATA_NOT_FOUND_FMT, validatedOrderIdVal));
            return rowAffected;
        }

        /// <summary>
        /// A DBNull in any user data column, UpdatedBy or UpdatedWhen becomes null. OrderID is cast
        /// directly, so it must be a non-null decimal. RowVersion falls back to null through
        /// GetFromDB.
        /// </summary>
        private OnDemandUserFields FromDbRow(DataRow row)
        {
            return new OnDemandUserFields
            {
                orderId = (decimal)row["OrderID"],
                userData0 = row["UserData0"] is DBNull ? null : row["UserData0"].ToString(),
                userData1 = row["UserData1"] is DBNull ? null : row["UserData1"].ToString(),
                userData2 = row["UserData2"] is DBNull ? null : row["UserData2"].ToString(),
                userData3 = row["UserData3"] is DBNull ? null : row["UserData3"].ToString(),
                userData4 = row["UserData4"] is DBNull ? null : row["UserData4"].ToString(),
                userData5 = row["UserData5"] is DBNull ? null : row["UserData5"].ToString(),
                userData6 = row["UserData6"] is DBNull ? null : row["UserData6"].ToString(),
                userData7 = row["UserData7"] is DBNull ? null : row["UserData7"].ToString(),
                userData8 = row["UserData8"] is DBNull ? null : row["UserData8"].ToString(),
                userData9 = row["UserData9"] is DBNull ? null : row["UserData9"].ToString(),
                userData10 = row["UserData10"] is DBNull ? null : row["UserData10"].ToString(),
                userData11 = row["UserData11"] is DBNull ? null : row["UserData11"].ToString(),
                userData12 = row["UserData12"] is DBNull ? null : row["UserData12"].ToString(),
                UpdatedBy = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString(),
                UpdatedWhen = row["UpdatedWhen"] is DBNull ? (DateTime?)null : (DateTime?)row["UpdatedWhen"],
                rowVersion = row.GetFromDB("RowVersion", (byte[])null),
            };
        }

        /// <summary>
        /// Returns the validated order id rather than any key from the database, and ignores the
        /// procedure's result set.
        /// </summary>
        public decimal Insert(OnDemandUserFields userFields, User user)
        {
            decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(userFields.orderId);
            UserAccessChecks.UserCanUpdateOrder(userFields.orderId, user, false);
            // User data values are sent as VarChar of size 65 and UpdatedBy as size 50, matching
            // the sizes used by Update.
            List<Parameter> parameters = new List<Parameter>
            {
                new Parameter("OrderID", SqlDbType.Decimal, orderIdVal),
                new Parameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
                new Parameter("UserData0", SqlDbType.VarChar, userFields.userData0, 65),
                new Parameter("UserData1", SqlDbType.VarChar, userFields.userData1, 65),
                new Parameter("UserData2", SqlDbType.VarChar, userFields.userData2, 65),
                new Parameter("UserData3", SqlDbType.VarChar, userFields.userData3, 65),
                new Parameter("UserData4", SqlDbType.VarChar, userFields.userData4, 65),
                new Parameter("UserData5", SqlDbType.VarChar, userFields.userData5, 65),
                new Parameter("UserData6", SqlDbType.VarChar, userFields.userData6, 65),
                new Parameter("UserData7", SqlDbType.VarChar, userFields.userData7, 65),
                new Parameter("UserData8", SqlDbType.VarChar, userFields.userData8, 65),
                new Parameter("UserData9", SqlDbType.VarChar, userFields.userData9, 65),
                new Parameter("UserData10", SqlDbType.VarChar, userFields.userData10, 65),
                new Parameter("UserData11", SqlDbType.VarChar, userFields.userData11, 65),
                new Parameter("UserData12", SqlDbType.VarChar, userFields.userData12, 65),
            };

            _syradex.FetchSP(SP_INSERT_USER_FIELDS, parameters);
            return orderIdVal;
        }

        /// <summary>
        /// For example, for order 42 with no stored row, showError true throws
        /// EntityDoesNotExistException, while showError false returns a new empty
        /// OnDemandUserFields.
        /// </summary>
        public OnDemandUserFields Select(decimal? orderId, User user, bool showError = true)
        {
            decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            List<OnDemandUserFields> userFieldsList = Select(new List<decimal>() { orderIdVal }, user, showError);
            // An empty list means either no stored row or, with showError false, that the list
            // Select dropped the order because the user may not read it; both cases are handled
            // the same way here.
            if (userFieldsList.Count == 0)
            {
                if (showError)
                {
                    throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_USER_DATA_NOT_FOUND_FMT, orderIdVal));
                }
                else
                {
                    return new OnDemandUserFields();
                }
            }
            else
            {
                return userFieldsList[0];
            }
        }

        public List<OnDemandUserFields> Select(List<decimal> orderIds, User user, bool showError = true)
        {
            ValidationUtility.ValidateArgumentNonNull(orderIds, nameof(orderIds));

            // An empty input returns at once without a database call.
            if (orderIds.Count == 0)
            {
                return new List<OnDemandUserFields>();
            }

            // Duplicates are removed, so {5, 5, 7} becomes {5, 7} and each id is checked and sent
            // only once.
            orderIds = orderIds.Distinct().ToList();

            // With showError, every id goes through UserCanReadOrder. Without it, a user without
            // elevated privileges silently loses the ids they cannot read, while an elevated user
            // keeps them all.
            if (showError)
            {
                orderIds.ForEach(orderIdVal => UserAccessChecks.UserCanReadOrder(orderIdVal, user, true, false));
            }
            else if (!user.HasElevatedPrivileges)
            {
                orderIds = orderIds.Where(o => user.OnDemandOrderIsAllowed(o).canRead).ToList();
            }

            // After filtering, the list may be empty; it is still sent as a table-valued parameter
            // with a single ID column.
            DataTable onDemandDetailsTbl = DataTableUtility.ListToDataTable(orderIds, "ID");
            List<Parameter> parameters = new List<Parameter>() { new Parameter("OrderIDs", SqlDbType.Structured, onDemandDetailsTbl) };
            List<OnDemandUserFields> userFieldsList = new List<OnDemandUserFields>();
            // Only the first result table is read, and it is disposed once its rows are mapped.
            using (DataTable dtUserFields = _syradex.FetchSP(SP_SELECT_USER_FIELDS, parameters).Tables[0])
            {
                foreach (DataRow r in dtUserFields.Rows)
                {
                    userFieldsList.Add(FromDbRow(r));
                }
            }
            return userFieldsList;
        }

        /// <summary>
        /// Unlike the other methods, this one makes no ValidationUtility call on the order id; the
        /// access check is its only check before the database call.
        /// </summary>
        public void Update(OnDemandUserFields userFields, User user, bool skipRowVersionCheck = false)
        {
            UserAccessChecks.UserCanUpdateOrder(userFields.orderId, user, false);
            // These output flags are filled in by the procedure and read only after FetchSP
            // returns.
            SqlParameter RecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter RecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);

            // With skipRowVersionCheck true, null is sent in place of the caller's row version.
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, userFields.orderId),
                SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(),50),
                SqlParameterHelper.createSqlParameter("UserData0", SqlDbType.VarChar, userFields.userData0, 65),
                SqlParameterHelper.createSqlParameter("UserData1", SqlDbType.VarChar, userFields.userData1, 65),
                SqlParameterHelper.createSqlParameter("UserData2", SqlDbType.VarChar, userFields.userData2, 65),
                SqlParameterHelper.createSqlParameter("UserData3", SqlDbType.VarChar, userFields.userData3, 65),
                SqlParameterHelper.createSqlParameter("UserData4", SqlDbType.VarChar, userFields.userData4, 65),
                SqlParameterHelper.createSqlParameter("UserData5", SqlDbType.VarChar, userFields.userData5, 65),
                SqlParameterHelper.createSqlParameter("UserData6", SqlDbType.VarChar, userFields.userData6, 65),
                SqlParameterHelper.createSqlParameter("UserData7", SqlDbType.VarChar, userFields.userData7, 65),
                SqlParameterHelper.createSqlParameter("UserData8", SqlDbType.VarChar, userFields.userData8, 65),
                SqlParameterHelper.createSqlParameter("UserData9", SqlDbType.VarChar, userFields.userData9, 65),
                SqlParameterHelper.createSqlParameter("UserData10", SqlDbType.VarChar, userFields.userData10, 65),
                SqlParameterHelper.createSqlParameter("UserData11", SqlDbType.VarChar, userFields.userData11, 65),
                SqlParameterHelper.createSqlParameter("UserData12", SqlDbType.VarChar, userFields.userData12, 65),
                SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : userFields.rowVersion),
                RecordExists,
                RecordInSync,
            };
            _syradex.FetchSP(SP_UPDATE_USER_FIELDS, parameters);
            // Existence is checked before sync, so a missing record gives the not-found message
            // rather than the out-of-sync one.
            SqlParameterHelper.ValidateSpResult(RecordExists, string.Format(OnDemandService.ORDER_USER_DATA_NOT_FOUND_FMT, userFields.orderId));
            SqlParameterHelper.ValidateDataSync(RecordInSync, string.Format(OnDemandService.ORDER_USER_DATA_OUT_OF_SYNC_FMT, userFields.orderId));
        }
    }
}
