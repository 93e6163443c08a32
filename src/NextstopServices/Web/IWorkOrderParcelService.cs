using System.Collections.Generic;
using System.Linq;
using SyradexGeneral.DataAccess;
using SyradexGeneral.Email.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using ExpressMapper;
using Parcel = LordeVan.MiddleTier.DataAccess.Models.Parcel;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Parcel operations scoped to a work order. Work order ids are strings and parcel ids are int
    /// pkids. Both create methods accept a nullable creation type. Only the single-parcel update
    /// exposes skipRowVersionCheck, which defaults to false. RetrieveParcel returns only part of
    /// the parcel assignments unless returnAllParcelAssigns is set, and that flag also defaults to
    /// false.
    /// </summary>
    public interface IWorkOrderParcelService
    {
        /// <summary>
        /// Creates Parcel
        /// </summary>
        /// <param name="workOrderParcel">Work order parcel that will be created</param>
        /// <param name="workOrderID">Work order id</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>PKID of the newly created parcel</returns>
        int CreateParcel(Parcel workOrderParcel, string workOrderID, User user, ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE? creationType);

        /// <summary>
        /// Retrieves parcel from a work order
        /// </summary>
        Parcel RetrieveParcel(string workOrderId, int pkid, User user, bool returnAllParcelAssigns = false);

        /// <summary>
        /// Retrieves parcels belonging to the given work order
        /// </summary>
        Parcels RetrieveParcels(string workOrderID, User user);

        /// <summary>
        /// Updates parcel for a specific work order
        /// </summary>
        void UpdateParcel(Parcel workOrderParcel, string workOrderID, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Updates parcels for a specific work order
        /// </summary>
        void UpdateParcels(Parcels workOrderParcels, string workOrderID, User user);

        /// <summary>
        /// Creates Parcels
        /// </summary>
        /// <param name="workOrderParcel">Work order parcels that will be created</param>
        /// <param name="workOrderID">Work order id</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>PKIDs of the newly created parcels</returns>
        List<int> CreateParcels(Parcels workOrderParcel, string workOrderID, User user, ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE? creationType);

        /// <summary>
        /// Deletes parcel from a which belongs to a work order
        /// </summary>
        /// <param name="workOrderID">Work order id</param>
        /// <param name="pkid">pkid of parcel to be deleted</param>
        int DeleteParcel(string workOrderID, int pkid, User user);

    }
}
