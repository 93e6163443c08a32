using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// PopulateAssignmentItemsFromTable works only on the DataTable passed in, with no User. It is
    /// the one member here that builds models from raw rows. Both Remove overloads return an int. A
    /// bare null in Get or Remove resolves to the list overload.
    /// </summary>
    public interface IParcelAssignmentItemService
    {
        /// <summary>
        /// Retrieve the items for a specific parcel assignment
        /// </summary>
        /// <param name="assignmentId">the assignmet to retreiev items for</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcel assignment items</returns>
        ParcelAssignmentItems GetItemsForParcelAssignment(int assignmentId, User user);

        /// <summary>
        /// Retrieve the parcel assignment item by id
        /// </summary>
        /// <param name="id">the id to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel assignment item</returns>
        ParcelAssignmentItem Get(int id, User user);

        /// <summary>
        /// Retrieve specific parcel assignment items for a list of ids
        /// </summary>
        /// <param name="ids">ids of parcel assignment items</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel assignment item</returns>
        ParcelAssignmentItems Get(List<int> ids, User user);

        /// <summary>
        /// create a new parcel assignment item
        /// </summary>
        /// <param name="item">parcel assignment item with create paramters</param>
        /// <param name="user">requesting user</param>
        /// <returns>the id of the parcel assignment item that was created</returns>
        int Create(ParcelAssignmentItem item, User user);

        /// <summary>
        /// Edit an existing parcel assignment item
        /// </summary>
        /// <param name="item">the parcel assignment item with edit parameters</param>
        /// <param name="user">requesting user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(ParcelAssignmentItem item, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove a parcel assignment item
        /// </summary>
        /// <param name="id">the id of the parcel assignment item to remove</param>
        /// <param name="user">requesting user</param>
        int Remove(int id, User user);

        /// <summary>
        /// Remove specific parcel assignment items for a list of ids
        /// </summary>
        /// <param name="ids">ids of parcel assignment items</param>
        /// <param name="user">requesting user</param>
        int Remove(List<int> ids, User user);

        /// <summary>
        /// Transform the specified data table into the appropriate objects.
        /// </summary>
        /// <param name="dt">data table holding the parcel assignment items</param>
        /// <returns>parcel assignment items</returns>
        ParcelAssignmentItems PopulateAssignmentItemsFromTable(DataTable dt);
    }
}
