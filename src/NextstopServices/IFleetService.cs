using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Fleets;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Fleet ids are ints. DeleteFleets takes the user first, unlike the other members, which take
    /// it last.
    /// </summary>
    public interface IFleetService
    {
        // Create a new fleet
        int CreateFleet(Fleet fleet, User user);
        // Update an existing fleet
        void UpdateFleet(Fleet fleet, User user, bool skipRowVersionCheck = false);
        // Get a selection of fleets by a list of ids
        Fleets Get(List<int> ids, User user);
        // Get a single fleet by id
        Fleet Get(int id, User user);
        // Get all fleets (max 500)
        Fleets GetAllFleets(User user, int max = 500);
        // Delete a list of fleets by id
        void DeleteFleets(User user, List<int> idsToDelete);
    }
}
