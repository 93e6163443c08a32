using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// NextFlight ids are decimal. A call such as Get(5, user) still binds to Get(decimal, User)
    /// through the implicit int-to-decimal conversion. Get(user, 5) binds to the paginated
    /// overload, where 5 is pageNum. Create returns a decimal and both Remove overloads return an
    /// int. The defaults here apply only to calls made through this interface.
    /// </summary>
    public interface INextFlightService
    {
        /// <summary>
        /// Returns a paginated next flight object
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <param name="pageNum">page number to retrieve, defaults to 0</param>
        /// <param name="pageSize">number of entries to retrieve per page, defaults to core system "data core page count" parameter</param>
        /// <param name="sortColumn">column to optionally sort the returned results on, defaults to none</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <param name="searchColumn">column to optionally filter the results on, defaults to all (this should be unused)</param>
        /// <param name="searchText">optional value to filter the results on, defaults to empty string</param>
        /// <returns>PaginatedNextFlight object</returns>
        PaginatedNextFlights Get(User user, int pageNum = 0, int pageSize = 0, NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN? sortColumn = NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN? searchColumn =
            NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Returns a list of next flights from a list of ids
        /// </summary>
        /// <param name="ids">list of ids for next flight</param>
        /// <param name="user">user</param>
        /// <param name="sortColumn">optional column to sort on, defaults to ID</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <returns>NextFlights object</returns>
        NextFlights Get(List<decimal> ids, User user, NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN? sortColumn = NextFlightEnums.NEXT_FLIGHT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Returns a single NextFlight by id
        /// </summary>
        /// <param name="id">the database id for the NextFlight</param>
        /// <param name="user">requesting user</param>
        /// <returns>NextFlight object</returns>
        NextFlight Get(decimal id, User user);

        /// <summary>
        /// Creates the NextFlight
        /// </summary>
        /// <param name="nextFlight">model object with creation parameters</param>
        /// <param name="user">user</param>
        /// <returns>status code indicating create status</returns>
        decimal Create(NextFlight nextFlight, User user);

        /// <summary>
        /// Updates an exising NextFlight
        /// </summary>
        /// <param name="nextFlight">object with information to update</param>
        /// <param name="user">user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(NextFlight nextFlight, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing NextFlight
        /// </summary>
        /// <param name="id">id of NextFlight to remove</param>
        /// <param name="user">user</param>
        /// <returns>status code indicating remove status</returns>
        int Remove(decimal id, User user);
        /// <summary>
        /// List form of Remove(decimal, User), taking decimal ids.
        /// </summary>
        int Remove(List<decimal> ids, User user);
    }
}
