using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IVehicleService
    {
        /// <summary>
        /// The paged Get defaults to sorting by ID ascending and searching all columns with empty
        /// text. The id-list Get takes sort arguments but no search.
        /// </summary>
        PaginatedVehicles Get(User user, int pageNum = 0, int pageSize = 0, VehicleEnums.VEHICLE_SEARCH_COLUMN? sortColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, VehicleEnums.VEHICLE_SEARCH_COLUMN? searchColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ALL,
            string searchText = "");

        Vehicle Get(int id, User user);

        Vehicles Get(List<int> ids, User user, VehicleEnums.VEHICLE_SEARCH_COLUMN? sortColumn = VehicleEnums.VEHICLE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(Vehicle vehicle, User user);

        void Edit(Vehicle vehicle, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
