/*
 * Recalculates the surcharge line items on an order and returns or saves them.
 * CalculateOrderSurcharge loads the order and its items and resolves the customer's surcharge
 * chart ids. It shifts the ready and due times by a server offset, clears or deletes the existing
 * surcharge items through RemoveSurcharges, reloads the items, and then saves the items produced
 * by CalculateSurcharges. CalculateSurcharges prices each scheduled surcharge from the summed
 * prices of its inclusion items, using an optional zone-based advanced rate, and merges results
 * across charts according to the global profile's conflict resolution setting. Items marked as a
 * manual user override are left untouched by both removal and calculation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Daos;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Order;
using PerformanceMonitoring;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public class OrderRateSurchargeService : IOrderRateSurchargeService
    {
        #region Constants

        /// <summary>
        /// Message for an unrecognised profile conflict resolution value, where {0} is the value
        /// and {1} is the delimited list of enum values.
        /// </summary>
        private const string INVALID_SURCHARGE_CONFLICT_RES_TYPE_FMT = "{0} is not a valid surcharge conflict resolution type.  Valid values are: {1}";

        #endregion Constants

        #region Members

        /// <summary>
        /// Connection wrapper; in the single-argument constructor both database layers are built on
        /// it, so they share it.
        /// </summary>
        IdbUtility db;
        private readonly ISurchargeDbLayer surchargeDbLayer;
        private readonly IRatingDbLayer ratingDbLayer;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Builds a dbUtility from the configured connection string and chains to the
        /// single-argument constructor.
        /// </summary>
        public OrderRateSurchargeService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public OrderRateSurchargeService(IdbUtility dbUtility)
        {
            this.db = dbUtility;

            this.surchargeDbLayer = new SurchargeDbLayer(this.db);
            this.ratingDbLayer = new RatingDbLayer(this.db);
        }

        /// <summary>
        /// Takes the layers as given, so they need not be built on the supplied db utility.
        /// </summary>
        public OrderRateSurchargeService(IdbUtility dbUtility, ISurchargeDbLayer surchargeDb, IRatingDbLayer ratingDb)
        {
            this.db = dbUtility;

            this.surchargeDbLayer = surchargeDb;
            this.ratingDbLayer = ratingDb;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Does nothing unless the order loads, its orderType is not negative and it has at least
        /// one item. clearOnly is passed to RemoveSurcharges: true zeroes existing surcharge items,
        /// false deletes them. Items are always read through the on-demand service, even for a
        /// recurring order.
        /// </summary>
        public void CalculateOrderSurcharge(decimal? orderId, User user, bool clearOnly, bool isRecurringOrder)
        {
            IOnDemandService onDemandOrderService = new OnDemandService();
            //get order object
            OrderBase order = null;
            // A recurring order still goes through removal, but CalculateSurcharges returns the
            // items unchanged for it, so it ends with its surcharges cleared or deleted and none
            // recalculated.
            if (isRecurringOrder && orderId != null)
            {
                //have to get recurring object then pass it in
                order = (new RecurringOrderService()).Get(orderId.Value, user);
            }
            else
            {
                // orderId may be null on this path; it is passed through as is.
                order = onDemandOrderService.RetrieveOnDemandOrder(orderId, user, false);
            }
            //get OrderItems object
            OrderItems orderItemList = onDemandOrderService.RetrieveOnDemandItems(orderId, user, false);

            if (order != null && order.orderType > -1 && orderItemList != null && orderItemList.Count > 0)
            {
                //get customer and get list of surcharge ids
                ICustomerService customerService = new CustomerService();
                Customer customer = customerService.GetCustomer(order.custId, user);
                // Chart ids keep the customer's order, which decides which chart wins under the
                // FIRST conflict resolution.
                List<int> surchargeRateChartIds = customer.surchargeRateCharts.Select(x => x.surchargeChartId).ToList();
                //if we don't have an id, we need to use the default
                if (surchargeRateChartIds != null)
                {
                    for (int i = 0; i < surchargeRateChartIds.Count; i++)
                    {
                        // Ids below 1 are replaced by the default chart, so [0, 5] becomes
                        // [default, 5]; this can produce duplicate ids if the customer already has
                        // the default chart.
                        if (surchargeRateChartIds[i] < 1)
                        {
                            surchargeRateChartIds[i] = this.ratingDbLayer.GetDefaultRateChart().surchargeChartId;
                        }
                    }
                }

                // Update order date times for server time zone
                if (order.readyTimeFrom != null)
                {
                    // Ready times use the origin postal code and due times use the destination,
                    // each with the offset for that moment. For example, an offset of -60 moves
                    // 10:00 to 09:00. The shift must precede CalculateSurcharges, whose schedule
                    // lookup takes these times. Only this in-memory order object changes.
                    var serverOffset = TimezoneService.GetTimeZoneOffsetByPostalCode(order.origin.zip, order.readyTimeFrom ?? DateTime.MinValue).serverOffset;
                    order.readyTimeFrom = order.readyTimeFrom?.AddMinutes(serverOffset);
                }
                if (order.readyTimeTo != null)
                {
                    var serverOffset = TimezoneService.GetTimeZoneOffsetByPostalCode(order.origin.zip, order.readyTimeTo ?? DateTime.MinValue).serverOffset;
                    order.readyTimeTo = order.readyTimeTo?.AddMinutes(serverOffset);
                }
                if (order.dueTimeFrom != null)
                {
                    var serverOffset = TimezoneService.GetTimeZoneOffsetByPostalCode(order.destination.zip, order.dueTimeFrom ?? DateTime.MinValue).serverOffset;
                    order.dueTimeFrom = order.dueTimeFrom?.AddMinutes(serverOffset);
                }
                if (order.dueTimeTo != null)
                {
                    var serverOffset = TimezoneService.GetTimeZoneOffsetByPostalCode(order.destination.zip, order.dueTimeTo ?? DateTime.MinValue).serverOffset;
                    order.dueTimeTo = order.dueTimeTo?.AddMinutes(serverOffset);
                }

                // RemoveSurcharges may delete rows or replace list entries, so the items are
                // re-read before calculation, and true tells CalculateSurcharges not to clear them
                // a second time.
                RemoveSurcharges(order, orderItemList, surchargeRateChartIds, clearOnly, user);
                orderItemList = onDemandOrderService.RetrieveOnDemandItems(orderId, user, false);
                orderItemList = CalculateSurcharges(surchargeRateChartIds, order, orderItemList, user, true);
                //update the order items
                if (orderItemList != null && orderItemList.Count > 0)
                {
                    // Items with a positive id already exist and are updated; surcharge items
                    // created during calculation have no id yet and are inserted.
                    foreach (OrderItem orderItem in orderItemList)
                    {
                        if (orderItem.id > 0)
                            onDemandOrderService.UpdateOnDemandItem(orderItem, user, false);
                        else
                            onDemandOrderService.CreateOnDemandItem(orderItem, user);
                    }
                }
            }
        }

        /// <summary>
        /// For each chart, looks up the surcharges for the order type and acts only on the first
        /// order item whose itemId matches each one. A surcharge present in several charts is
        /// handled once per chart.
        /// </summary>
        private void RemoveSurcharges(OrderBase order, OrderItems orderItemList, List<int> surchargeRateChartIds, bool clearOnly, User user)
        {
            IOnDemandItem onDemandOrderItemService = new OnDemandItemDb();

            if (orderItemList != null && orderItemList.Count > 0)
            {
                foreach (int surchargeRateChart in surchargeRateChartIds)
                {
                    //get all the surcharge items from the db
                    List<ScheduleSurcharge> surcharges = this.surchargeDbLayer.GetSurcharges(surchargeRateChart, order.orderType);
                    if (surcharges != null && surcharges.Count > 0)
                    {
                        foreach (ScheduleSurcharge surcharge in surcharges)
                        {
                            //go through the order items to see if it's already added and if so, remove it or clear it
                            OrderItem orderItem = orderItemList.Find(x => x.itemId == surcharge.itemId);
                            if (orderItem != null && orderItem.comment != "Manual User Override" && orderItem.rateExplanation != "(Manual User Override - Surcharge)")
                            {
                                // Clearing keeps the row and sets its price to zero, which the
                                // FIRST resolution rule later treats as free to fill.
                                if (clearOnly)
                                {
                                    orderItem.price = 0;
                                    // An item not yet saved (id 0) is only zeroed in memory.
                                    if (orderItem.id != 0)
                                    {
                                        onDemandOrderItemService.Update(orderItem, user, false);
                                        //we have to remove it and re-add it, otherwise there are issues with updating
                                        //the same record twice between CFO order and delivery load
                                        orderItemList.Remove(orderItem);
                                        // The freshly selected row is appended at the end, so the
                                        // list order changes after a clear.
                                        OrderItem orderItem2 = onDemandOrderItemService.Select(orderItem.orderId, orderItem.id, user);
                                        orderItemList.Add(orderItem2);
                                    }
                                }
                                else
                                {
                                    // The deleted item stays in orderItemList, which is why the
                                    // caller reloads the items afterwards.
                                    onDemandOrderItemService.Delete(user, order.id, orderItem.id);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes the given list in memory and returns that same instance; nothing is saved here.
        /// When alreadyRemovedSurcharges is false, it first clears existing surcharges with
        /// clearOnly, which writes zero prices for saved items.
        /// </summary>
        public OrderItems CalculateSurcharges(List<int> surchargeRateChartIds, OrderBase order, OrderItems orderItemList, User user, bool alreadyRemovedSurcharges = false)
        {
            // The check runs before the null validation and the timer start, so recurring orders
            // skip all timing and work.
            if (order is RecurringOrder)
            {
                //currently we don't support surcharges for recurring orders
                return orderItemList;
            }

            Stopwatch sw = PerformanceMonitorUtility.StartWatch();

            IProfileService profileService = new ProfileService();
            GlobalProfile profile = profileService.GetGlobalProfile();

            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));

            if (!alreadyRemovedSurcharges)
            {
                this.RemoveSurcharges(order, orderItemList, surchargeRateChartIds, clearOnly: true, user: user);
            }

            // Zones are looked up once per call and reused for every surcharge on every chart.
            var originZones = this.ratingDbLayer.GetZones(order.origin);
            var destZones = this.ratingDbLayer.GetZones(order.destination);

            // A null chart list produces no surcharges, and the input list is returned unchanged.
            surchargeRateChartIds?.ForEach(surchargeRateChart =>
            {
                //get all the surcharge items from the db
                List<ScheduleSurcharge> surcharges = surchargeDbLayer.GetSurcharges(surchargeRateChart, order.orderType);

                List<int> surchargeItemIdList = surcharges?.Select(s => s.itemId)?.ToList();

                // Each inclusion row links a surcharge pkId to an itemId whose order price counts
                // toward that surcharge's base.
                var surchargeItemInclusionList = this.surchargeDbLayer.GetSurchargeInclusionItems(null, surchargeRateChart, order.orderType);

                // Only surcharges scheduled for the order's (server-shifted) ready and due times
                // come back, each with its settings.
                SurchargesWithSettings surchargesWithSettings = surchargeDbLayer.GetSurchargesInScheduleWithSettings(surchargeRateChart, order.orderType, order.readyTimeFrom, order.readyTimeTo, order.dueTimeFrom, order.dueTimeTo);
                surchargesWithSettings?.ForEach(surchargeWithSettings =>
                {
                    //flag to know if a new order item has to be created for the return output
                    bool newOrderItem = false;

                    // Always with settings
                    bool useSurcharge = true;

                    //go through the order items to see if it's already added and if so, remove it or clear it
                    ScheduleSurcharge surcharge = surchargeWithSettings.surcharge;

                    decimal surchargeableTotal = .00M;

                    // The same item is found again for later charts, so results from several
                    // charts merge onto one order item.
                    OrderItem orderItem = orderItemList?.Find(x => x.itemId == surcharge.itemId);
                    // A surcharge with no inclusion rows for its pkId produces nothing, because
                    // all the work below sits inside the non-empty check.
                    var filteredSurchargeItemInclusionList = surchargeItemInclusionList?.FindAll(
                        x => x.surchargePkId == surcharge.pkId);

                    // When surcharge is chosen because it includes a specific item, 
                    // the value should be based on all the items in the order that are in 
                    // the item group being surcharged
                    // (sum of prices for all items that are in item group being surcharged)

                    if (!filteredSurchargeItemInclusionList.IsNullOrEmpty())
                    {
                        // Adds the price of the first order item matching each inclusion row. For
                        // example, included items priced 100 and 50 give a total of 150; included
                        // items missing from the order add nothing.
                        filteredSurchargeItemInclusionList?.ForEach(filteredSurchargeItemInclusion =>
                        {
                            var matchingOrderItem = orderItemList?.Find(x => x.itemId == filteredSurchargeItemInclusion.itemId);
                            if (matchingOrderItem?.itemId != null)
                            {
                                surchargeableTotal += matchingOrderItem?.price ?? 0.00M;
                            }
                        });

                        // A new item starts at price 0 and is only added to the list further down,
                        // after the override check.
                        if (orderItem == null)
                        {
                            //Adding surcharge item to order
                            {
                                orderItem = new LordeVan.MiddleTier.DataAccess.Models.OrderItem();
                                orderItem.orderId = order.id;
                                orderItem.createdBy = user.GetCreatedByUpdatedByString();
                                orderItem.price = 0;

                                newOrderItem = true;
                            }
                        }

                        // A newly built item has no comment or explanation, so it always passes
                        // the manual override check.
                        if (useSurcharge && orderItem.comment != "Manual User Override" && orderItem.rateExplanation != "(Manual User Override - Surcharge)")
                        {
                            orderItem.itemId = surcharge.itemId;
                            orderItem.quantity = 1;
                            orderItem.itemDescription = surcharge.description;
                            // Replaces surcharge with advanced rate if it applies
                            var advancedRate = this.CalculateSurchargeAdvancedRateIfApplicable(surchargeWithSettings, originZones, destZones);
                            decimal calculatedSurcharge = 0.00M;
                            // Percent example: rate 10, total 150, plus 5 gives 20. A maximum of
                            // 18 caps that at 18, then an advanced minimum of 25 raises it to 25.
                            // Because the minimum is applied last, it wins over the maximum.
                            if (advancedRate.isPercent)
                            {
                                // Percent surcharges always use the total item price
                                // for percent rate calculation
                                if (surcharge.plus == null)
                                {
                                    calculatedSurcharge = ((advancedRate.rate / 100) * surchargeableTotal);
                                }
                                else
                                {
                                    calculatedSurcharge = ((advancedRate.rate / 100) * surchargeableTotal) + surcharge.plus ?? 0.00M;
                                }

                                if (surcharge.maximum != null && surcharge.maximum > 0 && calculatedSurcharge > surcharge.maximum)
                                {
                                    calculatedSurcharge = surcharge.maximum ?? 0.00M;
                                }
                                if (advancedRate.minimum != null && calculatedSurcharge < advancedRate.minimum)
                                {
                                    calculatedSurcharge = advancedRate.minimum ?? 0.00M;
                                }
                            }
                            else
                            {
                                // A flat rate is used as the amount directly, without the item
                                // total, plus, maximum or minimum.
                                calculatedSurcharge = advancedRate.rate;
                            }
                            // Rounds to cents with halves away from zero, so 12.345 becomes 12.35.
                            var roundedSurcharge = decimal.Round(calculatedSurcharge, 2, MidpointRounding.AwayFromZero);
                            // Gives, for example, "(Surcharge Chart #7)".
                            var rateExplanation = $"(Surcharge Chart #{surchargeRateChart})";
                            var updatedByMsg = user.GetCreatedByUpdatedByString();

                            // The new item is added before the switch, and every case below prices
                            // a new item.
                            if (newOrderItem) orderItemList.Add(orderItem);

                            switch (profile.surchargeConflictResolution)
                            {
                                case ProfileEnums.SURCHARGE_CONFLICT_RESOLUTION_TYPE.FIRST:
                                    // Only a new item or one still at zero takes a price, so the
                                    // first chart in list order that produces a non-zero amount
                                    // keeps it.
                                    if (newOrderItem || orderItem.price == 0)
                                    {
                                        orderItem.price = roundedSurcharge;
                                        orderItem.rateExplanation = rateExplanation;
                                        orderItem.updatedBy = updatedByMsg;
                                    }
                                    break;

                                case ProfileEnums.SURCHARGE_CONFLICT_RESOLUTION_TYPE.HIGHEST:
                                    // Compares the unrounded amount with the current price. For
                                    // example, a current 10.00 against 12.345 is replaced with
                                    // 12.35.
                                    if (orderItem.price < calculatedSurcharge)
                                    {
                                        orderItem.price = roundedSurcharge;
                                        orderItem.rateExplanation = rateExplanation;
                                        orderItem.updatedBy = updatedByMsg;
                                    }
                                    break;

                                case ProfileEnums.SURCHARGE_CONFLICT_RESOLUTION_TYPE.COMBINED:
                                    // Sums the amounts from every chart onto the same item.
                                    orderItem.price += roundedSurcharge;

                                    if (string.IsNullOrEmpty(orderItem.rateExplanation))
                                    {
                                        orderItem.rateExplanation = rateExplanation;
                                    }
                                    else
                                    {
                                        // Drops the closing parenthesis and appends the chart, so
                                        // "(Surcharge Chart #3)" becomes "(Surcharge Chart
                                        // #3+#7)".
                                        orderItem.rateExplanation = orderItem.rateExplanation.Substring(0, orderItem.rateExplanation.Length - 1);
                                        orderItem.rateExplanation += $"+#{surchargeRateChart})";
                                    }
                                    orderItem.updatedBy = updatedByMsg;
                                    break;

                                default:
                                    // Thrown for any profile value that is not FIRST, HIGHEST or
                                    // COMBINED, and the message lists the valid values.
                                    throw ExceptionUtility.GetExceptionForLogging(new ArgumentOutOfRangeException(string.Format(INVALID_SURCHARGE_CONFLICT_RES_TYPE_FMT, profile.surchargeConflictResolution, EnumUtility.GetDelimitedList<ProfileEnums.SURCHARGE_CONFLICT_RESOLUTION_TYPE>())));
                            }
                        }
                    }
                });
            });

            PerformanceMonitorUtility.EndWatchAndReport(nameof(CalculateSurcharges), sw);
            return orderItemList;
        }

        /// <summary>
        /// Resolves both addresses to rate zones and delegates to the zone-based overload.
        /// </summary>
        private AdvancedSurchargeRateReturnValue CalculateSurchargeAdvancedRateIfApplicable(SurchargeWithSettings surchargeWithSettings, Address origin, Address destination)
        {
            var originZones = ratingDbLayer.GetZones(origin);
            var destZones = ratingDbLayer.GetZones(destination);

            return CalculateSurchargeAdvancedRateIfApplicable(surchargeWithSettings, originZones, destZones);
        }

        /// <summary>
        /// Starts from the surcharge's own rate, percent flag and minimum, and replaces them only
        /// when advanced rating is enabled, both zone sets exist and the database has a rate for
        /// the origin/destination zone pair.
        /// </summary>
        public AdvancedSurchargeRateReturnValue CalculateSurchargeAdvancedRateIfApplicable(SurchargeWithSettings surchargeWithSettings, RateZones originZones, RateZones destZones)
        {
            var settings = surchargeWithSettings.settings;
            var surcharge = surchargeWithSettings.surcharge;
            // Surcharges use first defined zone index
            var zoneIndex = RatingUtility.GetZoneIndex(settings.zoneSet, 0);
            var returnValue = new AdvancedSurchargeRateReturnValue(surcharge.rate, surcharge.isPercent, surcharge.minimum);
            if (!settings.advancedRatingEnabled)
            {
                return returnValue;
            }
            else
            {
                // Will probably only apply rates if all zones are available
                if (originZones != null)
                {
                    // With origin zones but no destination zones, the origin values are read but
                    // the default rate is returned unchanged.
                    var originZone = originZones.zoneNames[zoneIndex];
                    var originMinimum = originZones.zoneMinimums[zoneIndex];
                    // Get advanced rate if there is one
                    if (destZones != null)
                    {
                        // Surcharges use first defined zone index
                        var destZone = destZones.zoneNames[zoneIndex];
                        // Destination minimum will override origin minimum
                        originMinimum = Math.Max(originMinimum, destZones.zoneMinimums[zoneIndex]);
                        var databaseRate = this.surchargeDbLayer.GetSurchargeAdvancedZone(surcharge.pkId, originZone, destZone);
                        if (databaseRate != null)
                        {
                            // A database row with a null rate gives a rate of 0.
                            returnValue.rate = databaseRate.rate ?? 0.00M;
                            returnValue.isPercent = databaseRate.isPercent;
                            // The minimum becomes the largest of the surcharge minimum (null
                            // treated as 0) and both zone minimums. For example, 5, 8 and 10 give
                            // 10.
                            returnValue.minimum = Math.Max(returnValue.minimum ?? 0.00M, originMinimum);
                        }
                    }
                }
            }

            return returnValue;
        }

        #endregion Public Methods
    }
}
