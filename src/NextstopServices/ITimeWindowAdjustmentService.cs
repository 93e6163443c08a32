using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.TimeWindowAdjustmentEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ITimeWindowAdjustmentService
    {
        /// <summary>
        /// The paged Get sorts by ID ascending and searches all columns with empty text unless told
        /// otherwise. The sort and search arguments are nullable, so a caller can pass null
        /// explicitly.
        /// </summary>
        PaginatedTimeWindowAdjustments Get(User user, int pageNum = 0, int pageSize = 0,
            TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? sortColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? searchColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ALL, string searchText = "");

        TimeWindowAdjustment Get(int id, User user);

        TimeWindowAdjustments Get(List<int> ids, User user, TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN? sortColumn = TIME_WINDOW_ADJUSTMENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Takes an order type id, not an adjustment id.
        /// </summary>
        TimeWindowAdjustments GetTimeWindowAdjustmentsByOrderType(int id, User user);

        int Create(TimeWindowAdjustment timeWindowAdjustment, User user);

        void Edit(TimeWindowAdjustment timeWindowAdjustment, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
