using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    public class RouteServiceDeprecated : IRouteServiceDeprecated
    {
        private IdbUtility db;
        private const string SP_GET_ROUTE_STOPS_IDS_BY_USERID = "spWS_GetRouteStopsIDsByUserID";
        private const string SP_GET_ROUTE_STOPS_SUMMARY = "spWS_GetRouteStopsSummary";
        private const string SP_GET_ROUTE_POST_DATES = "spWS_GetRoutePostDates";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RouteServiceDeprecated() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Constructor overload for unit testing.
        /// </summary>
        /// <param name="db"></param>
        public RouteServiceDeprecated(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns an instance of the overall summary for the provided parameters.
        /// </summary>
        /// <param name="userId">ID of user/employee.</param>
        /// <param name="postDate">Post date.</param>
        /// <param name="pageNum">Page number of results.</param>
        /// <param name="pageSize">Number of results to return per page.</param>
        /// <param name="sortCol">Column to sort results on.</param>
        /// <param name="sortDir">Direction to sort. ASC or DESC.</param>
        /// <param name="searchCritera">Any kind of search/filter. Must equal partial field data.</param>
        public PaginatedRouteStopsSummary GetAggregatedRouteSummary(
            string userId, 
            DateTime postDate, 
            int pageNum = 0, 
            int pageSize = 0, 
            ROUTE_STOPS_SUMMARY_COLUMNS? sortCol = null, 
            SORT_ORDER? sortDir = null, 
            string searchCritera = null, 
            string routeID = null)
        {
            PaginatedRouteStopsSummary aggregatedRoutes = new PaginatedRouteStopsSummary();

            // Desired to have a list of route IDs that are valid for the user being passed in.
            var stopIDs = new List<string>();
            // Set up SP parameters.
            var spParams = new List<SqlParameter>();

            // Prepare ID retrieval to be passed down into the next SP.
            var idsToSearch = new DataTable();
            // The table-valued parameter carries one string column named ID, and its shape has to
            // match the table type the summary procedure declares.
            idsToSearch.Columns.Add("ID", typeof(string));

            // Default value for total count.
            int overallCount = 0;

            IProfileService profileService = new ProfileService();

            // The ETA sort is refused before any query runs when the global profile hides ETAs, so
            // hidden ETAs never decide the order of results.
            var globalProfile = profileService.GetGlobalProfile(true);
            // Check if sorting by ETA and display ETA is false. If so, exception.
            if (sortCol == ROUTE_STOPS_SUMMARY_COLUMNS.ETA && !globalProfile.displayETA)
            {
                throw new PermissionDeniedException(CANNOT_SORT_BY_ETA);
            }

            // With a route ID the user lookup is skipped. Only that route is summarised, and the
            // search text is not applied to it.
            if (string.IsNullOrWhiteSpace(routeID))
            {
                var idParams = new List<SqlParameter>();
                // User ID.
                idParams.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));
                // Post date.
                idParams.Add(SqlParameterHelper.createSqlParameter("@PostDate", SqlDbType.DateTime, postDate));
                // Add also any user provided filter.
                idParams.Add(SqlParameterHelper.createSqlParameter("@SearchStr", SqlDbType.VarChar, searchCritera, 100));

                using (var ds = db.FetchSP(SP_GET_ROUTE_STOPS_IDS_BY_USERID, idParams))
                {
                    // Return any RouteIDs that are found.
                    var table = ds?.GetFirstTable();
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // Each routeID returned for the user becomes one row of the table
                            // parameter below.
                            stopIDs.Add(row["routeID"].ToString());
                        }
                    }
                }
            }
            else
            {
                stopIDs.Add(routeID);
            }

            foreach (var routeId in stopIDs)
            {
                idsToSearch.Rows.Add(routeId);
            }

            // Add table param.
            spParams.Add(SqlParameterHelper.createSqlParameter("@RouteIDs", SqlDbType.Structured, idsToSearch));

            // Same user param.
            spParams.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));

            // Sort column and direction are sent only when given. Otherwise they are left out
            // rather than sent as null.
            if (sortCol != null)
                // Sorting column.
                spParams.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.Int, (int)sortCol));

            if (sortDir != null)
                // Sorting direction.
                spParams.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDir));

            // Post date param.
            spParams.Add(SqlParameterHelper.createSqlParameter("@PostDate", SqlDbType.DateTime, postDate));

            // Limit Params.
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            spParams.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));

            using (var ds = db.FetchSP(SP_GET_ROUTE_STOPS_SUMMARY, spParams))
            {
                // Return a table if any rows are found.
                var table = ds?.GetFirstTable();

                // Get count of total records without limiting results.
                overallCount = PagingUtility.GetTotalResultFromDataTable(table, "OverallCount");

                if (table != null)
                {
                    // Process rows and pull data from the view.
                    foreach (DataRow row in table.Rows)
                    {
                        aggregatedRoutes.summaries.Add(fromDbRow(row, postDate));
                    }

                    // When the OverallCount column yields 0 but rows came back, the row count of
                    // this page is used instead. For example, 12 rows with a count of 0 report 12.
                    if (overallCount == 0)
                    {
                        // Set count to total records without limiting results if 0.
                        overallCount = aggregatedRoutes.summaries.Count();
                    }
                }
            }

            aggregatedRoutes.totalResults = overallCount;

            return aggregatedRoutes;
        }

        /// <summary>
        /// Lists the names of the sort columns and sort directions the summary accepts, under the
        /// keys columnNames and sortDirections.
        /// </summary>
        public Dictionary<string, string[]> GetRouteSummaryColumns()
        {
            var paginated = new StringKeyDictionary<string[]>(true);
            paginated.Add("columnNames", Enum.GetNames(typeof(ROUTE_STOPS_SUMMARY_COLUMNS)));
            paginated.Add("sortDirections", Enum.GetNames(typeof(SORT_ORDER)));

            return paginated;
        }

        public List<DateTime> GetRoutePostDates(string userID, DateTime? dateFrom = null)
        {
            var postDates = new List<DateTime>();

            // With no start date, today's date is sent.
            var parameters = new List<Parameter>
            {
                new Parameter("@UserID", SqlDbType.VarChar, userID, 50),
                new Parameter("@Date", SqlDbType.DateTime, dateFrom ?? DateTime.Today)
            };

            // Get a table of post dates using a query in the proc.
            var result = db.FetchSP(SP_GET_ROUTE_POST_DATES, parameters);

            // Post dates are read from the second result set. A null result or an empty second
            // table yields an empty list.
            if ((result?.Tables?[1]?.Rows?.Count ?? 0) > 0)
            {
                foreach (DataRow row in result.Tables[1].Rows)
                {
                    postDates.Add((DateTime)row["PostDate"]);
                }
            }

            // Return dates.
            return postDates;
        }

        // Builds a route summary from a row of the summary table
        private RouteStopsAggregateData fromDbRow(DataRow row, DateTime postDate)
        {
            var routeStopSummary = new RouteStopsAggregateData();
            routeStopSummary.routeID = row["routeID"].ToString();
            routeStopSummary.routeDescription = row["RouteDescription"].ToString();
            routeStopSummary.fleetID = row["FleetID"] is DBNull ? null : (int?)row["FleetID"];
            routeStopSummary.fleetDescription = row["FleetName"].ToString();
            routeStopSummary.driverID = row["DriverID"] is DBNull ? null : (int?)row["DriverID"];
            // Start and end times come back as time-of-day offsets added to the post date. A post
            // date at midnight plus 07:30 gives 07:30 on that day.
            routeStopSummary.scheduledStartTime = row["ScheduledStartTime"] is DBNull ? null : new DateTime?(postDate.Add((TimeSpan)row["ScheduledStartTime"]));
            routeStopSummary.scheduledEndTime = row["ScheduledEndTime"] is DBNull ? null : new DateTime?(postDate.Add((TimeSpan)row["ScheduledEndTime"]));
            // These four counts are cast directly, so a NULL in any of them throws. The parcel and
            // exception counts below fall back to 0 instead.
            routeStopSummary.totalStops = (int)row["Stops"];
            routeStopSummary.totalCompleted = (int)row["Completed"];
            routeStopSummary.totalLatePreferred = (int)row["LatePreferred"];
            routeStopSummary.totalLateMax = (int)row["LateMax"];
            routeStopSummary.totalParcels = (row["TotalParcels"] is DBNull ? 0 : (int)row["TotalParcels"]);
            routeStopSummary.totalOverageParcels = (row["OverParcels"] is DBNull ? 0 : (int)row["OverParcels"]);
            routeStopSummary.totalShortageParcels = (row["ShortParcels"] is DBNull ? 0 : (int)row["ShortParcels"]);
            routeStopSummary.totalExceptions = (row["Exceptions"] is DBNull ? 0 : (int)row["Exceptions"]);
            routeStopSummary.eta = row.GetFromDB<DateTime>("ETA");
            routeStopSummary.totalCompletedLate = row.GetFromDB("LateStops", 0);
            routeStopSummary.totalCompletedOnTime = row.GetFromDB("EarlyStops", 0);

            return routeStopSummary;

        }

        public const string CANNOT_SORT_BY_ETA = "Cannot sort by ETA because the display ETA configuration is disabled";
    }
}
