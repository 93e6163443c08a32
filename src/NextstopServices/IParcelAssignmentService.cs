using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// updateParent has no default on Create, Edit, Upsert or the Remove methods, so every caller
    /// must choose it explicitly. Only skipRowVersionCheck is optional, and it defaults to false.
    /// Parent-scoped reads and removes take a nullable decimal parent id together with a
    /// TopLevelEnums.TYPE_SELECTOR. Upsert returns an int, while Edit returns nothing.
    /// </summary>
    public interface IParcelAssignmentService
    {
        /// <summary>
        /// Retrieve a specific parcel assignment by id
        /// </summary>
        /// <param name="id">id to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>a parcel assignment</returns>
        ParcelAssignment Get(int id, User user);

        /// <summary>
        /// Retrieve a collection of parcel assignments based on a list of ids
        /// </summary>
        /// <param name="ids">list of ids to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel assignments</returns>
        ParcelAssignments Get(List<int> ids, User user);

        /// <summary>
        /// Retrieve the parcel assignments that are attached one specific parcel
        /// </summary>
        /// <param name="parcelId">the parcel to retrieve assignments for</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel assignments</returns>
        ParcelAssignments GetAllForParcel(int parcelId, User user);

        /// <summary>
        /// Retrieve the parcel assignments that belong to a parent object (ie all the assignment for a load record or trip stop)
        /// </summary>
        /// <param name="parcelParentId">the parent id</param>
        /// <param name="parentType">the parent type (normally either TS or LR)</param>
        /// <param name="user">requesting user</param>
        ParcelAssignments GetAllForParcelParent(decimal? parcelParentId, TopLevelEnums.TYPE_SELECTOR parentType, User user);

        /// <summary>
        /// Create a new parcel assignment
        /// </summary>
        /// <param name="assignment">parcel assignment with creation parameters</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        /// <returns>id of the parcel assignment that was created</returns>
        int Create(ParcelAssignment assignment, User user, bool updateParent);

        /// <summary>
        /// Edit a parcel assignment
        /// </summary>
        /// <param name="assignment">parcel assignment to edit</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(ParcelAssignment assignment, User user, bool updateParent, bool skipRowVersionCheck = false);

        /// <summary>
        /// Upsert a parcel assignment
        /// </summary>
        /// <param name="assignment">parcel assignment to edit</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        int Upsert(ParcelAssignment assignment, User user, bool updateParent, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove the specified parcel assignment
        /// </summary>
        /// <param name="id">id of the parcel assignment to remove</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        int Remove(int id, User user, bool updateParent);

        /// <summary>
        /// Remove specific parcel assignments of a list of id
        /// </summary>
        /// <param name="ids">the ids to remove</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        int Remove(List<int> ids, User user, bool updateParent);

        /// <summary>
        /// Remove all assignments for a specific parcel
        /// </summary>
        /// <param name="parcelId">the parcel id to remove assignments for</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        int RemoveAllForParcel(int parcelId, User user, bool updateParent);

        /// <summary>
        /// Remove all the parcel assignments for a given parcel parent (ie all the parcel assignments for a load record or trip stop)
        /// </summary>
        /// <param name="parcelParentId">the parcel parent id</param>
        /// <param name="parentType">the parent type (normally TS for trip stop or LR for load record)</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value denoting whether or not to update the parent of the parcel being assigned (normally true)</param>
        int RemoveAllForParcelParent(decimal? parcelParentId, TopLevelEnums.TYPE_SELECTOR parentType, User user, bool updateParent);
    }
}
