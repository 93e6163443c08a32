using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IZoneService
    {
        /// <summary>
        /// The paged Get defaults to sorting by ID ascending and searching all columns with empty
        /// search text. The id-list Get takes only sort arguments.
        /// </summary>
        PaginatedZones Get(User user, int pageNum = 0, int pageSize = 0, ZoneEnums.ZONE_SEARCH_COLUMN? sortColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, ZoneEnums.ZONE_SEARCH_COLUMN? searchColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ALL,
            string searchText = "");

        Zone Get(int id, User user);

        Zones Get(List<int> ids, User user, ZoneEnums.ZONE_SEARCH_COLUMN? sortColumn = ZoneEnums.ZONE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(Zone zone, User user);

        void Edit(Zone zone, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
