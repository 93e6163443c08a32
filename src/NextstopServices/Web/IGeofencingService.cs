using System;
using System.Collections.Generic;
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using ExpressMapper;
using GeofenceDetail = LordeVan.MiddleTier.DataAccess.Models.GeofenceDetail;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    public interface IGeofencingService
    {
        /// <summary>
        /// Gets specific geofence detail by geofence PKID. NOTE: GeofencePoints is not prefilled.
        /// </summary>
        /// <param name="pkid">pkid of geofence detail</param>
        GeofenceDetail GetGeofenceById(int pkid);

        /// <summary>
        /// Gets list of geofences with search criteria. NOTE: GeofencePoints is not prefilled.
        /// </summary>
        /// <param name="pageNum">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="sortCol">Column to sort by - null value means sort by geofence id</param>
        /// <param name="sortDir">Direction of sorting - null value means ascending</param>
        /// <param name="searchCol">Enumerated search criteria</param>
        /// <returns>A tuple containing: Item 1 - List of GeofenceDetail objects, Item 2 - Total Row Count</returns>
        Tuple<GeofenceDetails, int> GetGeofencesBySearch(int pageNum = 0, int pageSize = 0,
            GeofenceEnums.GEOFENCING_SEARCH_TYPE? sortCol = null, SqlEnums.SORT_ORDER? sortDir = null,
            GeofenceEnums.GEOFENCING_SEARCH_TYPE? searchCol = null, string searchText = "");

        /// <summary>
        /// Upserts geofence
        /// </summary>
        /// <param name="geofenceRequest">Geofence Detail request object</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>int</returns>
        int UpsertGeofence(GeofenceDetail geofenceRequest, User user);

        /// <summary>
        /// Updates geofence
        /// </summary>
        void UpdateGeofence(GeofenceDetail geofenceUpdate, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes geofence with the given Pkid.
        /// </summary>
        void DeleteGeofence(int pkid);
        /// <summary>
        /// Item1 is a nullable decimal and Item2 is a byte. orderTypeId is optional and defaults to
        /// null.
        /// </summary>
        Tuple<decimal?, byte> GetHighestPriorityData(int driverId, int customerId, int? orderTypeId = null);

        /// <summary>
        /// Takes a list of ids and returns an int, unlike DeleteGeofence, which takes a single pkid
        /// and returns nothing.
        /// </summary>
        int DeleteGeofences(List<int> idList);
    }
}
