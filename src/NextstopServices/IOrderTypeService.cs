using LordeVan.MiddleTier.Core.Repositories;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.EnumsMapper;
using LordeVan.MiddleTier.Extensions;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.Linq;
using ExpressMapper;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Get(5, user) binds to the single-id overload and Get(user) binds to the paginated one. The
    /// paginated and list overloads both default sortColumn to ID and sortDirection to ASCENDING,
    /// and these defaults apply only to calls made through this interface. GetOrderTypeByCustomerId
    /// returns an OrderTypes collection. The two service-type lookups take nullable service type
    /// ids, default isInet to false, and return id lists with no User argument.
    /// </summary>
    public interface IOrderTypeService
    {

        /// <summary>
        /// Retrieves an order type by the database id
        /// </summary>
        /// <param name="id">id to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>an order type</returns>
        OrderType Get(int id, User user);

        /// <summary>
        /// Retrieve a list of order types from a list of ids
        /// </summary>
        /// <param name="ids">list of ids to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <param name="sortColumn">optional column to sort on, defaults to ID</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <returns>OrderTypes object</returns>
        OrderTypes Get(List<int> ids, User user, OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN? sortColumn = OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Returns a paginated order types object
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <param name="pageNum">page number to retrieve, defaults to 0</param>
        /// <param name="pageSize">number of entries to retrieve per page, defaults to core system "data core page count" parameter</param>
        /// <param name="sortColumn">column to optionally sort the returned results on, defaults to none</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <param name="searchColumn">column to optionally filter the results on, defaults to all (this should be unused)</param>
        /// <param name="searchText">optional value to filter the results on, defaults to empty string</param>
        /// <returns>PaginatedOrderTypes object</returns>
        PaginatedOrderTypes Get(User user, int pageNum = 0, int pageSize = 0, OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN? sortColumn = OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN? searchColumn = OrderTypeEnums.ORDER_TYPE_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Creates the order type
        /// </summary>
        /// <param name="orderType">model object with creation parameters</param>
        /// <param name="user">user</param>
        /// <returns>integer database id of created order type</returns>
        int Create(OrderType orderType, User user);

        /// <summary>
        /// Updates an exising order type
        /// </summary>
        /// <param name="orderType">object with information to update</param>
        /// <param name="user">user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(OrderType orderType, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing order type
        /// </summary>
        /// <param name="id">id of order type to remove</param>
        /// <param name="user">user</param>
        int Remove(int id, User user);

        /// <summary>
        /// List form of Remove(int, User).
        /// </summary>
        int Remove(List<int> ids, User user);

        /// <summary>
        /// Gets the order type id using the flags defined in the service type object
        /// </summary>
        /// <param name="serviceTypeId">The service type id</param>
        /// <param name="isInet">is the order entry being made via the internet.</param>
        /// <returns>A collection of order type ids</returns>
        List<int> GetOrderTypesByServiceTypeId(int? serviceTypeId, bool isInet = false);

        /// <summary>
        /// Gets the order type ids using the flags defined in the service type object
        /// </summary>
        /// <param name="serviceTypeID">The service tyoe id</param>
        /// <param name="baseRateChartId">The base rate chart id</param>
        /// <param name="isInet">is the order entry being made via the internet.</param>
        /// <returns>A collection of order type ids</returns>
        List<int> GetOrderTypesForTimeWindows(int? serviceTypeID, int baseRateChartId, bool isInet = false);

        /// <summary>
        /// Get the order type assigned to a customer
        /// </summary>
        /// <param name="customerId">Customer ID</param>
        /// <param name="user">User</param>
        /// <returns>Order type</returns>
        OrderTypes GetOrderTypeByCustomerId(int customerId, User user);
    }
}
