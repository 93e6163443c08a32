using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Distances;
using System;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// The getDistance overloads are lower camel case, but the Address overload is GetDistance.
    /// Renaming either one breaks the callers that use that spelling.
    /// </summary>
    public interface IDistanceService
    {
        DistanceResult getDistance(User user, int originAddrID, int destAddrID, string syradexId = null);
        DistanceResult getDistance(User user, 
                                   int originAddrID, int destAddrID, 
                                   int orderTypeID, int custID, DateTime dateOrderPlaced, 
                                   string syradexId = null);
        DistanceResult getDistance(string originStr, string destStr, string syradexId = null);
        /// <summary>
        /// Only this overload and the Address overload take applyDistanceOverrides, and it defaults
        /// to true. The other overloads expose no such flag.
        /// </summary>
        DistanceResult getDistance(string originStr, string destStr, 
                                   int orderTypeID, int custID, DateTime dateOrderPlaced, 
                                   string syradexId = null,
                                   bool applyDistanceOverrides = true);
        DistanceResult GetDistance(Address origin, Address destination, string syradexId = null, bool applyDistanceOverrides = true);
        // Insert a manual distance override for a route (e.g. if distance between 2 locations is always wrong by x km)
        // Returns the ID if the row, if successful
        int InsertManualDistanceOverride(Geopoint origin, Geopoint destination, decimal distanceOverride);
        int DeleteManualDistanceOverride(Geopoint origin, Geopoint destination);
        // Get distance between 2 points only if it has already been cached
        DistanceResult GetCachedDistance(Address origin, Address destination, DistanceEnums.XD_HISTORIC_CALC_METHODS calcType);
        /// <summary>
        /// This takes the same order type, customer and order date as the longer getDistance
        /// overloads, so it can be applied to a distance obtained elsewhere.
        /// </summary>
        decimal ApplyDistanceOverridesAndRounding(decimal origDistance, int orderTypeID, int custID, DateTime dateOrderPlaced);
    }
}
