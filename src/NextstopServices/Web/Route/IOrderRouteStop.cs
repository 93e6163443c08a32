using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.Sql;
using System.Data.Common;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.NextstopServices.Sql;
using LordeVan.MiddleTier.Enums.Sql;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    /// <summary>
    /// Data access for route stops. The implementation shown runs a per-stop permission check for
    /// the calling user before it reads or writes, and does all database work through stored
    /// procedures.
    /// </summary>
    interface IOrderRouteStop
    {
        /// <summary>
        /// Updates order route stop detail
        /// </summary>
        /// <param name="stop">Order route stop details for update</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <exception cref="ConflictException">Row version on server does not match record</exception>
        void Update(RouteStop stop, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Creates an order route stop
        /// </summary>
        /// <param name="stop">Order route stop details to be created</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>Number of rows affected</returns>
        int Insert(RouteStop stop, User user);

        /// <summary>
        /// Selects order route stops
        /// </summary>
        /// <param name="pkids">PKIDs of records to retrieve</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <param name="includeStatusCodes">Flag whether to include status code in results or not</param>
        /// <param name="includeParcels">Flag whether to include parcels in results or not</param>
        /// <param name="includeSig">Flag whether to include signature in results or not</param>
        /// <param name="includeRouteChain">Flag whether to include routes in results or not</param>
        /// <returns>Order route stops that match the given pkids</returns>
        RouteStops SelectMany(List<int> pkids, bool includeStatusCodes, bool includeParcels, bool includeSig,
            bool includeRouteChain, User user, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false,
            ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING);

        /// <summary>
        /// Select route stop(s)
        /// </summary>
        /// <param name="pkid">PKID of the record to retrieve</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <param name="includeParcels">Optional parameter determining whether stop parcel ids are included (defaults to false)</param>
        /// <param name="includeSig">Optional parameter determining whether stop signature details are included (defaults to false)</param>
        /// <param name="includeRouteChain">Optional parameter determining whether routechain data should be included (defaults to false)</param>
        /// <param name="includeSimpleAttachments">Optional parameter determining whether to include simple Attachments (defaults to false)</param>
        RouteStop Select(int pkid, User user,
            bool includeStatusCodes = false, bool includeParcels = false, bool includeSig = false,
            bool includeRouteChain = false, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false);

        /// <summary>
        /// Selects collection of order route stop with paging (experimental), sorting and search options
        /// </summary>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <param name="pageNum">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="sortColumn">Column to sort by</param>
        /// <param name="sortDirection">Sort Direction</param>
        /// <param name="searchColumn">Search Column</param>
        /// <param name="searchText">Search text</param>
        /// <returns>Collection of order route stops</returns>
        PaginatedRouteStops Select(User user, int pageNum = 0, int pageSize = 0,
            ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING,
            ROUTE_STOP_SEARCH_COLUMN? searchColumn = ROUTE_STOP_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Deletes order route stop using the given pkid
        /// </summary>
        /// <param name="pkid">pkid of order route stop to delete</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>Number of rows affected</returns>
        int Delete(int pkid, User user);

        /// <summary>
        /// Deletes order route stops in the given collection of pkids
        /// </summary>
        /// <param name="ids">List of order route stop pkids to delete</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>Count of rows that have been deleted</returns>
        int Delete(List<int> ids, User user);


        /// <summary>
        /// Returns the driver's stops for the current date, plus an optional additional date, and
        /// completed stops within the look-back window. A negative completedLookBackMinutes throws
        /// DataValidationException. Users without elevated privileges get only the stops they can
        /// read. Each stop's parcels are trimmed to those assigned to that stop.
        /// </summary>
        RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverID(int driverID, DateTime? additionalDate, int completedLookBackMinutes, bool includeStopsFromRouteStamps,
           DateTime? currentDate, User user);

        /// <summary>
        /// userID must be non-empty and routeID must be 1 to 10 characters, otherwise
        /// DataValidationException is thrown.
        /// </summary>
        RouteStopOverviews GetRouteStopOverviews(string userID, string routeID, DateTime postDate, User user);

        /// <summary>
        /// Applies an ARRIVED or COMPLETED event to one stop, with the same row version check as
        /// Update. skipRowVersionCheck sends no row version.
        /// </summary>
        void ProcessStatusEvent(int routeStopID, User user, RouteStopStatusEvent statusEvent, bool skipRowVersionCheck = false);
    }
}
