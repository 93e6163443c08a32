using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.CrossDockingRoutes;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DriverCapabilities;
using LordeVan.MiddleTier.NextstopServices.Exceptions.MasterPopCodes;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Every member is keyed by an int driver id and takes int item ids. Create and Edit return
    /// nothing, so callers get no ids back.
    /// </summary>
    public interface IDriverCapabilityService
    {
        // Gets all driver capabilities for specified driver
        DriverCapabilities Get(int driverId, User user);
        // Gets driver capabilities for a list of driver ids. Returns Dictionary with Key = driverId, Value = driver capability list
        Dictionary<int, DriverCapabilities> Get(List<int> driverIds, User user);
        // Create driver capabilities for particular driver given a list of item ids
        void Create(List<int> itemIds, int driverId, User user);
        // Edit driver capabilities for particular driver, removing all and inserting specified list
        void Edit(List<int> itemIds, int driverId, User user);
        // Remove driver capabilities from particular driver
        void Remove(int driverId, User user);
    }
}
