/*
 * Reads, inserts, updates and deletes active order records through stored procedures, with every
 * database call going through an IdbUtility. Reads and deletes pass the requested IDs as a
 * one-column table parameter, and reads map each returned row into an ActiveOrder. Inserts and
 * updates share one parameter list built from the entity and the requesting user, then append the
 * order ID; updates also append row-version data and read back two output flags. The single-ID Get
 * and Remove call their list versions and raise EntityDoesNotExistException when nothing comes
 * back.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public class ActiveOrderService : IActiveOrderService
    {
        /// <summary>
        /// Set once by a constructor and used by every stored-procedure call in this class.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Builds its own dbUtility from the connection string supplied by
        /// BusinessLogicHelperMethods.
        /// </summary>
        public ActiveOrderService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Stores the given database object as is; nothing here checks it for null.
        /// </summary>
        public ActiveOrderService(IdbUtility db)
        {
            this.db = db;
        }

        private const string SP_SELECT_BY_IDS = "spWS_SelectActiveOrdersByIds";
        private const string SP_INSERT = "spWS_InsertActiveOrder";
        private const string SP_UPDATE = "spWS_UpdateActiveOrder";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteActiveOrdersByIds";

        /// <summary>
        /// Both formats take the order ID as their only argument.
        /// </summary>
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No active order with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The active order with ID '{0}' has been modified by another user";

        /// <summary>
        /// Wraps the ID in a one-item list, so a lookup for ID 5 runs the same procedure as a batch
        /// lookup for [5].
        /// </summary>
        public ActiveOrder Get(decimal id, User user)
        {
            // Validate the parameters
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            ActiveOrders entities = Get(new List<decimal> { id }, user);

            if (entities.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            // If the procedure returns several rows for the ID, only the first is returned.
            return entities[0];
        }

        /// <summary>
        /// Returns one ActiveOrder per row of the procedure's first result table, in the order the
        /// procedure returns them.
        /// </summary>
        public ActiveOrders Get(List<decimal> ids, User user)
        {
            // Validate the parameters
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            ActiveOrders entities = new ActiveOrders();
            // ids has already been checked for null, so this only skips the database call for an
            // empty list and returns an empty collection.
            if (ids.IsNullOrEmpty()) return entities;

            // Configure the SQL parameters
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            // The IDs become a table with a single "ID" column, sent as the structured @IDList
            // parameter.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

            // Only the first result table is read.
            DataTable rows = db.FetchSP(SP_SELECT_BY_IDS, sqlParameters).GetFirstTable();

            foreach (DataRow row in rows.Rows)
            {
                entities.Add(FromDbRow(row));
            }

            return entities;
        }

        public decimal Create(ActiveOrder activeOrder, User user)
        {
            // Validate input
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(activeOrder, nameof(activeOrder));
            ValidationUtility.ValidateObject(activeOrder);

            // Configure the SQL parameters
            List<SqlParameter> sqlParameters = GetParameters(activeOrder, user);
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Decimal, activeOrder.orderId, 19, 2));

            db.FetchSP(SP_INSERT, sqlParameters);

            return activeOrder.orderId;
        }

        /// <summary>
        /// Sends the caller's rowVersion so the procedure can detect changes made since the record
        /// was read; skipRowVersionCheck lets the update go through without that comparison.
        /// </summary>
        public void Edit(ActiveOrder activeOrder, User user, bool skipRowVersionCheck = false)
        {
            // Validate input
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(activeOrder, nameof(activeOrder));
            ValidationUtility.ValidateObject(activeOrder);
            // A row version is required only when the comparison will actually happen.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(activeOrder.rowVersion, nameof(activeOrder.rowVersion));

            // Configure the SQL parameters
            List<SqlParameter> sqlParameters = GetParameters(activeOrder, user);

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Decimal, activeOrder.orderId, 19, 2));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, activeOrder.rowVersion));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // Output flags that the update procedure sets; they are read only after FetchSP
            // returns.
            SqlParameter RecordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            sqlParameters.Add(RecordExists);

            SqlParameter RecordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            sqlParameters.Add(RecordInSync);

            db.FetchSP(SP_UPDATE, sqlParameters);

            // Existence is checked before sync, so a missing record reports not-found rather than
            // out-of-sync.
            SqlParameterHelper.ValidateSpResult(RecordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, activeOrder.orderId));
            SqlParameterHelper.ValidateDataSync(RecordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, activeOrder.orderId));
        }

        /// <summary>
        /// Same delegation as the single-ID Get; deleting zero rows is treated as the record not
        /// existing.
        /// </summary>
        public int Remove(decimal id, User user)
        {
            // Validate the parameters
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            int rowCount = Remove(new List<decimal> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return rowCount;
        }

        public int Remove(List<decimal> ids, User user)
        {
            // Validate the parameters
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));

            // An empty list returns 0 without calling the database.
            if (ids.IsNullOrEmpty()) return 0;

            // Configure the SQL parameters
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParameters.Add(rowCount);

            // The returned table is discarded; the deleted-row count comes from the @RowCount
            // output parameter instead.
            db.FetchSP(SP_DELETE_BY_IDS, sqlParameters).GetFirstTable();

            // The procedure must assign @RowCount, since the value is cast straight to int.
            return (int)rowCount.Value;
        }

        /// <summary>
        /// OrderID, ReadyTimeFrom and XTODRetransmit are read with .Value, so a null in those
        /// columns makes this throw; the other typed columns stay nullable, and RowVersion falls
        /// back to null.
        /// </summary>
        private ActiveOrder FromDbRow(DataRow row)
        {
            ActiveOrder activeOrder = new ActiveOrder();

            activeOrder.orderId = row.GetFromDB<decimal>("OrderID").Value;
            activeOrder.readyTimeFrom = row.GetFromDB<DateTime>("ReadyTimeFrom").Value;
            // NextStop is stored as an enum description string and mapped back to the enum here;
            // GetParameters writes it the opposite way.
            activeOrder.nextStop = EnumUtility.GetByDescription<DispatchEnums.ORDER_STOP_TYPE>(row.GetFromDB("NextStop"));
            activeOrder.snppid = row.GetFromDB("SNPPID");
            activeOrder.lastSnppStatus = row.GetFromDB("LastSNPPStatus");
            activeOrder.pickupEta = row.GetFromDB<DateTime>("PickupETA");
            activeOrder.deliverEta = row.GetFromDB<DateTime>("DeliverETA");
            activeOrder.xtodRetransmit = row.GetFromDB<bool>("XTODRetransmit").Value;
            activeOrder.pickupSequence = row.GetFromDB<int>("PickupSequence");
            activeOrder.deliverySequence = row.GetFromDB<int>("DeliverySequence");
            activeOrder.batchId = row.GetFromDB("BatchID");
            activeOrder.maxDriverPkid = row.GetFromDB<int>("MaxDriverPKID");
            activeOrder.createdBy = row.GetFromDB("CreatedBy");
            activeOrder.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            activeOrder.updatedBy = row.GetFromDB("UpdatedBy");
            activeOrder.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            activeOrder.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return activeOrder;
        }

        private List<SqlParameter> GetParameters(ActiveOrder activeOrder, User user)
        {
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ReadyTimeFrom", SqlDbType.SmallDateTime, activeOrder.readyTimeFrom));
            // A null nextStop is sent as null, and a set one as its description in a one-character
            // field.
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@NextStop", SqlDbType.Char, activeOrder.nextStop?.GetDescription(), 1));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@SNPPID", SqlDbType.VarChar, activeOrder.snppid, 7000));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@LastSNPPStatus", SqlDbType.VarChar, activeOrder.lastSnppStatus, 300));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PickupETA", SqlDbType.DateTime, activeOrder.pickupEta));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DeliverETA", SqlDbType.DateTime, activeOrder.deliverEta));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@XTODRetransmit", SqlDbType.Bit, activeOrder.xtodRetransmit));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@PickupSequence", SqlDbType.Int, activeOrder.pickupSequence));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@DeliverySequence", SqlDbType.Int, activeOrder.deliverySequence));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@BatchID", SqlDbType.VarChar, activeOrder.batchId, 50));
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@MaxDriverPKID", SqlDbType.Int, activeOrder.maxDriverPkid));
            // The requesting user is recorded through a string derived from the User, not from the
            // entity's createdBy or updatedBy fields.
            sqlParameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return sqlParameters;
        }
    }
}
