using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// These are plain Get overloads with no paging, sorting or search, unlike IZoneService.
    /// </summary>
    public interface IZoneFleetAssignmentService
    {
        ZoneFleetAssignments Get(User user);

        ZoneFleetAssignment Get(int id, User user);

        ZoneFleetAssignments Get(List<int> ids, User user);

        int Create(ZoneFleetAssignment zoneFleetAssignment, User user);

        void Edit(ZoneFleetAssignment zoneFleetAssignment, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
