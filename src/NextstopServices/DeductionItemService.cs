using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using static LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Provides methods for manipulating <see cref="DeductionItem"/>s.
    /// </summary>
    public class DeductionItemService : IDeductionItemService
    {
        private readonly IdbUtility db;
        /// <summary>
        /// Static, so one lock is shared by every instance in the process and inserts from all of
        /// them run one at a time. It does not reach other processes calling the same stored
        /// procedure.
        /// </summary>
        private static readonly object insertLockObject = new object();

        // Using Nextstop SPs and related methods
        private const string SP_INSERT_DEDUCTION_ITEM = "spWS_InsertDeductionItem";
        private const string SP_GET_DEDUCTION_ITEMS_BY_IDS = "spWS_RetrieveDeductionItemsByIds";
        private const string SP_GET_ALL_DEDUCTION_ITEMS = "spWS_RetrieveAllDeductionItems";
        private const string SP_UPDATE_DEDUCTION_ITEM = "spWS_UpdateDeductionItem";
        private const string SP_DELETE_DEDUCTION_ITEMS_BY_IDS = "spWS_DeleteDeductionItemsByIds";

        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No Deduction Item with ID '{0}' was found";
        public const string DEDUCTION_ITEM_OUT_OF_SYNC_FMT = "Deduction Item ID '{0}' has been modified by another user";

        /// <summary>
        /// Builds its own dbUtility from GetConnectionString. The other constructor lets callers
        /// supply any IdbUtility.
        /// </summary>
        public DeductionItemService() : this(new dbUtility(GetConnectionString())) { }

        public DeductionItemService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets all <see cref="DeductionItems"/>s.
        /// </summary>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public DeductionItems GetAllDeductionItems(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadDeductionItems(user);

            DeductionItems deductionItems = new DeductionItems();
            List<int> idList = new List<int>();

            using (DataSet dataSet = db.FetchSP(SP_GET_ALL_DEDUCTION_ITEMS))
            {
                // A null DataSet or a result with no table leaves the empty collection in place
                // instead of throwing.
                DataTable dataTable = dataSet?.GetFirstTable();
                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // The first column must hold a non-null int ID, or the cast throws
                        // InvalidCastException.
                        idList.Add((int)row.ItemArray[0]);
                    }
                    // A second round trip loads the full items and repeats the read permission
                    // check. Any ID the second procedure does not return is simply left out, so
                    // rows deleted between the two calls never appear.
                    deductionItems = GetDeductionItemsByIds(idList, user);
                }
            }

            // Never null. When nothing is found, the collection is empty.
            return deductionItems;
        }

        /// <summary>
        /// Gets an <see cref="DeductionItem"/> by its ID.
        /// </summary>
        /// <param name="id">The ID of the <see cref="DeductionItem"/>.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        /// <exception cref="EntityDoesNotExistException">If no Deduction Item is found with the given ID.</exception>
        public DeductionItem GetDeductionItemById(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadDeductionItems(user);

            // Reuses the batch lookup with a one-element list, e.g. {7}.
            DeductionItems deductionItems = GetDeductionItemsByIds(new List<int> { id }, user);
            // An unknown ID throws instead of returning null.
            if (deductionItems.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            // If the procedure returns more than one row, only the first is used.
            return deductionItems[0];
        }

        /// <summary>
        /// Gets <see cref="DeductionItem"/>s by their IDs. Deleted IDs are ignored.
        /// </summary>
        /// <param name="idList">The IDs of the <see cref="DeductionItem"/>.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public DeductionItems GetDeductionItemsByIds(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadDeductionItems(user);
            // A null list throws here. An empty list reaches the next line and returns without
            // touching the database.
            ValidationUtility.ValidateArgumentNonNull(idList, nameof(idList));

            if (idList.IsNullOrEmpty()) return new DeductionItems();
            // Duplicates are dropped before building the table parameter, e.g. {3, 3, 5} becomes
            // {3, 5}.
            idList = idList.Distinct().ToList();

            // One column named "id" is sent as a structured (table-valued) parameter. Its shape
            // has to match what the procedure expects.
            DataTable idListTable = DataTableUtility.ListToDataTable(idList, "id");
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeductionItemIDs", SqlDbType.Structured, idListTable));

            DeductionItems deductionItems = new DeductionItems();
            // Items come back in the order the procedure returns its rows, not the order of
            // idList.
            using (DataTable dataTable = db.FetchSP(SP_GET_DEDUCTION_ITEMS_BY_IDS, parameters).Tables[0])
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        DeductionItem item = FromDbRow(row);
                        deductionItems.Add(item);
                    }
                }
            }

            return deductionItems;
        }

        /// <summary>
        /// Inserts a <see cref="DeductionItem"/> and assigns its ID.
        /// </summary>
        /// <param name="deductionItem">The <see cref="DeductionItem"/> to insert.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public int InsertDeductionItem(DeductionItem deductionItem, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(deductionItem, nameof(deductionItem));
            UserAccessChecks.UserCanCreateDeductionItems(user);

            // An output parameter that receives the new ID once the procedure has run.
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@DeductionID", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = GetCommonParameters(deductionItem, user);
            parameters.Add(idParameter);

            // INSERT_DEDUCTION_ITEM SP has a bug where it will fail to increment the DeductionId if called from certain multi-threaded scenarios.
            // This is prevented by acquiring a lock around the SP call.
            lock (insertLockObject)
            {
                // The lock is held for the whole database call, so concurrent inserts wait on each
                // other for that long.
                db.FetchSP(SP_INSERT_DEDUCTION_ITEM, parameters);
            }
            // Read only after the call. If the procedure leaves it as DBNull, the cast throws
            // InvalidCastException.
            return (int)idParameter.Value;
        }

        /// <summary>
        /// Updates a <see cref="DeductionItem"/>.
        /// </summary>
        /// <param name="deductionItem">The <see cref="DeductionItem"/> to update.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        /// <param name="skipRowVersionCheck">Whether to skip the <see cref="DeductionItem.rowVersion"/> check.</param>
        /// <exception cref="ArgumentException">If one of the supplied arguments is invalid.</exception>
        /// <exception cref="EntityDoesNotExistException">If the <see cref="DeductionItem"/> does not exist in the database.</exception>
        /// <exception cref="EntityOutOfSyncException">If the <see cref="DeductionItem"/> is out of date.</exception>
        public void UpdateDeductionItem(DeductionItem deductionItem, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(deductionItem, nameof(deductionItem));
            UserAccessChecks.UserCanUpdateDeductionItems(user);

            List<SqlParameter> parameters = GetCommonParameters(deductionItem, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@id", SqlDbType.Int, deductionItem.id));
            // Sends null when skipRowVersionCheck is true. Otherwise it sends the rowVersion the
            // caller last read.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : deductionItem.rowVersion));
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);
            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParam);

            db.FetchSP(SP_UPDATE_DEDUCTION_ITEM, parameters);

            // Existence is checked before sync, so a missing row is reported as not found rather
            // than as out of sync.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, deductionItem.id));
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, String.Format(DEDUCTION_ITEM_OUT_OF_SYNC_FMT, deductionItem.id));
        }

        /// <summary>
        /// Deletes a <see cref="DeductionItem"/>.
        /// </summary>
        /// <param name="id">The ID of the <see cref="DeductionItem"/> to delete.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public int DeleteDeductionItem(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteDeductionItems(user);

            // The single delete goes through the batch path with a one-element list.
            int count = DeleteDeductionItemsByIds(new List<int> { id }, user);
            // Zero deleted rows means the ID was not there, and this is reported as an exception.
            if (count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return count;
        }


        /// <summary>
        /// Deletes <see cref="DeductionItem"/>s.
        /// </summary>
        /// <param name="idList">The IDs of the <see cref="DeductionItem"/>s to delete.</param>
        /// <param name="user">The <see cref="User"/> making the request.</param>
        public int DeleteDeductionItemsByIds(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteDeductionItems(user);
            ValidationUtility.ValidateArgumentNonNull(idList, nameof(idList));

            // An empty list returns 0 without calling the database.
            if (idList.IsNullOrEmpty()) return 0;
            // Each ID is sent once, e.g. {4, 4} is sent as {4}, so the count cannot exceed the
            // number of distinct IDs given.
            idList = idList.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountParam);
            DataTable idListTable = DataTableUtility.ListToDataTable(idList, "id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@DeductionItemIDs", SqlDbType.Structured, idListTable));

            db.FetchSP(SP_DELETE_DEDUCTION_ITEMS_BY_IDS, parameters);

            // The count the procedure reports. It can be lower than idList.Count when some IDs do
            // not exist.
            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Creates a <see cref="DeductionItem"/> from a row of a <see cref="DataTable"/>.
        /// </summary>
        private DeductionItem FromDbRow(DataRow row)
        {
            DeductionItem entity = new DeductionItem();

            // .Value throws if DeductionID is null, so every row must carry an ID.
            entity.id = row.GetFromDB<int>("DeductionID").Value;
            entity.description = row.GetFromDB("Description");
            // Left nullable. An item may have no GL account.
            entity.glAccountId = row.GetFromDB<int>("GLAccount_ID");
            // null is the fallback here, so an item can come back without a row version.
            entity.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return entity;
        }

        /// <summary>
        /// Gets parameters for inserting or updating a <see cref="DeductionItem"/>.
        /// </summary>
        private List<SqlParameter> GetCommonParameters(DeductionItem deductionItem, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // 50 is the length passed for Description.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, deductionItem.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@GLAccount_ID", SqlDbType.Int, deductionItem.glAccountId));
            return parameters;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(DeductionItemService));
    }
}
