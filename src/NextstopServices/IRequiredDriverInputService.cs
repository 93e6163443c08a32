/*
 * Declares paged, single and batch lookup, upsert and removal of required driver input containers.
 * Each call is narrowed by a REQUIRED_DRIVER_INPUT_TYPE and keyed by decimal parent ids, not by
 * the containers' own ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IRequiredDriverInputService
    {
        /// <summary>
        /// type is required and comes before the paging arguments; the rest default to page 0, size
        /// 0, ID ascending, all columns and empty search text.
        /// </summary>
        PaginatedRequiredDriverInputContainers Get(
            User user,
            RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type,
            int pageNum = 0,
            int pageSize = 0,
            RequiredDriverInputEnums.SEARCH_COLUMN? sortColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            RequiredDriverInputEnums.SEARCH_COLUMN? searchColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ALL,
            string searchText = "");

        RequiredDriverInputContainer Get(decimal parentId, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user);

        RequiredDriverInputContainers Get(List<decimal> parentIds, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user,
            RequiredDriverInputEnums.SEARCH_COLUMN? sortColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// One Upsert takes the place of separate create and edit calls; skipRowVersionCheck
        /// defaults to false.
        /// </summary>
        void Upsert(RequiredDriverInputContainer requiredDriverInput, User user, bool skipRowVersionCheck = false);

        int Remove(decimal parentId, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user);

        int Remove(List<decimal> parentIds, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user);
    }
}
