/*
 * Sets the header's two after-hours flags by testing whether the order's start or end time falls
 * inside either of the rate chart's overtime windows. Each window's begin and end are first
 * anchored to startTime's date with CombineDates and tested against startTime. They are then
 * re-anchored to endTime's date and tested against endTime. Flags are only ever set to true here,
 * so a flag that arrives true stays true.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.Rules
{
	public class FromToTimeCalculation
	{
        public HeadersReturnValues DetermineIfAfterHours(HeadersReturnValues header, DateTime startTime, DateTime endTime)
        {
            header.dOvertimeBegin = Utilities.TimeWindowUtility.CombineDates(startTime, header.originalChart.overtimeBegin ?? DateTime.MinValue);
            header.dOvertimeEnd = Utilities.TimeWindowUtility.CombineDates(startTime, header.originalChart.overtimeEnd ?? DateTime.MinValue);

            // An end earlier than its begin means the window crosses midnight, so the end moves to
            // the next day; 18:00–06:00 becomes 18:00 on the start date to 06:00 the day after.
            if (header.dOvertimeEnd < header.dOvertimeBegin)
                header.dOvertimeEnd = header.dOvertimeEnd.AddDays(1);

            // An equal begin and end counts as no window; otherwise both bounds are inclusive.
            if (header.dOvertimeBegin != header.dOvertimeEnd && startTime >= header.dOvertimeBegin && startTime <= header.dOvertimeEnd) header.isAfterHours = true;
            // Catches the early-morning tail of a window that crossed midnight: with 18:00–06:00
            // and a 02:00 start, the start is before 18:00, but 02:00 plus one day lies before the
            // shifted 06:00 end.
            if (startTime.AddDays(1) <= header.dOvertimeEnd) header.isAfterHours = true;

            header.dOvertimeBegin1 = Utilities.TimeWindowUtility.CombineDates(startTime, header.originalChart.overtimeBegin1 ?? DateTime.MinValue);
            header.dOvertimeEnd1 = Utilities.TimeWindowUtility.CombineDates(startTime, header.originalChart.overtimeEnd1 ?? DateTime.MinValue);

            if (header.dOvertimeEnd1 < header.dOvertimeBegin1)
                header.dOvertimeEnd1 = header.dOvertimeEnd1.AddDays(1);

            if (header.dOvertimeBegin1 != header.dOvertimeEnd1 && startTime >= header.dOvertimeBegin1 && startTime <= header.dOvertimeEnd1) header.isAfterHours1 = true;
            if (startTime.AddDays(1) <= header.dOvertimeEnd1) header.isAfterHours1 = true;

            // The same steps repeat against endTime, so an order that only ends inside a window
            // still sets the flag.
            header.dOvertimeBegin = Utilities.TimeWindowUtility.CombineDates(endTime, header.dOvertimeBegin);
            header.dOvertimeEnd = Utilities.TimeWindowUtility.CombineDates(endTime, header.dOvertimeEnd);

            if (header.dOvertimeEnd < header.dOvertimeBegin)
                header.dOvertimeEnd = header.dOvertimeEnd.AddDays(1);

            if (header.dOvertimeBegin != header.dOvertimeEnd && endTime >= header.dOvertimeBegin && endTime <= header.dOvertimeEnd) header.isAfterHours = true;
            if (endTime.AddDays(1) <= header.dOvertimeEnd) header.isAfterHours = true;

            header.dOvertimeBegin1 = Utilities.TimeWindowUtility.CombineDates(endTime, header.dOvertimeBegin1);
            header.dOvertimeEnd1 = Utilities.TimeWindowUtility.CombineDates(endTime, header.dOvertimeEnd1);

            if (header.dOvertimeEnd1 < header.dOvertimeBegin1)
                header.dOvertimeEnd1 = header.dOvertimeEnd1.AddDays(1);

            if (header.dOvertimeBegin1 != header.dOvertimeEnd1 && endTime >= header.dOvertimeBegin1 && endTime <= header.dOvertimeEnd1) header.isAfterHours1 = true;
            if (endTime.AddDays(1) <= header.dOvertimeEnd1) header.isAfterHours1 = true;

            return header;
        }
	}
}
