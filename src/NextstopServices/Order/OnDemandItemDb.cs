using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using PerformanceMonitoring;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
   /// <summary>
   /// Data access for order items, covering standard pieces/weight items and accessorials.
   /// Non-elevated users pass permission checks before a stored procedure runs. Upserts and Delete
   /// also start a background rerate when the caller is a driver.
   /// </summary>
   internal class OnDemandItemDb : IOnDemandItem
   {
      private IdbUtility _syradex;

      #region Stored Procedures
      
      private const string SP_SELECT             = "spWS_RetrieveOrderItemsByPkidAndOrderId";
      private const string SP_SELECT_ALL_ON_ORDER= "spWS_RetrieveOrderItemsByOrderId";
      private const string SP_INSERT             = "spWS_InsertOrderItems";
      private const string SP_UPDATE             = "spWS_UpdateOrderItems";
      private const string SP_DELETE             = "spWS_DeleteOrderItem";
      private const string SP_UPSERT             = "spWS_UpsertOrderItem";
      private const string SP_DELETE_ALL_ON_ORDER = "spWS_DeleteOrderItemsByOrderId";
      private const string SP_DELETE_ORDER_ITEM = "spWS_DeleteOrderItemByItemId";
      private const string SP_GET_AVAILABLE_RATE_ITEMS = "spWS_GetAvailableRateItems";
      private const string SP_GET_MOBILE_ITEMS_ON_ORDERS = "spWS_GetMobileItemsOnOrders";

      #endregion

      /// <summary>
      /// Pieces and weight get an extra permission check and have their quantity converted before
      /// rating. They are also copied onto the order. Rerating passes only items above
      /// WEIGHT_ITEM_ID as accessorials.
      /// </summary>
      private const int PIECES_ITEM_ID = 3;
      private const int WEIGHT_ITEM_ID = 4;

      private static readonly ILog _log = log4net.LogManager.GetLogger(typeof(OnDemandItemDb));
      private static ILog Log
      {
         get
         {
            return _log;
         }
      }

      #region Error Message Formats
      public const string INDIVIDUAL_ITEM_UPSERT_ERR_FMT = "Error while upserting item {0}: {1}";
      public const string SOME_ITEMS_UPSERT_ERR_FMT      = "Some errors occurred during the accessorial upsert: {0}";
      public const string ALL_ITEMS_UPSERT_ERR_FMT       = "None of the accessorials were successfully persisted: {0}";
      public const string ITEMS_NOT_YET_PERSISTED_FMT    = "Unable to retrieve expected item '{0}' with quantity '{1}' within '{2}' millis";
      #endregion

      #region Default Constructor
      /// <summary>
      /// Builds its own database utility from the configured connection string; use the other
      /// constructor to inject one.
      /// </summary>
      public OnDemandItemDb()
      {
         _syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
      }
      #endregion

      #region Testing Constructor
      /// <summary>
      /// To support unit testing, use this constructor to pass in a mock/fake/test obect
      /// </summary>
      /// <param name="syradex">IdbUtility to test against</param>
      public OnDemandItemDb(IdbUtility syradex)
      {
         _syradex = syradex;
      }
      #endregion

      /// <summary>
      /// Deletes given order item
      /// </summary>
      /// <param name="orderId">ID of an order</param>
      /// <param name="pkid">PKID of an item</param>
      /// <param name="user">Calling user</param>
      /// <returns>Number of records affected by the delete</returns>
      public Int32 DeleteByItemId(decimal? orderId, Int32 pkid, User user)
      {
         // Unlike Delete, this uses the ItemID procedure and does no rerate afterwards.
         decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

         // Elevated users skip both the order-update check and the accessorial-edit check.
         if (!user.HasElevatedPrivileges)
         {
            UserAccessChecks.UserCanUpdateOrder(orderIdVal, user);
            UserAccessChecks.UserCanEditAccessorials(user);
         }

         // Create an output parameter to receive result of the "deletion"
         SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

         List<SqlParameter> parameters = new List<SqlParameter>
         {
            rowCountParam,
            SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderIdVal),
            SqlParameterHelper.createSqlParameter("@ItemID",  SqlDbType.Int, pkid)
         };
         
         _syradex.FetchSP(SP_DELETE_ORDER_ITEM, parameters);

         // The row count is checked before it is returned; the message names both the order id and
         // the item id.
         SqlParameterHelper.ValidateSpRowsResult(rowCountParam, string.Format(OnDemandService.ORDER_AND_ITEM_NOT_FOUND_FMT, orderIdVal, pkid));

         return (Int32)rowCountParam.Value;
      }

      /// <summary>
      /// Deletes given order item
      /// </summary>
      /// <param name="orderId">ID of an order</param>
      /// <param name="pkid">PKID of an item</param>
      /// <param name="user">Calling user</param>
      /// <param name="flags">RateOrderFlags to pass through when rerating</param>
      /// <returns>Number of records affected by the delete</returns>
      public Int32 Delete(User user, decimal? orderId, Int32 pkid, RateOrderFlags flags = null)
      {
         var stopWatch = PerformanceMonitorUtility.StartWatch();
         IOnDemandService onDemandSvc = new OnDemandService();
         var orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
         // The item is read before deleting because its itemId is needed for the permission check
         // and the rerate wait, and it cannot be read once gone.
         var item = onDemandSvc.RetrieveOnDemandItem(orderIdVal, pkid, user);

         if (!user.HasElevatedPrivileges)
         {
            AccessorialPermissions.ValidateDeleteAllowed(user, orderIdVal, pkid, item);
         }

         // Create an output parameter to receive result of the "deletion"
         SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

         List<SqlParameter> parameters = new List<SqlParameter>
         {
            rowCountParam,
            SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId),
            SqlParameterHelper.createSqlParameter("@ItemPKID",  SqlDbType.Int, pkid)
         };

         // Perform the delete
         _syradex.FetchSP(SP_DELETE, parameters);

         // Now make sure the operation was successful
         SqlParameterHelper.ValidateSpRowsResult(rowCountParam, string.Format(OnDemandService.ORDER_AND_ITEM_NOT_FOUND_FMT, orderId, pkid));

         // A null quantity makes the background rerate wait until the deleted item no longer
         // appears on the order.
         ReRateOrderForMobile(user, orderIdVal, item.itemId, null, flags);
         PerformanceMonitorUtility.EndWatchAndReport("Delete", stopWatch);

         return (Int32)rowCountParam.Value;
      }


      /// <summary>
      /// Deletes all items that belong to a given order id
      /// </summary>
      /// <param name="orderId">ID of an order</param>
      /// <param name="user">Calling user</param>
      /// <returns>Number of records affected by the delete</returns>
      public Int32 DeleteAllOnOrder(decimal? orderId, User user)
      {
         decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
         
         // These checks run even for elevated users, unlike the single-item deletes.
         UserAccessChecks.UserCanUpdateOrder(orderIdVal, user);
         UserAccessChecks.UserCanEditAccessorials(user);

         // Create an output parameter to receive result of the "deletion"
         SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

         List<SqlParameter> parameters = new List<SqlParameter>
         {
            rowCountParam,
            SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, orderIdVal)
         };

         // Perform the delete
         _syradex.FetchSP(SP_DELETE_ALL_ON_ORDER, parameters);

         // There is no row-count check here, so an order with no items returns 0 instead of
         // throwing.
         return (Int32)rowCountParam.Value;
      }


      /// <summary>
      /// Price and the rate adjustment fields are filled only for users who can view charges, and
      /// stay unset otherwise. RowVersion is kept so a later Update can send it back.
      /// </summary>
      private OrderItem FromDbRow(DataRow row, User user)
      {
         var item = new OrderItem
         {
            id           = (Int32)row["OrderItemID"],
            orderId      = (decimal)row["OrderID"],
            updatedBy    = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString(),
            updatedWhen  =  row["UpdatedWhen"] is DBNull? (DateTime?) null :(DateTime?)row["UpdatedWhen"],
            createdBy    = row["CreatedBy"] is DBNull ? null : row["CreatedBy"].ToString(),
            createdWhen  = row["CreatedWhen"] is DBNull? (DateTime?) null :(DateTime?)row["CreatedWhen"],
            itemId       = row["ItemID"] is DBNull? (Int32?) null :(Int32?)row["ItemID"],
            quantity     = row["Quantity"] is DBNull? (Int32?) null :(Int32?)row["Quantity"]
         };

         if (user.CanViewCharges())
         {
            item.price              = row["Price"] is DBNull? (decimal?)null :(decimal?)row["Price"];
            item.rateAdjustment     = row["RateAdjustment"] is DBNull ? (decimal?)null : (decimal?)row["RateAdjustment"];
            item.rateExplanation    = row["RateExplanation"] is DBNull ? null : row["RateExplanation"].ToString();
            item.rateAdjustmentIsPercent = row["RateAdjustmentIsPercent"] is DBNull ? (bool?)null : (bool?)row["RateAdjustmentIsPercent"];
         }

         item.comment            = row["Comment"] is DBNull ? null : row["Comment"].ToString();
         item.overrideDriverId   = row["OverrideDriverID"] is DBNull? (Int32?) null :(Int32?)row["OverrideDriverID"];
         item.itemDescription    = DBRowExtensions.GetFromDBIfExists<string>(row, "Description");
         item.rowVersion         = DBRowExtensions.GetFromDB<byte[]>(row, "RowVersion");

         return item;
      }

      /// <summary>
      /// Inserts a new order item into the database
      /// </summary>
      /// <param name="orderItem">Order item to insert</param>
      /// <param name="user">User performing insertion</param>
      /// <returns>Generated PkID of the new order item</returns>
      public Int32 Insert(OrderItem orderItem, User user)
      {
         // Elevated users bypass all three checks. The upsert check sees the requested item id and
         // quantity.
         if (!user.HasElevatedPrivileges)
         {
            AccessorialPermissions.ValidateUpsertAllowed(user, orderItem.itemId, orderItem.quantity);
            UserAccessChecks.UserCanUpdateOrder(orderItem.orderId, user);
            UserAccessChecks.UserCanAddAccessorials(user);
         }

         // An output parameter that will receive auto-generated ID
         SqlParameter pkidParam = SqlParameterHelper.createSqlParameter("OrderItemID", SqlDbType.Int, ParameterDirection.Output);

         List<SqlParameter> parameters = new List<SqlParameter>
         {
            pkidParam,
            SqlParameterHelper.createSqlParameter("CreatedBy",  SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
            SqlParameterHelper.createSqlParameter("OrderID",    SqlDbType.Decimal, orderItem.orderId),
            SqlParameterHelper.createSqlParameter("ItemID",     SqlDbType.Int, orderItem.itemId),
            SqlParameterHelper.createSqlParameter("Quantity",   SqlDbType.Int, orderItem.quantity),
            SqlParameterHelper.createSqlParameter("Price",      SqlDbType.SmallMoney, orderItem.price),
            SqlParameterHelper.createSqlParameter("Comment",    SqlDbType.VarChar, orderItem.comment, 500),
            SqlParameterHelper.createSqlParameter("OverrideDriverID",   SqlDbType.Int, orderItem.overrideDriverId),
            SqlParameterHelper.createSqlParameter("RateAdjustment",     SqlDbType.Decimal, orderItem.rateAdjustment),
            SqlParameterHelper.createSqlParameter("RateExplanation",    SqlDbType.VarChar, orderItem.rateExplanation, 500),
            SqlParameterHelper.createSqlParameter("RateAdjustmentIsPercent", SqlDbType.Bit, orderItem.rateAdjustmentIsPercent)
         };
         
         _syradex.FetchSP(SP_INSERT, parameters);

         // The output parameter holds the generated key only after FetchSP has run.
         return (Int32)pkidParam.Value;

      }


      /// <summary>
      /// Selects order item with given primary key from the database
      /// </summary>
      /// <param name="orderId">ID of an order</param>
      /// <param name="pkid">Primary key of the item</param>
      /// <param name="user">Calling user to verify permissions</param>
      /// <returns>Order item with given primary key, if it exists for given order</returns>
      public OrderItem Select(decimal? orderId, int pkid, User user)
      {
         decimal orderIdValue = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

         // Recurring is always false here, unlike SelectAllOnOrder.
         UserAccessChecks.UserCanReadOrder(orderIdValue, user, true, false);
         UserAccessChecks.UserCanViewAccessorials(user);

         // Set up standard select parameters
         List<Parameter> parameters = new List<Parameter>
         {
            new Parameter("pkid", SqlDbType.Int, pkid)
         };

         parameters.Add(new Parameter("orderId", SqlDbType.Decimal, orderIdValue));

         // Excecute command and obtain the data table
         using (DataTable table = _syradex.FetchSP(SP_SELECT, parameters).Tables[0])
         {
            // And now validate that we got the right thing back
            if (table.Rows.Count <= 0)
            {
               throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_AND_ITEM_NOT_FOUND_FMT, orderIdValue, pkid));
            }
            // Only the first row is mapped; any further matches are ignored.
            return FromDbRow(table.Rows[0], user);
         }
      }

      /// <summary>
      /// Selects all order items that belong to a given order ID
      /// </summary>
      /// <param name="orderId">ID of an order</param>
      /// <param name="user">Calling user to verify permissions</param>
      /// <param name="isRecurring">Flag indicating user is getting items for a recurring order</param>
      /// <returns>List of order items</returns>
      public OrderItems SelectAllOnOrder(decimal? orderId, User user, bool isRecurring = false)
      {
         ValidationUtility.ValidateArgumentNonNull(orderId, nameof(orderId));

         UserAccessChecks.UserCanReadOrder(orderId, user, true, isRecurring);

         var items = new OrderItems();
         using (var table = _syradex.FetchSP(SP_SELECT_ALL_ON_ORDER, new List<Parameter>
         {
            new Parameter("OrderID", SqlDbType.Decimal, orderId)
         }).Tables[0])
         {
            foreach (DataRow row in table.Rows)
            {
               items.Add(FromDbRow(row, user));
            }
         }

         // An order with no items returns an empty collection, not null.
         return items;
      }

      /// <summary>
      /// Retrieves the driver-accessible accessorials for a specific order
      /// </summary>
      /// <param name="orderId">ID of the order to retrieve accessorials for</param>
      /// <param name="driverId">ID of the driver for whom we are retrieving items</param>
      /// <param name="user">User making the request</param>
      /// <returns>Work order accessorials on the specified order</returns>
      public WorkOrderAccessorials RetrieveOrderAccessorialsAccessibleToDriver(decimal? orderId, int driverId, User user)
      {
         decimal orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
         var orderItemMap = RetrieveOrderAccessorialsAccessibleToDriver(new List<decimal> { orderIdVal }, driverId, user);

         // Orders with no driver-visible items are absent from the map, so an empty collection is
         // returned instead of null.
         return orderItemMap.GetValueIfExists(orderIdVal, new WorkOrderAccessorials());
      }

      /// <summary>
      /// Retrieves the driver-accessible accessorials for a specific order
      /// </summary>
      /// <param name="orderIds">IDs of orders to retrieve accessorials for</param>
      /// <param name="driverId">ID of the driver for whom we are retrieving items</param>
      /// <param name="user">User making the request</param>
      /// <returns>Work order accessorials on the specified order</returns>
      public IDictionary<decimal, WorkOrderAccessorials> RetrieveOrderAccessorialsAccessibleToDriver(List<decimal> orderIds, int driverId, User user)
      {
         ValidationUtility.ValidateArgumentNonNull(orderIds, nameof(orderIds));

         // An empty list returns before any permission check or database call.
         if (orderIds.Count == 0)
         {
            return new Dictionary<decimal, WorkOrderAccessorials>();
         }

         // Duplicates are removed so each order is checked once and the table parameter holds
         // unique IDs.
         orderIds = orderIds.Distinct().ToList();
         // Every order is checked before the single query runs.
         orderIds.ForEach(orderIdVal => 
            UserAccessChecks.UserCanReadOrder(orderIdVal, user, true, false));
         
         var returnVal = new Dictionary<decimal, WorkOrderAccessorials>();
         // A single-column table named ID is passed as a structured parameter, so one call covers
         // all orders.
         var orderIdTable = DataTableUtility.ListToDataTable(orderIds, "ID");

         var parameters = new List<Parameter>()
         {
            new Parameter("@OrderIds", SqlDbType.Structured, orderIdTable),
            new Parameter("@DriverId", SqlDbType.Int, driverId)
         };

         using (var dataset = _syradex.FetchSP(SP_GET_MOBILE_ITEMS_ON_ORDERS, parameters))
         {
            DataTable table = dataset?.GetFirstTable();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
               foreach (DataRow row in table.Rows)
               {
                  var orderItem = WorkOrderAccessorialFromDbRow(row);
                  // Rows that map to null, meaning a FORBIDDEN driver capability, are dropped. An
                  // order whose rows are all dropped gets no entry.
                  if (orderItem != null)
                  {
                     // Value throws if OrderId comes back null in this result.
                     var orderId = row.GetFromDB<decimal>("OrderId").Value;
                     if (!returnVal.ContainsKey(orderId))
                     {
                        returnVal.Add(orderId, new WorkOrderAccessorials());
                     }
                     returnVal[orderId].Add(orderItem);
                  }
               }
            }
         }

         return returnVal;
      }



      /// <summary>
      /// Updates an order item in the database
      /// </summary>
      /// <param name="orderItem">Item to update specific fields for</param>
      /// <param name="user">User performing the update</param>
      /// <param name="skipRowVersionCheck">True if we should skip row version checks</param>
      public void Update(OrderItem orderItem, User user, bool skipRowVersionCheck = false)
      {
         // Check permissions
         if (!user.HasElevatedPrivileges)
         {
            // Pieces and weight need their own permission in addition to the checks below.
            if (orderItem.itemId == PIECES_ITEM_ID || orderItem.itemId == WEIGHT_ITEM_ID)
            {
               AccessorialPermissions.ValidateEditPcsWt(user);
            }

            UserAccessChecks.UserCanUpdateOrder(orderItem.orderId, user);

            // Edit permission applies only to items that are not standard order items.
            if (IsAccessorial(orderItem))
               UserAccessChecks.UserCanEditAccessorials(user);

            AccessorialPermissions.ValidateUpsertAllowed(user, orderItem.itemId, orderItem.quantity);
         }

         SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
         SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);

         // With skipRowVersionCheck the row version is sent as null. Otherwise the version read
         // with the item is sent, and RecordInSync reports the outcome.
         _syradex.FetchSP(SP_UPDATE, new List<SqlParameter>
         {
            // Populate SPs passing in new values from the original
            SqlParameterHelper.createSqlParameter("OrderItemID",       SqlDbType.Int, orderItem.id),
            SqlParameterHelper.createSqlParameter("UpdatedBy",         SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50),
            SqlParameterHelper.createSqlParameter("OrderID",           SqlDbType.Decimal, orderItem.orderId),
            SqlParameterHelper.createSqlParameter("ItemID",            SqlDbType.Int, orderItem.itemId),
            SqlParameterHelper.createSqlParameter("Quantity",          SqlDbType.Int, orderItem.quantity),
            SqlParameterHelper.createSqlParameter("Price",             SqlDbType.SmallMoney, orderItem.price),
            SqlParameterHelper.createSqlParameter("Comment",           SqlDbType.VarChar, orderItem.comment, 500),
            SqlParameterHelper.createSqlParameter("OverrideDriverID",  SqlDbType.Int, orderItem.overrideDriverId),
            SqlParameterHelper.createSqlParameter("RateAdjustment",    SqlDbType.Decimal, orderItem.rateAdjustment),
            SqlParameterHelper.createSqlParameter("RateExplanation",   SqlDbType.VarChar, orderItem.rateExplanation, 500),
            SqlParameterHelper.createSqlParameter("RateAdjustmentIsPercent", SqlDbType.Bit, orderItem.rateAdjustmentIsPercent),
            SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : orderItem.rowVersion),
            recordExistsParam, recordInSyncParam
         });

         // Existence is checked before sync, so a missing item reports not-found instead of
         // out-of-sync.
         SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(OnDemandService.ORDER_ITEM_NOT_FOUND_FMT, orderItem.id));
         SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(OnDemandService.ORDER_ITEM_OUT_OF_SYNC_FMT, orderItem.id));
      }

      /// <summary>
      /// Inserts or updates a single on-demand item
      /// </summary>
      /// <param name="user">User performing the operation</param>
      /// <param name="item">On-Demand item to upsert</param>
      /// <param name="flags">RateOrderFlags to pass through when rerating</param>
      /// <param name="skipRowVersionCheck">True if we should skip row version checks</param>
      /// <returns>The ID of the item after upsert completes</returns>
      public Int32 Upsert(User user, OrderItem item, RateOrderFlags flags = null, bool skipRowVersionCheck = false)
      {
         var stopWatch = PerformanceMonitorUtility.StartWatch();

         if (!user.HasElevatedPrivileges)
         {
            UserAccessChecks.UserCanUpdateOrder(item.orderId, user);

            // New items (id 0) need add permission and existing ones need edit permission.
            // Non-accessorial items skip both.
            if (IsAccessorial(item))
            {
               if (item.id == 0)
                  UserAccessChecks.UserCanAddAccessorials(user);
               else
                  UserAccessChecks.UserCanEditAccessorials(user);
            }
         }

         // Variables needed later
         int result = -1;

         // Core operations
         if (item != null && item.orderId > 0)
         {
            IOnDemandService onDemandSvc = new OnDemandService();
            var order = onDemandSvc.RetrieveOnDemandOrder(item.orderId, user, false);
            // Rating comes before the write because it rewrites quantity for pieces and weight and
            // sets price. Insert or Update then persists both.
            RateMobileItem(user, order, item);

            // The generated key is copied back so result and the rerate below see the new id.
            if (item.isNew)
               item.id = Insert(item, user);
            else
               Update(item, user, skipRowVersionCheck);

            // This runs after the item is saved. For pieces or weight it copies the quantity onto
            // the order and saves the order.
            UpdateOrderPiecesWeight(user, order, item);

            result = item.id;

            // Explicitly re-rate driver pay since we don't get any of its benefits
            // from rerating the order in the following SPROC sequence
            ReRateOrderForMobile(user, order.id, item.itemId, item.quantity, flags);
         }

         PerformanceMonitorUtility.EndWatchAndReport("Upsert", stopWatch);

         // Returns -1 when item is null or its orderId is not positive; nothing is written in that
         // case.
         return result;
      }

      /// <summary>
      /// Re-rate an existing order when driver performs updates.  Consolidates logic
      /// that used to exist in Mobile.StopDetailsUpdatesController and GpsOrderUpdatesController.
      /// </summary>
      /// <param name="user">The user performing the re-rate operation</param>
      /// <param name="orderId">The order to perform the re-rate operation upon</param>
      /// <param name="itemId">
      /// The item to validate exists on the order before re-rate executes,
      /// this is used as a read-retry, expecting that we will say updates and
      /// then execute read operations immediately afterward.
      /// </param>
      /// <param name="quantity">As in previous param, this could be 'itemId' or 'pcsWtQty'</param>
      /// <param name="flags">RateOrderFlags to pass through when rerating</param>
      private static void ReRateOrderForMobile(User user, decimal? orderId, int? itemId, int? quantity, RateOrderFlags flags = null)
      {
         // Validated on the calling thread, so a null order id fails the request itself rather
         // than the background task.
         ValidationUtility.ValidateArgumentNonNull(orderId, nameof(orderId));

         // Only drivers trigger this; for any other user the method does nothing.
         if (user.IsDriver)
         {
            // The task is not awaited, so the caller returns before rerating finishes. The
            // exception rethrown below stays on the task after being logged.
            Task.Run(() =>
            {
               try
               {
                  // itemId must be non-null even for deletes; only quantity may be null.
                  ValidationUtility.ValidatePropertyNonNull(itemId, nameof(itemId));
                  ValidationUtility.ValidatePropertyNonNull(orderId, nameof(orderId));

                  // This runs on an asynchronous thread, so use new service instances
                  IRateOrderService rateSvc = new RateOrderService();
                  IOnDemandService onDemandOrderSvc = new OnDemandService();
                  IDriverPayService driverPaySvc = new DriverPayService();

                  OnDemandOrder order = onDemandOrderSvc.RetrieveOnDemandOrder(orderId, user, false);

                  // HACK: Before rerating, make sure our '{P,W,B}' or '{I, Q}' item updates have been persisted,
                  //       implemented by querying items from database until we see the items have been updated
                  order.items = GetValidatedItems(user, orderId, itemId, quantity, onDemandOrderSvc);

                  // Default flags recalculate the base rate only when pieces or weight changed,
                  // and never rate distance or apply distance overrides.
                  if (flags == null)
                  {
                     flags = new RateOrderFlags
                     {
                        recalculateBase        = itemId == PIECES_ITEM_ID || itemId == WEIGHT_ITEM_ID,
                        rateDistance           = false,
                        applyDistanceOverrides = false
                     };
                  }

                  // This also changes caller-supplied flags, because the object is modified in
                  // place rather than copied.
                  flags.updateTimeWindows = false;

                  // Items with ids up to WEIGHT_ITEM_ID, and items whose itemId is null, are left
                  // out of the accessorial list.
                  var items = order?.items?.FindAll(i => i.itemId > WEIGHT_ITEM_ID);

                  // Rating uses the items re-read above, not the ones on the order as first
                  // loaded.
                  RateReturnValue rateReturnValue = rateSvc.GetRateForOrder
                     (order,
                      user,
                      AccessorialItemSimplifiedList.Convert(items),
                      false,
                      flags);

                  // Now update the order
                  onDemandOrderSvc.UpdateOnDemandOrder(order, user.ElevatePrivilege(), rerate: false);

                  // And finally, persist the drivers and driver pays from rating
                  driverPaySvc.PersistOrderDriversItemPays(rateReturnValue.currentDriverPaysForOrder, rateReturnValue.historicalDriverPaysForOrder, user);

               }
               catch (Exception e)
               {
                  Log.Error("An error occured while rerating or persisting the order", e);
                  throw;
               }
            });
         }
      }

      /// <summary>
      /// Query items from database until we see the items have been updated
      /// </summary>
      /// <param name="user">User performing the re-rate operation</param>
      /// <param name="orderId">Order Id</param>
      /// <param name="itemId">Item Id</param>
      /// <param name="quantity">quantity</param>
      /// <param name="orderSvc">On Demand Service instance</param>
      /// <returns>Order items</returns>
      private static OrderItems GetValidatedItems(User user, decimal? orderId, int? itemId, int? quantity, IOnDemandService orderSvc)
      {
         // Waits for the write to become visible before rerating. With a quantity, it waits until
         // the item shows that quantity. With no quantity, which is the delete case, it waits
         // until the item is gone.
         const int THREAD_START_INIT_SLEEP = 1000;
         const int THRESHOLD_MILLIS        = 60000;
         OrderItems items                  = orderSvc.RetrieveOnDemandItems(orderId, user, false);
         bool quantitiesFound;

         // Retries sleep 2, 4, 8, 16, 32 and then 64 seconds, about 126 seconds in all. The loop
         // ends once the value passes 60000.
         int sleepTimeMillis = THREAD_START_INIT_SLEEP;
         do
         {
            // Only the first item with a matching itemId is compared.
            OrderItem item = items?.FirstOrDefault(i => i.itemId == itemId);

            if (!quantity.HasValue)
               quantitiesFound = item == null;
            else
               quantitiesFound = item != null && item.quantity == quantity;

            if (!quantitiesFound)
            {
               // The value doubles before sleeping, so the first wait is 2000 ms, not the 1000 ms
               // starting value.
               Thread.Sleep(sleepTimeMillis *= 2); // Exponential backoff
               items = orderSvc.RetrieveOnDemandItems(orderId, user, false);
            }
         } while (!quantitiesFound && sleepTimeMillis <= THRESHOLD_MILLIS);

         // The message reports the last sleep length, 64000 ms, not the total time waited.
         if (!quantitiesFound)
            throw new TimeoutException(
               string.Format(ITEMS_NOT_YET_PERSISTED_FMT, itemId, quantity, sleepTimeMillis));

         return items;
      }

      /// <summary>
      /// If a rate locked field is not set, rerate the item.
      /// </summary>
      /// <param name="user">User performing the re-rate operation</param>
      /// <param name="order">Order associated to the order item being rated</param>
      /// <param name="item">Order Item being rated</param>
      private static void RateMobileItem(User user, OnDemandOrder order, OrderItem item)
      {
         ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
         ValidationUtility.ValidateArgumentNonNull(item, nameof(item));
         ValidationUtility.ValidatePropertyNonNull(item.itemId, nameof(item.itemId));

         // Variables needed later
         IRatingService rateSvc = new RatingService();
         var itemId             = item.itemId.Value;

         // Core operations
         if (itemId == PIECES_ITEM_ID || itemId == WEIGHT_ITEM_ID)
         {
            // Since we are only retrieving one item on mobile, we need to convert OrderItem.quantity to the correct weight or pieces value
            // otherwise we will persist the wrong value into the database.
            var pcsWgtResult = StopAndOrderHelper.CalculatePiecesAndWeight(
                                               user,
                                               item.orderId,
                                               TopLevelEnums.TYPE_SELECTOR.ON_DEMAND,
                                               EnumUtility.GetByIndex<OrderEnums.STANDARD_ORDER_ITEM>(itemId).Value,
                                               (item.quantity ?? 0));

            // Item2 becomes the stored quantity; a null quantity was passed to the conversion as
            // 0.
            item.quantity = pcsWgtResult.Item2;
         }

         // Any non-empty rate-lock value leaves the price null instead of recalculating it.
         if (string.IsNullOrEmpty(order.GetRateLockedByOrDefault()))
         {
            var rate = rateSvc.CalculateItemRate(user, item.orderId, itemId, item.quantity);
            item.price = rate.rate;
         }
         else
         {
            item.price = null;
         }
      }

      private static void UpdateOrderPiecesWeight(User user, OnDemandOrder order, OrderItem item)
      {
         // Only pieces and weight items change the order; for other items the order is not saved.
         if (item != null && 
            (item.itemId == PIECES_ITEM_ID || item.itemId == WEIGHT_ITEM_ID))
         {
            if (item.itemId == PIECES_ITEM_ID)
               order.pieces = item.quantity;

            if (item.itemId == WEIGHT_ITEM_ID)
               order.weight = item.quantity;

            IOnDemandService onDemandSvc = new OnDemandService();
            // The third argument is bypassValidation; rerate is left at its default.
            onDemandSvc.UpdateOnDemandOrder(order, user, true);
         }
      }


      /// <summary>
      /// Retrieves all rate order items available
      /// </summary>
      /// <param name="orderTypeId">Load/Shipment</param>
      /// <param name="chartId">Chart ID for the Load or Shipment</param>
      /// <returns>List of rate order items</returns>
      public Accessorials RetrieveAvailableRateItems(int orderTypeId, int chartId)
      {
         Accessorials returnVal = new Accessorials();

         DataSet ds = _syradex.FetchSP(SP_GET_AVAILABLE_RATE_ITEMS, new List<SqlParameter>
         {
            SqlParameterHelper.createSqlParameter("OrderType", SqlDbType.Int, orderTypeId),
            SqlParameterHelper.createSqlParameter("ChartID",   SqlDbType.Int, chartId)
         });

         // A null dataset or an empty first table yields an empty collection.
         DataTable table = ds?.GetFirstTable();
         if (table != null && table.Rows != null && table.Rows.Count > 0)
         {
            foreach (DataRow row in table.Rows)
            {
               // XInternetItem must come back as a tinyint, because unboxing with (byte) throws on
               // any other type, DBNull included.
               Accessorial item = new Accessorial
               {
                  id          = (int)row["ID"],
                  description = row["Description"].ToString(),
                  unitOfMeasure = row["UOM"] is DBNull ? null : row["UOM"].ToString(),
                  userEntryType = EnumUtility.GetByIndex<AccessorialEnums.USER_ENTRY_TYPE>((Int32?)(byte)row["XInternetItem"], AccessorialEnums.USER_ENTRY_TYPE.NONE)
               };
               returnVal.Add(item);
            }
         }

         return returnVal;
      }


      /// <summary>
      /// Connverts a data row into a work order accessorial object
      /// </summary>
      /// <param name="row">Database row</param>
      /// <returns>Converted work order accessorial</returns>
      private static WorkOrderAccessorial WorkOrderAccessorialFromDbRow(DataRow row)
      {
         WorkOrderAccessorial returnVal = null;

         if (row != null)
         {
            // To return this row's information to user, user MUST have permission to see the accessoril or work order
            var driverCap = row["DriverCapability"].ToString().GetByName<DriverEnums.DRIVER_CAPABILITY>(true).Value;
            // A FORBIDDEN capability returns null so the caller leaves the row out.
            if (driverCap != DriverEnums.DRIVER_CAPABILITY.FORBIDDEN)
            {
               // XMobileItem must be a tinyint; the (byte) unboxing throws on DBNull or any other
               // type.
               var userEntryType = EnumUtility.GetByIndex<AccessorialEnums.USER_ENTRY_TYPE>((Int32?)(byte)row["XMobileItem"], AccessorialEnums.USER_ENTRY_TYPE.NONE);
               returnVal = new WorkOrderAccessorial(driverCap, userEntryType)
               {
                  id = (Int32)row["OrderItemId"],
                  itemId = row["ItemId"] is DBNull ? (Int32?)null : (Int32?)row["ItemId"],
                  description = row["Description"].ToString(),
                  unitOfMeasure = row["UOM"] is DBNull ? null :row["UOM"].ToString(),
                  qty = row["Quantity"] is DBNull ? (Int32?)null :(Int32?)row["Quantity"],
                  comment = row["Comment"] is DBNull ? null :row["Comment"].ToString(),
                  createdBy = row["CreatedBy"] is DBNull ? null :row["CreatedBy"].ToString()
               };
               return returnVal;
            }
         }
         
         return returnVal;
      }
      /// <summary>
      /// Items without an itemId are not accessorials. Any itemId that maps to a
      /// STANDARD_ORDER_ITEM index counts as a standard item.
      /// </summary>
      private static bool IsAccessorial(OrderItem orderItem)
      {
         return orderItem.itemId.HasValue && !EnumUtility.GetByIndex<OrderEnums.STANDARD_ORDER_ITEM>(orderItem.itemId.Value).HasValue;
      }
   }
}
