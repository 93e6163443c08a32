using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.NextstopServices.Permissions;
using log4net;
using static LordeVan.MiddleTier.Enums.RouteStopEnums;
using static LordeVan.MiddleTier.Enums.ParcelEnums;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    /// <summary>
    /// Route stops for the web API: the stops themselves (through OrderRouteStop), their status codes
    /// (through OrderRouteStopStatusCode), parcels and parcel assignments (through the parcel services), labels,
    /// driver synchronisation and bulk time adjustment.
    /// </summary>
    public class RouteStopService : IRouteStopService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopService));

        private static ILog Log
        {
            get { return _log; }
        }

        private IdbUtility db;

        private const string SP_GET_LABELS_FOR_ROUTE_STOP = "spWS_SelectLabelsRouteStops";
        private const string SP_INSERT_LABEL_ROUTE_STOP = "spWS_InsertLabelsForRouteStops";
        private const string SP_DELETE_LABEL_FOR_ROUTE_STOP = "spWS_DeleteLabelForRouteStop";
        private const string SP_DELETE_ALL_LABELS_FOR_ROUTE_STOP = "spWS_DeleteAllLabelsForRouteStop";

        public const string ROUTE_STOP_NOT_FOUND_FMT = "Route Stop not found for ID '{0}'";
        public const string ROUTE_STOP_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for route stop not deleted correctly. Expected to delete {0} but deleted {1}.";
        public const string CREDIT_LIMIT_REACHED_DEFAULT_MSG = "The credit limit of customer {0} has been reached";
        public const string PARCEL_NOT_ON_ROUTE_STOP_FMT = "Parcel '{0}' does not belong to a route stop";

        public RouteStopService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public RouteStopService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Each access builds a new instance over the shared db.
        /// </summary>
        private OrderRouteStop Stops => new OrderRouteStop(db);

        private OrderRouteStopStatusCode StatusCodes => new OrderRouteStopStatusCode(db);

        #region Route stops

        public RouteStops GetTodaysAndOptionalCompletedRouteStopsByDriverId(int driverId, int completedLookBackMinutes, User user)
        {
            return Stops.GetTodaysAndAdditionalDaysRouteStopsByDriverID(driverId, null, completedLookBackMinutes, false, null, user);
        }

        public RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverId(int driverId, DateTime? additionalDate, int completedLookBackMinutes, DateTime? currentDate, User user)
        {
            return Stops.GetTodaysAndAdditionalDaysRouteStopsByDriverID(driverId, additionalDate, completedLookBackMinutes, false, currentDate, user);
        }

        public RouteStops GetTodaysAndAdditionalDaysRouteStopsByDriverId(int driverId, DateTime? additionalDate, int completedLookBackMinutes, bool includeStopsFromOrderSortRules, DateTime? currentDate, User user)
        {
            return Stops.GetTodaysAndAdditionalDaysRouteStopsByDriverID(driverId, additionalDate, completedLookBackMinutes, includeStopsFromOrderSortRules, currentDate, user);
        }

        public RouteStop GetRouteStop(int pkid, User user)
        {
            return Stops.Select(pkid, user);
        }

        public RouteStop GetRouteStop(int pkid, bool includeParcels, bool includeStatusCodes, bool includeSig, bool includeRouteChain, User user, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false)
        {
            return Stops.Select(pkid, user, includeStatusCodes, includeParcels, includeSig, includeRouteChain, includeSimpleAttachments, includeParcelAssignmentItems);
        }

        public RouteStops GetRouteStops(List<int> pkids, User user, bool includeParcels = false, bool includeStatusCodes = false, bool includeSig = false, bool includeRouteChain = false, bool includeSimpleAttachments = false, bool includeParcelAssignmentItems = false)
        {
            return Stops.SelectMany(pkids, includeStatusCodes, includeParcels, includeSig, includeRouteChain, user, includeSimpleAttachments, includeParcelAssignmentItems);
        }

        public PaginatedRouteStops Get(User user, int pageNum = 0, int pageSize = 0, ROUTE_STOP_SEARCH_COLUMN? sortColumn = ROUTE_STOP_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, ROUTE_STOP_SEARCH_COLUMN? searchColumn = ROUTE_STOP_SEARCH_COLUMN.ALL, string searchText = "")
        {
            return Stops.Select(user, pageNum, pageSize, sortColumn, sortDirection, searchColumn, searchText);
        }

        public int CreateRouteStop(RouteStop routeStop, User user, bool creditLimitBypass = false)
        {
            ValidationUtility.ValidateArgumentNonNull(routeStop, nameof(routeStop));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Credit is checked before anything is written, so a refused stop leaves no rows
            // behind.
            if (!creditLimitBypass) ValidateCreditLimit(routeStop, user);

            // The stop is inserted first because its new id becomes the parent of the status codes
            // and parcels written below.
            int id = Stops.Insert(routeStop, user);
            routeStop.id = id;

            if (routeStop.statusCodes != null)
            {
                foreach (AssignedStatusCode code in routeStop.statusCodes)
                {
                    code.orsid = id;
                    StatusCodes.Insert(code, user);
                }
            }

            if (routeStop.parcels != null && routeStop.parcels.Count > 0)
            {
                foreach (Parcel parcel in routeStop.parcels)
                    parcel.parentId = id;
                CreateRouteParcels(routeStop.parcels, user, null);
            }

            return id;
        }

        public void UpdateRouteStop(RouteStop routeStop, User user, bool skipRowVersionCheck = false, bool surchargeBypass = false, bool creditLimitBypass = false, bool checkIsAssignedBypass = false,
            bool preAssignedBypass = false, bool deleteSignature = false, bool delUpsertParcels = false, bool delUpsertStatusCodes = false, bool upsertRequiredDriverInput = false)
        {
            ValidationUtility.ValidateArgumentNonNull(routeStop, nameof(routeStop));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Status codes and parcels are loaded with the stored stop only when they are to be
            // replaced, because the replace steps compare against these lists.
            RouteStop orig = Stops.Select(routeStop.id, user, delUpsertStatusCodes, delUpsertParcels);

            // Restricts what the user may change (drivers, inet users, users without full edit rights)
            RouteStop toSave = new RouteStopPermissions(db).UpdateRouteStopPermissionsChecks(user, orig, routeStop);

            // Credit is rechecked only when the saved rate differs from the stored one.
            if (!creditLimitBypass && toSave.rate != orig.rate) ValidateCreditLimit(toSave, user);

            Stops.Update(toSave, user, skipRowVersionCheck);

            if (deleteSignature)
            {
                ISignatureService signatureService = new SignatureService();
                signatureService.RemoveSignature(routeStop.id, TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, user);
            }

            if (delUpsertStatusCodes)
                ReplaceStatusCodes(routeStop, orig, user);

            if (delUpsertParcels)
                ReplaceParcels(routeStop, orig, user);

            if (upsertRequiredDriverInput && toSave.requiredDriverInput != null)
            {
                toSave.requiredDriverInput.parentId = routeStop.id;
                toSave.requiredDriverInput.type = RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE.ROUTE_STOP;
                IRequiredDriverInputService rdiService = new RequiredDriverInputService();
                rdiService.Upsert(toSave.requiredDriverInput, user, skipRowVersionCheck);
            }

            // Pieces/weight and charged items drive the rate of the stop
            if (!surchargeBypass && RatingInputsChanged(orig, toSave))
                StopAndOrderHelper.RerateWorkOrder(routeStop.id, TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, user, true);
        }

        public int DeleteRouteStop(int pkid, User user, bool invoicedBypass = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // The stop is loaded and checked before it is deleted.
            ValidateDeletable(Stops.Select(pkid, user), user, invoicedBypass);

            return Stops.Delete(pkid, user);
        }

        public int DeleteRouteStops(List<int> ids, User user, bool invoicedBypass = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            // An empty list returns 0 without touching the database.
            if (ids.IsNullOrEmpty()) return 0;

            // Duplicates are removed first. Every stop is then checked before any is deleted, so
            // one refused stop means none are deleted.
            ids = ids.Distinct().ToList();
            foreach (RouteStop stop in Stops.SelectMany(ids, false, false, false, false, user))
                ValidateDeletable(stop, user, invoicedBypass);

            return Stops.Delete(ids, user);
        }

        public void ProcessStatusEvent(int routeStopId, User user, RouteStopStatusEvent statusEvent, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(statusEvent, nameof(statusEvent));
            Stops.ProcessStatusEvent(routeStopId, user, statusEvent, skipRowVersionCheck);
        }

        public RouteStopOverviews GetRouteStopOverviews(string userId, string routeId, DateTime postDate, User user)
        {
            return Stops.GetRouteStopOverviews(userId, routeId, postDate, user);
        }

        /// <summary>
        /// Compares the route stops a device holds (id and last update) with the current ones of a driver or of a
        /// receiving facility: returns the new ones, the ones changed since, and the ids the device should drop.
        /// </summary>
        public RouteStopSync SyncRouteStops(RouteStopSyncRequests requests, DateTime? additionalDate, DateTime? currentDate, int lookbackMinutes, User user, int? facilityId = null, int? driverId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(requests, nameof(requests));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // At least one source is required. With both, the driver's stops come first and the
            // facility's receive stops are added to them.
            if (!facilityId.HasValue && !driverId.HasValue)
                throw new DataValidationException("A driver ID or a facility ID is required to synchronize route stops");

            var retVal = new RouteStopSync();
            var current = new List<RouteStop>();

            if (driverId.HasValue)
            {
                current.AddRange(GetTodaysAndAdditionalDaysRouteStopsByDriverId(driverId.Value, additionalDate, lookbackMinutes, currentDate, user));
            }

            if (facilityId.HasValue)
            {
                IReceivingService receivingService = new ReceivingService(db);
                var receiveStops = receivingService.GetActiveReceiveStops(user, facilityId.Value, currentDate, additionalDate, lookbackMinutes);
                // Receive stops already returned for the driver are skipped so no stop appears
                // twice. The rest are loaded with parcels and route chain.
                var receiveIds = receiveStops.Select(r => r.id).Where(id => current.All(c => c.id != id)).ToList();
                current.AddRange(GetRouteStops(receiveIds, user, includeParcels: true, includeRouteChain: true));
            }

            // Device entries are removed as they match a current stop. Every entry still left
            // after the loop matched nothing, so its id is returned for deletion.
            var pending = new List<RouteStopSyncRequest>(requests);
            var changed = new List<RouteStop>();
            foreach (RouteStop stop in current)
            {
                var deviceCopy = pending.Find(r => r.routeStopId == stop.id);
                if (deviceCopy == null)
                {
                    retVal.created.Add(stop);
                    changed.Add(stop);
                }
                else
                {
                    // A stop counts as updated only when its last update is later than the
                    // device's copy. A stop with no update time is never sent again once the
                    // device holds it.
                    if (stop.updatedWhen.HasValue && stop.updatedWhen.Value > deviceCopy.lastUpdated)
                    {
                        retVal.updated.Add(stop);
                        changed.Add(stop);
                    }
                    pending.Remove(deviceCopy);
                }
            }

            // Status codes for all new and changed stops are fetched in one call and split by stop
            // id. They replace whatever codes the stop loads carried.
            if (changed.Count > 0)
            {
                var codes = StatusCodes.SelectCodes(changed.Select(s => s.id), user);
                foreach (RouteStop stop in changed)
                    stop.statusCodes = new AssignedStatusCodes(codes.Where(c => c.orsid == stop.id));
            }

            pending.ForEach(r => retVal.deletedIds.Add(r.routeStopId));

            return retVal;
        }

        public RouteStopTimeAdjustmentResponses BulkTimeAdjust(TimeAdjustmentRequest request, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(request, nameof(request));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanAccessAdjustStopTimesWizard(user);
            UserAccessChecks.UserCanRunFindsForTable(user, FindEnums.FIND_OPTIONS.FIND_ROUTE_STOPS);

            var retVal = new RouteStopTimeAdjustmentResponses();

            (request.ids ?? new List<int>()).ForEach(id =>
            {
                var response = new RouteStopTimeAdjustmentResponse();
                response.id = id;
                try
                {
                    RouteStop stop = GetRouteStop(id, user);

                    response.zip = stop.address?.zip;
                    response.oldStopTimeMin = stop.stopTimeMin.GetValueOrDefault();
                    response.oldStopTimeMax = stop.stopTimeMax.GetValueOrDefault();
                    response.oldStopTimePreferred = stop.stoptimePreferredOverride.GetValueOrDefault();

                    // Null times stay null. Days and minutes combine: an offset of 1 day and -30
                    // minutes moves 08:00 to 07:30 the next day, a change of 1410 minutes.
                    stop.stopTimeMin = stop.stopTimeMin?.AddDays(request.adjustMinOffsetDays).AddMinutes(request.adjustMinMinutes);
                    stop.stopTimeMax = stop.stopTimeMax?.AddDays(request.adjustMaxOffsetDays).AddMinutes(request.adjustMaxMinutes);
                    stop.stoptimePreferredOverride = stop.stoptimePreferredOverride?.AddDays(request.adjustPreferredOffsetDays).AddMinutes(request.adjustPreferredMinutes);

                    UpdateRouteStop(stop, user);

                    // New values are re-read after saving, so the reported change reflects what
                    // UpdateRouteStop actually stored after its permission checks.
                    RouteStop updated = GetRouteStop(id, user);
                    response.newStopTimeMin = updated.stopTimeMin.GetValueOrDefault();
                    response.newStopTimeMax = updated.stopTimeMax.GetValueOrDefault();
                    response.newStopTimePreferred = updated.stoptimePreferredOverride.GetValueOrDefault();

                    // A missing time counts as DateTime.MinValue, so a time that stays null
                    // reports a change of 0 minutes.
                    response.stopTimeMinChange = (int)Math.Round((response.newStopTimeMin - response.oldStopTimeMin).TotalMinutes);
                    response.stopTimeMaxChange = (int)Math.Round((response.newStopTimeMax - response.oldStopTimeMax).TotalMinutes);
                    response.stopTimePreferredChange = (int)Math.Round((response.newStopTimePreferred - response.oldStopTimePreferred).TotalMinutes);
                    response.message = null;
                }
                catch (Exception e)
                {
                    Log.Debug(e.Message, e);
                    response.message = e.Message;
                }

                retVal.Add(response);
            });

            return retVal;
        }

        /// <summary>
        /// Internet users and dispatch users follow separate enforcement levels. IGNORE skips the
        /// check, ENFORCE throws, and any other level only logs a warning. A null rate is checked
        /// as 0.
        /// </summary>
        private void ValidateCreditLimit(RouteStop routeStop, User user)
        {
            IProfileService profileService = new ProfileService();
            GlobalProfile profile = profileService.GetGlobalProfile(true);
            var enforcement = user.IsInetUser ? profile.enforceXInternetCreditLimit : profile.enforceXDispatchCreditLimit;
            if (enforcement == ProfileEnums.ENFORCEMENT_LEVEL.IGNORE) return;

            ICustomerCreditService creditService = new CustomerCreditService(db);
            if (creditService.IsOrderWithinCreditLimit(routeStop.custId, routeStop.rate ?? 0m, user.ElevatePrivilege())) return;

            // An empty configured message falls back to the default, which names the customer id.
            string message = string.IsNullOrWhiteSpace(profile.reachedCreditLimitMessage)
                ? string.Format(CREDIT_LIMIT_REACHED_DEFAULT_MSG, routeStop.custId)
                : profile.reachedCreditLimitMessage;

            if (enforcement == ProfileEnums.ENFORCEMENT_LEVEL.ENFORCE)
                throw new DataValidationException(message);

            Log.Warn(message);
        }

        /// <summary>
        /// Invoiced stops need the delete-invoiced right unless bypassed. Posted contract stops
        /// always need the delete-posted right, whatever the bypass.
        /// </summary>
        private static void ValidateDeletable(RouteStop stop, User user, bool invoicedBypass)
        {
            if (stop.invoiceNumber.HasValue && !invoicedBypass)
                UserAccessChecks.UserCanDeleteInvoicedRouteStops(user);

            if (stop.stopClass == STOP_CLASS.POSTED_CONTRACT_STOP || stop.stopClass == STOP_CLASS.POSTED_CONTRACT)
                UserAccessChecks.UserCanDeletePostedRouteStops(user);
        }

        /// <summary>
        /// Only these fields trigger a rerate. A change of rate alone does not.
        /// </summary>
        private static bool RatingInputsChanged(RouteStop orig, RouteStop updated)
        {
            return orig.pieces != updated.pieces || orig.weight != updated.weight || orig.stopType != updated.stopType
                || orig.miscItem1 != updated.miscItem1 || orig.miscItem2 != updated.miscItem2
                || orig.miscQty1 != updated.miscQty1 || orig.miscQty2 != updated.miscQty2
                || orig.routeSurchargeItem != updated.routeSurchargeItem;
        }

        /// <summary>
        /// Stored codes whose id is absent from the request are deleted. Codes with an id above 0
        /// are updated, and the others are inserted. A null request list deletes every stored code.
        /// </summary>
        private void ReplaceStatusCodes(RouteStop routeStop, RouteStop orig, User user)
        {
            var wanted = routeStop.statusCodes ?? new AssignedStatusCodes();

            foreach (AssignedStatusCode existing in orig.statusCodes ?? new AssignedStatusCodes())
            {
                if (wanted.All(c => c.id != existing.id))
                    StatusCodes.Delete(existing.id, user);
            }

            foreach (AssignedStatusCode code in wanted)
            {
                code.orsid = routeStop.id;
                if (code.id > 0) StatusCodes.Update(code, user);
                else StatusCodes.Insert(code, user);
            }
        }

        /// <summary>
        /// Stored parcels missing from the request are deleted with their assignments before the
        /// rest are saved. Ids above 0 are updated, and the others are created.
        /// </summary>
        private void ReplaceParcels(RouteStop routeStop, RouteStop orig, User user)
        {
            var wanted = routeStop.parcels ?? new Parcels();

            var removed = (orig.parcels ?? new Parcels()).Where(p => wanted.All(w => w.id != p.id)).Select(p => p.id).ToList();
            if (removed.Count > 0) DeleteRouteParcels(removed, user);

            foreach (Parcel parcel in wanted)
            {
                parcel.parentId = routeStop.id;
                if (parcel.id > 0) UpdateRouteParcel(parcel, user);
                else CreateRouteParcel(parcel, user, null);
            }
        }

        #endregion

        #region Parcels

        /// <summary>
        /// Keeps one required-count parcel per parcel type on the stop. A count of 0 or less
        /// removes it with its assignments, a different count updates its pieces, and a missing one
        /// is created with a REQUIREDCOUNT assignment.
        /// </summary>
        public void CreateRouteStopParcelsFromParcelTypes(int stopId, User user, RequiredParcelTypeCounts requiredParcelTypeCounts)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(requiredParcelTypeCounts, nameof(requiredParcelTypeCounts));
            UserAccessChecks.UserCanUpdateRouteStop(stopId, user);

            IParcelService parcelService = new ParcelService(db);
            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            IParcelLookupService lookupService = new ParcelLookupService(db);

            // Required-count parcels already on the stop, by parcel type
            var existing = lookupService.GetParcelsFromRouteStops(new List<int> { stopId }, user)
                .Where(p => p.assignments != null && p.assignments.Any(a => a.parcelParentId == stopId && a.creationType == PARCEL_ASSIGNMENT_CREATION_TYPE.REQUIREDCOUNT))
                .ToList();

            foreach (RequiredParcelTypeCount required in requiredParcelTypeCounts)
            {
                // Entries without a parcel type are skipped, and a null count is treated as 0.
                if (required?.parcelType == null) continue;

                byte parcelTypeId = (byte)required.parcelType.id;
                int count = required.count ?? 0;
                Parcel parcel = existing.FirstOrDefault(p => p.type == parcelTypeId);

                if (parcel != null)
                {
                    if (count <= 0)
                    {
                        // Assignments are removed before the parcel itself.
                        assignmentService.RemoveAllForParcel(parcel.id, user, false);
                        parcelService.Remove(parcel.id, user, false);
                    }
                    else if (parcel.pieces != count)
                    {
                        parcel.pieces = count;
                        parcelService.Edit(parcel, user, false, true);
                    }
                    continue;
                }

                if (count <= 0) continue;

                int parcelId = parcelService.Create(new Parcel
                {
                    parentId = stopId,
                    parentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP,
                    type = parcelTypeId,
                    pieces = count,
                    description = required.parcelType.description
                }, user, false);

                // Scanned-by is recorded only when a capture time was given.
                assignmentService.Create(new ParcelAssignment
                {
                    parcelId = parcelId,
                    parcelParentId = stopId,
                    parcelParentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP,
                    creationType = PARCEL_ASSIGNMENT_CREATION_TYPE.REQUIREDCOUNT,
                    scannedWhen = required.capturedWhen,
                    scannedBy = required.capturedWhen.HasValue ? user.GetCreatedByUpdatedByString() : null
                }, user, false);
            }

            // Parcel data is reconciled once, after all types are processed.
            StopAndOrderHelper.ReconcileParcelData(true, stopId, TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, user, true, db);
        }

        public Parcel GetParcel(int parcelId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            IParcelService parcelService = new ParcelService(db);
            Parcel parcel = parcelService.Get(parcelId, user);

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            parcel.assignments = assignmentService.GetAllForParcel(parcelId, user).ToArray();

            return parcel;
        }

        public int CreateRouteParcel(Parcel parcel, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType)
        {
            ValidationUtility.ValidateArgumentNonNull(parcel, nameof(parcel));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // parentId is required because it becomes the default parent of every assignment.
            ValidationUtility.ValidatePropertyNonNull(parcel.parentId, nameof(parcel.parentId));

            parcel.parentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;

            IParcelService parcelService = new ParcelService(db);
            int parcelId = parcelService.Create(parcel, user, false);
            parcel.id = parcelId;

            // A parcel sent without assignments still gets one, pointing at its parent stop.
            var assignments = parcel.assignments != null && parcel.assignments.Length > 0
                ? parcel.assignments
                : new[] { new ParcelAssignment { parcelParentId = parcel.parentId } };

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            foreach (ParcelAssignment assignment in assignments)
            {
                assignment.parcelId = parcelId;
                assignment.parcelParentId = assignment.parcelParentId ?? parcel.parentId;
                assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;
                // The assignment's own creation type wins over the argument, and the result is
                // then resolved for the user.
                assignment.creationType = ParcelUtility.GetParcelCreationType(user, assignment.creationType ?? creationType);
                assignment.id = assignmentService.Create(assignment, user, true);
            }

            return parcelId;
        }

        public List<int> CreateRouteParcels(Parcels parcels, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType)
        {
            ValidationUtility.ValidateArgumentNonNull(parcels, nameof(parcels));

            List<int> ids = new List<int>();
            foreach (Parcel parcel in parcels)
                ids.Add(CreateRouteParcel(parcel, user, creationType));

            return ids;
        }

        public void UpdateRouteParcel(Parcel parcel, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(parcel, nameof(parcel));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // An existing parent type is kept. Only an unset one defaults to route stop.
            parcel.parentType = parcel.parentType ?? TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;

            IParcelService parcelService = new ParcelService(db);
            parcelService.Edit(parcel, user, true, skipRowVersionCheck);

            // A null assignment list leaves stored assignments untouched rather than removing
            // them.
            if (parcel.assignments == null) return;

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            foreach (ParcelAssignment assignment in parcel.assignments)
            {
                assignment.parcelId = parcel.id;
                // Assignments with an id are edited. New ones get the same defaults as in
                // CreateRouteParcel.
                if (assignment.id > 0)
                {
                    assignmentService.Edit(assignment, user, true, skipRowVersionCheck);
                }
                else
                {
                    assignment.parcelParentId = assignment.parcelParentId ?? parcel.parentId;
                    assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;
                    assignment.creationType = ParcelUtility.GetParcelCreationType(user, assignment.creationType);
                    assignment.id = assignmentService.Create(assignment, user, true);
                }
            }
        }

        public void UpdateRouteParcels(Parcels parcels, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(parcels, nameof(parcels));

            foreach (Parcel parcel in parcels)
                UpdateRouteParcel(parcel, user, skipRowVersionCheck);
        }

        public Parcels GetRouteParcels(List<int> pkids)
        {
            ValidationUtility.ValidateArgumentNonNull(pkids, nameof(pkids));

            // No caller identity here: read as the service itself
            User system = new xdUser(nameof(RouteStopService)).ElevatePrivilege();

            IParcelService parcelService = new ParcelService(db);
            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);

            // Parcels whose parent is not a route stop are dropped, so the result may be shorter
            // than the id list.
            Parcels parcels = new Parcels(parcelService.Get(pkids, system).Where(p => p.parentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP));
            foreach (Parcel parcel in parcels)
                parcel.assignments = assignmentService.GetAllForParcel(parcel.id, system).ToArray();

            return parcels;
        }

        public int DeleteRouteParcel(int parcelId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            IParcelService parcelService = new ParcelService(db);
            Parcel parcel = parcelService.Get(parcelId, user);
            // Only parcels on a route stop may be deleted here. Their assignments are removed
            // before the parcel.
            if (parcel.parentType != TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
                throw new DataValidationException(string.Format(PARCEL_NOT_ON_ROUTE_STOP_FMT, parcelId));

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            assignmentService.RemoveAllForParcel(parcelId, user, false);

            return parcelService.Remove(parcelId, user, true);
        }

        public int DeleteRouteParcels(List<int> parcelIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(parcelIds, nameof(parcelIds));

            int count = 0;
            // Ids are made distinct so a repeated id is not deleted twice. The total is the sum of
            // what each delete returns.
            foreach (int parcelId in parcelIds.Distinct())
                count += DeleteRouteParcel(parcelId, user);

            return count;
        }

        #endregion

        #region Status codes

        public AssignedStatusCodes GetStatusCodes(int orsid, User user)
        {
            return StatusCodes.SelectCodes(new List<int> { orsid }, user);
        }

        public AssignedStatusCode GetRouteStatusCode(int statusCodeId, User user)
        {
            return StatusCodes.Select(statusCodeId, user);
        }

        public AssignedStatusCode UpdateRouteStatusCode(AssignedStatusCode statusCode, User user, bool skipRowVersionCheck = false)
        {
            // One instance serves both the update and the re-read.
            var statusSvc = StatusCodes;
            statusSvc.Update(statusCode, user, skipRowVersionCheck);
            return statusSvc.Select(statusCode.id, user);
        }

        public int CreateRouteStatusCode(AssignedStatusCode statusCode, User user)
        {
            return StatusCodes.Insert(statusCode, user);
        }

        public int DeleteRouteStatusCode(int statusCodeId, User user)
        {
            return StatusCodes.Delete(statusCodeId, user);
        }

        #endregion

        #region Parcel assignments

        public int CreateParcelAssignment(ParcelAssignment assignment, User user, PARCEL_ASSIGNMENT_CREATION_TYPE creationType)
        {
            ValidationUtility.ValidateArgumentNonNull(assignment, nameof(assignment));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;
            assignment.creationType = ParcelUtility.GetParcelCreationType(user, creationType);

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            return assignmentService.Create(assignment, user, true);
        }

        public ParcelAssignment RetreiveParcelAssignment(int parcelAssignmentId, User user)
        {
            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            return assignmentService.Get(parcelAssignmentId, user);
        }

        public void UpdateParcelAssignment(ParcelAssignment assignment, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(assignment, nameof(assignment));

            assignment.parcelParentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;

            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            assignmentService.Edit(assignment, user, true, skipRowVersionCheck);
        }

        public int DeleteParcelAssignment(int parcelAssignmentId, User user)
        {
            IParcelAssignmentService assignmentService = new ParcelAssignmentService(db);
            return assignmentService.Remove(parcelAssignmentId, user, true);
        }

        #endregion

        #region Labels

        public List<int> GetRouteStopsIdsForLabel(Guid labelId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, nameof(labelId));

            List<int> retVal = new List<int>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, LABEL_SEARCH_COLUMN.LABEL_ID));
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            // Each row yields one route stop id.
            DataTable dt = db.FetchSP(SP_GET_LABELS_FOR_ROUTE_STOP, param).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
                retVal.Add((int)dr["RouteStopID"]);
            return retVal;
        }

        public List<Guid> GetLabelGuidsForRouteStop(int routeStopId)
        {
            List<Guid> retVal = new List<Guid>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, LABEL_SEARCH_COLUMN.ROUTE_STOP));
            param.Add(SqlParameterHelper.createSqlParameter("@RouteStopID", SqlDbType.Int, routeStopId));
            DataTable dt = db.FetchSP(SP_GET_LABELS_FOR_ROUTE_STOP, param).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
                retVal.Add((Guid)dr["LabelGUID"]);
            return retVal;
        }

        public void InsertLabelForRouteStop(Guid labelId, int routeStopId)
        {
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@RouteStopID", SqlDbType.Int, routeStopId));
            db.FetchSP(SP_INSERT_LABEL_ROUTE_STOP, param);
        }

        public int DeleteLabelForRouteStop(Guid labelId, int routeStopId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, nameof(labelId));

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@RouteStopID", SqlDbType.Int, routeStopId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_LABEL_FOR_ROUTE_STOP, param);

            int rowsDeleted = rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
            // Exactly one row has to be deleted. Zero or more than one throws, and a null output
            // counts as 0.
            if (rowsDeleted != 1)
                throw new EntityDoesNotExistException(string.Format(ROUTE_STOP_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, rowsDeleted));
            return rowsDeleted;
        }

        public int DeleteAllLabelsForRouteStop(int routeStopId)
        {
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@RouteStopID", SqlDbType.Int, routeStopId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_ALL_LABELS_FOR_ROUTE_STOP, param);

            // A null output count is reported as 0.
            return rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
        }

        #endregion
    }
}
