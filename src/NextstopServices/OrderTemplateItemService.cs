using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Reads and writes order template items through stored procedures. Concurrent edits are
    /// detected by row version, and every call requires a non-null user.
    /// </summary>
    public class OrderTemplateItemService : IOrderTemplateItemService
    {
        private IdbUtility db;

        private const string SP_INSERT_ORDER_TEMPLATE_ITEM = "spWS_InsertOrderTemplateItem";
        private const string SP_GET_ORDER_TEMPLATE_ITEM_IDS = "spWS_GetOrderTemplateItemIDs";
        private const string SP_GET_ORDER_TEMPLATE_ITEMS = "spWS_GetOrderTemplateItems";
        private const string SP_UPDATE_ORDER_TEMPLATE_ITEM = "spWS_UpdateOrderTemplateItem";
        private const string SP_DELETE_ORDER_TEMPLATE_ITEMS_BY_IDS = "spWS_DeleteOrderTemplateItemsByIds";
        public const string ITEM_ID_DOES_NOT_EXIST = "The item with id: {0} does not exist";
        private const string ENTITY_OUT_OF_SYNC_FMT = "The template item with ID '{0}' has been modified by another user";

        private static readonly ILog _log = LogManager.GetLogger(typeof(OrderTemplateItemService));

        /// <summary>
        /// Constructor
        /// </summary>
        public OrderTemplateItemService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Constructor for unit test injection
        /// </summary>
        /// <param name="db"></param>
        public OrderTemplateItemService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets the list of order template items for the given template
        /// </summary>
        /// <param name="templateId">id of the template to fetch items for</param>
        /// <param name="user">user fetching records</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>the list of order template items for the given template</returns>
        public OrderTemplateItems GetItemsForTemplate(int templateId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            List<int> itemIds = GetItemIdsForTemplate(templateId, user);

            OrderTemplateItems items = Get(itemIds, user);

            return items;
        }

        /// <summary>
        /// Gets the list of item ids for the given template
        /// </summary>
        /// <param name="templateId">id of the template to fetch item ids for</param>
        /// <param name="user">user fetching records</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>the list of item ids for the given template</returns>
        public List<int> GetItemIdsForTemplate(int templateId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            List<int> idList = new List<int>();

            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@TemplateID", SqlDbType.Int, templateId)
            };

            DataTable spResults = db.FetchSP(SP_GET_ORDER_TEMPLATE_ITEM_IDS, parameters).GetFirstTable();

            if (spResults.Rows.Count > 0)
            {
                foreach (DataRow row in spResults.Rows)
                {
                    // Value throws if the procedure ever returns a null PKID.
                    idList.Add(row.GetFromDB<int>("PKID").Value);
                }
            }

            return idList;
        }

        /// <summary>
        /// Gets the order template item with the given id
        /// </summary>
        /// <param name="id">id of the order template item to fetch</param>
        /// <param name="user">user fetching records</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="EntityDoesNotExistException"/>
        /// <returns>the order template item</returns>
        public OrderTemplateItem Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            OrderTemplateItems items = Get(new List<int> { id }, user);
            // Only one id is requested, so at most one row is expected. An empty result becomes
            // EntityDoesNotExistException.
            if (items.Count <= 0) throw new EntityDoesNotExistException(string.Format(ITEM_ID_DOES_NOT_EXIST, id));

            return items[0];
        }

        /// <summary>
        /// Gets the list of order template items with the given ids
        /// </summary>
        /// <param name="ids">the list of ids to fetch</param>
        /// <param name="user">user fetching records</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>the list of order template items</returns>
        public OrderTemplateItems Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // An empty list returns an empty result without a database call. Null was already
            // rejected above.
            if (ids.IsNullOrEmpty()) return new OrderTemplateItems();

            // distinct the list of ids
            ids = ids.Distinct().ToList();

            OrderTemplateItems orderTemplateItems = new OrderTemplateItems();

            List<SqlParameter> parameters = new List<global::System.Data.SqlClient.SqlParameter>();

            // The ids go to the procedure as a one-column table named "id". The procedure sets the
            // order of the result, not the order of the list, and missing ids are simply absent.
            DataTable idList = ids.ListToDataTable("id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

            DataSet dataset = db.FetchSP(SP_GET_ORDER_TEMPLATE_ITEMS, parameters);
            // A null dataset or an empty first table both yield an empty result instead of an
            // error.
            DataTable dataTable = dataset?.GetFirstTable();
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                orderTemplateItems.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => FromDbRow(row)));
            }

            return orderTemplateItems;
        }

        /// <summary>
        /// Creates the given order template item
        /// </summary>
        /// <param name="orderTemplateItem">order template item to create</param>
        /// <param name="user">user who created record</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ValidationException"/>
        /// <returns>the pkid of the newy created order template item</returns>
        public int Create(OrderTemplateItem orderTemplateItem, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderTemplateItem, nameof(orderTemplateItem));
            ValidationUtility.ValidateObject(orderTemplateItem);

            SqlParameter idParam = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> parameters = GetParameters(orderTemplateItem, user);
            parameters.Add(idParam);

            db.FetchSP(SP_INSERT_ORDER_TEMPLATE_ITEM, parameters);

            // The output parameter is filled only once the procedure has run, so it must be read
            // after FetchSP.
            return (int)idParam.Value;
        }

        /// <summary>
        /// Updates the given order template item
        /// </summary>
        /// <param name="orderTemplateItem">order template item to update</param>
        /// <param name="user">user who edited record</param>
        /// <param name="skipRowVersionCheck">whether to skip RowVersion check</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ValidationException"/>
        /// <exception cref="EntityDoesNotExistException"/>
        public void Edit(OrderTemplateItem orderTemplateItem, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderTemplateItem, nameof(orderTemplateItem));
            ValidationUtility.ValidateObject(orderTemplateItem);

            List<SqlParameter> parameters = GetParameters(orderTemplateItem, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, orderTemplateItem.id));
            // The skip flag only changes this value. A null row version is what the procedure
            // receives instead of the item's version.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : orderTemplateItem.rowVersion));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE_ORDER_TEMPLATE_ITEM, parameters);

            // Existence is checked before sync, so a missing row reports "does not exist" rather
            // than "modified by another user".
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ITEM_ID_DOES_NOT_EXIST, orderTemplateItem.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_FMT, orderTemplateItem.id));
        }

        /// <summary>
        /// Deletes all order template items for the given template.
        /// </summary>
        /// <param name="templateId">id of the template to delete</param>
        /// <param name="user">user deleting records</param>
        /// <exception cref="ArgumentNullException"/>
        public int DeleteAllForTemplate (int templateId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Deletion is by id. Only the items present when the ids were read are removed, and
            // the count reflects what the procedure reports.
            List<int> itemIds = GetItemIdsForTemplate(templateId, user);

            int deleteCount = Remove(itemIds, user);

            return deleteCount;
        }

        /// <summary>
        /// Removes the list of order template items with the given ids
        /// </summary>
        /// <param name="idList">the list of order template item ids to remove</param>
        /// <param name="user">user removing records</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>number of order template items deleted</returns>
        public int Remove(List<int> idList, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(idList, nameof(idList));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // An empty list returns 0 without calling the procedure. Duplicates are dropped so
            // each id is sent once.
            if (idList.IsNullOrEmpty()) return 0;

            // distinct the list of ids
            idList = idList.Distinct().ToList();

            List<SqlParameter> parameters = new List<global::System.Data.SqlClient.SqlParameter>();

            SqlParameter deletedCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(deletedCount);

            DataTable idTable = idList.ListToDataTable("id");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));

            db.FetchSP(SP_DELETE_ORDER_TEMPLATE_ITEMS_BY_IDS, parameters);

            // The count comes from the procedure's @RowCount output. It can be lower than the
            // number of ids sent if some no longer exist.
            return (int)deletedCount.Value;
        }

        /// <summary>
        /// Deletes the given Order Template Items and re-creates them for the given template
        /// </summary>
        /// <param name="incomingItems">the items to set for the template</param>
        /// <param name="templateId">id of the templte to update</param>
        /// <param name="user">user deleting/recreating records</param>
        /// <exception cref="ArgumentNullException"/>
        public void DelUpsertOrderTemplateItems(OrderTemplateItems incomingItems, int templateId, User user)
        {
            // GetItemsForTemplate also rejects a null user. Items are matched to existing rows by
            // id alone, so an incoming item whose id is not under this template is created as a
            // new row.
            OrderTemplateItems existingItems = GetItemsForTemplate(templateId, user);

            if (!incomingItems.IsNullOrEmpty())
            {
                // Every incoming item is forced onto this template before matching, overwriting
                // any template id it arrived with. This mutates the caller's objects.
                incomingItems.ForEach(x => x.templateId = templateId);

                // if there are any existing that match the incoming items (based on Item ID), update them
                if (!existingItems.IsNullOrEmpty())
                {
                    List<int> existingItemIds = existingItems.Select(x => x.id).ToList();

                    List<OrderTemplateItem> dupeItems = incomingItems.Where(x => existingItemIds.Contains(x.id)).ToList();
                    if (!dupeItems.IsNullOrEmpty())
                    {
                        dupeItems.ForEach(x =>
                        {
                            // Edit is called without skipping the row version check, so each
                            // matched item must carry the version it was read with.
                            ValidationUtility.ValidatePropertyNonNull(x.rowVersion, nameof(x.rowVersion));

                            // An out-of-sync or missing row throws here. Edits already made in
                            // this loop stay applied, and no creates or removes run.
                            Edit(x, user, false);

                            // remove from the incoming list and the existing list (leftovers will get removed)
                            incomingItems.Remove(incomingItems.Find(y => y.id == x.id));
                            // Whatever stays in existingItems after this loop is deleted below.
                            // Whatever stays in incomingItems is created as new. A null or empty
                            // incoming list therefore deletes every item of the template.
                            existingItems.Remove(existingItems.Find(y => y.id == x.id));
                        });
                    }
                }

                // If uploaded items don't match existing ones, create them
                if (!incomingItems.IsNullOrEmpty())
                {
                    // Create assigns a new id in the database and ignores the incoming id. The
                    // returned ids are discarded.
                    incomingItems.ForEach(x => Create(x, user));
                }
            }

            // if there were existing items that are no longer in the system, remove them
            if (!existingItems.IsNullOrEmpty()) Remove(existingItems.Select(x => x.id).ToList(), user);
        }

        /// <summary>
        /// Gets the order template item from the database values
        /// </summary>
        /// <param name="row">Database row to convert into order template item</param>
        /// <returns>Order template item</returns>
        private OrderTemplateItem FromDbRow(DataRow row)
        {
            OrderTemplateItem orderTemplateItem = new OrderTemplateItem();
            // The key, template, item and quantity columns must be non-null, since Value throws on
            // null.
            orderTemplateItem.id = row.GetFromDB<int>("PKID").Value;
            orderTemplateItem.templateId = row.GetFromDB<int>("TemplateID").Value;
            orderTemplateItem.itemId = row.GetFromDB<int>("ItemID").Value;
            orderTemplateItem.quantity = row.GetFromDB<int>("Quantity").Value;
            orderTemplateItem.createdBy = row.GetFromDB("CreatedBy");
            orderTemplateItem.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            orderTemplateItem.updatedBy = row.GetFromDB("UpdatedBy");
            orderTemplateItem.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            // A missing version is stored as null. Such an item cannot pass through
            // DelUpsertOrderTemplateItems as an update.
            orderTemplateItem.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return orderTemplateItem;
        }

        /// <summary>
        /// Gets the list of sql parameters based on the given order template item
        /// </summary>
        /// <param name="orderTemplateItem">order template item to get parameters for</param>
        /// <param name="user">user creating/editing records</param>
        /// <returns>List of SqlParameters</returns>
        private List<SqlParameter> GetParameters(OrderTemplateItem orderTemplateItem, User user)
        {
            // Only the shared fields are built here. Callers add @PKID, and Edit also adds
            // @RowVersion and its output flags.
            List<SqlParameter> parameters = new List<SqlParameter>();

            // order template item details
            parameters.Add(SqlParameterHelper.createSqlParameter("@TemplateID", SqlDbType.Int, orderTemplateItem.templateId));
            // The item's own id is deliberately not sent, since Create receives it back as output
            // and Edit adds it separately.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ItemID", SqlDbType.Int, orderTemplateItem.itemId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Quantity", SqlDbType.Int, orderTemplateItem.quantity));

            // record created/updated user
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
