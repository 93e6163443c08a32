using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Plain list of RouteStop, derived from List directly rather than from SyradexList.
    /// </summary>
    public class RouteStops : List<RouteStop>
    {
        #region Constructors
        public RouteStops(IEnumerable<RouteStop> stops): base(stops) { }
        public RouteStops() : base() {}
        #endregion Constructors
    }

    /// <summary>
    /// Container class for <see cref="RouteStop"/> entities paginated for use by ajaxified tables.
    /// </summary>
    public class PaginatedRouteStops
    {
        /// <summary>
        /// Holds only one page and is null until assigned. Page counts should come from totalCount,
        /// not routeStops.Count.
        /// </summary>
        public RouteStops routeStops { get; set; }
        /// <summary>
        /// The total number of <see cref="RouteStop"/> records returned by a query without taking memory-saving list indexes into account (e.g. full result set before indexing).
        /// </summary>
        public int totalCount { get; set; }
    }
}
