/*
 * Reads, creates, edits and deletes recurring orders through stored procedures, and links them to
 * labels. Every read goes through the list overload of Get, which sends the distinct ids as one
 * table-valued parameter and maps each returned row with GetFromDbRow. Create and Edit build their
 * parameters with GetSqlParameters. Both overrides add the route and flight manifest id to what
 * the base order service produces. Each order method validates the user and checks the matching
 * access right before reaching the database; the label methods and DoesRecurringOrderExist take no
 * user and do no such check. Row counts, new ids and Edit's status flags come back through output
 * parameters, which are read after the call.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public class RecurringOrderService : OrderBaseService, IRecurringOrderService
    {
        /// <summary>
        /// Every database call in this class goes through this instance, which the constructors
        /// set.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllRecurringOrderIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectRecurringOrdersByIds";
        private const string SP_INSERT = "spWS_InsertRecurringOrder";
        private const string SP_UPDATE = "spWS_UpdateRecurringOrder";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteRecurringOrdersByIds";
        private const string SP_DOES_RECURRING_ORDER_EXIST = "spWS_DoesRecurringOrderExist";
        private const string SP_INSERT_LABEL_ORDER_RECURRING = "spWS_InsertLabelsForOrderRecurring";
        private const string SP_DELETE_ALL_LABELS_FOR_ORDER_RECURRING = "spWS_DeleteAllLabelsForOrderRecurring";
        private const string SP_DELETE_LABEL_FOR_ORDER_RECURRING = "spWS_DeleteLabelForOrderRecurring";
        private const string SP_GET_LABELS_FOR_ORDER_RECURRING = "spWS_SelectLabelsOrderRecurrings";

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No order recurring with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The order recurring with ID '{0}' has been modified by another user";
        private const string RECURRING_ORDER_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for recurring order not deleted correctly. Expected to delete {0} but deleted {1}.";

        /// <summary>
        /// Builds a dbUtility from the connection string that the business logic helper supplies.
        /// </summary>
        public RecurringOrderService() : 
            this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Takes any IdbUtility, so callers can supply their own database access.
        /// </summary>
        public RecurringOrderService(IdbUtility db) {
            this.db = db;
        }

        /// <summary>
        /// Makes two round trips. It first fetches every recurring order id, then loads the full
        /// rows through the list overload, which checks the user and read access again.
        /// </summary>
        public RecurringOrders Get(User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadRecurringOrders(user);

            List<decimal> ids = new List<decimal>();
            DataTable DTIds = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow row in DTIds.Rows) {
                ids.Add(row.GetFromDB<decimal>("ID").Value);
            }
            return Get(ids, user);
        }

        /// <summary>
        /// Wraps the id in a one-item list and reuses the list overload. An empty result becomes
        /// EntityDoesNotExistException, and otherwise the first row is returned.
        /// </summary>
        public RecurringOrder Get(decimal id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadRecurringOrders(user);

            RecurringOrders orderRecurrings = Get(new List<decimal> { id }, user);
            if (orderRecurrings.Count == 0) {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return orderRecurrings[0];
        }

        public RecurringOrders Get(List<decimal> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadRecurringOrders(user);

            // A null list has already been rejected above, so this handles an empty list by
            // returning an empty collection with no database call.
            if (ids.IsNullOrEmpty()) return new RecurringOrders();
            // Duplicates are dropped before the table parameter is built. For example, ids 5, 5, 7
            // become 5, 7. The order of the results follows the rows that the procedure returns,
            // not the input list.
            ids = ids.Distinct().ToList();

            RecurringOrders orderRecurrings = new RecurringOrders();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Turns the ids into a one-column "ID" table, which is passed as the structured
            // @IDList parameter.
            DataTable idsDataTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsDataTable));

            DataTable results = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in results.Rows) {
                orderRecurrings.Add(GetFromDbRow<RecurringOrder>(row));
            }

            return orderRecurrings;
        }

        public decimal Create(RecurringOrder orderRecurring, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderRecurring, nameof(orderRecurring));
            // The object is validated before the access check, so an invalid order fails even for
            // a user without create rights.
            ValidationUtility.ValidateObject(orderRecurring);
            UserAccessChecks.UserCanCreateRecurringOrders(user);

            List<SqlParameter> parameters = GetSqlParameters(orderRecurring, user);
            // The new id comes back in this decimal output parameter, with precision 19 and scale
            // 2.
            SqlParameter outID = SqlParameterHelper.CreateSqlParameter("@ID", SqlDbType.Decimal, 19, 2, ParameterDirection.Output);
            parameters.Add(outID);

            db.FetchSP(SP_INSERT, parameters);

            // Reads the output only after FetchSP has run, and converts it to decimal by parsing
            // its string form.
            return decimal.Parse(outID.Value.ToString());
        }

        public void Edit(RecurringOrder orderRecurring, User user, bool skipRowVersionCheck = false) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderRecurring, nameof(orderRecurring));
            UserAccessChecks.UserCanUpdateRecurringOrders(user);

            ValidationUtility.ValidateObject(orderRecurring);
            // A row version is required unless the caller opts out of the concurrency check. The
            // same flag is passed to the procedure below.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(orderRecurring.rowVersion, nameof(orderRecurring.rowVersion));

            List<SqlParameter> parameters = GetSqlParameters(orderRecurring, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Float, orderRecurring.id, (byte)19, (byte)2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, orderRecurring.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // These two output bits report whether the id matched a record and whether the row
            // version still matched.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);

            // Existence is checked before sync, so a missing record is reported with the not-found
            // message before any out-of-sync message.
            recordExists.ValidateSpResult(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, orderRecurring.id));
            recordInSync.ValidateDataSync(String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, orderRecurring.id));
        }

        /// <summary>
        /// Delegates to the list overload. A result of zero rows becomes
        /// EntityDoesNotExistException, and any other count is returned as is.
        /// </summary>
        public int Remove(decimal id, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteRecurringOrders(user);

            int rowsDeleted = Remove(new List<decimal> { id }, user);

            if (rowsDeleted == 0) {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            } else {
                return rowsDeleted;
            }
        }

        public int Remove(List<decimal> ids, User user) {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanDeleteRecurringOrders(user);

            // A null list was rejected above, so an empty list returns 0 without calling the
            // database.
            if (ids.IsNullOrEmpty()) return 0;
            ids = ids.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idsDataTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idsDataTable));
            SqlParameter rowsAffectedOutput = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowsAffectedOutput);

            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            // The count comes from the procedure's @RowCount output, which is cast straight to
            // int.
            return (int)rowsAffectedOutput.Value;
        }

        public bool DoesRecurringOrderExist(decimal? orderId) {
            // A missing id returns false without a query.
            if (!orderId.HasValue) return false;

            bool exists = false;

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("@OrderID", SqlDbType.Decimal, orderId));

            // Any result table at all counts as existing, whatever rows it holds. The DataSet is
            // disposed once it has been checked. This overload takes Parameter objects rather than
            // SqlParameter.
            using (DataSet ds = db.FetchSP(SP_DOES_RECURRING_ORDER_EXIST, parameters)) {
                if (ds.Tables.Count > 0) {
                    exists = true;
                }
            }

            return exists;
        }

        public List<Guid> GetLabelGuidsForOrderRecurring(int orderRecurringId) {
            ValidationUtility.ValidateArgumentNonNull(orderRecurringId, nameof(orderRecurringId));

            List<Guid> labelGuids = new List<Guid>();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The same label procedure serves both lookups. @SearchColumn tells it to filter by
            // recurring order id here, and by label id in GetOrderRecurringsIdsForLabel.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, OrderRecurringEnums.LABEL_SEARCH_COLUMN.ORDER_RECURRING_ID));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderRecurringID", SqlDbType.Int, orderRecurringId));

            DataTable labelOrderRecurringsDT = db.FetchSP(SP_GET_LABELS_FOR_ORDER_RECURRING, parameters).GetFirstTable();
            foreach (DataRow dr in labelOrderRecurringsDT.Rows)
                labelGuids.Add((Guid)dr["LabelGUID"]);

            return labelGuids;
        }

        public List<int> GetOrderRecurringsIdsForLabel(Guid labelId) {
            ValidationUtility.ValidateArgumentNonNull(labelId, nameof(labelId));

            List<int> orderRecurringIds = new List<int>();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // Selects the label-id search on the shared label procedure.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, OrderRecurringEnums.LABEL_SEARCH_COLUMN.LABEL_ID));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));

            DataTable labelOrderRecurringsDT = db.FetchSP(SP_GET_LABELS_FOR_ORDER_RECURRING, parameters).GetFirstTable();
            foreach (DataRow dr in labelOrderRecurringsDT.Rows)
                orderRecurringIds.Add((int)(decimal)dr["OrderID"]);

            return orderRecurringIds;
        }

        /// <summary>
        /// Adds one label link. It does no validation, and the returned table is ignored.
        /// </summary>
        public void InsertLabelForOrderRecurring(Guid labelId, int orderRecurringId) {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderRecurringID", SqlDbType.Int, orderRecurringId));

            db.FetchSP(SP_INSERT_LABEL_ORDER_RECURRING, parameters).GetFirstTable();
        }

        /// <summary>
        /// Exactly one row must be deleted. A count of 0 throws EntityDoesNotExistException, as
        /// does 2, giving for example "Expected to delete 1 but deleted 0".
        /// </summary>
        public int DeleteLabelForOrderRecurring(Guid labelId, int orderRecurringId) {
            ValidationUtility.ValidateArgumentNonNull(labelId, nameof(labelId));

            SqlParameter rowsDeletedOutputVar = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderRecurringID", SqlDbType.Int, orderRecurringId));
            parameters.Add(rowsDeletedOutputVar);

            db.FetchSP(SP_DELETE_LABEL_FOR_ORDER_RECURRING, parameters);

            int deleteResult = (int)rowsDeletedOutputVar.Value;
            if (deleteResult != 1) throw new EntityDoesNotExistException(String.Format(RECURRING_ORDER_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, deleteResult));

            return deleteResult;
        }

        /// <summary>
        /// Returns however many label links were removed. Zero is a valid result and raises no
        /// exception, unlike DeleteLabelForOrderRecurring.
        /// </summary>
        public int DeleteAllLabelsForOrderRecurring(int orderRecurringId) {
            SqlParameter rowsDeletedOutputVar = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderRecurringID", SqlDbType.Int, orderRecurringId));
            parameters.Add(rowsDeletedOutputVar);

            db.FetchSP(SP_DELETE_ALL_LABELS_FOR_ORDER_RECURRING, parameters);

            int deleteResult = (int)rowsDeletedOutputVar.Value;

            return deleteResult;
        }

        /// <summary>
        /// Lets the base class map the common order columns into a RecurringOrder, then adds the
        /// route and flight manifest id. `as T` yields null if T is not compatible with
        /// RecurringOrder.
        /// </summary>
        protected override T GetFromDbRow<T>(DataRow row) {
            RecurringOrder recurringOrder = base.GetFromDbRow<RecurringOrder>(row);

            recurringOrder.route = row.GetFromDB("Route");
            recurringOrder.flightManifestId = row.GetFromDB<decimal>("FlightManifestId");

            return recurringOrder as T;
        }

        /// <summary>
        /// Extends the base insert and update parameters with the two recurring-only fields. It is
        /// shared by Create and Edit.
        /// </summary>
        protected override List<SqlParameter> GetSqlParameters<T>(T order, User user) {
            RecurringOrder orderRecurring = order as RecurringOrder;

            List<SqlParameter> parameters = base.GetSqlParameters(orderRecurring, user);

            // Route is sent as varchar with size 50, and the flight manifest id as decimal with
            // precision 19 and scale 2.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Route", SqlDbType.VarChar, orderRecurring.route, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@FlightManifestId", SqlDbType.Decimal, orderRecurring.flightManifestId, (byte)19, (byte)2));

            return parameters;
        }
    }
}
