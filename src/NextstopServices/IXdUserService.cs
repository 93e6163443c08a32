using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Xd user ids are strings, so Create returns the new string id. Every Get accepts
    /// skipRecursive, which defaults to false.
    /// </summary>
    public interface IXdUserService
    {
        PaginatedXdUsers Get(User user, int pageNum = 0, int pageSize = 0, XdUserEnums.XD_USER_SEARCH_COLUMN? sortColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, XdUserEnums.XD_USER_SEARCH_COLUMN? searchColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ALL,
            string searchText = "", bool skipRecursive = false);

        XdUser Get(string id, User user, bool skipRecursive = false);

        XdUsers Get(List<string> ids, User user, XdUserEnums.XD_USER_SEARCH_COLUMN? sortColumn = XdUserEnums.XD_USER_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, bool skipRecursive = false);

        string Create(XdUser xdUser, User user);

        void Edit(XdUser xdUser, User user, bool skipRowVersionCheck = false);

        int Remove(string id, User user);

        int Remove(List<string> ids, User user);

        /// <summary>
        /// GetXdUserData and UpdateXdUserData work on a string payload for the calling user, not
        /// for an id argument.
        /// </summary>
        string GetXdUserData(User user);

        void UpdateXdUserData(User user, string data);
    }
}
