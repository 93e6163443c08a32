using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    /// <summary>
    /// In GetAggregatedRouteSummary, paging, sorting and search are all optional. pageNum and
    /// pageSize default to 0, and the other filters default to null.
    /// </summary>
    public interface IRouteServiceDeprecated
    {
        /// <summary>
        /// Selects aggregated route summary with paging (experimental), sorting and search options
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <param name="pageNum">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="sortCol">Column to sort by</param>
        /// <param name="sortDir">Sort Direction</param>
        /// <param name="searchCritera">Column to search</param>
        /// <param name="routeID">Route ID</param>
        /// <returns>Collection of aggregated order route stops</returns>
        PaginatedRouteStopsSummary GetAggregatedRouteSummary(string userId, DateTime postDate, int pageNum = 0, int pageSize = 0,
            ROUTE_STOPS_SUMMARY_COLUMNS? sortCol = null, SqlEnums.SORT_ORDER? sortDir = null, string searchCritera = null, string routeID = null);

        /// <summary>
        /// Keyed by string, with each key mapping to an array of strings.
        /// </summary>
        Dictionary<string, string[]> GetRouteSummaryColumns();

        /// <summary>
        /// dateFrom is optional and defaults to null.
        /// </summary>
        List<DateTime> GetRoutePostDates(string userID, DateTime? dateFrom = null);
    }
}
