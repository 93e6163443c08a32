using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAddressService
    {
        /// <summary>
        /// Gets the inet addresses.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="pageNum">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <param name="inetUserId">The inet user identifier.</param>
        /// <param name="searchRequests">The search request(s).</param>
        /// <returns>A paginated collection of Internet Addresses</returns>
        PaginatedAddresses GetInetAddresses(User user, int pageNum = 0, int pageSize = 0, AddressEnums.ADDRESS_SEARCH_COLUMN? sortColumn = AddressEnums.ADDRESS_SEARCH_COLUMN.ID,
                        SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, string inetUserId = null, SearchRequests<AddressEnums.ADDRESS_SEARCH_COLUMN> searchRequests = null);

        /// <summary>
        /// Gets the inet addresses.
        /// </summary>
        /// <param name="ids">The ids of the Internet Addresses to return.</param>
        /// <param name="user">The user.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <param name="inetUserId">The inet user identifier.</param>
        /// <returns>An unpaginated collection of Internet Addresses</returns>
        Addresses GetInetAddresses(List<int> ids, User user, AddressEnums.ADDRESS_SEARCH_COLUMN? sortColumn = AddressEnums.ADDRESS_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, string inetUserId = null);

        /// <summary>
        /// Gets a collection of all addresses.
        /// </summary>
        /// <remarks>Preferably, the search should be utilized.  This should mainly be used when other tables need
        /// to have default address values.  Example location types and work group default departure address.</remarks>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="pageSize">Number of records returned in the query.</param>
        /// <param name="pageNum">For a given query, the page to print.</param>
        /// <returns>A collection of addresses.</returns>
        Addresses GetAddresses(User user, int pageSize = 0, int pageNum = 0);

        /// <summary>
        /// Gets the specified address.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="addressID">The address identifier.</param>
        /// <param name="inetUserId">The inet user identifier (for daily limits and address limit checks).</param>
        /// <returns>
        /// An address matching the referenced ID.
        /// </returns>
        /// <exception cref="LordeVan.MiddleTier.Utilities.ErrorException"></exception>
        Address GetAddress(User user, int addressID, string inetUserId = null);

        /// <summary>
        /// Creates a new address.
        /// </summary>
        /// <param name="curUser">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="address">Class containing various parameters passed to the method.</param>
        /// <param name="allowDuplicate">flag indicating whether or not to check for duplicate addresses</param>
        /// <param name="inetUserId">The internet user identifier.</param>
        /// <returns>
        /// The new Address ID
        /// </returns>
        /// <exception cref="LordeVan.MiddleTier.Utilities.ErrorException"></exception>
        int CreateAddress(User curUser, Address address, bool allowDuplicate = true, string inetUserId = null);

        /// <summary>
        /// Updates the specified address.
        /// </summary>
        /// <param name="curUser">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="address">Class containing various parameters passed to the method.</param>
        /// <param name="addressID">Address ID to update.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        /// <param name="inetUserId">The internet user identifier.</param>
        /// <exception cref="LordeVan.MiddleTier.Utilities.ErrorException"></exception>
        void UpdateAddress(User curUser, Address address, int addressID, bool skipRowVersionCheck = false, string inetUserId = null);

        /// <summary>
        /// Deletes the specified address.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="addressID">The address identifier.</param>
        /// <param name="inetUserId">The internet user identifier.</param>
        /// <exception cref="LordeVan.MiddleTier.Utilities.ErrorException"></exception>
        /// <returns>Count of records deleted</returns>
        int DeleteAddress(User user, int addressID, string inetUserId = null);

        /// <summary>
        /// Deletes the specified addresses.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="addressIds">The collection of address identifiers.</param>
        /// <param name="inetUserId">The internet user identifier.</param>
        /// <exception cref="LordeVan.MiddleTier.Utilities.ErrorException"></exception>
        /// <returns>Count of records deleted</returns>
        int DeleteAddress(User user, List<int> addressIds, string inetUserId = null);

        /// <summary>
        /// Searches Internet Addresses for the specified user identifier.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <param name="criteria">The list of phrases to look for (and relate with OR)</param>
        /// <param name="limit">The maximum number of results to be returned</param>
        /// <returns>
        /// A collection of filtered addresses.
        /// </returns>
        Addresses SearchInetAddresses(string userID, string criteria, int? limit = default);

        PaginatedAddresses SearchAddresses(string userId, string criteria, int pageNum = 1, int pageSize = 25, bool rolodexSearch = false);

        /// <summary>
        /// Gets an xd address point by it's id.
        /// </summary>
        /// <param name="addressId">The id of the xd address point (pkId from order/routestop).</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// The xd address point with the given id.
        /// </returns>
        AddressPoint GetXdAddressPointById(int addressId, User user);

        /// <summary>
        /// Gets a list of xd address points by their ids.
        /// </summary>
        /// <param name="addressIds">The ids of the xd locations to return (pkId from order/routestop).</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <returns>
        /// A list of AddressPoint for all the ids contained in the IDs list.
        /// </returns>
        AddressPoints GetXdAddressPointsByIds(List<int> addressIds, User user, AddressEnums.ADDRESS_SEARCH_TYPE? sortColumn = AddressEnums.ADDRESS_SEARCH_TYPE.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Gets a list of xd address points with pagination and search.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="pageNum">The page num.</param>
        /// <param name="pageSize">The number of records to return.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <param name="searchColumn">The column to search against.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns>A list of address points and a total count</returns>
        Tuple<AddressPoints, int> GetXdAddressPointsBySearch(User user, int pageNum = 0, int pageSize = 0, AddressEnums.ADDRESS_SEARCH_TYPE? sortColumn = AddressEnums.ADDRESS_SEARCH_TYPE.NAME,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, AddressEnums.ADDRESS_SEARCH_TYPE? searchColumn = AddressEnums.ADDRESS_SEARCH_TYPE.ALL, string searchText = "");

        /// <summary>
        /// Inserts a new record into XD_LOCATION
        /// </summary>
        /// <param name="addressPoint">The address information required to insert into XD_LOCATION</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The new primary key</returns>
        int InsertXdAddressPoint(AddressPoint addressPoint, User user);

        /// <summary>
        /// Updates an existing record in XD_LOCATION
        /// </summary>
        /// <param name="addressPoint">The address information required to update XD_LOCATION</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void UpdateXdAddressPoint(AddressPoint addressPoint, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes an xd address point by it's ID.
        /// </summary>
        /// <param name="addressId">The id of the xd address point to delete.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        void DeleteXdAddressPointById(int addressId, User user);

        /// <summary>
        /// Deletes an xd address point by an id list.
        /// </summary>
        /// <param name="addressIds">The ids of the xd locations to delete.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted</returns>
        int DeleteXdAddressPointsByIds(List<int> addressIds, User user);

        /// <summary>
        /// Gets a list of labels (currently static) for an address.
        /// </summary>
        /// <param name="addressId">The ID of the address</param>
        /// <returns>A list of the labels for an  xd location</returns>
        List<Guid> GetLabelGuidsForAddress(int addressId);

        /// <summary>
        /// Gets a list of addresses for a label (currently static).
        /// </summary>
        /// <param name="labelId">The label ID.</param>
        /// <returns>List of xd locations for the given label.</returns>
        List<int> GetAddressPointIdsForLabel(Guid labelId);

        /// <summary>
        /// Inserts a label into the junction table for XD_LOCATION (currently static).
        /// </summary>
        /// <param name="labelId">The label id.</param>
        /// <param name="addressId">The id of the XD address point.</param>
        void InsertLabelForAddress(Guid labelId, int addressId);

        /// <summary>
        /// Deletes a label from the junction table for XD_LOCATION (currently static).
        /// </summary>
        /// <param name="labelId">The label Id.</param>
        /// <param name="addressId">The id of the XD address point.</param>
        /// <returns>The number of rows the sql statement effected</returns>
        int DeleteLabelForAddress(Guid labelId, int addressId);

        /// <summary>
        /// Deletes all labels for xd location from the junction table (currently static).
        /// </summary>
        /// <param name="addressId">The id of the XD address point.</param>
        /// <returns>The number of rows the sql statement effected</returns>
        int DeleteAllLabelsForAddress(int addressId);

        /// <summary>
        /// Updates the labels for an xd location.
        /// </summary>
        /// <param name="addressId">The address id.</param>
        /// <param name="newLabelIds">The new label ids.</param>
        void UpdateLabelsForAddress(int addressId, List<Guid> newLabelIds);
    }
}
