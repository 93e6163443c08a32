/*
 * Declares the contract for working with route stops and the records hanging off them: parcels,
 * assigned status codes, parcel assignments and label links. It also covers driver-day stop lists,
 * paged search, sync and bulk time adjustment. Most members take a User alongside their data. The
 * label methods and GetRouteParcels are the exceptions and identify rows only by ids.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Web;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using System.Transactions;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    public interface IRouteStopService
    {
        RouteStops GetTodaysAndOptionalCompletedRouteStopsByDriverId(int driverId, int completedLookBackMinutes, User user);

        /// <summary>
        /// The first overload leaves out includeStopsFromOrderSortRules, so that choice rests with
        /// the implementation. Both overloads take the additional and current dates as nullable
        /// values.
        /// </summary>
        RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverId(int driverId, DateTime? additionalDate, int completedLookBackMinutes, DateTime? currentDate, User user);

        RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverId(int driverId, DateTime? additionalDate, int completedLookBackMinutes, bool includeStopsFromOrderSortRules, DateTime? currentDate, User user);

        void CreateRouteStopParcelsFromParcelTypes(int stopId, User user, RequiredParcelTypeCounts requiredParcelTypeCounts);

        RouteStop GetRouteStop(int pkid, User user);

        /// <summary>
        /// All include flags are plain booleans. The last two are optional and default to false, so
        /// a caller asking only for the stop passes false for the first four.
        /// </summary>
        RouteStop GetRouteStop(int pkid, bool includeParcels, bool includeStatusCodes, bool includeSig, bool includeRouteChain, User user, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false);

        /// <summary>
        /// Batch counterpart of GetRouteStop. It takes a list of ids, and every include flag is
        /// optional with a default of false.
        /// </summary>
        RouteStops GetRouteStops(List<int> pkids, User user, bool includeParcels = false, bool includeStatusCodes = false, bool includeSig = false, bool includeRouteChain = false, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false);

        /// <summary>
        /// With no arguments beyond user, this asks for page 0 of size 0, sorted by ID ascending
        /// and searching ALL columns with empty text. What a zero page size means is left to the
        /// implementation.
        /// </summary>
        PaginatedRouteStops Get(User user, int pageNum = 0, int pageSize = 0, ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, ROUTE_STOP_SEARCH_COLUMN? searchColumn = ROUTE_STOP_SEARCH_COLUMN.ALL, string searchText = "");

        int CreateRouteStop(RouteStop routeStop, User user, bool creditLimitBypass = false);

        /// <summary>
        /// Every flag after user defaults to false. Callers must name each bypass or delete/upsert
        /// option they want turned on.
        /// </summary>
        void UpdateRouteStop(RouteStop routeStop, User user, bool skipRowVersionCheck =false, bool surchargeBypass = false, bool creditLimitBypass = false, bool checkIsAssignedBypass = false,
            bool preAssignedBypass = false, bool deleteSignature = false, bool delUpsertParcels = false, bool delUpsertStatusCodes = false, bool upsertRequiredDriverInput = false);

        int DeleteRouteStop(int pkid, User user, bool invoicedBypass = false);

        int DeleteRouteStops(List<int> ids, User user, bool invoicedBypass = false);

        void ProcessStatusEvent(int routeStopId, User user, RouteStopStatusEvent statusEvent, bool skipRowVersionCheck = false);

        RouteStopOverviews GetRouteStopOverviews(string userId, string routeId, DateTime postDate, User user);

        /// <summary>
        /// Takes a whole batch of sync requests in one call. facilityId and driverId are optional
        /// and default to null.
        /// </summary>
        RouteStopSync SyncRouteStops(RouteStopSyncRequests requests, DateTime? additionalDate, DateTime? currentDate, int lookbackMinutes, User user, int? facilityId = null, int? driverId = null);

        Parcel GetParcel(int parcelId, User user);

        /// <summary>
        /// creationType is nullable here and in CreateRouteParcels. CreateParcelAssignment takes a
        /// non-nullable one.
        /// </summary>
        int CreateRouteParcel(Parcel parcel, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType);

        void UpdateRouteParcel(Parcel parcel, User user, bool skipRowVersionCheck = false);

        void UpdateRouteParcels(Parcels parcels, User user, bool skipRowVersionCheck = false);

        Parcels GetRouteParcels(List<int> pkids);

        List<int> CreateRouteParcels(Parcels parcels, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType);

        int DeleteRouteParcel(int parcelId, User user);

        int DeleteRouteParcels(List<int> parcelIds, User user);

        AssignedStatusCodes GetStatusCodes(int orsid, User user);
        AssignedStatusCode GetRouteStatusCode(int statusCodeId, User user);

        AssignedStatusCode UpdateRouteStatusCode(AssignedStatusCode statusCode, User user, bool skipRowVersionCheck = false);

        int CreateRouteStatusCode(AssignedStatusCode statusCode, User user);

        int DeleteRouteStatusCode(int statusCodeId, User user);

        int CreateParcelAssignment(ParcelAssignment assignment, User user, PARCEL_ASSIGNMENT_CREATION_TYPE creationType);

        ParcelAssignment RetreiveParcelAssignment(int parcelAssignmentId, User user);

        void UpdateParcelAssignment(ParcelAssignment assignment, User user, bool skipRowVersionCheck = false);

        int DeleteParcelAssignment(int parcelAssignmentId, User user);

        /// <summary>
        /// The label methods link Guid labels to integer route stop ids in both directions. None of
        /// them takes a User.
        /// </summary>
        List<int> GetRouteStopsIdsForLabel(Guid labelId);

        List<Guid> GetLabelGuidsForRouteStop(int routeStopId);

        void InsertLabelForRouteStop(Guid labelId, int routeStopId);

        int DeleteLabelForRouteStop(Guid labelId, int routeStopId);

        int DeleteAllLabelsForRouteStop(int routeStopId);

        RouteStopTimeAdjustmentResponses BulkTimeAdjust(TimeAdjustmentRequest request, User user);
    }
}
