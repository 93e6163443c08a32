/*
 * Builds the adjusted pickup and delivery window times from order-type values or overrides plus a
 * time-window adjustment looked up by rate zones. It then compares obj.time with the adjusted
 * pickup cut-off on its own date. Past the cut-off it picks DeliverDays0to2 or DeliverDays3to5 by
 * deliver option; otherwise it uses ReadyFromTimeNotLaterThanAdjPickupWithin. Each rule runs
 * through TimeWindowUtility.ProcessRuleCalculation, and a response flagged exit is returned at
 * once. Ready-side orders with restricted pickup return the cut-off time dt rather than the rule
 * result.
 */
using System;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.Utilities.General;
using DateTimeUtility = LordeVan.Utilities.General.DateTimeUtility;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Rules
{
    public class DistributionAndScheduledBusinessLines : ReadyToDueToRule
    {
        /// <summary>
        /// These three are set by Calculate and kept on the instance; the window times carry time
        /// of day on a DateTime base.
        /// </summary>
        public DateTime adjPickupWithin { get; set; }
        public DateTime adjDeliverWithin { get; set; }
        public long adjDeliverDays { get; set; }

        private ITimeWindowService twSvc;
        private IRatingDbLayer ratingDb;

        public DistributionAndScheduledBusinessLines()
            : this(new TimeWindowService())
        {
        }

        /// <summary>
        /// The chained constructor first sets a new RatingDbLayer, which this body then replaces
        /// with the given one.
        /// </summary>
        public DistributionAndScheduledBusinessLines(IRatingDbLayer ratingDb)
            : this(new TimeWindowService())
        {
            this.ratingDb = ratingDb;
        }

        public DistributionAndScheduledBusinessLines(ITimeWindowService twSvc)
        {
            this.twSvc = twSvc;
            ratingDb = new RatingDbLayer();
        }

        public override ReadyToDueToResponse Calculate(ReadyToDueTo obj, DateTime readyTo)
        {
            var originZone = string.Empty;
            var destZone = string.Empty;

            var deliverDays = obj.orderType.deliverDayVal;

            // Zones are looked up only when twAdjRateZone is set and both origin and destination
            // exist; otherwise empty zone strings go to GetTimeWindowAdjustment.
            if (obj.orderType.twAdjRateZone != null)
            {
                var twRateType = obj.orderType.twAdjRateZone.GetValueOrDefault();

                if(obj.origin != null && obj.destination != null) 
                {
                    var timeAdjustmentZones = ratingDb.GetTimeAdjustmentZones(obj.origin, obj.destination, twRateType);

                    originZone = timeAdjustmentZones?.originZone ?? string.Empty;
                    destZone = timeAdjustmentZones?.destZone ?? string.Empty;
                }
            }

            var twAdjustment = twSvc.GetTimeWindowAdjustment(obj.orderType.id, originZone, destZone);
            // For non-override orders, a nonzero overrides value replaces the looked-up
            // adjustment, so pickupWithin 30 sets originAdjustment to 30 minutes.
            twAdjustment.originAdjustment = obj.overrides.pickupWithin != 0 && obj.isOverride == false
                ? obj.overrides.pickupWithin
                : twAdjustment.originAdjustment;
            twAdjustment.destAdjustment = obj.overrides.deliverWithin != 0 && obj.isOverride == false
                ? obj.overrides.deliverWithin
                : twAdjustment.destAdjustment;

            // Ready-side calls reject a non-service day or a holiday before any time is worked
            // out.
            if (obj.isReadyTo)
            {
                if (!obj.orderType.serviceDays.IsCheckedByDayOfWeek(readyTo.DayOfWeek))
                    throw new IllegalStateException(String.Format(NO_SERV_ON_DAY_ERR_FMT,
                        readyTo.DayOfWeek.GetDescription()
                    ));

                if (obj.HolidayClosed(readyTo))
                    throw new IllegalStateException(String.Format(IS_HOLIDAY_ERR_FMT, readyTo.ToShortDateString()));
            }

            DateTime t;

            if (obj.isReadyTo)
            {
                // With an override the window is minutes counted from DateTime.MinValue, so 120
                // gives 02:00, plus the origin adjustment.
                if (obj.isOverride)
                {
                    t = DateTime.MinValue;
                    t = t.AddMinutes(obj.overrides.pickupWithin);
                    adjPickupWithin = t.AddMinutes(twAdjustment.originAdjustment);
                }
                else
                {
                    t = obj.orderType.pickupWithinVal;
                    adjPickupWithin = t.AddMinutes(twAdjustment.originAdjustment);
                }

                // With restricted pickup the window becomes obj.time's hour and minute plus the
                // restriction time, so 10:15 plus 01:30 gives 11:45, and the zone adjustment is
                // not applied.
                if ((obj.orderType.businessLine == OrderTypeEnums.BUSINESS_LINE.SYRADEX_SCHEDULED ||
                     obj.orderType.businessLine == OrderTypeEnums.BUSINESS_LINE.SYRADEX_DISTRIBUTION)
                    && obj.orderType.isPickupWithinRestricted)
                {
                    var x = (DateTime)obj.orderType.pickupWithinRestrictionTime;
                    t = DateTime.MinValue;
                    t = t.AddHours(obj.time.Hour);
                    t = t.AddMinutes(obj.time.Minute);
                    t = t.AddHours(x.Hour);
                    adjPickupWithin = t.AddMinutes(x.Minute);
                }
            }
            else
            {
                t = obj.isOverride ? DateTime.MinValue : obj.orderType.pickupWithinVal;
                t = t.AddMinutes(obj.isOverride ? obj.overrides.pickupWithin : 0);
                adjPickupWithin = t.AddMinutes(twAdjustment.originAdjustment);
            }

            t = obj.isOverride ? DateTime.MinValue : obj.orderType.deliverWithinVal;
            t = t.AddMinutes(obj.isOverride ? obj.overrides.deliverWithin : 0);
            adjDeliverWithin = t.AddMinutes(twAdjustment.destAdjustment);

            // This is the same delivery base without destAdjustment, so adjDeliverDays is the
            // Day-part DateDiff that the adjustment alone causes, for example when it carries
            // 23:00 past midnight.
            t = obj.isOverride ? DateTime.MinValue : obj.orderType.deliverWithinVal;
            t = t.AddMinutes(obj.isOverride ? obj.overrides.deliverWithin : 0);

            adjDeliverDays = DateTimeUtility.DateDiff(t, adjDeliverWithin, DateTimeUtility.DatePart.Day);

            // dt is obj.time's date combined with the adjusted pickup time, and it serves as the
            // pickup cut-off.
            var dt = TimeWindowUtility.CombineDates(obj.time, adjPickupWithin);

            // Past the cut-off the days-based rules apply. Deliver options not listed leave
            // readyTo unchanged before the time of day is set below.
            if (obj.time > dt)
            {
                switch (deliverDays)
                {
                    case OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER:
                    case OrderTypeEnums.DELIVER_OPTION.TODAY_WITH_ROLLOVER:
                    case OrderTypeEnums.DELIVER_OPTION.NEXT_DAY:
                    {
                        // Ready-side restricted pickup starts the rule from dt instead of readyTo.
                        var res = obj.isReadyTo && obj.orderType.isPickupWithinRestricted
                            ? TimeWindowUtility.ProcessRuleCalculation(
                                new DeliverDays0to2(adjDeliverDays), obj, dt)
                            : TimeWindowUtility.ProcessRuleCalculation(
                                new DeliverDays0to2(adjDeliverDays), obj, readyTo);

                        readyTo = res.time;

                        if (res.exit)
                            return res;
                        break;
                    }
                    case OrderTypeEnums.DELIVER_OPTION.NEXT_WEEKDAY:
                    case OrderTypeEnums.DELIVER_OPTION.TWO_WEEKDAYS:
                    case OrderTypeEnums.DELIVER_OPTION.THREE_WEEKDAYS:
                    {
                        var res = obj.isReadyTo && obj.orderType.isPickupWithinRestricted
                            ? TimeWindowUtility.ProcessRuleCalculation(
                                new DeliverDays3to5(adjDeliverDays), obj, dt)
                            : TimeWindowUtility.ProcessRuleCalculation(
                                new DeliverDays3to5(adjDeliverDays), obj, readyTo);

                        readyTo = res.time;

                        if (res.exit)
                            return res;

                        break;
                    }
                }

                // The result keeps the date found by the rule and takes adjDeliverWithin as its
                // time of day.
                readyTo = TimeWindowUtility.CombineDates(readyTo, adjDeliverWithin);
            }
            else
            {
                var res = obj.isReadyTo && obj.orderType.isPickupWithinRestricted
                    ? TimeWindowUtility.ProcessRuleCalculation(
                        new ReadyFromTimeNotLaterThanAdjPickupWithin(adjDeliverDays,
                            adjPickupWithin, adjDeliverWithin), obj, dt)
                    : TimeWindowUtility.ProcessRuleCalculation(
                        new ReadyFromTimeNotLaterThanAdjPickupWithin(adjDeliverDays,
                            adjPickupWithin, adjDeliverWithin), obj, readyTo);
                // A due-side TODAY_NO_ROLLOVER order whose date would change throws instead of
                // rolling over.
                if (!obj.isReadyTo && readyTo.Date != res.time.Date &&
                    obj.orderType.deliverDayVal == OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER)
                    throw new IllegalStateException(
                        String.Format(ORDER_TYPE_NO_SERV_AT_TIME_ERR_FMT, readyTo));

                readyTo = res.time;

                if (res.exit)
                    return res;
            }

            // Ready-side restricted pickup returns dt, and the readyTo worked out above is not
            // used.
            return obj.isReadyTo && obj.orderType.isPickupWithinRestricted
                ? new ReadyToDueToResponse(dt)
                : new ReadyToDueToResponse(readyTo);
        }
    }
}
