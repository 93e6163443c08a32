/*
 * Declares paged, single and batch lookup, create, edit and remove for recurring task schedules,
 * plus a lookup of the schedules tied to given query definitions.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IRecurringTaskScheduleService
    {
        /// <summary>
        /// Omitted arguments give page 0, size 0, sort by ID ascending, and a search over all
        /// columns with empty text.
        /// </summary>
        PaginatedRecurringTaskSchedules Get(User user,
            int pageNum = 0,
            int pageSize = 0,
            RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? sortColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? searchColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ALL,
            string searchText = "");

        RecurringTaskSchedule Get(int id, User user);

        RecurringTaskSchedules Get(List<int> ids, User user,
            RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN? sortColumn = RecurringTaskScheduleEnums.RECURRING_TASK_SCHEDULE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Takes query definition ids rather than schedule ids and returns the matching schedules,
        /// scoped by the given User.
        /// </summary>
        RecurringTaskSchedules GetQueryDefinitionSubscriptions(List<int> queryDefinitionIds, User user);

        int Create(RecurringTaskSchedule recurringTaskSchedule, User user);

        void Edit(RecurringTaskSchedule recurringTaskSchedule, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
