/*
 * Declares paged, single and batch lookup, create, edit and single or batch remove for route sort
 * rules, keyed by int ids and scoped by the acting User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IRouteSortRuleService
    {
        /// <summary>
        /// Omitted arguments give page 0, size 0, sort by ID ascending, and a search over all
        /// columns with empty text.
        /// </summary>
        PaginatedRouteSortRules Get(User user,
            int pageNum = 0,
            int pageSize = 0,
            RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN? sortColumn = RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN? searchColumn = RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN.ALL,
            string searchText = "");

        RouteSortRule Get(int id, User user);

        RouteSortRules Get(List<int> ids, User user,
            RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN? sortColumn = RouteSortRuleEnums.ROUTE_SORT_RULE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(RouteSortRule routeSortRule, User user);

        /// <summary>
        /// skipRowVersionCheck defaults to false, so a plain Edit call takes the checked path.
        /// </summary>
        void Edit(RouteSortRule routeSortRule, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
