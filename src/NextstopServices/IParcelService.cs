using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using System;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Parent-scoped calls take a nullable decimal id with a TYPE_SELECTOR. updateParent is
    /// required on Create, Edit and both Remove overloads. RemoveAllForParent has no updateParent
    /// parameter at all.
    /// </summary>
    public interface IParcelService
    {
        /// <summary>
        /// Retrieve an specific parcel by id
        /// </summary>
        /// <param name="id">id to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel with specified id</returns>
        Parcel Get(int id, User user);

        /// <summary>
        /// Retrieve a collection of parcels based on a list of ids
        /// </summary>
        /// <param name="ids">list of ids to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcels</returns>
        Parcels Get(List<int> ids, User user);

        /// <summary>
        /// Retrieve a collection of parcels attached to a specific parent object
        /// </summary>
        /// <param name="parentId">the database id of the parent object</param>
        /// <param name="parentType">the parent type</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcels</returns>
        Parcels GetAllForParent(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user);

        /// <summary>
        /// Creates a parcel
        /// </summary>
        /// <param name="parcel">parcel to create with necessary create paramters</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value indicataing whether to update the parent value of the parcel</param>
        /// <returns>database id of the created parcel</returns>
        int Create(Parcel parcel, User user, bool updateParent);

        /// <summary>
        /// Edit a specific parcel given a parcel with the new parameters
        /// </summary>
        /// <param name="parcel">parcel with edit parameters</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value indicataing whether to update the parent value of the parcel</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(Parcel parcel, User user, bool updateParent, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing parcel
        /// </summary>
        /// <param name="id">id to remove</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value indicataing whether to update the parent value of the parcel</param>
        int Remove(int id, User user, bool updateParent);

        /// <summary>
        /// Remove all parcels with from the specific list of ids
        /// </summary>
        /// <param name="ids">list of ids to remove</param>
        /// <param name="user">requesting user</param>
        /// <param name="updateParent">boolean value indicataing whether to update the parent value of the parcel</param>
        int Remove(List<int> ids, User user, bool updateParent);

        /// <summary>
        /// Remove all parcels that are connected to a specific parent object
        /// </summary>
        /// <param name="parentId">the database id of the parent object</param>
        /// <param name="parentType">the parent type</param>
        /// <param name="user">requesting user</param>
        int RemoveAllForParent(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user);

        /// <summary>
        /// The ObsoleteAttribute here has only a message and no error flag. Calls therefore still
        /// compile, but each one raises a compiler warning.
        /// </summary>
        [Obsolete("Order/parcel consolidation functionality is not being called from any service and is not verified in terms of VB6 parity.")]
        decimal ConsolidateOrderParcels(Parcels parcels, string consolidationText, User user);
    }
}
