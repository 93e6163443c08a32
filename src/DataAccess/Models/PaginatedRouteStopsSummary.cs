/*
 * One page of route stop summaries plus the total result count. It starts with an empty summary
 * list and a count of 0.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedRouteStopsSummary : SyradexBase
    {
        public PaginatedRouteStopsSummary()
        {
            summaries = new RouteStopsSummary();
            totalResults = 0;
        }

        public RouteStopsSummary summaries { get; set; }
        public int totalResults { get; set; }
    }
}
