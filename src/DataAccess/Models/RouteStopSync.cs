/*
 * Groups route stops into created and updated lists plus a list of deleted ids, and all three
 * start empty rather than null.
 */
using System.Collections.Generic;


namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteStopSync
    {
        public List<RouteStop> created = new List<RouteStop>();
        public List<RouteStop> updated = new List<RouteStop>();
        public List<int> deletedIds = new List<int>();
    }
}
