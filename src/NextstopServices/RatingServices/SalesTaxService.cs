/*
 * Computes sales tax for an order and keeps it as order lines priced from state tax rows.
 * UpdateSalesTax checks access and exemptions, can first drop or zero earlier tax lines through
 * RemoveSalesTax, then calls CalculateSalesTax. CalculateSalesTax picks an evaluation date, loads
 * the tax rows in force for the origin and destination states, and sets or adds one tax line per
 * row through SetOrderItemTax. A line counts as a tax line only when its item id matches an item
 * id on a state-pair tax row. Both stored procedure lookups go through the shared db field and
 * return null rather than an empty list when no rows come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using PerformanceMonitoring;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    /// <summary>
    /// Holds no state besides the database helper, so each call reads profile, customer and order
    /// type data again.
    /// </summary>
    public class SalesTaxService : ISalesTaxService
    {
        /// <summary>
        /// Set once by a constructor and used by GetSalesTax and GetSalesTaxByState for their
        /// stored procedure calls.
        /// </summary>
        IdbUtility db;

        const string SP_GET_GET_SALES_TAX = "spWS_GetSalesTax";
        const string SP_GET_GET_SALES_TAX_BY_STATE = "spWS_GetSalesTaxByState";

        public SalesTaxService()
        {
            // Builds its own database helper from the business-logic connection string.
            db = new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
        }

        public SalesTaxService(IdbUtility DbUtility)
        {
            // The supplied helper is used as given for every stored procedure call.
            db = DbUtility;
        }

        /// <summary>
        /// This will calculate and update the sales tax of a given order.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public decimal UpdateSalesTax(OrderBase order, User user, bool clearOut, bool removeItems = true)
        {
            // The access check runs before any lookup. False is passed as the recurring flag here,
            // while CalculateSalesTax passes whether the order is a RecurringOrder.
            UserAccessChecks.UserCanUpdateOrder(order.id, user, false);

            ProfileService profileService = new ProfileService();
            CustomerService customerService = new CustomerService();
            OrderTypeService orderTypeService = new OrderTypeService();

            decimal salesTax = 0.00m;

            var globalProfile = profileService.GetGlobalProfile(true);
            var customer = customerService.GetCustomer(order.custId, user.ElevatePrivilege());
            var orderType = orderTypeService.Get(order.orderType, user);

            // Tax is only touched when the global switch is on and neither the customer nor the
            // order type is exempt. Otherwise 0 is returned and the items are left as they are.
            if (globalProfile.isSalesTaxEnabled && !customer.taxExempt && !orderType.isTaxExempt && order != null)
            {
                // Clears tax lines for the state pair first, so lines whose rows are no longer in
                // force at the evaluation date do not linger. With clearOut the zeroed lines stay
                // and are repriced below.
                if (removeItems)
                    RemoveSalesTax(order.items, user, clearOut, order.origin.state, order.destination.state);
                // The returned list is not stored, so the result relies on CalculateSalesTax
                // updating order.items in place and adding new lines to that same list instance.
                CalculateSalesTax(order, order.items, user);

                if (order.items != null && order.items.Count > 0)
                {
                    // The total sums the prices of lines whose item id belongs to any tax row for
                    // the pair, dated or not. For example, lines of 10.18 and 2.00 give 12.18.
                    var taxItemIds = GetSalesTaxByState(order.origin.state, order.destination.state)?.Where(s => s.itemId != null).Select(s => s.itemId).ToList();
                    foreach (var i in order.items)
                    {
                        if (taxItemIds != null && taxItemIds.Contains(i.itemId))
                            salesTax += (i.price ?? 0.00m);
                    }
                }
            }

            return salesTax;
        }
        /// <summary>
        /// This will Calculate the OrderItems sales tax, and return the updated list.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public OrderItems CalculateSalesTax(OrderBase order, OrderItems orderItems, User user, OrderType orderType = null)
        {
            UserAccessChecks.UserCanUpdateOrder(order.id, user, order is RecurringOrder);

            var watch = PerformanceMonitorUtility.StartWatch();

            OrderTypeService orderTypeService = new OrderTypeService();
            CustomerService customerService = new CustomerService();
            ProfileService profileService = new ProfileService();
            ITaxableItemService taxableItemService = new TaxableItemService();

            var customer = customerService.GetCustomer(order.custId, user.ElevatePrivilege());
            var globalProfile = profileService.GetGlobalProfile(true);
            DateTime? taxableDate = null;
            var orderId = order.id;

            orderType = orderType ?? orderTypeService.Get(order.orderType, user);

            if (globalProfile.isSalesTaxEnabled && !customer.taxExempt && !orderType.isTaxExempt && order != null)
            {
                // Chooses which order time the tax rows must be in force at. Any setting other
                // than the three tested falls back to dueTimeTo.
                if (globalProfile.salesTaxEvaluationDate == Enums.OrderEnums.SALES_TAX_EVAL_DATE.READY_TIME_FROM)
                    taxableDate = order.readyTimeFrom;
                else if (globalProfile.salesTaxEvaluationDate == Enums.OrderEnums.SALES_TAX_EVAL_DATE.READY_TIME_TO)
                    taxableDate = order.readyTimeTo;
                else if (globalProfile.salesTaxEvaluationDate == Enums.OrderEnums.SALES_TAX_EVAL_DATE.DUE_TIME_FROM)
                    taxableDate = order.dueTimeFrom;
                else
                    taxableDate = order.dueTimeTo;

                // A line adds to the taxable base only when its item id appears in this catalogue
                // of taxable items.
                List<TaxableItem> taxableItems = taxableItemService.GetTaxableItems();

                // Rows in force for the state pair at taxableDate. When this is null or empty, the
                // items are returned unchanged.
                List<SalesTax> applyableSalesTax = GetSalesTax(order.origin.state, order.destination.state, taxableDate);
                if (applyableSalesTax != null && applyableSalesTax.Count > 0)
                {
                    // All rows for the pair regardless of date. Their item ids mark which lines
                    // are themselves tax lines, so existing tax is kept out of the base.
                    List<SalesTax> salesTaxByState = GetSalesTaxByState(order.origin.state, order.destination.state);
                    List<int> ids = salesTaxByState?.Where(s => s.itemId != null)?.Select(s =>(int)s.itemId)?.ToList();

                    TaxableItemService taxableItemSer = new TaxableItemService();
                    // Maps item id to description, so SetOrderItemTax can fill a blank description
                    // on tax lines.
                    var items = taxableItemSer.GetSimplifiedItemsByIds(ids, user)
                                .PropertiesToDictionary(x => x.id.Value, x => x.description);

                    foreach (SalesTax salesTax in applyableSalesTax)
                    {
                        #region look for the sales tax that already exists.

                        OrderItem foundOrderItem = null;
                        // Despite its name, taxableRate is an amount: the sum of taxable line
                        // prices, rebuilt for each tax row. For example, 100.00 + 23.45 gives
                        // 123.45.
                        decimal taxableRate = 0.0m;

                        // When either list is empty, the base stays 0 and no existing line is
                        // looked up. A new tax line priced 0.00 is then added even if a matching
                        // line exists.
                        if (orderItems != null && orderItems.Count > 0 && taxableItems != null && taxableItems.Count > 0)
                        {
                            foreach (var orderItem in orderItems)
                            {
                                var foundTaxableItem = taxableItems.Find(x => x.id == orderItem.itemId);
                                bool isTaxable = (foundTaxableItem != null);
                                // shouldBeSkipped excludes tax lines from the base. Null prices
                                // count as 0.
                                bool shouldBeSkipped = (ids != null && orderItem.itemId.HasValue && ids.Contains(orderItem.itemId.Value));
                                
                                if(isTaxable && !shouldBeSkipped)
                                    taxableRate += orderItem.price ?? 0.0m;
                            }

                            // Takes the first line already carrying this row's item id. Any later
                            // line with the same id is not touched.
                            foundOrderItem = orderItems.Find(x => x.itemId == salesTax.itemId);
                        }
                        #endregion

                        if (foundOrderItem != null)
                        {
                            SetOrderItemTax(foundOrderItem, salesTax, taxableRate, globalProfile.isItemCommentClassicModeEnabled, items, user);
                        }
                        else
                        {
                            var newOrderItem = new OrderItem();
                            // An id of -1 marks a line that is not yet stored. SaveOrderItems
                            // creates lines with ids of -1 and below and updates the rest.
                            newOrderItem.id = -1;
                            newOrderItem.orderId = orderId;
                            newOrderItem.createdBy = user.GetCreatedByUpdatedByString();

                            SetOrderItemTax(newOrderItem, salesTax, taxableRate, globalProfile.isItemCommentClassicModeEnabled, items, user);

                            if (orderItems == null)
                                orderItems = new OrderItems();
                            orderItems.Add(newOrderItem);
                        }
                    }
                }
            }

            // Timing is reported only on a normal return, because an exception skips this call.
            PerformanceMonitorUtility.EndWatchAndReport("CalculateSalesTax", watch);

            return orderItems;
        }

        /// <summary>
        /// Works on the list in place, acting on the first line for each state-pair tax row that
        /// has an item id. With clearOut the line's price is set to 0; otherwise the line is
        /// removed.
        /// </summary>
        public void RemoveSalesTax(List<OrderItem> orderItems, User user, bool clearOut, string state, string toState)
        {
            OnDemandService onDemandService = new OnDemandService();
            var salesTaxByState = GetSalesTaxByState(state, toState);
            if (salesTaxByState != null && salesTaxByState.Count > 0)
            {
                if (orderItems != null && orderItems.Count > 0)
                {
                    foreach (var salesTax in salesTaxByState)
                    {
                        // Removing a line does not disturb iteration, because the loop walks
                        // salesTaxByState, not orderItems.
                        OrderItem orderItem = orderItems.Find(x => x.itemId == salesTax.itemId);
                        if (orderItem != null && salesTax.itemId != null)
                        {

                            if (clearOut)
                                if (orderItem.rateExplanation != "(Manual User Override - Surcharge)")
                                    orderItem.price = 0;
                                else { }
                            else
                            {
                                orderItems.Remove(orderItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will retrieve the cross states.
        /// we do this to find the sales tax we need when an order is coming from one state and going to another state.
        /// Please note be careful when passing state and toState, we need to find them with the proper parameters
        /// </summary>
        /// <param name="state"></param>
        /// <param name="toState"></param>
        /// <returns></returns>
        public List<SalesTax> GetSalesTax(string state, string toState, DateTime? date)
        {
            // Stays null when the procedure returns no rows, so callers check for null as well as
            // Count.
            List<SalesTax> salesTaxList = null;

            // Both states are sent as two-character CHAR values. The date is passed as given,
            // including null.
            List<Parameter> parameters = new List<Parameter>()
                    {
                        new Parameter("@State", System.Data.SqlDbType.Char, state, 2),
                        new Parameter("@ToState", System.Data.SqlDbType.Char, toState, 2),
                        new Parameter("@Date", System.Data.SqlDbType.DateTime, date)
                    };

            using (var ds = db.FetchSP(SP_GET_GET_SALES_TAX, parameters))
            {
                // Only the first result table is read.
                if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                {
                    salesTaxList = new List<SalesTax>();
                    foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                    {
                        SalesTax salesTax = SalesTaxFromDb(row);
                        salesTaxList.Add(salesTax);
                    }
                }
            }

            return salesTaxList;
        }

        /// <summary>
        /// BeginDate, EndDate and PKID are cast directly and throw InvalidCastException on DBNull.
        /// ItemID, Priority and TaxRate map DBNull to null, and State and ToState become empty
        /// strings.
        /// </summary>
        private SalesTax SalesTaxFromDb(System.Data.DataRow row)
        {
            SalesTax ret = new SalesTax();
            ret.beginDate = (DateTime)row["BeginDate"];
            ret.endDate = (DateTime)row["EndDate"];
            ret.description = row["Description"].ToString();
            ret.id = (int)row["PKID"];
            ret.itemId = (row["ItemID"] is System.DBNull) ? (int?)null : (int?)row["ItemID"];
            ret.priority = (row["Priority"] is System.DBNull) ? (int?)null : (int?)row["Priority"];
            ret.fromState = row["State"].ToString();
            ret.toState = row["ToState"].ToString();
            ret.taxRate = (row["TaxRate"] is System.DBNull) ? (Decimal?)null : (decimal?)row["TaxRate"];
            return ret;
        }

        /// <summary>
        /// Persists lines by id: ids above -1 are updated and the rest are created through
        /// OnDemandService. A null or empty list does nothing.
        /// </summary>
        private void SaveOrderItems(List<OrderItem> orderItems, User user)
        {
            if (orderItems != null && orderItems.Count > 0)
            {
                OnDemandItemDb itemDb = new OnDemandItemDb();
                OnDemandService onDemandService = new OnDemandService();

                foreach (var orderItem in orderItems)
                {
                    if (orderItem.id > -1)
                        onDemandService.UpdateOnDemandItem(orderItem, user, false);
                    else
                        onDemandService.CreateOnDemandItem(orderItem, user);
                }
            }
        }

        /// <summary>
        /// Has the same shape as GetSalesTax but takes no date, so it returns every row for the
        /// pair whatever its dates. Returns null when there are none.
        /// </summary>
        private List<SalesTax> GetSalesTaxByState(string state, string toState)
        {
            List<SalesTax> salesTaxList = null;

            List<Parameter> parameters = new List<Parameter>()
                    {
                        new Parameter("@State1", System.Data.SqlDbType.Char, state, 2),
                        new Parameter("@State2", System.Data.SqlDbType.Char, toState, 2)
                    };

            using (var ds = db.FetchSP(SP_GET_GET_SALES_TAX_BY_STATE, parameters))
            {
                if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                {
                    salesTaxList = new List<SalesTax>();
                    foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                    {
                       SalesTax salesTax = SalesTaxFromDb(row);
                        salesTaxList.Add(salesTax);
                    }
                }
            }

            return salesTaxList;
        }

        private decimal SetOrderItemTax(OrderItem orderItem, SalesTax salesTax, decimal taxableRate, bool itemCommentClassicMode, Dictionary<int, string> items, User user)
        {
            decimal price = 0.00m;
            if (orderItem != null)
            {
                // Overwrites the item id and sets quantity to 1, so an existing tax line is
                // repriced as a single unit.
                orderItem.itemId = salesTax.itemId;
                orderItem.quantity = 1;

                // A null taxRate counts as 1 percent. For example, a rate of 8.25 on a base of
                // 123.45 gives 10.184625, which truncates rather than rounds to 10.18; a negative
                // amount truncates toward zero.
                price = salesTax.taxRate.GetValueOrDefault(1) * taxableRate / 100;
                //Truncate after 2 decimals.
                orderItem.price = Convert.ToDecimal(string.Format("{0:0.00}", Math.Truncate(price * 100) / 100));

                orderItem.rateExplanation = salesTax.description;
                orderItem.updatedBy = user.GetCreatedByUpdatedByString();
                // Classic mode copies the row description into the comment; otherwise the comment
                // is cleared.
                if (itemCommentClassicMode)
                    orderItem.comment = salesTax.description;
                else
                    orderItem.comment = string.Empty;

                // Fills the description only when it is blank, passing an empty string as the
                // fallback for ids missing from the map.
                if (orderItem.itemId != null && string.IsNullOrWhiteSpace(orderItem.itemDescription))
                    orderItem.itemDescription = items.GetValueIfExists((int)orderItem.itemId.Value, string.Empty);
            }

            // Returns the untruncated amount, while the line stores the truncated price.
            return price;
        }

    }
}
