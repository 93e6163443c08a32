using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Get(user) returns every parcel item without a permission filter, as described below. Get(5,
    /// user) and Get(list, user) return single or filtered results.
    /// </summary>
    public interface IParcelItemService
    {
        /// <summary>
        /// Returns a collection of all parcels configurd for the system (regardless of user permissions)
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcels</returns>
        ParcelItems Get(User user);

        /// <summary>
        /// Returns a specific parcel object by a specific parcel id
        /// </summary>
        /// <param name="id">database id</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel object</returns>
        ParcelItem Get(int id, User user);

        /// <summary>
        /// Returns a list of parcel items based on a list of ids of parcels
        /// </summary>
        /// <param name="ids">parcel id list</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcels object</returns>
        ParcelItems Get(List<int> ids, User user);

        /// <summary>
        /// Creates a parcel item
        /// </summary>
        /// <param name="parcelItem">parcel item object to create</param>
        /// <param name="user">requesting user</param>
        /// <returns>database id of created parcel</returns>
        int Create(ParcelItem parcelItem, User user);

        /// <summary>
        /// Updates an exising parcel item
        /// </summary>
        /// <param name="parcelItem">parcel item to update with new information</param>
        /// <param name="user">requesting user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(ParcelItem parcelItem, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing parcel item
        /// </summary>
        /// <param name="id">database id of parcel item to remove</param>
        /// <param name="user">requesting user</param>
        int Remove(int id, User user);

        /// <summary>
        /// List form of Remove(int, User).
        /// </summary>
        int Remove(List<int> ids, User user);

        /// <summary>
        /// Gets a dictionary of parcel type ids to SimplifiedParcelItems collection (listing of suggested items) for all valid parcel types
        /// for the customer
        /// </summary>
        /// <param name="custId">customer id</param>
        /// <param name="user">requesting user</param>
        /// <returns>dictionary of simplified parcel item objects</returns>
        Dictionary<byte, SimplifiedParcelItems> GetParcelTypeItemsForCustomer(int custId, User user);
    }
}
