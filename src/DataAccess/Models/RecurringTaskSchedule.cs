/*
 * Describes a recurring task schedule in one model: a pattern with day, week and month settings,
 * seven weekday flags, a minutes interval and time pattern, next and last run times, and email
 * delivery options. Metadata links it to tblRecurringTaskSchedule and, through
 * importExportConfigId, to tblImportExportConfig. DataAnnotations set the validation limits:
 * Required on the value-type fields and StringLength on the strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RecurringTaskSchedule : SyradexBase
    {
        [Metadata(columnName = "PKID", tableName = "tblRecurringTaskSchedule")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "ImportExportConfigPKID", fkTableName = "tblImportExportConfig",
            fkColumnName = "PKID")]
        public int? importExportConfigId { get; set; } = -3;

        [Metadata(enumType = typeof(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN))]
        [Enum]
        public RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_PATTERN? pattern { get; set; }

        /// <summary>
        /// Unlike pattern, dayPattern and monthPattern are not nullable, so they start at the enum
        /// value 0.
        /// </summary>
        [Metadata(enumType = typeof(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN))]
        [Enum]
        public RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_DAY_PATTERN dayPattern { get; set; }

        public int? days { get; set; }
        public int? weeks { get; set; }

        /// <summary>
        /// Each weekday, sun through sat, has its own flag, and all seven are false on a new
        /// instance.
        /// </summary>
        [Required]
        public bool sun { get; set; }

        [Required]
        public bool mon { get; set; }

        [Required]
        public bool tue { get; set; }

        [Required]
        public bool wed { get; set; }

        [Required]
        public bool thu { get; set; }

        [Required]
        public bool fri { get; set; }

        [Required]
        public bool sat { get; set; }

        [Metadata(enumType = typeof(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_PATTERN))]
        [Enum]
        public RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_PATTERN monthPattern { get; set; }

        /// <summary>
        /// StringLength rejects text longer than 200 characters, and null passes because no
        /// Required is set.
        /// </summary>
        [StringLength(200)]
        public string monthDay { get; set; }

        /// <summary>
        /// The property name differs from its Metadata column name, Months, just as nextRun maps to
        /// NextRunDateTime.
        /// </summary>
        [Metadata(columnName = "Months")]
        public int? monthInterval { get; set; }

        [Enum]
        [Metadata(enumType = typeof(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_NUMBER))]
        public RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_NUMBER? monthDayNumber { get; set; }

        [Metadata(enumType = typeof(RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_TYPE))]
        [Enum]
        public RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_MONTH_DAY_TYPE? monthDayType { get; set; }

        public int? minutesInterval { get; set; }

        [Metadata(isExcluded = true)]
        public DateTime startDate { get; set; }

        public DateTime? timePattern { get; set; }
        public bool? isActive { get; set; }

        [Metadata(columnName = "NextRunDateTime")]
        public DateTime? nextRun { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        [Metadata(isExcluded = true)]
        public DateTime? lastRun { get; set; }

        /// <summary>
        /// A limit of int.MaxValue lets a string of any length through.
        /// </summary>
        [Metadata(isExcluded = true)]
        [StringLength(int.MaxValue)]
        public string lastResult { get; set; }

        [Metadata(isExcluded = true)]
        [Required]
        public int numAttempts { get; set; }

        public int? messageFormatId { get; set; }

        [StringLength(1000)]
        public string email { get; set; }

        /// <summary>
        /// Required on a bool is met by false as well as true, because a value type is never null.
        /// </summary>
        [Required]
        public bool sendEmailNoData { get; set; }
        public int? queryDefinitionId { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
