/*
 * Declares two ways to get tracking results: a filtered query for a user, or a lookup by item ID.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ITrackingService
    {
        TrackingResults getTracking(User user, string startDate, string endDate, string custID, string numEntities, string entityTypes);

        TrackingResults getViaItemID(string userID, string itemID);
    }
}
