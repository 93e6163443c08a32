/*
 * Enums describing a recurring task schedule: its searchable columns and the parts of a repeat
 * pattern by day, week, month or minute interval. All take implicit values from 0 except
 * RECURRING_TASK_SCHEDULE_MONTH_DAY_TYPE, whose numbers are written out, and Description texts
 * give readable labels.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class RecurringTaskScheduleEnums
    {
        /// <summary>
        /// No SearchSort attributes here; values run from ALL 0 through QUERY_DEFINITION_ID 34,
        /// with SUN to SAT at 7 to 13.
        /// </summary>
        public enum RECURRING_TASK_SCHEDULE_SEARCH_COLUMN
        {
            ALL,
            ID,
            IMPORT_EXPORT_CONFIG_PKID,
            PATTERN,
            DAY_PATTERN,
            DAYS,
            WEEKS,
            SUN,
            MON,
            TUE,
            WED,
            THU,
            FRI,
            SAT,
            MONTH_PATTERN,
            MONTH_DAY,
            MONTHS,
            MONTH_DAY_NUMBER,
            MONTH_DAY_TYPE,
            MINUTES_INTERVAL,
            START_DATE,
            TIME_PATTERN,
            IS_ACTIVE,
            NEXT_RUN,
            CREATED_BY,
            CREATED_WHEN,
            UPDATED_BY,
            UPDATED_WHEN,
            LAST_RUN,
            LAST_RESULT,
            NUM_ATTEMPTS,
            MESSAGE_FORMAT_ID,
            EMAIL,
            SEND_EMAIL_NO_DATA,
            QUERY_DEFINITION_ID
        }
        public enum RECURRING_TASK_SCHEDULE_DAY_PATTERN
        {
            [Description("Every N Days")]
            EVERY_N_DAYS,
            [Description("Every WeekDay")]
            EVERY_WEEKDAY
        }
        /// <summary>
        /// DAILY is 0, WEEKLY 1, MONTHLY 2 and MINUTE_INTERVAL 3.
        /// </summary>
        public enum RECURRING_TASK_SCHEDULE_PATTERN
        {
            [Description("Daily")]
            DAILY,
            [Description("Weekly")]
            WEEKLY,
            [Description("Monthly")]
            MONTHLY,
            [Description("Minute Interval")]
            MINUTE_INTERVAL
        }
        /// <summary>
        /// FIRST to FOURTH are 0 to 3 and LAST is 4, so for the first four the ordinal is one more
        /// than the value.
        /// </summary>
        public enum RECURRING_TASK_SCHEDULE_MONTH_DAY_NUMBER
        {
            [Description("First")]
            FIRST,
            [Description("Second")]
            SECOND,
            [Description("Third")]
            THIRD,
            [Description("Fourth")]
            FOURTH,
            [Description("Last")]
            LAST
        }
        /// <summary>
        /// Explicit values 0 to 9: DAY, WEEKDAY and WEEKEND_DAY take 0 to 2, then the seven days
        /// follow Sunday first, so SUNDAY is 3 and SATURDAY is 9, and a day's value minus 3 gives
        /// its 0-based place counted from Sunday.
        /// </summary>
        public enum RECURRING_TASK_SCHEDULE_MONTH_DAY_TYPE
        {
            [Description("Day")]
            DAY = 0,
            [Description("Weekday")]
            WEEKDAY = 1,
            [Description("Weekend Day")]
            WEEKEND_DAY = 2,
            [Description("Sunday")]
            SUNDAY = 3,
            [Description("Monday")]
            MONDAY = 4,
            [Description("Tuesday")]
            TUESDAY = 5,
            [Description("Wednesday")]
            WEDNESDAY = 6,
            [Description("Thursday")]
            THURSDAY = 7,
            [Description("Friday")]
            FRIDAY = 8,
            [Description("Saturday")]
            SATURDAY = 9
        }
        /// <summary>
        /// LIST_OF_DAYS_PER_X_MONTHS is 0 and EVERY_NTH_DAY_PER_X_MONTHS is 1.
        /// </summary>
        public enum RECURRING_TASK_SCHEDULE_MONTH_PATTERN
        {
            [Description("List of Days Per Months")]
            LIST_OF_DAYS_PER_X_MONTHS,
            [Description("Every Nth Day Per Months")]
            EVERY_NTH_DAY_PER_X_MONTHS
        }
    }
}
