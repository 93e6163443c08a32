using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using Customer = LordeVan.MiddleTier.DataAccess.Models.Customer;
using LordeVan.MiddleTier.NextstopServices.Catalog;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices {
    /// <summary>
    /// Contains service methods related to driver pay
    /// </summary>
    public class DriverPayService : IDriverPayService {

        private IdbUtility db;

        private static readonly ILog _log = LogManager.GetLogger(typeof(DriverPayService));

        // Stored Procedures
        private const string SP_UPDATE_POSTED_ROUTE_PAY = "spWS_UpdatePostedRoutePay";
        private const string SP_GET_ROUTE_PAY = "spWS_GetRoutePay";

        /// <summary>
        /// Constructor that sets the database
        /// </summary>
        /// <param name="dbUtility">IdbUtility</param>
        public DriverPayService(IdbUtility dbUtility) {
            db = dbUtility;
        }

        /// <summary>
        /// Constructor that generates a default database connection
        /// </summary>
        public DriverPayService() {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Retrieves the route pay generated from a select date and route ID
        /// </summary>
        /// <param name="postDate">Post Date to extract</param>
        /// <param name="routeId">Route ID</param>
        /// <returns>Route Pay</returns>
        public List<RoutePay> GetRoutePay(DateTime postDate, string routeId = null) {
            // Stays null, not an empty list, when the procedure returns no rows; callers must
            // check for null.
            List<RoutePay> routePayList = null;

            #region parameters
            List<Parameter> parmList = new List<Parameter>() { new Parameter("@PostDate", SqlDbType.DateTime, postDate) };

            // A null or empty route ID omits @RouteID entirely, so the procedure receives only
            // @PostDate.
            if (!String.IsNullOrEmpty(routeId))
                parmList.Add(new Parameter("@RouteID", SqlDbType.VarChar, routeId, 10));
            #endregion

            using(DataSet ds = db.FetchSP(SP_GET_ROUTE_PAY, parmList)) {
                // Assumes the procedure always returns at least one table.
                if(ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0) {
                    routePayList = new List<RoutePay>();

                    //loop through records
                    foreach(DataRow row in ds.Tables[0].Rows) {
                        routePayList.Add(new RoutePay {
                            comments = row["Comments"].ToString(),
                            driverId = row["DriverID"] is DBNull ? (int?)null : (int)row["DriverID"],
                            freqency = row["Freq"] is DBNull ? (int?)null : (int)row["Freq"],
                            locked = (Boolean)row["Locked"],
                            payStyle = (byte)row["PayStyle"],
                            payType = (int)row["PayType"],
                            pkId = (int)row["PKID"],
                            postDate = (DateTime)row["PostDate"],
                            routeId = row["RouteID"].ToString(),
                            settlementNumber = row["SettlementNumber"] is DBNull ? (int?)null : (int)row["SettlementNumber"],
                            surchargePay = (decimal)row["SurchargePay"],
                            totalPay = (decimal)row["TotalPay"],
                        });
                    }
                }
            }

            return routePayList;
        }

        /// <summary>
        /// Calculate Driver Pay for an Order and the Order's Driver.
        /// DOES NOT INCLUDE BOOST PAY LOGIC!!!!
        /// </summary>
        /// <param name="order">Order Details to rate and retrieve a DriverPay for</param>
        /// <param name="orderDriver">Specific Driver Details (Optional : retrieves from Driver ID on order if not specified</param>
        /// <param name="user">The Current Logged In User</param>
        /// <param name="isRecurring">Driver Pay request on a Recurring Order</param>
        /// <param name="effectiveDate">Recurring Effective Date of Driver Pay Request</param>
        public List<OrderDriverPay> GetDriverPay(OrderBase order, OnDemandDriver orderDriver, User user, bool isRecurring, DateTime? effectiveDate) {

            #region Validate Parameters

            ValidationUtility.ValidateArgumentNonNull(order, "order");
            ValidationUtility.ValidateArgumentNonNull(orderDriver, "orderDriver");
            // Note : 3.9.18 call to pay stored procedure does not hit unless there is a driver id
            ValidationUtility.ValidateArgumentNonNull(orderDriver.driverId, "driver ID");

            #endregion

            #region Set up driver pay parameters

            OrderTypeService orderTypeService = new OrderTypeService();
            OrderType orderType = orderTypeService.Get(order.orderType, user);

            // driverPercent null becomes a 0 split for the order driver.
            DriverPayParameters driverPayParameters = RatingService.BuildDriverPayParameter(order.custId, orderDriver.driverId ?? -1,
                isRecurring, orderDriver.driverPercent ?? 0, effectiveDate, order.id);

            // Returns null when the order has no items, which makes the overload below load the
            // items from the database or from overrideOrderItemDetails instead.
            List<OrderItemsRating> orderItemsRatingList = GetOrderItemsRatings(order, orderType, driverPayParameters);

            #endregion

            return GetDriverPay(driverPayParameters, user, orderItemsRatingList, orderType);
        }

        /// <summary>
        /// Updates the the Route Pay of a posted route.
        /// </summary>
        /// <param name="routeId">Route ID</param>
        /// <param name="postDate">Base Post Date of Route to Update Paid</param>
        public void UpdatePostedRoutePay(string routeId, DateTime postDate) {
            List<Parameter> parms = new List<Parameter>();
            parms.Add(new Parameter("@PostDate", SqlDbType.DateTime, postDate));
            if(!String.IsNullOrEmpty(routeId))
                parms.Add(new Parameter("@RouteID", SqlDbType.VarChar, routeId, 10));

            // The returned DataSet is disposed at once; the procedure is run only for its update.
            using(db.FetchSP(SP_UPDATE_POSTED_ROUTE_PAY, parms)) { }
        }

        /// <summary>
        /// Calculate Driver Pay for an Order and the provided driver.
        /// 3.9.122 MODIFICATION FOR BOOST PAY!!!
        /// </summary>
        /// <param name="driverPayParameters">All the parameters required to rate driver pay</param>
        /// <param name="user">The Current Logged In User.  Call Stack (user = null) means all privs instead of user privs</param>
        /// <param name="orderType">Retrieved OrderType of the Order if applicable for OOTS Driver Rating</param>
        /// <param name="orderItemsRatingList">Order Item Rating benchmarks if this is call is during a boost pay step (do not use to surgical overrides)</param>
        /// <param name="throwRatingErrors">[true] Throw errors directly to the caller for processing
        ///                                 [false] Silently error out and add error text to the driver comment</param>
        /// <returns>List of Driver Item Pays</returns>
        public List<OrderDriverPay> GetDriverPay(DriverPayParameters driverPayParameters, User user,
            List<OrderItemsRating> orderItemsRatingList = null, OrderType orderType = null, bool throwRatingErrors = true) {

            IDriverService driverService = new DriverService();
            DriverPayChart driverPayChart = driverService.GetDriverPayChart(driverPayParameters.driverId, driverPayParameters.customerId);

            // Empty order items Rating List is used when the BOOST PAY Mode is in use on the Driver Pay Screen to just override drivers
            if(orderItemsRatingList == null) {
                orderItemsRatingList = GetOrderItemsRatings(driverPayParameters, user);
            }
             
            List<OrderDriverPay> orderDriverPayList = ReRateOrder(
                driverPayChart,
                null,
                driverPayParameters,
                orderItemsRatingList,
                user,
                throwRatingErrors);

            // Must run after ReRateOrder: percent surcharges are computed from the item pay
            // amounts before any split or commission is applied.
            orderDriverPayList = CalculateDriverPercentageOfSurcharge(
                driverPayChart,
                orderDriverPayList,
                driverPayParameters,
                orderItemsRatingList);

            // Ensure Order Type is included.  It is only sent in during a re-rate/boost pay invocation
            if(orderItemsRatingList != null && orderItemsRatingList.Count > 0 && orderType == null) {
                // Determine OrderType
                OrderTypeService orderTypeService = new OrderTypeService();
                orderType = orderTypeService.Get(orderItemsRatingList[0].orderTypeId ?? -1, user);
            }

            // Finalize the Driver Pay to Add Driver Split & Commission%
            Finalize(orderDriverPayList, orderType, driverPayChart);

            return orderDriverPayList;
        }

        /// <summary>
        /// Persists Current and Historical OrderDriversItemPays.
        /// Current values are the updated values (values to be saved).
        /// Historical values are the current values in the database (values to be updated/inserted/deleted).
        /// </summary>
        /// <param name="currentDriverPayList">Updated OrderDriversItemPay data from DriverPayService.GetDriverPay()</param>
        /// <param name="historicalDriverPayList">Current OrderDriversItemPay data from the database</param>
        /// <param name="user">The user performing the update</param>
        public void PersistOrderDriversItemPays(OrderDriversItemPays currentDriverPayList, OrderDriversItemPays historicalDriverPayList, User user) {
            IOrderDriversItemPayService orderDriversItemPayService = new OrderDriversItemPayService();

            if(currentDriverPayList != null && currentDriverPayList.Count > 0) {
                // Delete order drivers pays if they are not included in the update data
                if(historicalDriverPayList != null && historicalDriverPayList.Count > 0) {
                    // New rows have id 0 and so never match a stored id; only stored rows missing
                    // from the current list are deleted, and deletes run before inserts and
                    // updates.
                    var idsToDelete = historicalDriverPayList.Select(pay => pay.id).Except(currentDriverPayList.Select(pay => pay.id));
                    foreach(int idToDelete in idsToDelete) {
                        // Delete driver pay for the order
                        orderDriversItemPayService.DeleteOrderDriversItemPayById(idToDelete, user);
                    }
                }

                // Loop over the driver pays and update everything that is in the returned driver pay list
                foreach(OrderDriversItemPay orderDriverPay in currentDriverPayList) {
                    // An id of 0 marks a row not yet stored.
                    if(orderDriverPay.id == 0) { //New value -- Insert
                        // Update details of driver pay for the order
                        orderDriverPay.createdBy = user.GetCreatedByUpdatedByString();
                        orderDriversItemPayService.CreateOrderDriversItemPay(orderDriverPay, user);
                    } else { //Existing value -- Update
                        // Update details of driver pay for the order
                        orderDriverPay.updatedBy = user.GetCreatedByUpdatedByString();
                        orderDriversItemPayService.UpdateOrderDriversItemPay(orderDriverPay, user);
                    }
                }
            } else { // Delete everything from the historical pay list (because everything was cleared out as certain
                // conditions were not met in setting up rating - see OrderRateService.UpdateOrderDriverPayItems())
                if(historicalDriverPayList != null && historicalDriverPayList.Count > 0) {
                    foreach(OrderDriversItemPay currentDriverPay in historicalDriverPayList) {
                        // Delete driver pay for the order
                        orderDriversItemPayService.DeleteOrderDriversItemPayById(currentDriverPay.id, user);
                    }
                }
            }
        }

        #region Private Methods

        #region Item Rating prep methods

        /// <summary>
        /// Populate the List of Order Items with all relevant details for the calculation of driver pay
        /// </summary>
        /// <param name="driverPayParameters">DriverPay Request details</param>
        /// <param name="user">The current User</param>
        /// <returns></returns>
        private List<OrderItemsRating> GetOrderItemsRatings(DriverPayParameters driverPayParameters, User user) {
            decimal? orderId = driverPayParameters.orderId;
            bool isRecurring = driverPayParameters.isRecurring;

            IRatingDbLayer ratingDbLayer = new RatingDbLayer();

            List<OrderItemsRating> orderItemsRatingList = null;
            if(driverPayParameters.overrideOrderItemDetails != null) {
                // Recalculate driver pay scenario.  We're using the data passed from the client
                orderItemsRatingList = driverPayParameters.overrideOrderItemDetails;
                
                foreach(OrderItemsRating orderItemRating in orderItemsRatingList) {
                    FixOrderItemsRatingDatesIfApplicable(driverPayParameters, orderItemRating);
                }
            } else {
                orderItemsRatingList = ratingDbLayer.GetOrderItemsForRating(user, orderId, isRecurring);
            }

            return orderItemsRatingList;
        }

        /// <summary>
        /// Populates a list of orderItemsRatings from an existing order.
        /// </summary>
        /// <param name="order">Order Being Rerated:  Items should already be on order</param>
        /// <param name="orderType">Global Order Type Object (if order non-null)</param>
        /// <param name="driverPayParameters"></param>
        private static List<OrderItemsRating> GetOrderItemsRatings(OrderBase order, OrderType orderType, DriverPayParameters driverPayParameters) {
            // This empty list is discarded when override details are supplied.
            List<OrderItemsRating> orderItemsRatingList = new List<OrderItemsRating>();

            // Checked before the overrides, so a null order or item list returns null even when
            // override details exist.
            if(order?.items == null) {
                return null;
            } else {
                if(driverPayParameters.overrideOrderItemDetails != null) {
                    // Recalculate driver pay scenario.  We're using the data passed from the client
                    orderItemsRatingList = driverPayParameters.overrideOrderItemDetails;

                    foreach(OrderItemsRating orderItemRating in orderItemsRatingList) {
                        FixOrderItemsRatingDatesIfApplicable(driverPayParameters, orderItemRating);
                    }
                } else {
                    // Build frame data for ratings from remote service
                    CustomerService customerService = new CustomerService();
                    // The customer is read with elevated privileges rather than the caller's, and
                    // is used below without a null check.
                    Customer cust = customerService.GetCustomer(order.custId, new xdUser().ElevatePrivilege());

                    ITaxableItemService taxableItemService = new TaxableItemService();

                    // Loop over all the items on the order.
                    foreach(OrderItem item in order.items) {
                        // An order item without an itemId gets no taxable item, so its driver
                        // split falls back to 100.
                        TaxableItem taxableItem = item.itemId.HasValue ? taxableItemService.GetItemById(item.itemId.Value) : null;

                        // Build initial rating structure
                        orderItemsRatingList.Add(new OrderItemsRating() {
                            itemId = item.itemId,
                            readyTimeFrom = order.readyTimeFrom,
                            destination = order.destination,
                            distance = order.distance,
                            driverSplit = taxableItem?.driverSplit ?? 100,
                            dueTimeFrom = order.dueTimeFrom,
                            dueTimeTo = order.dueTimeTo,
                            orderItemId = item.id,
                            orderTypeId = order.orderType,
                            orderTypeSplit = orderType?.driverSplit ?? 100,
                            rateChart = cust.rateChart,
                            price = item.price,
                            overrideDriverId = item.overrideDriverId,
                            readyTimeTo = order.readyTimeTo,
                            origin = order.origin,
                            weight = order.weight,
                            pieces = order.pieces,
                            overrideItemPayChart = cust.overrideItemPayChart,
                            overridePayChart = cust.overridePayChart,
                            overrideSurchargePayChart = cust.overrideSurchargePayChart,
                            quantity = item.quantity,
                            rateAdjustment = cust.rateAdjustment,
                            rateExplanation = item.rateExplanation
                        });
                    }
                }

                return orderItemsRatingList;
            }
        }

        /// <summary>
        /// Fix order item rating dates to use a recurring order's rate date
        /// </summary>
        /// <param name="driverPayParameters"></param>
        /// <param name="orderItemRating"></param>
        private static void FixOrderItemsRatingDatesIfApplicable(DriverPayParameters driverPayParameters, OrderItemsRating orderItemRating) {
            // For recurring orders - convert dates to use predicted rate date
            if(driverPayParameters.isRecurring && driverPayParameters.rateDate.HasValue) {
                // Moves each time onto the rate date and keeps its hour, minute and second;
                // milliseconds are dropped. A ready time of 08:30:15 on any day becomes 08:30:15
                // on the rate date. Nothing changes unless the order is recurring and a rate date
                // is set.
                DateTime? rateDate = driverPayParameters.rateDate;
                DateTime? readyTimeFrom = orderItemRating.readyTimeFrom;
                DateTime? readyTimeTo = orderItemRating.readyTimeTo;
                DateTime? dueTimeFrom = orderItemRating.dueTimeFrom;
                DateTime? dueTimeTo = orderItemRating.dueTimeTo;

                if(readyTimeFrom.HasValue) {
                    orderItemRating.readyTimeFrom = new DateTime(rateDate.Value.Year, rateDate.Value.Month, rateDate.Value.Day, readyTimeFrom.Value.Hour, readyTimeFrom.Value.Minute, readyTimeFrom.Value.Second);
                }

                if(readyTimeTo.HasValue) {
                    orderItemRating.readyTimeTo = new DateTime(rateDate.Value.Year, rateDate.Value.Month, rateDate.Value.Day, readyTimeTo.Value.Hour, readyTimeTo.Value.Minute, readyTimeTo.Value.Second);
                }

                if(dueTimeFrom.HasValue) {
                    orderItemRating.dueTimeFrom = new DateTime(rateDate.Value.Year, rateDate.Value.Month, rateDate.Value.Day, dueTimeFrom.Value.Hour, dueTimeFrom.Value.Minute, dueTimeFrom.Value.Second);
                }

                if(dueTimeTo.HasValue) {
                    orderItemRating.dueTimeTo = new DateTime(rateDate.Value.Year, rateDate.Value.Month, rateDate.Value.Day, dueTimeTo.Value.Hour, dueTimeTo.Value.Minute, dueTimeTo.Value.Second);
                }
            }
        }

        #endregion

        /// <summary>
        /// Loop through data on an order and generate driver pay data for each item
        /// </summary>
        /// <param name="driverPayChart"></param>
        /// <param name="orderDriverPayList"></param>
        /// <param name="driverPayParameters"></param>
        /// <param name="orderItemsRatingList"></param>
        /// <param name="throwRatingErrors">[true] Throw errors directly to the caller for processing
        ///                                 [false] Gracefully quit - add error text to the driver comment</param>
        /// <returns></returns>
        private List<OrderDriverPay> ReRateOrder(DriverPayChart driverPayChart, List<OrderDriverPay> orderDriverPayList,
            DriverPayParameters driverPayParameters, List<OrderItemsRating> orderItemsRatingList, User user, bool throwRatingErrors = true) {

            RatingService ratingService = new RatingService();
            ITaxableItemService taxableItemService = new TaxableItemService(); // Needed for dynamic rates , dynamic splits

            // A null usePayCharts counts as false, which pays from the stored item price instead
            // of the pay charts.
            bool useDynamicBaseRate = driverPayChart.usePayCharts.GetValueOrDefault();

            if(orderDriverPayList == null)
                orderDriverPayList = new List<OrderDriverPay>();

            if(orderItemsRatingList != null && orderItemsRatingList.Count > 0) {
                foreach(OrderItemsRating itemRating in orderItemsRatingList) {
                    // Items missing an itemId, price or quantity produce no pay row at all.
                    if(itemRating.itemId != null && itemRating.price != null && itemRating.quantity != null) { //Item cannot exist without a price or quantity
                        OrderDriverPay driverPay = new OrderDriverPay();

                        // Item 0 is the default item and is rated from the base rate chart.
                        if(itemRating.itemId == 0) {
                            // Hit Rate Base Default Chart since no item was specified
                            BaseRateParameters baseRateParams = BuildRateParameters(driverPayParameters, itemRating, user, driverPayChart);
                            BaseRate baseRateResult = new BaseRate();
                            string itemRateComment;
                            try {
                                // The base rate is calculated even when pay charts are off, so a
                                // rating failure can still throw here before the price replaces
                                // it.
                                baseRateResult = ratingService.CalculateBaseRate(baseRateParams);
                                itemRateComment = baseRateResult.baseRateComment;  //Comment may contain details about what went wrong, or go right
                            } catch(Exception e) {
                                _log.Debug(e.Message, e);

                                if(throwRatingErrors) throw e.GetExceptionForLogging();
                                else itemRateComment = "Header Error.  " + e.Message; // Gracefully continue
                            }

                            #region Pay Calculation

                            decimal? itemRate = baseRateResult.rate;
                            // Without calculation data the split is 0, which makes this pay zero
                            // once Finalize applies the item split.
                            int driverSplit = baseRateResult.rateCalculationData?.driverItemSplit ?? 0;

                            // With pay charts off, the stored price and rate explanation replace
                            // the computed rate and comment, including any error text set above.
                            if(!useDynamicBaseRate) {
                                itemRate = itemRating.price;
                                itemRateComment = itemRating.rateExplanation;
                                // The split for the default item comes from taxable item 0, which
                                // must exist.
                                TaxableItem nonTaxableItem = taxableItemService.GetItemById(0);
                                driverSplit = nonTaxableItem.driverSplit.GetValueOrDefault();
                            }

                            #endregion

                            driverPay.itemId = itemRating.itemId; //Even the default item has an itemId (0)
                            driverPay.comment = itemRateComment;
                            driverPay.itemLevelSplit = driverSplit;
                            driverPay.payAmount = itemRate;
                            driverPay.ignoreBaseDriverSplit = false;
                            // The order item link is kept only for stored-price pays; chart-rated
                            // pays carry none.
                            driverPay.orderItemId = useDynamicBaseRate ? null : (int?)itemRating.orderItemId;

                            // A null or 0 override uses the order's driver split. Otherwise the
                            // item pays 100 to the override driver and 0 to everyone else.
                            if(itemRating.overrideDriverId.GetValueOrDefault() == 0) //Driver hasn't been overridden
                                driverPay.orderItemSplit = driverPayParameters.orderDriverSplit;
                            else //Driver has been overridden
                                driverPay.orderItemSplit = itemRating.overrideDriverId == driverPayParameters.driverId ? 100 : 0;
                        } else {
                            // Hit Rate Item Chart if taxable item exists on order item
                            ItemRate item;
                            if(!useDynamicBaseRate) {
                                TaxableItem taxableItem = taxableItemService.GetItemById(itemRating.itemId ?? 0);
                                // The taxable item must exist; a null driverSplit on it gives a 0
                                // item split.
                                item = new ItemRate(itemRating.price ?? 0, taxableItem.driverSplit ?? 0, itemRating.rateExplanation, taxableItem.ignoreBaseDriverSplit);
                            } else {
                                ItemRateRequest itemRequest = buildItemRequest(driverPayChart, itemRating);
                                item = ratingService.CalculateItemRate(itemRequest, user);
                            }

                            // "(N/A)" is the comment that marks an item with no rate, and such an
                            // item gets no pay row.
                            if(item.itemRateComment == "(N/A)") //An item hasn't been found, so don't invoke a rating unnecessarily
                                continue;

                            driverPay.itemId = itemRating.itemId; //This can only be included if itemId > 0
                            driverPay.comment = item.itemRateComment;
                            driverPay.itemLevelSplit = item.driverSplit;
                            driverPay.payAmount = item.rate;
                            driverPay.ignoreBaseDriverSplit = item.ignoreBaseDriverSplit;
                            driverPay.orderItemId = useDynamicBaseRate ? null : (int?)itemRating.orderItemId;

                            if(itemRating.overrideDriverId.GetValueOrDefault() == 0) //Driver hasn't been overridden
                                driverPay.orderItemSplit = driverPayParameters.orderDriverSplit;
                            else //Driver has been overridden
                                driverPay.orderItemSplit = itemRating.overrideDriverId == driverPayParameters.driverId ? 100 : 0;
                        }

                        orderDriverPayList.Add(driverPay);
                    }
                }
            }

            return orderDriverPayList;
        }

        /// <summary>
        /// Surcharge calculation if applicable (only advanced charges)
        /// </summary>
        /// <param name="driverPayChart"></param>
        /// <param name="orderDriverPayList"></param>
        /// <param name="driverPayParameters"></param>
        /// <param name="orderItemsRatingList"></param>
        /// <returns></returns>
        private List<OrderDriverPay> CalculateDriverPercentageOfSurcharge(DriverPayChart driverPayChart, List<OrderDriverPay> orderDriverPayList,
            DriverPayParameters driverPayParameters, List<OrderItemsRating> orderItemsRatingList) {

            // Setup Services
            bool useDynamicBaseRate = driverPayChart.usePayCharts.GetValueOrDefault();

            OrderDriverPay driverPay = null;

            ISurchargeDbLayer surchargeService = new SurchargeDbLayer();
            IRatingDbLayer rateService = new RatingDbLayer();
            IOrderRateSurchargeService orderRateSurchargeService = new OrderRateSurchargeService();

            SurchargesWithSettings allSurcharges = null;
            List<SurchargeItemInclusion> surchargeItemInclusions = null;
            int? payChart = driverPayChart.surchargePayChart;

            // Surcharge pay exists only with pay charts on.
            if(useDynamicBaseRate) {
                #region Param Setup

                // IMPORTANT : We're going to setup this service call based strictly on the assumption that the
                //              current orderitemsratinglist (ownership transferred) and orderdriverpaylist match exactly and orderitemrating[0] contains these pieces of info:
                //              - ordertype, readytimefrom, readytimeto, duetimefrom, duetimeto

                OrderItemsRating orderItemsRating = orderItemsRatingList?.GetAtIndexOrNull(0);
                int? orderType = orderItemsRating?.orderTypeId;
                DateTime? readyTimeFrom = orderItemsRating?.readyTimeFrom;
                DateTime? readyTimeTo = orderItemsRating?.readyTimeTo;
                DateTime? dueTimeFrom = orderItemsRating?.dueTimeFrom;
                DateTime? dueTimeTo = orderItemsRating?.dueTimeTo;

                #endregion

                #region Run the finds

                // Without a surcharge pay chart or an order type no surcharges are found, and the
                // list is returned unchanged.
                if(payChart.HasValue && orderType.HasValue) {
                    allSurcharges = surchargeService.GetSurchargesInScheduleWithSettings(payChart.GetValueOrDefault(), orderType.GetValueOrDefault(), readyTimeFrom, readyTimeTo, dueTimeFrom, dueTimeTo);
                    surchargeItemInclusions = surchargeService.GetSurchargeInclusionItems(null, payChart.GetValueOrDefault(), orderType.GetValueOrDefault());
                }

                #endregion

                if(!allSurcharges.IsNullOrEmpty()) {
                    foreach(SurchargeWithSettings surchargeSetting in allSurcharges) {
                        var surcharge = surchargeSetting.surcharge;

                        #region pre

                        decimal itemizedDriverAmount = 0;

                        // take care of percent retrieval
                        if(!(surchargeItemInclusions?.IsNullOrEmpty() ?? true)) {
                            var surchargeableItemIds = surchargeItemInclusions.FindAll(x => x.surchargePkId == surcharge.pkId).Select(y => y.itemId).ToList();

                            if((surchargeableItemIds.Any()) && !orderDriverPayList.IsNullOrEmpty()) {
                                // Sums the unsplit pay amounts of the included items; a null
                                // payAmount counts as 0.
                                itemizedDriverAmount = orderDriverPayList.FindAll(x => x.itemId != null && surchargeableItemIds.Contains(x.itemId.GetValueOrDefault()))
                                                        .Sum(y => y.payAmount ?? 0);
                            }
                        }

                        #endregion

                        decimal calculatedDriverAmount = 0;
                        RateZones originZ = rateService.GetZones(orderItemsRating?.origin);
                        RateZones destinationZ = rateService.GetZones(orderItemsRating?.destination);

                        AdvancedSurchargeRateReturnValue result = orderRateSurchargeService.CalculateSurchargeAdvancedRateIfApplicable(surchargeSetting, originZ, destinationZ);

                        // Example: rate 10, itemized 200, plus 5 gives 20 + 5 = 25. A maximum of
                        // 22 lowers it to 22, and a minimum of 30 then raises it to 30, because
                        // the minimum is applied last.
                        if(result.isPercent) { // item percentage comes through in "points" so we need to calculate it out for charging.
                            calculatedDriverAmount = ((result.rate / 100) * itemizedDriverAmount) + (surcharge.plus ?? 0);

                            // A null or 0 maximum means no cap.
                            if(surcharge.maximum.GetValueOrDefault() != 0 && calculatedDriverAmount > surcharge.maximum) { // do max/min calculations on the inner driver amount.
                                calculatedDriverAmount = surcharge.maximum.Value;
                            }

                            if(result.minimum != null && calculatedDriverAmount < result.minimum) {
                                calculatedDriverAmount = result.minimum.Value;
                            }
                        } else // just take the advanced rate on the rate request we've built with the driver split as straight.
                            calculatedDriverAmount = result.rate;

                        if(!orderDriverPayList.IsNullOrEmpty()) { // check if an order item rating element paired with a order driver pay element exist (when does this happen?)
                            // If a pay row for the surcharge's item already exists, no row is
                            // added and calculatedDriverAmount is dropped.
                            driverPay = orderDriverPayList.Find(x => x.itemId == surcharge.itemId);
                        }

                        if(driverPay == null) {
                            driverPay = new OrderDriverPay {
                                itemId = surcharge.itemId,
                                comment = String.Format("(Surcharge Chart #{0})", payChart),
                                itemLevelSplit = surcharge.driverSplit.GetValueOrDefault(),
                                payAmount = calculatedDriverAmount,
                                ignoreBaseDriverSplit = surcharge.ignoreBaseDriverSplit,
                                orderItemSplit = driverPayParameters.orderDriverSplit
                            };

                            if(!orderItemsRatingList.IsNullOrEmpty()) {
                                var orderItemRating = orderItemsRatingList.Find(x => x.itemId == surcharge.itemId);

                                if(orderItemRating != null) {
                                    // Same override rule as item pays; without a matching item
                                    // rating the order driver split set above stays.
                                    if(orderItemRating.overrideDriverId == null || orderItemRating.overrideDriverId == 0)
                                        driverPay.orderItemSplit = driverPayParameters.orderDriverSplit;
                                    else
                                        driverPay.orderItemSplit = orderItemRating.overrideDriverId == driverPayParameters.driverId ? 100 : 0;
                                }
                            }

                            if(orderDriverPayList == null)
                                orderDriverPayList = new List<OrderDriverPay>();

                            orderDriverPayList.Add(driverPay);
                        }

                        // Cleared so each surcharge starts with no matched row.
                        driverPay = null;
                    }
                }
            }

            return orderDriverPayList;
        }

        /// <summary>
        /// Final adjustments the calculation of driver pay by total
        /// </summary>
        /// <param name="orderDriverPayList"></param>
        /// <param name="orderType"></param>
        /// <param name="driverPayChart"></param>
        private void Finalize(List<OrderDriverPay> orderDriverPayList, OrderType orderType, DriverPayChart driverPayChart) {
            var hundred = 100;
            if(orderDriverPayList != null && orderDriverPayList.Count > 0) {
                foreach(OrderDriverPay orderDriverPay in orderDriverPayList) {
                    // Order Type Driver Split
                    // - Adjust Comment
                    orderDriverPay.comment += String.Format("(OrderType Split {0}%)", orderType.driverSplit);
                    // The four splits are applied one after another in the same order as the
                    // comments, so the comment trail reads in application order. A null payAmount
                    // stays null through every step.
                    orderDriverPay.payAmount = orderDriverPay.payAmount * (orderType.driverSplit / 100);

                    // Item Driver Split
                    // - Adjust Comment
                    orderDriverPay.comment += String.Format("(Item Split {0}%)", orderDriverPay.itemLevelSplit);
                    orderDriverPay.payAmount = orderDriverPay.payAmount * (orderDriverPay.itemLevelSplit / hundred);

                    // HR Commission if Applicable : This is accomplished by reducing total driver split
                    // - No going back to DB : We have the HR at the time the rating was acquired and could be different than current HR
                    if(orderDriverPay.ignoreBaseDriverSplit)
                        orderDriverPay.comment += "(HR Commission Ignored)";
                    else {
                        orderDriverPay.comment += String.Format("(HR Commission {0}%)", driverPayChart.commissionPercent);
                        orderDriverPay.payAmount = orderDriverPay.payAmount * (driverPayChart.commissionPercent / hundred);
                    }

                    // Order Driver Split (If Assignee was multi-driver)
                    // - Adjust Comment
                    orderDriverPay.comment += String.Format("(Driver Split {0}%)", orderDriverPay.orderItemSplit);
                    orderDriverPay.payAmount = orderDriverPay.payAmount * (orderDriverPay.orderItemSplit / 100);
                }
            }
        }

        /// <summary>
        /// Build @param set needed for the RatingService.CalculateBaseRate
        /// </summary>
        /// <param name="driverPayParameters"></param>
        /// <param name="itemRating"></param>
        /// <param name="payChart"></param>
        /// <returns></returns>
        private BaseRateParameters BuildRateParameters(DriverPayParameters driverPayParameters, OrderItemsRating itemRating, User user, DriverPayChart payChart) {
            decimal? orderId = driverPayParameters.orderId;

            BaseRateParameters ratingData = new BaseRateParameters();
            OnDemandService onDemandService = new OnDemandService();
            IRatingDbLayer dbLayer = new RatingDbLayer();
            BasicRateChart defaultRateChart = dbLayer.GetDefaultRateChart();

            ratingData.user = user;
            ratingData.custId = driverPayParameters.customerId;
            // Always today, not the order's placed date, so date-dependent rating uses today's
            // rules.
            ratingData.datePlaced = DateTime.Today; //Date Placed equals today
            ratingData.destination = itemRating.destination;
            // A null distance, weight or time becomes 0 or DateTime.MinValue rather than being
            // left unset.
            ratingData.distance = (double)itemRating.distance.GetValueOrDefault();
            ratingData.dueTimeFrom = itemRating.dueTimeFrom.GetValueOrDefault();
            ratingData.dueTimeTo = itemRating.dueTimeTo.GetValueOrDefault();
            ratingData.omitSurcharges = false;
            ratingData.orderType = itemRating.orderTypeId.GetValueOrDefault();
            ratingData.origin = itemRating.origin;
            ratingData.parcels = onDemandService.RetrieveOnDemandParcels(orderId, user);
            ratingData.pieces = 0; //O-d dispatching hard-codes this to 0 (regardless if there are pieces or not)
            ratingData.rateAdjustment = 0; //Hard-coded to 0 on O-D Dispatching
            // With no pay chart on the driver's chart, the default base chart is used.
            ratingData.rateChart = payChart.payChart ?? defaultRateChart.baseChartId;
            ratingData.readyTimeFrom = itemRating.readyTimeFrom.GetValueOrDefault();
            ratingData.readyTimeTo = itemRating.readyTimeTo.GetValueOrDefault();
            ratingData.weight = itemRating.weight.GetValueOrDefault();
            ratingData.zoneSet = 0;

            return ratingData;
        }

        /// <summary>
        /// Build parameters to send to rating for rate request
        /// </summary>
        /// <param name="driverPayChart"></param>
        /// <param name="itemRating"></param>
        /// <returns></returns>
        private ItemRateRequest buildItemRequest(DriverPayChart driverPayChart, OrderItemsRating itemRating) {
            ItemRateRequest itemRateRequest = new ItemRateRequest();
            itemRateRequest.curRateAdjustment = new decimal(0);
            // Missing chart, item or order type are sent as -1 and a missing quantity as 0.
            itemRateRequest.rateChart = driverPayChart.itemPayChart.GetValueOrDefault(-1);
            itemRateRequest.itemId = itemRating.itemId.GetValueOrDefault(-1);
            itemRateRequest.qty = itemRating.quantity.GetValueOrDefault(0);
            itemRateRequest.orderType = itemRating.orderTypeId.GetValueOrDefault(-1);

            return itemRateRequest;
        }

        #endregion
    }
}
