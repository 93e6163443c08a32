/*
 * Creates, reads, edits and deletes parcel assignment items through stored procedures on the
 * injected db utility. Every read goes through Get(List<int>), which removes duplicate IDs, checks
 * read permission and maps each returned row through FromDbRow. GetItemsForParcelAssignment and
 * the single-ID Get first gather IDs and then call it. Remove has the same shape: the single-ID
 * form wraps the list form and turns a zero count into EntityDoesNotExistException. Create and
 * Edit share GetParameters for the column values, and Edit also sends the ID and row version and
 * then checks two output flags so that a missing or concurrently changed record raises an error.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    /*
     * Purpose: The ParcelAssignmentItemService class implements all parcel assignment item operations supported by the middle-tier API
     * 
     * Notes: Stored procedure startup parameters can be set in the SQLParameterHelper class, then added to the collections being passed in.
     *        Certain stored procedures take table valued parameters - see ListToDataTable() for conversions from lists.
     */

    public class ParcelAssignmentItemService : IParcelAssignmentItemService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelAssignmentItemService));

        /// <summary>
        /// Used by every method and assigned once by a constructor.
        /// </summary>
        private IdbUtility db;
        private const string SP_SELECT_IDS = "spWS_SelectAllParcelAssignmentItemIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectParcelAssignmentItemsByIds";
        private const string SP_SELECT_BY_ASSIGNMENT_ID = "spWS_SelectItemsForParcelAssignment";
        private const string SP_INSERT = "spWS_InsertParcelAssignmentItem";
        private const string SP_UPDATE = "spWS_UpdateParcelAssignmentItem";
        private const string SP_DELETE = "spWS_DeleteParcelAssignmentItemsByIds";

        // Error messages
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No parcel assignment item with ID '{0}' was found";
        /// <summary>
        /// Both formats take the item ID. The first is used by Get, Remove and Edit; the second is
        /// used only by Edit.
        /// </summary>
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The parcel assignment item with ID '{0}' has been modified by another user";


        /// <summary>
        /// Builds a db utility from the configured connection string; the other constructor accepts
        /// any IdbUtility.
        /// </summary>
        public ParcelAssignmentItemService() :
            this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }

        public ParcelAssignmentItemService(IdbUtility db)
        {
            this.db = db;
        }

        public ParcelAssignmentItems GetItemsForParcelAssignment(int assignmentId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelAssignmentItemsForAssignment(assignmentId, user);

            // First select all the Ids that should be included in our final list
            var ids = new List<int>();

            var parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@ParcelAssignmentId", SqlDbType.Int, assignmentId));

            // This procedure supplies only PKIDs; the full rows are loaded by Get(ids), which
            // checks read access again for the gathered IDs after this assignment-level check. A
            // missing table leaves the list empty and gives an empty collection.
            var dt = db.FetchSP(SP_SELECT_BY_ASSIGNMENT_ID, parms).GetFirstTable();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ids.Add(dr.GetFromDB<int>("PKID").Value);
                }
            }

            return Get(ids, user);
        }

        public ParcelAssignmentItem Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadParcelAssignmentItem(id, user);

            // Reuses the list overload, which repeats the permission check. An ID with no row
            // gives an empty collection, which is turned into EntityDoesNotExistException here.
            ParcelAssignmentItems parcelAssignmentItems = Get(new List<int> { id }, user);
            if (parcelAssignmentItems.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return parcelAssignmentItems[0];
        }

        public ParcelAssignmentItems Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // A null list fails validation above; an empty list returns an empty collection
            // without a database call.
            if (ids.IsNullOrEmpty()) return new ParcelAssignmentItems();

            // Remove duplicates
            ids = ids.Distinct().ToList();

            // Permission is checked after duplicates are removed, so [3,3,7] is checked as [3,7].
            // The ID table's column is named "ID".
            UserAccessChecks.UserCanReadParcelAssignmentItems(ids, user);

            var parms = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable<int>(ids, "ID");
            parms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, parms).Tables[0];

            // Row mapping is shared with PopulateAssignmentItemsFromTable, so the collection
            // follows the order of the procedure's rows.
            return PopulateAssignmentItemsFromTable(dt);
        }

        public int Create(ParcelAssignmentItem item, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(item, "item");

            // The object is validated before permission is checked, so an invalid item is rejected
            // before access rules are consulted.
            ValidationUtility.ValidateObject(item);
            UserAccessChecks.UserCanCreateParcelAssignmentItem(item, user);

            var parms = GetParameters(item, user, true);
            // The procedure fills this output parameter with the new key, and it can only be read
            // after FetchSP returns.
            var idParm = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);
            parms.Add(idParm);

            db.FetchSP(SP_INSERT, parms);

            return (int)idParm.Value;
        }

        public void Edit(ParcelAssignmentItem item, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(item, "item");

            ValidationUtility.ValidateObject(item);
            UserAccessChecks.UserCanUpdateParcelAssignmentItem(item, user);

            var parms = GetParameters(item, user, false);
            parms.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, item.id));
            // When skipRowVersionCheck is set, null is sent instead of the item's row version;
            // otherwise the version read by FromDbRow goes back to the procedure.
            parms.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, (skipRowVersionCheck ? null : item.rowVersion)));

            // These output bits report whether the record was found and whether its version
            // matched, and they are checked after the call.
            SqlParameter resultParm = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parms.Add(resultParm);
            SqlParameter dataSyncParm = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parms.Add(dataSyncParm);

            db.FetchSP(SP_UPDATE, parms);

            // Existence is checked before sync, so a missing record is reported with the
            // does-not-exist message.
            SqlParameterHelper.ValidateSpResult(resultParm, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, item.id));
            SqlParameterHelper.ValidateDataSync(dataSyncParm, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, item.id));
        }

        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteParcelAssignmentItem(id, user);

            // Delete permission is checked for this single ID here and again by the list overload.
            // Zero deleted rows means the item did not exist.
            int count = Remove(new List<int> { id }, user);
            if (count == 0) throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            else return count;
        }

        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // An empty list deletes nothing and returns 0 without a database call; a null list
            // fails validation above.
            if (ids.IsNullOrEmpty()) return 0;

            // Remove duplicates
            ids = ids.Distinct().ToList();

            // Delete permission covers the deduplicated IDs, so each ID is checked once.
            UserAccessChecks.UserCanDeleteParcelAssignmentItems(ids, user);

            var parms = new List<SqlParameter>();
            DataTable idTable = DataTableUtility.ListToDataTable<int>(ids, "ID");
            parms.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            SqlParameter rowCountParm = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parms.Add(rowCountParm);

            // The result comes from the @RowCount output, which is read after the call completes.
            db.FetchSP(SP_DELETE, parms).GetFirstTable();

            return (int) rowCountParm.Value;
        }

        /// <summary>
        /// Maps each row through FromDbRow in table order. A table with no rows yields an empty
        /// collection, but the table itself must not be null because its Rows are read directly.
        /// </summary>
        public ParcelAssignmentItems PopulateAssignmentItemsFromTable(DataTable dt)
        {
            ParcelAssignmentItems items = new ParcelAssignmentItems();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var item = FromDbRow(dr);
                    items.Add(item);
                }
            }
            return items;
        }

        private ParcelAssignmentItem FromDbRow(DataRow row)
        {
            var item = new ParcelAssignmentItem();

            // The four integer columns are unwrapped with .Value and must hold values. The audit
            // fields and row version are stored as returned, and that row version is what Edit
            // later sends back.
            item.id = row.GetFromDB<int>("PKID").Value;
            item.parcelAssignmentId = row.GetFromDB<int>("ParcelAssignmentId").Value;
            item.parcelItemId = row.GetFromDB<int>("ParcelItemId").Value;
            item.quantity = row.GetFromDB<int>("Quantity").Value;

            item.createdBy = row.GetFromDB("CreatedBy");
            item.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            item.updatedBy = row.GetFromDB("UpdatedBy");
            item.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            item.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return item;
        }

        private List<SqlParameter> GetParameters(ParcelAssignmentItem parcelAssignmentItem, User user, bool isNew)
        {
            // Builds the column values shared by Create and Edit, and each caller appends its own
            // key, version or output parameters afterwards.
            var parms = new List<SqlParameter>();

            parms.Add(SqlParameterHelper.createSqlParameter("@ParcelAssignmentId", SqlDbType.Int, parcelAssignmentItem.parcelAssignmentId));
            parms.Add(SqlParameterHelper.createSqlParameter("@ParcelItemId", SqlDbType.Int, parcelAssignmentItem.parcelItemId));
            parms.Add(SqlParameterHelper.createSqlParameter("@Quantity", SqlDbType.Int, parcelAssignmentItem.quantity));

            // @Requestor carries the user's created-by/updated-by string as VarChar with a length
            // of 50.
            parms.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parms;
        }
    }
}
