/*
 * Prices an order by building its billable item lines and adds driver pay and the base-rate total.
 * GetRateForOrder loads the order's existing items, customer charts and global profile. It fills
 * in distance and ready/due times, then picks which items may be re-rated (BuildItemList) and runs
 * the pricing steps in a fixed order: base rate, pieces/weight, distance, other chart items, then
 * surcharges and sales tax. Each step takes and returns the same RateReturnValue and edits its
 * order and item list in place, so later steps see items added by earlier ones. The item prices
 * are then summed into baseRate.rate, and driver pay is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using DbUtility = LordeVan.Utilities.General.dbUtility;
using ORDER_STATUS = LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS;
using STANDARD_ORDER_ITEM = LordeVan.MiddleTier.Enums.OrderEnums.STANDARD_ORDER_ITEM;
using DISTANCE_UNIT = LordeVan.MiddleTier.Enums.ProfileEnums.DISTANCE_UNIT;


namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{

    /// <summary>
    /// Item and time window rating service methods.
    /// </summary>
    public class RateOrderService : IRateOrderService
    {
        /// <summary>
        /// Database utility passed to the first constructor or built from the business-logic
        /// connection string; the second constructor wraps it in dbLayer.
        /// </summary>
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;
        /// <summary>
        /// Rating data access used for default charts, chart-active checks and the RatingService
        /// built in BaseRate; the other steps create their own services and layers instead of using
        /// it.
        /// </summary>
        private IRatingDbLayer dbLayer;

        /// <summary>
        /// Kilometres per mile; RateDistance multiplies the stored distance by it when the profile
        /// rates in kilometres.
        /// </summary>
        private const double KM_VALUE = 1.609344;

        /// <summary>
        /// These three texts become the item's rateExplanation (and, for the base rate, both
        /// comment fields) when a flag supplies an override value instead of a calculated rate.
        /// </summary>
        public const string PIECES_OVERRIDDEN_EXPLANATION = "Pieces Rate Override";
        public const string WEIGHT_OVERRIDDEN_EXPLANATION = "Weight Rate Override";
        public const string BASE_RATE_OVERRIDDEN_EXPLANATION = "Base Rate Override";

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(RatingService));

        /// <summary>
        /// The log.
        /// </summary>
        private static log4net.ILog log
        {
            get { return _log; }
        }


        /// <summary>
        /// Constructor with dependency injection
        /// </summary>
        /// <param name="DbUtility"></param>
        public RateOrderService(LordeVan.Utilities.General.Interfaces.IdbUtility DbUtility)
        {
            // The injected utility is shared with a new RatingDbLayer so both talk to the same
            // database.
            db = DbUtility;
            dbLayer = new RatingDbLayer(db);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RateOrderService" /> class.
        /// </summary>
        public RateOrderService()
        {
            // Without arguments, both the utility and the rating layer are built from the
            // configured connection string.
            db = new DbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
            dbLayer = new RatingDbLayer(db);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RateOrderService" /> class.
        /// </summary>
        /// <param name="dbLayer">The database layer.</param>
        /// <param name="db">The database.</param>
        public RateOrderService(IRatingDbLayer dbLayer, LordeVan.Utilities.General.Interfaces.IdbUtility db = null)
        {
            this.dbLayer = dbLayer;
            // When db is null a fresh utility is created from the connection string, but the
            // supplied dbLayer is kept as given and not rebuilt on it.
            this.db = db ?? new DbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
        }


        /// <summary>
        /// Rates the order.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <param name="accessorialItems">The accessorial items.</param>
        /// <param name="deleteExistingItems">if set to <c>true</c> [delete existing items].</param>
        /// <param name="flags">The flags.</param>
        /// <param name="orderType">Order type.</param>
        /// <returns>Rate Modifications.</returns>
        /// <exception cref="BusinessException"></exception>
        /// <exception cref="DataValidationException"></exception>
        public RateReturnValue GetRateForOrder(OrderBase order, User user, AccessorialItemSimplifiedList accessorialItems = null, bool deleteExistingItems = false, RateOrderFlags flags = null, OrderType orderType = null, decimal? parentOrderId = null)
        {
            // The overall watch covers the whole call; the validation watch is reported after time
            // windows are built, and only when the status allows rating.
            var rateWatch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();
            var validationWatch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

            // Verify order, order type
            ValidationUtility.ValidatePropertyNonNull(order, "order");
            // orderType is cast to int on the next line, so it must be set; null is rejected here
            // first.
            ValidationUtility.ValidatePropertyNonNull(order.orderType, "onDemandOrder.orderType");

            var orderTypeId = (int)order.orderType;

            // Missing flags fall back to a default RateOrderFlags, whose recalculate* values then
            // decide which pricing steps run.
            if (flags == null) flags = new RateOrderFlags();

            IProfileService profileService = new ProfileService();
            var customerService = new CustomerService();
            ISalesTaxService salesTaxService = new SalesTaxService();
            var oD = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
            ITimeWindowService timeWindowService = new TimeWindowService();
            IRatingService ratingService = new RatingService();
            var surchargeService = new OrderRateSurchargeService();
            IDistanceService distanceService = new DistanceService();


            // First retrieve all items so that we fake not having items
            OrderItems billingItems = order.id != null ? oD.RetrieveOnDemandItems(order.id.Value, user, flags.isRecurringOrder) : new OrderItems();
            // Saved orders have their stored items reloaded and placed on the order, replacing
            // whatever items the caller passed; an unsaved order (id null) starts with an empty
            // list.
            order.items = billingItems;

            // Retrieve Customer
            var customer = customerService.GetCustomer(order.custId, user);

            // Rating charts + adjustment
            var baseChart = customer.rateChart;
            // Only the chart ids are kept; an id below 1 is treated as unset and replaced by the
            // default chart further down.
            var surchargeCharts = customer.surchargeRateCharts.Select(x => x.surchargeChartId).ToList();
            var itemsChart = customer.itemRateChartId;
            var rateAdjustment = customer.rateAdjustment;
            var orderId = order.id;
            var applyCustAdjToItems = customer.applyRateAdjustToItems;
            // Running total of every final item price; it stays 0 when the order is not re-rated,
            // and becomes baseRate.rate on return.
            decimal calculatedBaseRateValue = 0.00M;

            // Get profile
            var profile = profileService.GetGlobalProfile();

            // Get time windows (if applicable)
            var originalTimeWindows = TimeWindowUtility.GetTimeWindowsFromOrder(order);

            // Prepare some stuff for rating
            var rateReturnValue = new RateReturnValue();
            // Created up front so the return value always has a baseRate, even when the status or
            // lock check skips rating.
            rateReturnValue.baseRate = new BaseRate();

            // Stays null unless rating runs, so a skipped order is returned with orderItems set to
            // null.
            OrderItems items = null;

            // Only rate the order if it is not in an invoiced status
            if (order.status == null || order.status == ORDER_STATUS.CREDITCARD || order.status == ORDER_STATUS.NEW || order.status == ORDER_STATUS.INVOICED || order.status == ORDER_STATUS.RATED)
            {
                // distance
                if (order.distance == null || flags.rateDistance)
                {
                    // Rating continues only for a null status or one of CREDITCARD, NEW, INVOICED
                    // or RATED. Distance is looked up from origin and destination only when
                    // missing or when the rateDistance flag forces it.
                    order.distance = (double)distanceService.GetDistance(order.origin, order.destination, null, flags.applyDistanceOverrides).distance;
                }

                // Overrides and rounding use the order date, or today when the order has no date,
                // and run on any existing distance when the flag is set.
                if (order.distance != null && flags.applyDistanceOverrides)
                {
                    order.distance = (double)distanceService.ApplyDistanceOverridesAndRounding((decimal)order.distance.Value, orderTypeId, order.custId, order.orderDate ?? DateTime.Today);
                }

                // Build time windows
                var needDueTime = order.readyTimeTo == null || order.dueTimeTo == null;
                timeWindowService.SetReadyAndDueTime(order, user, needDueTime, flags.effectiveDate, parentOrderId);
                PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("GetRateForOrder initialization and validation", validationWatch);
                var itemsRateWatch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

                // A rate-locked order is left unpriced unless allowReratingLocked is set; driver
                // pay below is still calculated either way.
                if (string.IsNullOrEmpty(order.GetRateLockedByOrDefault()) || flags.allowReratingLocked)
                {

                    // If any values are empty, assume the default 
                    var surchargeChartIsInvalid = surchargeCharts.IsNullOrEmpty() || surchargeCharts.Any(x => x < 1);
                    // One default chart lookup serves all gaps: base and item chart ids below 1,
                    // an empty surcharge list, or any surcharge id below 1.
                    if ((baseChart < 1 || itemsChart < 1) || surchargeChartIsInvalid)
                    {
                        var defaultRateChart = dbLayer.GetDefaultRateChart();
                        if (baseChart < 1) baseChart = defaultRateChart.baseChartId;
                        if (itemsChart < 1) itemsChart = defaultRateChart.itemChartId;

                        // Only invalid entries are replaced; for example customer surcharge charts
                        // [5, 0] become [5, default], and an empty list becomes [default].
                        if (surchargeCharts == null) surchargeCharts = new List<int>();
                        if (surchargeCharts.Count == 0) surchargeCharts.Add(defaultRateChart.surchargeChartId);
                        else
                        {
                            for (var i = 0; i < surchargeCharts.Count; i++)
                            {
                                if (surchargeCharts[i] < 1) surchargeCharts[i] = defaultRateChart.surchargeChartId;
                            }
                        }
                    }

                    // Determine which items are rateable
                    var itemLists = BuildItemList(user, billingItems, accessorialItems, orderId, itemsChart, rateAdjustment, orderTypeId, deleteExistingItems, flags.recalculateItems);

                    // Only the base chart is checked; an inactive chart stops rating with a
                    // DataValidationException before any item is priced.
                    ValidateRateChartIsActive(baseChart, order.orderType);

                    // Rate it
                    var baseRateParameters = BuildRateParameters(baseChart, rateAdjustment, order, user);

                    // The items chosen by BuildItemList form the list every later step edits; ids
                    // marked for deletion are passed back to the caller unchanged.
                    rateReturnValue.orderItems = itemLists.onDemandItems;
                    rateReturnValue.itemIdsToDelete = itemLists.itemIdsToDelete;
                    rateReturnValue.order = order;
                    rateReturnValue.rateAdjustmentIsPercent = true;

                    // This order matters: the base item is found or created first, pieces/weight
                    // and distance next, then other chart items, so surcharges and tax below are
                    // computed over the complete list.
                    if (flags.recalculateBase) rateReturnValue = BaseRate(rateReturnValue, baseRateParameters, user, profile.isItemCommentClassicModeEnabled, flags);

                    if (flags.recalculateItems) rateReturnValue = RateItems(rateReturnValue, user, itemsChart, applyCustAdjToItems, rateAdjustment, flags);

                    // Distance always runs, even when recalculateItems is false, so the distance
                    // line is added, repriced or removed on every rating.
                    rateReturnValue = RateDistance(rateReturnValue, user, itemsChart, applyCustAdjToItems, rateAdjustment);

                    if (flags.recalculateItems) rateReturnValue = RateOtherItems(rateReturnValue, itemsChart, user, applyCustAdjToItems, rateAdjustment);

                    if (flags.recalculateSurcharges)
                    {
                        // Surcharges are added before sales tax so that tax is calculated on a
                        // list that already holds them.
                        rateReturnValue.orderItems = surchargeService.CalculateSurcharges(surchargeCharts, rateReturnValue.order, rateReturnValue.orderItems, user);
                        rateReturnValue.orderItems = salesTaxService.CalculateSalesTax(rateReturnValue.order, rateReturnValue.orderItems, user, orderType);
                    }


                    items = rateReturnValue.orderItems;


                    // Both comment fields are cleared and rebuilt from each item's
                    // rateExplanation, so the base rate comment ends up describing every line, not
                    // just the base item.
                    if (rateReturnValue.baseRate == null) rateReturnValue.baseRate = new BaseRate();
                    rateReturnValue.baseRate.baseRateComment = null;
                    rateReturnValue.baseRate.baseRateCommentClassic = null;
                    // Total the item prices and collect their explanations
                    if (items != null && items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            // Items with no price count as zero; for example base 20.00, pieces
                            // 5.00, distance 3.50 and a null-priced item total 28.50.
                            calculatedBaseRateValue = calculatedBaseRateValue + (item.price ?? 0.00M);

                            // Classic mode collects explanations into baseRateCommentClassic;
                            // otherwise they go into baseRateComment, and the other field stays
                            // null.
                            if (profile.isItemCommentClassicModeEnabled)  rateReturnValue.baseRate.baseRateCommentClassic = rateReturnValue.baseRate.baseRateCommentClassic + item.rateExplanation;
                            else                                          rateReturnValue.baseRate.baseRateComment = rateReturnValue.baseRate.baseRateComment + item.rateExplanation;
                        }
                    }

                    // The order carries the rated list from here on, which CalculateDriverPay
                    // below receives.
                    order.items = items;
                }

                PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("GetRateForOrder entire rating", itemsRateWatch);
            }


            // Driver Pay
            var payList = new OrderDriversItemPays[2];
            // The call returns two pay sets: index 0 becomes the current driver pays and index 1
            // the historical ones. After this, unless updateTimeWindows is set, the original
            // windows are put back so saving the rated order does not re-trigger window updates.
            payList = ratingService.CalculateDriverPay(order, user, flags.rateDriverPayWithOverrides, flags.rateDriverPay, flags.allowReratingLocked, flags.isRecurringOrder, false, null);


            // Set time window changes (prevents infinite loop updates to insert/update)
            if (!flags.updateTimeWindows) TimeWindowUtility.SetTimeWindowsOnOrder(order, originalTimeWindows);

            // Return stuff
            rateReturnValue.baseRate.rate = calculatedBaseRateValue;
            // When rating was skipped, items is null and the total is 0, so the caller receives no
            // item list and a zero base rate.
            rateReturnValue.orderItems = items;
            rateReturnValue.order = order;
            rateReturnValue.currentDriverPaysForOrder = payList[0];
            rateReturnValue.historicalDriverPaysForOrder = payList[1];

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("GetRateForOrder", rateWatch);

            return rateReturnValue;

        }

        #region Distance and Item Rating

        /// <summary>
        /// Splits the order's stored items by whether their item id is in the chart's available
        /// list for this order type. Items outside it are carried over untouched, and an item with
        /// a null itemId is added to no list.
        /// </summary>
        private ItemLists BuildItemList(User user, OrderItems originalItems, List<AccessorialItemSimplified> accessorialItems, decimal? orderId, int rateChart, decimal rateAdjustment, int orderType, bool deleteExistingItems, bool rateItems)
        {
            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();
            var ratingService = new RatingService();
            var itemsToRate = new ItemLists();
            var oD = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
            // The allowed ids come from the item chart and order type; only these may be created,
            // edited or deleted here.
            var availableItems = oD.RetrieveAvailableRateItems(orderType, rateChart);
            var allowedIds = availableItems.Select(x => x.id).ToList();


            // Get the existing item IDs.
            var originalIds = originalItems.Where(x => x != null && x.itemId != null).Select(x => x.itemId.Value).ToList();

            // Find items that are not allowed to be modified
            var nonModifiableIds = originalIds.Except(allowedIds).ToList();

            // Don't check non-rateable
            var rateableIds = originalItems.Where(x => x.itemId != null && nonModifiableIds.Contains(x.itemId.Value)).ToList();
            // Existing items whose itemId is not allowed for this chart are kept unchanged in
            // every branch.
            itemsToRate.onDemandItems.AddRange(rateableIds);


            // Add accessorial items (deprecated)
            if (accessorialItems != null && accessorialItems.Count > 0)
            {
                // Determine a list of items we can edit
                var editableIds = originalIds.Intersect(allowedIds).ToList();


                // With caller-supplied accessorial items, the existing and requested ids are
                // compared as sets; for example existing allowed {7, 9} and requested {9, 12} with
                // 12 allowed give edit {9}, create {12}, delete {7}.
                var providedIds = accessorialItems.Select(y => y.id).ToList();


                // Requested ids not available on this chart are dropped silently.
                var providedAllowedIds = providedIds.Intersect(allowedIds).ToList();


                // Ids both requested and already on the order get a quantity update instead of a
                // new line.
                var idsToEdit = providedAllowedIds.Intersect(editableIds).ToList();


                // Allowed ids already on the order but not requested; they are left out of the
                // item list whether or not deleteExistingItems is set.
                var idsToDelete = editableIds.Except(providedAllowedIds).ToList();


                // If the user has specified that they want to delete existing items, delete the ones that are not specified.
                if (deleteExistingItems)
                {
                    // Deletion returns the order item row ids (id), not the chart item ids
                    // (itemId) used for the set comparisons above.
                    itemsToRate.itemIdsToDelete = originalItems.Where(x => x.itemId.HasValue && idsToDelete.Contains(x.itemId.Value)).Select(y => y.id).ToList();

                }

                // Create new items for those that don't exist
                var idsToCreate = providedAllowedIds.Except(editableIds).ToList();

                // New lines are built by RatingService.CreateItem from the requested entry, with
                // the chart, adjustment and order type passed through and rateItems deciding
                // whether it is priced.
                foreach (var additionalCreationId in idsToCreate)
                {
                    // First is used, so if an id is requested twice only the first entry's data
                    // creates the line.
                    var tempCreation = accessorialItems.First(x => x.id == additionalCreationId);

                    var newItem = ratingService.CreateItem(user, tempCreation, orderId, rateChart, rateAdjustment, orderType, rateItems);

                    itemsToRate.onDemandItems.Add(newItem);
                }


                // Update quantity of ones that exist
                foreach (var additionalUpdateId in idsToEdit)
                {
                    // The stored item object itself is changed and added, so the new quantity is
                    // also seen through the list passed in.
                    var tempItem = originalItems.First(x => x.itemId == additionalUpdateId);
                    var tempEdit = accessorialItems.First(x => x.id == additionalUpdateId);

                    // Only the quantity is copied from the request; the price is left for the
                    // later pricing steps.
                    tempItem.quantity = tempEdit.qty;

                    itemsToRate.onDemandItems.Add(tempItem);
                }
            }
            else
            {
                // Without accessorial input, deleteExistingItems marks every allowed existing item
                // for deletion and keeps none of them; otherwise all allowed items are kept as
                // they are.
                if (deleteExistingItems)
                {
                    var itemIdsToDelete = originalIds.Intersect(allowedIds).ToList();
                    itemsToRate.itemIdsToDelete = originalItems.Where(x => x.itemId.HasValue && itemIdsToDelete.Contains(x.itemId.Value)).Select(y => y.id).ToList();
                }
                else itemsToRate.onDemandItems.AddRange(originalItems.Where(x => x != null && x.itemId.HasValue && allowedIds.Contains(x.itemId.Value)));
            }

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("BuildItemList", watch);

            return itemsToRate;

        }


        /// <summary>
        /// Rates the base chart.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="items">The items.</param>
        /// <param name="user">The user.</param>
        /// <param name="baseRateParameters">The base rate parameters.</param>
        /// <param name="itemCommentClassicMode">if set to <c>true</c> [item comment classic mode].</param>
        /// <returns>Altered items list.</returns>
        private RateReturnValue BaseRate(RateReturnValue rateReturnValue, BaseRateParameters baseRateParameters, User user, bool itemCommentClassicMode, RateOrderFlags flags)
        {
            // Finds or creates the base-rate line (itemId 0) and prices it from the calculated
            // base rate or from an override value.
            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

            var baseRate = new BaseRate();
            var ratingService = new RatingService(dbLayer);

            // An override value replaces the calculated rate entirely, so the chart calculation is
            // skipped; the user's override permission check runs first.
            bool overridden = flags.overrideBaseRateValue.HasValue;

            if (overridden)    user.ValidateOverrideRatePermission();
            else               baseRate = ratingService.CalculateBaseRate(baseRateParameters);

            // Base rates are stored as an item. Find it. Otherwise, create one
            OrderItem baseRateItem = null;
            var baseRateItemCreated = false;
            var items = rateReturnValue.orderItems;
            var order = rateReturnValue.order;
            var orderId = order.id;
            
            // Any existing line with itemId 0 is treated as the base rate line.
            if (items != null && items.Count > 0)       baseRateItem = items.Find(x => x.itemId == (int?)0);
            if (baseRateItem == null)
            {
                // Creating a new base line puts any non-invoiced order back to NEW so the status
                // step below marks it rated again.
                if (order.status != ORDER_STATUS.INVOICED) order.status = ORDER_STATUS.NEW;

                // The new line copies rate adjustment settings from the calculation data, which
                // are null when the rate was overridden.
                baseRateItem = CreateBasicOnDemandItem(orderId, user, baseRate?.rateCalculationData);

                baseRateItemCreated = true;
            }
            else
            {
                // Set the rate adjustment (should be calculated based on the users rate)
                decimal applyRateAdjustment;
                // A percent adjustment is a fraction of the calculated rate; for example 0.10 on a
                // rate of 50.00 adds 5.00 and appends "(Inet User Adj 5.00)" to the comment, while
                // a non-percent value is added as an amount.
                if (baseRateItem.rateAdjustmentIsPercent != true) applyRateAdjustment = baseRateItem.rateAdjustment ?? 0;
                else                                              applyRateAdjustment = (baseRateItem.rateAdjustment ?? 0) * (baseRate.rate ?? 0);
                var rateAdjustment = applyRateAdjustment;

                if (rateAdjustment != 0.00M)
                {
                    // Zero adjustments add nothing to the rate or comment.
                    var rateAdjustmentString = rateAdjustment.ToString("f2");
                    baseRate.rate = baseRate.rate + rateAdjustment;
                    baseRate.baseRateComment = baseRate.baseRateComment + "(Inet User Adj " + rateAdjustmentString + ")";
                }

              
            }

            // Fixed fields are rewritten on every run, so an existing line's description and
            // quantity always match the base-rate entry.
            baseRateItem.itemId = 0;
            baseRateItem.itemDescription = STANDARD_ORDER_ITEM.BASE_RATE.GetDescription();
            baseRateItem.quantity = 1;
     


            // Applied after the adjustment above so the override value is the final rate and the
            // comments show only the override text.
            if (overridden)
            {
                baseRate.rate = flags.overrideBaseRateValue;
                baseRate.baseRateComment = BASE_RATE_OVERRIDDEN_EXPLANATION;
                baseRate.baseRateCommentClassic = BASE_RATE_OVERRIDDEN_EXPLANATION;
            }

            
            // The base line rounds half away from zero, for example 12.345 becomes 12.35, unlike
            // the other lines, which truncate.
            baseRateItem.price = Math.Round(baseRate.rate ?? 0, 2, MidpointRounding.AwayFromZero);
            baseRateItem.rateExplanation = baseRate.baseRateComment;
          
            // The comment field is set only in classic mode; otherwise the existing line's comment
            // is left as it was.
            if (itemCommentClassicMode) baseRateItem.comment = baseRate.baseRateCommentClassic;

            // A NEW order becomes CREDITCARD when it holds card data in ccxml, otherwise RATED;
            // other statuses are left alone.
            if (order.status == ORDER_STATUS.NEW) order.status = string.IsNullOrEmpty(order.ccxml) ? ORDER_STATUS.RATED : ORDER_STATUS.CREDITCARD; // Set rate status

            // Only newly created lines are appended; an existing line was edited in place inside
            // the list.
            if (baseRateItemCreated) rateReturnValue.AddOrderItem(baseRateItem);

            rateReturnValue.baseRate = baseRate;
            rateReturnValue.order = order;

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("BaseRate", watch);

            return rateReturnValue;  
        }


        /// <summary>
        /// Rates the items.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="items">The items.</param>
        /// <param name="user">The user.</param>
        /// <param name="distanceRateMethod">The distance rate method.</param>
        /// <param name="itemRateChart">The item rate chart.</param>
        /// <param name="applyRateAdjustmentToItems">if set to <c>true</c> [apply rate adjustment to items].</param>
        /// <param name="rateAdjustment">The rate adjustment.</param>
        /// <returns>Items rated.</returns>
        private RateReturnValue RateItems(RateReturnValue rateReturnValue, User user, int itemRateChart, bool applyRateAdjustmentToItems, decimal rateAdjustment, RateOrderFlags flags)
        {
            // Handles the pieces line (item 3) and the weight line (item 4), using an override
            // value for either one when its flag has a value.
            bool piecesOverridden = flags.overridePiecesRateValue.HasValue;
            bool weightOverridden = flags.overrideWeightRateValue.HasValue;

            // One permission check covers both overrides before any line is touched.
            if (piecesOverridden || weightOverridden) user.ValidateOverrideRatePermission();


            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();
            var order = rateReturnValue.order;
            var items = rateReturnValue.orderItems;
            // Missing pieces or weight are rated and stored as quantity 0.
            var pieces = order.pieces ?? 0;
            var weight = order.weight ?? 0;
            var orderType = order.orderType;
            var orderId = order.id;
            var rateAdjustmentIsPercent = rateReturnValue.rateAdjustmentIsPercent;
            var ratingService = new RatingService();
            OrderItem onDemandItem = null;

            // The customer adjustment reaches the item chart only when the customer applies
            // adjustments to items; otherwise 0 is passed.
            decimal actualItemRateAdjustment = applyRateAdjustmentToItems ? rateAdjustment : 0.00M;

            // The loop order puts pieces before weight, so when both lines are new they are
            // appended in that order.
            var itemIds = new List<int> { 3, 4 }; // only pieces and weight
            bool itemCreated = false;

            foreach (int itemId in itemIds)
            {
                ItemRate items_rate = null;
                var isPieceItem = itemId == 3;
                var itemOverridden = isPieceItem ? piecesOverridden : weightOverridden;
                // The chart rate is looked up only for a line that is not overridden; an
                // overridden line takes its price from the flags below instead.
                if (isPieceItem && !piecesOverridden)
                {
                    var itemRateRequest = ratingService.BuildItemRequest(itemRateChart, actualItemRateAdjustment, 3, pieces, orderType);
                    items_rate = ratingService.CalculateItemRate(itemRateRequest, user);
                }
                else if (!isPieceItem && !weightOverridden)
                {
                    var itemRateRequest = ratingService.BuildItemRequest(itemRateChart, actualItemRateAdjustment, 4, weight, orderType);
                    items_rate = ratingService.CalculateItemRate(itemRateRequest, user);
                }

                // Check for existing item
                if (items != null && items.Count > 0)       onDemandItem = items.Find(x => (int?)x.itemId == itemId);
                // A missing line is created with the base rate's adjustment data and appended
                // after it is filled in.
                if (onDemandItem == null)
                {
                    onDemandItem = CreateBasicOnDemandItem(orderId, user, rateReturnValue?.baseRate?.rateCalculationData);
                    itemCreated = true;
                }



                // build the on demand item
                onDemandItem.itemId = itemId;
                // The description comes from the STANDARD_ORDER_ITEM value at the same index as
                // the item id.
                onDemandItem.itemDescription = EnumUtility.GetByIndex<STANDARD_ORDER_ITEM>(itemId).Value.GetDescription();
                onDemandItem.quantity = isPieceItem ? pieces : weight;

                if (!itemOverridden)
                {
                    // The rate is truncated, not rounded, to two decimals; for example 12.349
                    // becomes 12.34.
                    onDemandItem.price = Convert.ToDecimal(string.Format("{0:}", Math.Truncate(items_rate.rate * 100) / 100));
                    onDemandItem.rateExplanation = items_rate.itemRateComment;
                }
                else
                {
                    // The override value is used as the line price as given, without rounding.
                    onDemandItem.price = isPieceItem ? flags.overridePiecesRateValue : flags.overrideWeightRateValue;
                    onDemandItem.rateExplanation = isPieceItem ? PIECES_OVERRIDDEN_EXPLANATION : WEIGHT_OVERRIDDEN_EXPLANATION;
                }


                // Add the item to order if it's not there
                if (itemCreated) rateReturnValue.AddOrderItem(onDemandItem);
                // Both are reset per pass so the weight line is looked up afresh and is not the
                // pieces line left over from the first pass.
                onDemandItem = null;
                itemCreated = false;
                
            }

            rateReturnValue.order = order;
            rateReturnValue.rateAdjustmentIsPercent = rateAdjustmentIsPercent;

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("RateItems", watch);

            return rateReturnValue;

        }


        /// <summary>
        /// Rates the distance.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="items">The items.</param>
        /// <param name="user">The user.</param>
        /// <param name="distanceRateMethod">The distance rate method.</param>
        /// <param name="itemRateChart">The item rate chart.</param>
        /// <param name="applyRateAdjustmentToItems">if set to <c>true</c> [apply rate adjustment to items].</param>
        /// <param name="rateAdjustment">The rate adjustment.</param>
        /// <returns>Altered items.</returns>
        private RateReturnValue RateDistance(RateReturnValue rateReturnValue, User user, int itemRateChart, bool applyRateAdjustmentToItems, decimal rateAdjustment)
        {
            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();
            var order = rateReturnValue.order;
            var items = rateReturnValue.orderItems;

            var profileService = new ProfileService();
            var profile = profileService.GetGlobalProfile();
            // The stored distance is taken as miles and converted when the profile rates by
            // kilometres; for example 10 becomes 16.09344 and then 16.
            var distanceConverted = Convert.ToInt32((order.distance ?? 0) * KM_VALUE);
            // Convert.ToInt32 rounds to the nearest whole number with halves to even, so 12.5
            // rates as 12 and 13.5 as 14.
            int distance = profile.distanceRateMethod == DISTANCE_UNIT.KILOMETERS ? distanceConverted : Convert.ToInt32(order.distance ?? 0);
            var onDemandItemDb = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandItemDb();

            bool rateAdjustmentIsPercent = rateReturnValue.rateAdjustmentIsPercent;
            var ratingService = new RatingService();
            var oRatingMethods = new RatingDbLayer();
            OrderItem onDemandItem = null;
            List<BillingItem> billingItems = null;
            // As with pieces and weight, the customer adjustment is passed only when it applies to
            // items.
            decimal actualItemRateAdjustment = applyRateAdjustmentToItems ? rateAdjustment : 0.00M;
            bool itemCreated = false;
            var orderId = order.id;


            // Find out if we are adding a distance item
            billingItems = oRatingMethods.LookUpBillingItem(itemRateChart, order.orderType);
            // A distance line is priced only when the item chart for this order type lists billing
            // item -1.
            var rateDistance = billingItems.Exists(x => x.Id == -1);


            if (rateDistance)
            {

                // Calculate distance cost
                var itemRateRequest = ratingService.BuildItemRequest(itemRateChart, actualItemRateAdjustment, -1, distance, order.orderType);

                // The whole distance is sent as the quantity for item -1, and the chart returns
                // the price for it.
                var distanceRate = ratingService.CalculateItemRate(itemRateRequest, user);

                // Update the order price
                // Check for existing item
                if (items != null && items.Count > 0)    onDemandItem = items.Find(x => x.itemId == -1);
                if (onDemandItem == null)
                {
                    onDemandItem = CreateBasicOnDemandItem(orderId, user, rateReturnValue?.baseRate?.rateCalculationData);
                    itemCreated = true;
                }
                             
                // build the on demand item
                onDemandItem.itemId = -1;
                onDemandItem.itemDescription = STANDARD_ORDER_ITEM.DISTANCE.GetDescription();
                // The quantity is the whole-number distance used for pricing, not the raw order
                // distance.
                onDemandItem.quantity = distance;
                // Truncated to two decimals like the pieces and weight lines.
                onDemandItem.price = Convert.ToDecimal(string.Format("{0:}", Math.Truncate(distanceRate.rate * 100) / 100));
                onDemandItem.rateExplanation = distanceRate.itemRateComment;


                // Add the item to order if it's not there
                if (itemCreated) rateReturnValue.AddOrderItem(onDemandItem);
            }
            else
            { // Make sure we remove the item if it exists if not rating distance
                // When the chart no longer offers distance, every -1 line is removed so an old
                // distance charge does not stay in the total.
                onDemandItem = items.Find(x => x.itemId == -1);
                if (onDemandItem != null)              rateReturnValue.orderItems.RemoveAll(x => x.itemId == -1);
            }

            rateReturnValue.order = order;
            rateReturnValue.rateAdjustmentIsPercent = rateAdjustmentIsPercent;

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("RateDistance", watch);

            return rateReturnValue;
        }

        /// <summary>
        /// Rates the other items.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="items">The items.</param>
        /// <param name="user">The user.</param>
        /// <param name="distanceRateMethod">The distance rate method.</param>
        /// <param name="itemRateChart">The item rate chart.</param>
        /// <param name="applyRateAdjustmentToItems">if set to <c>true</c> [apply rate adjustment to items].</param>
        /// <param name="rateAdjustment">The rate adjustment.</param>
        /// <returns>Altered items.</returns>
        private RateReturnValue RateOtherItems(RateReturnValue rateReturnValue, int itemRateChart, User user, bool applyRateAdjustmentToItems, decimal rateAdjustment)
        {
            var watch = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();
            var order = rateReturnValue.order;
            var items = rateReturnValue.orderItems;
            ISurchargeDbLayer surchargeRates = new SurchargeDbLayer();
            var customerService = new CustomerService();
            var ratingService = new RatingService();
            var type = order.orderType;
            bool rateAdjustmentIsPercent = rateReturnValue.rateAdjustmentIsPercent;

            // The customer is loaded again so the surcharge charts used here are the customer's
            // own ids, without the defaults filled in earlier.
            var customer = customerService.GetCustomer(order.custId, user);
            var surchargeCharts = customer.surchargeRateCharts.Select(x => x.surchargeChartId).ToList();


            // The same item-adjustment rule as the other item steps.
            var actualItemRateAdjustment = applyRateAdjustmentToItems ? rateAdjustment : 0.00M;

            // Get non rated itmes
            var itemIds = surchargeRates.ListNonSurchargeItems(type, itemRateChart, surchargeCharts);

            // calculate other items
            if (itemIds != null && itemIds.Count > 0)
            {
                // set the prices
                if (items != null && items.Count > 0)
                {
                    foreach (var tempProperty in items)
                    {
                        // Only existing lines whose itemId is in the non-surcharge list returned
                        // for this chart are repriced; this step never adds lines.
                        if (!tempProperty.itemId.HasValue || !itemIds.Contains(tempProperty.itemId.GetValueOrDefault())) continue;

                        // Each line is priced from its own quantity, with 0 used when the quantity
                        // is null.
                        var itemRateRequest = ratingService.BuildItemRequest(itemRateChart, actualItemRateAdjustment, tempProperty.itemId.GetValueOrDefault(), tempProperty.quantity.GetValueOrDefault(), order.orderType);
                        var itemRate = ratingService.CalculateItemRate(itemRateRequest, user);

                        // Truncated to two decimals, the same as the other chart items.
                        tempProperty.price = Convert.ToDecimal(string.Format("{0:}", Math.Truncate(itemRate.rate * 100) / 100));
                        // no adjustment to description for rate adjust

                        tempProperty.rateAdjustment = rateReturnValue?.baseRate?.rateCalculationData?.rateAdjustment;
                        // Adjustment settings are copied from the base rate calculation, or set to
                        // null when no base rate was calculated in this call.
                        tempProperty.rateAdjustmentIsPercent = rateReturnValue?.baseRate?.rateCalculationData?.rateAdjustmentIsPercent;
                    }
                }
            }

            rateReturnValue.order = order;
            rateReturnValue.rateAdjustmentIsPercent = rateAdjustmentIsPercent;


            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("RateOtherItems", watch);
            
            return rateReturnValue;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// {0} receives the rate chart id and {1} the order type id.
        /// </summary>
        public static readonly string RATE_CHART_INACTIVE_ERR_FMT = "The rate chart for ID = '{0}' and order type = '{1}' has been deactivated";

        /// <summary>
        /// Builds the rate parameters.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <param name="items">The items.</param>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <returns>The rate parameters used to rate.</returns>
        private BaseRateParameters BuildRateParameters(int rateChart, decimal rateAdjustment, OrderBase order, User user)
        {
            // Collects the order fields the base rate calculation reads, replacing nulls with
            // defaults so the calculation always gets values.
            var baseRateParameters = new BaseRateParameters();
            var oD = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
            var orderId = order.id;

            baseRateParameters.user = user;
            baseRateParameters.custId = order.custId;
            // The placed date is always today, not the order's own date.
            baseRateParameters.datePlaced = DateTime.Today;
            baseRateParameters.destination = order.destination;
            // Missing distance, pieces and weight are sent as 0.
            baseRateParameters.distance = order.distance ?? default(double);
            // Null times become the SQL Server minimum date instead of null.
            baseRateParameters.dueTimeFrom = order.dueTimeFrom.GetSqlServerMinIfNull();
            baseRateParameters.dueTimeTo = order.dueTimeTo.GetSqlServerMinIfNull();
            baseRateParameters.omitSurcharges = false;
            baseRateParameters.orderType = order.orderType;
            baseRateParameters.origin = order.origin;

            // Recurring orders get no parcels at all; other orders use parcels already on the
            // order, or load them when the order is saved, or get an empty list.
            if (!(order is RecurringOrder))
            {
                if (order.parcels == null)  baseRateParameters.parcels = orderId != null  ? oD.RetrieveOnDemandParcels(orderId, user) : new Parcels();
                else                        baseRateParameters.parcels = order.parcels;
            }

            baseRateParameters.pieces = order.pieces ?? default(int);
            baseRateParameters.rateAdjustment = rateAdjustment;
            baseRateParameters.rateChart = rateChart;
            baseRateParameters.readyTimeFrom = order.readyTimeFrom.GetSqlServerMinIfNull();
            baseRateParameters.readyTimeTo = order.readyTimeTo.GetSqlServerMinIfNull();
            baseRateParameters.weight = order.weight ?? default(int);
            // Always 0 here.
            baseRateParameters.zoneSet = 0; // Zone sets NOT used in main rating

            return baseRateParameters;
        }

        /// <summary>
        /// Validates that the desired rate chart is not deactivated, throws a DataValidationException
        /// if it's deactivated.
        /// </summary>
        /// <param name="rateChartId">The rate chart id.</param>
        /// <param name="orderTypeId">The order type id.</param>
        /// <exception cref="DataValidationException"></exception>
        private void ValidateRateChartIsActive(int rateChartId, int? orderTypeId)
        {
            // A null order type is rejected before the database check.
            ValidationUtility.ValidateArgumentNonNull(orderTypeId, "orderTypeId");

            // The exception goes through GetExceptionForLogging before it is thrown, and its
            // message names both the chart and the order type.
            if (!dbLayer.IsRateChartActive(rateChartId, orderTypeId.Value))
                throw ExceptionUtility.GetExceptionForLogging(new DataValidationException(string.Format(RATE_CHART_INACTIVE_ERR_FMT, rateChartId, orderTypeId)));
        }


        /// <summary>
        /// Creates a basic version of an on demand item.
        /// </summary>
        /// <param name="orderId">The order id.</param>
        /// <param name="user">The user.</param>
        /// <returns>A basic on demand item.</returns>
        private OrderItem CreateBasicOnDemandItem(decimal? orderId, User user, RateCalculationData baseRateCalcData)
        {
            // Builds the empty line that BaseRate, RateItems and RateDistance fill in when the
            // line they need is missing.
            var item = new OrderItem();

            // The order id is null for an unsaved order, so the line is not yet linked to a stored
            // order.
            item.orderId = orderId;
            item.createdBy = user.GetCreatedByUpdatedByString();

            // Both adjustment fields stay null when no calculation data exists, for example when
            // the base rate was overridden.
            item.rateAdjustment           = baseRateCalcData?.rateAdjustment;
            item.rateAdjustmentIsPercent  = baseRateCalcData?.rateAdjustmentIsPercent;

            return item;
        }


        #endregion

        /// <summary>
        /// Items to rate and item ids to delete.
        /// </summary>
        private class ItemLists
        {
            /// <summary>
            /// Both lists start empty, so BuildItemList can add to them on every branch;
            /// itemIdsToDelete holds order item row ids.
            /// </summary>
            public OrderItems onDemandItems = new OrderItems();
            public List<int> itemIdsToDelete = new List<int>();
        }
    }
}
