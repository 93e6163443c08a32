/*
 * Gives list and paged forms of recurring task schedules: RecurringTaskSchedules wraps the items,
 * and PaginatedRecurringTaskSchedules pairs one page with a total count.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RecurringTaskSchedules : SyradexList<RecurringTaskSchedule>
    {
        public RecurringTaskSchedules() : base() { }

        public RecurringTaskSchedules(System.Collections.Generic.IEnumerable<RecurringTaskSchedule> recurringTaskSchedules) : base(recurringTaskSchedules) { }
    }
    public class PaginatedRecurringTaskSchedules
    {

        public RecurringTaskSchedules recurringTaskSchedules { get; set; }
        /// <summary>
        /// Set separately from the list, so it can exceed the number of items on the page.
        /// </summary>
        public int totalCount { get; set; }
    }
}
