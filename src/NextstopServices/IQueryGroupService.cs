/*
 * Declares paged, single and batch lookup, plus create, edit and single or batch remove, for query
 * groups; each call takes the acting User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IQueryGroupService
    {
        /// <summary>
        /// Arguments left out give page 0, size 0, sort by ID ascending, and a search over all
        /// columns with empty text.
        /// </summary>
        PaginatedQueryGroups Get(User user,
            int pageNum = 0,
            int pageSize = 0,
            QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN? sortColumn = QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN? searchColumn = QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN.ALL,
            string searchText = "");

        QueryGroup Get(int id, User user);

        QueryGroups Get(List<int> ids, User user,
            QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN? sortColumn = QueryGroupEnums.QUERY_GROUP_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(QueryGroup queryGroup, User user);

        void Edit(QueryGroup queryGroup, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
