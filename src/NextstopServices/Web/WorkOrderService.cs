/*
 * Translates between driver-facing work orders and the two stored records behind them: on-demand
 * orders, which each yield a pickup leg and a delivery leg, and route stops, which each yield one
 * work order. The first character of a work order id picks the kind: p or d followed by an order
 * id, or r followed by a route stop id. Reads load orders and stops through their services and
 * batch-fetch attachments and contract stops into dictionaries keyed by id. Each record is then
 * converted, and the results are filled in with status codes, parcel types, sequences,
 * accessorials and geofence data. Writes go the other way: work order fields are copied onto a
 * freshly loaded order or stop, which is then saved. Stored procedures handle batch and
 * master-barcode scanning, stops-away counts and on-demand sequences.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Driver.Location;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web.Order;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.NextstopServices.Web.Scanning;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using IFileService = LordeVan.MiddleTier.NextstopServices.IFileService;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Stateless apart from the injected database utility and the file and profile services built
    /// on it. Each public method creates the other services it needs, so calls can be made in any
    /// order.
    /// </summary>
    public class WorkOrderService : IWorkOrderService
    {
        /// <summary>
        /// Stored procedures called directly from this class rather than through another service.
        /// </summary>
        private const string SP_UPDATE_MASTER_BARCODE_PARCEL_ASSIGNMENT = "spWS_UpdateMasterBarcodeParcelAssignment";
        private const string SP_GET_SEQUENCES_BY_ORDERIDS = "spWS_GetSequencesByOrderIds";
        private const string SP_GET_PICKUP_DELIVERY_STOPS_AWAY = "spWS_GetPickupDeliveryStopsAway";
        private const string SP_GET_ROUTE_STOPS_AWAY = "spWS_GetRouteStopsAway";
        private const string SP_BATCH_SCAN_PARCELS = "spWS_BatchScanParcels";
        /// <summary>
        /// Location barcode formats filled by GetLocationBarcodes with the global profile's
        /// customer id and a record id, e.g. customer 12 and route stop 345 give "X-12-R345".
        /// </summary>
        public const string CONTRACT_STOP_BARCODE_FMT = "X-{0}-C{1}";
        public const string ROUTE_STOP_BARCODE_FMT = "X-{0}-R{1}";
        public const string ON_DEMAND_BARCODE_FMT = "X-{0}-D{1}";

        /// <summary>
        /// Lowercase leading characters of work order ids. Most checks lowercase the id or compare
        /// case-insensitively before matching these. GetLastDriverLocationForWorkOrder compares the
        /// raw first character, so there only lowercase ids match.
        /// </summary>
        private const string PICKUP_PREFIX = "p";
        private const string DELIVERY_PREFIX = "d";
        private const string ROUTE_PREFIX = "r";
        public const string WORK_ORDER_ID = "WorkOrderId";
        /// <summary>
        /// Message templates; the {0} slot takes the caller's work order id so that rethrown errors
        /// name the id the client sent.
        /// </summary>
        public const string WORKORDER_NOT_FOUND_FMT = "The Work Order ID '{0}' was not found";
        public const string WORKORDER_NOT_FOUND_USER = "The Work Order ID '{0}' was not found for user {1}";
        public const string WORKORDER_OUT_OF_SYNC_FMT = "The Work Order ID '{0}' has been modified by another user";
        public const string DRIVER_NO_PCS_WT_PERMISSIONS_ERR_MSG = "Update failed; the logged in driver doesn't have permission to edit pieces/weight";
        public const string MASTER_BARCODE_ALREADY_SCANNED = "The master barcode '{0}' has already been scanned";
        public const string VALUE_FAILS_REGEX = "Value: '{0}' does not match Regex: '{1}' as required by workflow: '{2}'";
        public const string ATTACHMENT_ERR_FMT = "Error retrieveing user {0}'s attachments for {1}";
        public const string INVALID_ORDER_OR_ROUTE_ID = "{0} is not a valid order/route stop ID";
        public const string INVALID_WORKORDER_ID = "'{0}' is not a valid work order id";
        public const string INVALID_WORKORDER_TYPE = "{0} is not a valid workOrder type - workOrderID must begin with 'r' (route), 'p' (pickup), or 'd' (delivery)";
        public const string NO_DRIVERS_FOUND_FOR_ORDER = "No drivers found for Order: {0}";
        public const string NO_LOCATIONS_FOUND = "No locations found for Work Order: {0}";
        public const string NO_DRIVER_FOUND_FOR_ROUTESTOP = "No drivers found for Route Stop: {0}";
        public const string WORK_ORDER_NOT_ACTIVE = "Work Order: {0} is not active. Tracking information may only be obtained for active orders";
        public const string NULL_OR_EMPTY_WORKORDER_ID_ERR = "WorkOrderId cannot be null or empty";
        public const string WORK_ORDER_ID_LENGTH_ERR = "WorkOrderId must be longer than 1 character";

        /// <summary>
        /// Used at Debug level when a lower-level exception is rewrapped, and at Warn level when
        /// attachments cannot be attached to a converted work order.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(WorkOrderService));

        /// <summary>
        /// Database access shared by this class's stored-procedure calls and by the services built
        /// on it in the constructor and in several methods. Other services here are created with
        /// their parameterless constructors.
        /// </summary>
        private IdbUtility db;
        private IFileService fileService;
        private IProfileService profileService;

        /// <summary>
        /// Builds a database utility from the business-logic connection string and delegates to the
        /// injectable constructor.
        /// </summary>
        public WorkOrderService()
            : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Binds the file and profile services to the same database utility, so attachment and
        /// global-profile lookups use it too.
        /// </summary>
        public WorkOrderService(IdbUtility db)
        {
            this.db = db;
            fileService = new FileService(db);
            profileService = new ProfileService(db);
        }

        /// <summary>
        /// Converts a lookForwardMinutes of 0 to null, meaning no forward window is passed on. It
        /// also leaves additionalDate and currentDate unset and keeps available codes populated.
        /// </summary>
        public WorkOrders GetWorkOrdersForDriver(int driverId, int completedLookBackMinutes, int maxDaysOverdue, User user, int lookForwardMinutes = 0)
        {
            return GetWorkOrdersWithAdditionalDateForDriver(driverId, completedLookBackMinutes, maxDaysOverdue, null, null, user, false, lookForwardMinutes == 0 ? (int?)null : lookForwardMinutes);
        }

        /// <summary>
        /// Builds a driver's manifest in three passes: route stops first, then both legs of each
        /// on-demand order, then enrichment of the whole list. The access checks run before
        /// anything is read.
        /// </summary>
        public WorkOrders GetWorkOrdersWithAdditionalDateForDriver(int driverId, int completedLookBackMinutes, int maxDaysOverdue, DateTime? additionalDate, DateTime? currentDate, User user, bool excludeAvailableCodes = false, int? lookForwardMinutes = null)
        {
            UserAccessChecks.UserCanReadDriver(driverId, user);
            UserAccessChecks.UserCanViewDriverManifest(driverId, user);

            // The report time is updated on the calling user before data is gathered, whatever the
            // manifest turns out to contain.
            user.UpdateReportTime();

            WorkOrders retVal = new WorkOrders();

            IOnDemandService onDemandSerivce = new OnDemandService(db);
            IRouteStopService routeStopService = new RouteStopService(db);
            IContractStopService contractStopService = new ContractStopService(db);

            // The route stops fetched here drive the next two batched lookups, so attachments and
            // contract stops cost one call each rather than one per stop.
            RouteStops driverRoutes = routeStopService.GetTodaysAndAdditionalDaysRouteStopsByDriverId(driverId, additionalDate, completedLookBackMinutes, currentDate, user);
            // Route stop ids are ints, but the attachment dictionary is keyed by decimal, so they
            // are cast to match WorkOrder.stopId.
            IDictionary<decimal, SimpleAttachments> routeStopAttachments = fileService.ListAttachmentsAsDictionary(driverRoutes.Select(x => (decimal)x.id).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);

            // Contract stops are read with elevated privilege so that isLoadStop can be resolved
            // even when the user cannot read contract stops directly. Stops without a contract
            // stop id are skipped.
            ContractStops driverContractStopRoutes = contractStopService.Get(driverRoutes.Where(x => x.contractStopId.HasValue).Select(x => x.contractStopId.Value).ToList(), user.ElevatePrivilege());
            var contractStopDic = driverContractStopRoutes.PropertiesToDictionary(x => x.id, x => x);

            // Each route stop becomes exactly one work order.
            retVal.AddRange(driverRoutes.Select(s => ConvertRouteStop(s, user, routeStopAttachments, contractStopDic)));

            // Orders without an id are left out of the attachment lookup; each order still becomes
            // two work orders, pickup then delivery.
            List<OnDemandOrder> orders = onDemandSerivce.GetActiveAndOptionalCompletedOrdersByDriver(driverId, completedLookBackMinutes, maxDaysOverdue, user, lookForwardMinutes);
            IDictionary<decimal, SimpleAttachments> orderAttachments = fileService.ListAttachmentsAsDictionary(orders.Where(x => x.id.HasValue).Select(x => x.id.Value).ToList(), FileEnums.PARENT_DOC_TYPE.ORDER, user, false);
            retVal.AddRange(orders.SelectMany(o => ConvertOrder(o, user, orderAttachments)));

            // Enrichment needs the full list, because status codes are cached per customer and
            // sequences and accessorials are fetched in bulk.
            PopulateAdditionalWorkOrderData(retVal, driverId, user, excludeAvailableCodes);

            return retVal;
        }

        /// <summary>
        /// Applies a client-edited work order back onto its stored order or route stop. The type
        /// and the id prefix must agree: a route stop needs an r id, and an on-demand order needs a
        /// pickup or delivery action whose prefix is p or d. Not-found and concurrency errors are
        /// rethrown with the work order id.
        /// </summary>
        public void UpdateWorkOrder(WorkOrder wo, User user, bool skipRowVersionCheck = false)
        {
            IOnDemandService onDemandSerivce = new OnDemandService();

            try
            {
                // Determine the type of update request
                if (wo.type == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP && wo.status.workOrderId.ToLower().StartsWith(ROUTE_PREFIX))
                {
                    IRouteStopService routeStopService = new RouteStopService(db);

                    // The stored stop is loaded first, so fields the conversion does not set keep
                    // their stored values.
                    RouteStop stop = routeStopService.GetRouteStop(Decimal.ToInt32(wo.stopId), user);
                    this.ConvertWorkOrderToRouteStop(wo, stop);

                    // Credit-limit checks are bypassed for driver-side edits, and row-version
                    // checking follows the caller's flag.
                    routeStopService.UpdateRouteStop(stop, user, skipRowVersionCheck, creditLimitBypass: true);
                }
                else if (wo.type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                {
                    bool isPickup;
                    // The action is compared to the enum description case-insensitively, e.g.
                    // "Pickup" matches "pickup", and the id must also start with the matching
                    // prefix. A delivery action on a p id falls through to the error.
                    if (wo.action.ToLower() == OrderEnums.ORDER_LEG_ACTION_TYPE.PICKUP.GetDescription().ToLower()
                        && wo.status.workOrderId.ToLower().StartsWith(PICKUP_PREFIX))
                    {
                        isPickup = true;
                    }
                    else if (wo.action.ToLower() == OrderEnums.ORDER_LEG_ACTION_TYPE.DELIVERY.GetDescription().ToLower()
                        && wo.status.workOrderId.ToLower().StartsWith(DELIVERY_PREFIX))
                    {
                        isPickup = false;
                    }
                    else
                    {
                        throw new DataValidationException(string.Format("The work order action '{0}' is not recognized.", wo.action));
                    }

                    // The stored work order is read before anything changes, so the old pieces,
                    // weight and next-stop flag can be compared with the incoming ones.
                    WorkOrder existingWO = GetWorkOrder(wo.status.workOrderId, user, false);
                    OnDemandOrder o = onDemandSerivce.RetrieveOnDemandOrder(wo.stopId, user, false);
                    // This flag tells the rerate step whether billable quantities changed.
                    bool workOrderPiecesOrWeightChanged = !wo.pieces.Equals(existingWO.pieces) || !wo.weight.Equals(existingWO.weight);

                    // Only a driver's own change to the next-stop flag moves the active driver's
                    // next stop. The stop type comes from the id's first character upper-cased,
                    // e.g. "p12" looks up the description "P".
                    if (user.IsDriver && existingWO.nextStop != wo.nextStop)
                    {
                        IActiveDriverService activeDriverService = new ActiveDriverService();
                        activeDriverService.UpdateActiveDriverNextStop(user.GetDriverUserID(), wo.stopId,
                                LordeVan.Utilities.General.EnumUtility.GetByDescription<DispatchEnums.ORDER_STOP_TYPE>
                                (wo.status.workOrderId.ToUpper().Substring(0, 1)), user);
                    }

                    // Order matters: the legacy order is changed in memory, saved, and only then
                    // rerated, so the rerate reads the saved values.
                    ConvertWorkOrderToOnDemand(wo, o, isPickup);
                    onDemandSerivce.UpdateOnDemandOrder(o, user, true, null, skipRowVersionCheck: skipRowVersionCheck);
                    StopAndOrderHelper.RerateWorkOrder(wo.stopId, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, user, workOrderPiecesOrWeightChanged);
                }
                else
                {
                    throw new DataValidationException(string.Format("The work order type '{0}' is not recognized.", wo.type));
                }
            }
            catch (EntityDoesNotExistException e)
            {
                _log.Debug(e.Message, e);
                throw new EntityDoesNotExistException(string.Format(WORKORDER_NOT_FOUND_FMT, wo.status.workOrderId), e);
            }
            catch (SyncException e)
            {
                _log.Debug(e.Message, e);
                throw new SyncException(string.Format(WORKORDER_OUT_OF_SYNC_FMT, wo.status.workOrderId), e);
            }
        }

        /// <summary>
        /// Loads one work order by id. A p or d id yields that single leg of the order, with its
        /// real sequence; an r id yields the route stop with its load-stop flag resolved.
        /// Attachments are added only on request.
        /// </summary>
        public WorkOrder GetWorkOrder(string workOrderId, User user, bool includeAttachments = false)
        {
            WorkOrder retVal;

            if (!workOrderId.IsNullOrEmpty())
            {
                // Everything after the first character must be numeric, e.g. "p1234" gives 1234. A
                // non-numeric remainder makes Convert throw before the prefix is checked.
                decimal dWorkOrderId = Convert.ToDecimal(workOrderId.Substring(1));

                bool isPickup = workOrderId.ToLower().StartsWith(PICKUP_PREFIX);
                if (isPickup || workOrderId.ToLower().StartsWith(DELIVERY_PREFIX))
                {
                    OnDemandService onDemandSvc = new OnDemandService(db);
                    OnDemandOrder order = onDemandSvc.RetrieveOnDemandOrder(dWorkOrderId, user);
                    // Only the requested leg is built, unlike the manifest, which builds both.
                    retVal = ConvertOrderLeg(order, isPickup);

                    //update to actual stop sequence
                    var sequences = GetSequencesByOrderIds(new List<string>() { workOrderId.Substring(1) });
                    if (sequences.ContainsKey(retVal.status.workOrderId))
                        retVal.sequence = sequences[retVal.status.workOrderId];

                    if (includeAttachments)
                    {
                        retVal.attachments = fileService.ListAttachments(dWorkOrderId, FileEnums.PARENT_DOC_TYPE.ORDER, user, false);
                    }
                }
                else if (workOrderId.ToLower().StartsWith(ROUTE_PREFIX))
                {
                    RouteStopService stopSvc = new RouteStopService(db);
                    // The decimal id is cast to int for the route stop lookup; any fraction is
                    // dropped.
                    RouteStop stop = stopSvc.GetRouteStop((int)dWorkOrderId, user);

                    // An empty dictionary makes ConvertRouteStop set isLoadStop to null when the
                    // stop has no contract stop.
                    IDictionary<int, ContractStop> contractStopDic = new Dictionary<int, ContractStop>();
                    if (stop.contractStopId.HasValue)
                    {
                        IContractStopService contractStopService = new ContractStopService(db);
                        ContractStop routeContractStop = contractStopService.Get(stop.contractStopId.Value, user.ElevatePrivilege());
                        contractStopDic.Add(routeContractStop.id, routeContractStop);
                    }

                    // A null attachment dictionary gives the stop an empty attachment list unless
                    // includeAttachments fills it below.
                    retVal = ConvertRouteStop(stop, user, null, contractStopDic);

                    if (includeAttachments)
                    {
                        retVal.attachments = fileService.ListAttachments(dWorkOrderId, FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);
                    }
                }
                else
                {
                    throw new DataValidationException("workOrderID must begin with a P, D, or R");
                }
            }
            else
            {
                throw new DataValidationException("workOrderID can not be null or empty");
            }

            return retVal;
        }

        /// <summary>
        /// Marks every parcel assignment under a master barcode as scanned. Unscanned assignments
        /// get the given timestamp; already-scanned ones keep their time but raise a flag. All of
        /// them are marked with the CON manual-scan value.
        /// </summary>
        public void ScanMasterBarcode(string workOrderId, string masterBarcode, DateTime timestamp, User user)
        {
            IParcelLookupService parcelLookupService = new ParcelLookupService();
            LordeVan.MiddleTier.DataAccess.Models.Parcels parcels = parcelLookupService.GetParcelsFromMasterBarcode(masterBarcode, workOrderId, user);

            bool anyAlreadyScanned = false;

            foreach (LordeVan.MiddleTier.DataAccess.Models.Parcel parcel in parcels)
            {
                foreach (LordeVan.MiddleTier.DataAccess.Models.ParcelAssignment parcelAssignment in parcel.assignments)
                {
                    // An earlier scan time is never overwritten; a repeat scan only sets the flag.
                    if (!parcelAssignment.scannedWhen.HasValue) parcelAssignment.scannedWhen = timestamp;
                    else anyAlreadyScanned = true;
                    parcelAssignment.manualScan = ParcelEnums.MANUAL_SCAN.CON;
                }

                // Each parcel is saved through the service that owns its parent type. A parcel
                // with any other parent type is changed in memory but not saved.
                if (parcel.parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                {
                    IOnDemandService service = new OnDemandService();
                    service.UpdateOnDemandParcel(parcel, user, false);
                }
                else if (parcel.parentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
                {
                    IRouteStopService service = new RouteStopService();
                    service.UpdateRouteParcel(parcel, user, false);
                }
            }

            // The error is raised only after every parcel has been saved. The caller gets a
            // SyncException even though previously unscanned assignments in the same barcode were
            // stamped.
            if (anyAlreadyScanned)
                throw new SyncException(string.Format(MASTER_BARCODE_ALREADY_SCANNED, masterBarcode));
        }

        /// <summary>
        /// Clears the scan time and manual-scan marker on every assignment under the master
        /// barcode. Each change is written straight through the stored procedure rather than
        /// through the order or route stop services.
        /// </summary>
        public void UnscanMasterBarcode(string workOrderId, string masterBarcode, User user)
        {
            IParcelLookupService parcelLookupService = new ParcelLookupService();
            LordeVan.MiddleTier.DataAccess.Models.Parcels parcels = parcelLookupService.GetParcelsFromMasterBarcode(masterBarcode, workOrderId, user);

            foreach (LordeVan.MiddleTier.DataAccess.Models.Parcel parcel in parcels)
            {
                foreach (LordeVan.MiddleTier.DataAccess.Models.ParcelAssignment parcelAssignment in parcel.assignments)
                {
                    parcelAssignment.scannedWhen = null;
                    parcelAssignment.manualScan = null;
                    UpdateMasterBarcodeParcelAssignments(parcelAssignment);
                }
            }
        }

        /// <summary>
        /// Applies driver-entered values to the required inputs stored for a stop. Updates are
        /// matched on both label and event type, and each value is checked against the input's
        /// regex before anything is saved.
        /// </summary>
        public void UpdateRequiredDriverInput(string workOrderId, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, RequiredDriverInputs rdiUpdates, User user)
        {
            ValidationUtility.ValidatePropertyNonNull(user, "user");

            // The action prefix is removed before parsing, so "d1234" and "p1234" both address
            // stop 1234.
            decimal stopId = ParseUtility.GetParamAsDecimal("workOrderId", ParseUtility.StripActionFromWorkOrderId(workOrderId));

            IRequiredDriverInputService service = new RequiredDriverInputService();
            RequiredDriverInputContainer container = service.Get(stopId, type, user);

            foreach (RequiredDriverInput rdi in container.requiredDriverInputs)
            {
                foreach (RequiredDriverInput rdiUpdate in rdiUpdates)
                {
                    // Every update that matches is applied, so when two updates share a label and
                    // event type the later one wins. Updates that match no stored input are
                    // ignored.
                    if (rdi.label == rdiUpdate.label && rdi.eventType == rdiUpdate.eventType)
                    {
                        // A null regex accepts any value. Otherwise the match ignores case and is
                        // unanchored unless the pattern itself anchors, e.g. the pattern "\d{3}"
                        // accepts "ab1234".
                        if (rdi.regex == null || Regex.IsMatch(rdiUpdate.value, rdi.regex, RegexOptions.IgnoreCase))
                        {
                            rdi.value = rdiUpdate.value;
                            // Without a client time, the server's local time is stored as a string
                            // in the current culture's format.
                            rdi.updatedWhen = rdiUpdate.updatedWhen ?? DateTime.Now.ToString();
                            rdi.updatedBy = user.GetCreatedByUpdatedByString();
                        }
                        else throw new DataValidationException(string.Format(VALUE_FAILS_REGEX, rdiUpdate.value, rdi.regex, rdiUpdate.label));
                    }
                }
            }

            // Unlike UpdateWorkOrder, these rewraps do not keep the original exception as the
            // inner exception.
            try { service.Upsert(container, user, false); }
            catch (EntityDoesNotExistException e)
            {
                _log.Debug(e.Message, e);
                throw new EntityDoesNotExistException(string.Format(WORKORDER_NOT_FOUND_FMT, workOrderId));
            }
            catch (SyncException)
            {
                throw new SyncException(string.Format(WORKORDER_OUT_OF_SYNC_FMT, workOrderId));
            }
        }

        /// <summary>
        /// Returns the difference between what a driver's device holds and the server's current
        /// manifest. The device's ids and last-updated times are split into order and route stop
        /// requests, each service syncs its own kind, and the created, updated and deleted results
        /// are converted back into work orders.
        /// </summary>
        public WorkOrderSync SyncDriverWorkOrders(WorkOrderSyncRequests requests, User user, int completedLookBackMinutes, int maxDaysOverdue, DateTime? additionalDate, DateTime? currentDate, int? lookForwardMinutes = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidatePropertyNonNull(requests, "sync requests");

            int driverId = user.GetDriverUserID();

            user.UpdateReportTime();

            IOnDemandService service = new OnDemandService();

            WorkOrderSync retVal = new WorkOrderSync();

            // Keyed by numeric id so a record is requested only once; the first lastUpdated seen
            // for an id is kept.
            IDictionary<int, DateTime> deviceRouteStopIds = new Dictionary<int, DateTime>();
            IDictionary<decimal, DateTime> deviceOrderIds = new Dictionary<decimal, DateTime>();
            requests.ForEach(x =>
            {
                // Anything that does not start with r, in either case, is treated as an order id.
                // "p55" and "d55" therefore both become order 55, and the second entry is dropped
                // as a duplicate.
                if (x.workOrderId.StartsWith(ROUTE_PREFIX, StringComparison.InvariantCultureIgnoreCase))
                {
                    int routeStopId;

                    // Any id whose remainder is not numeric fails the whole sync before any
                    // service call.
                    if (!int.TryParse(x.workOrderId.Substring(1), out routeStopId)) throw new DataValidationException(string.Format(INVALID_WORKORDER_ID, x.workOrderId));
                    if (!deviceRouteStopIds.ContainsKey(routeStopId)) deviceRouteStopIds.Add(routeStopId, x.lastUpdated);
                }
                else
                {
                    decimal orderId;

                    if (!decimal.TryParse(x.workOrderId.Substring(1), out orderId)) throw new DataValidationException(string.Format(INVALID_WORKORDER_ID, x.workOrderId));
                    if (!deviceOrderIds.ContainsKey(orderId)) deviceOrderIds.Add(orderId, x.lastUpdated);
                }
            });

            OnDemandOrderSyncRequests orderRequests = new OnDemandOrderSyncRequests();
            foreach (KeyValuePair<decimal, DateTime> kv in deviceOrderIds)
            {
                OnDemandOrderSyncRequest ood = new OnDemandOrderSyncRequest();
                ood.orderId = kv.Key;
                ood.lastUpdated = kv.Value;
                orderRequests.Add(ood);
            }

            // The driver id comes from the user, not from the requests, so the sync is always for
            // the caller's own manifest.
            OnDemandOrderSync odoSync = service.SyncOrders(orderRequests, user, driverId, completedLookBackMinutes, maxDaysOverdue, lookForwardMinutes);

            // Each created or updated order becomes two work orders, and attachments are
            // batch-fetched per group.
            if (odoSync != null && odoSync.created?.Count > 0)
            {
                IDictionary<decimal, SimpleAttachments> createdOrderAttachments = fileService.ListAttachmentsAsDictionary(odoSync.created.Where(x => x.id.HasValue).Select(x => x.id.Value).ToList(), FileEnums.PARENT_DOC_TYPE.ORDER, user, false);
                odoSync.created.ForEach(x => retVal.created.AddRange(ConvertOrder(x, user, createdOrderAttachments)));
            }

            if (odoSync != null && odoSync.updated?.Count > 0)
            {
                IDictionary<decimal, SimpleAttachments> updatedOrderAttachments = fileService.ListAttachmentsAsDictionary(odoSync.updated.Where(x => x.id.HasValue).Select(x => x.id.Value).ToList(), FileEnums.PARENT_DOC_TYPE.ORDER, user, false);
                odoSync.updated.ForEach(x => retVal.updated.AddRange(ConvertOrder(x, user, updatedOrderAttachments)));
            }

            // A deleted order removes both of its legs from the device, e.g. order 55 adds "d55"
            // and "p55".
            odoSync?.deletedIds?.ForEach(x => retVal.deletedIds.Add(DELIVERY_PREFIX + x.ToString()));
            odoSync?.deletedIds?.ForEach(x => retVal.deletedIds.Add(PICKUP_PREFIX + x.ToString()));

            IRouteStopService routeStopService = new RouteStopService();
            RouteStopSyncRequests routeRequests = new RouteStopSyncRequests();

            foreach (KeyValuePair<int, DateTime> kv in deviceRouteStopIds)
            {
                RouteStopSyncRequest rsr = new RouteStopSyncRequest();
                rsr.routeStopId = kv.Key;
                rsr.lastUpdated = kv.Value;
                routeRequests.Add(rsr);
            }

            // The route stop sync is scoped to the driver rather than to a facility.
            RouteStopSync rsSync = routeStopService.SyncRouteStops(routeRequests, additionalDate, currentDate, completedLookBackMinutes, user, facilityId: null, driverId: driverId);
            IContractStopService contractStopService = new ContractStopService(db);

            if (rsSync != null && rsSync.created?.Count > 0)
            {
                IDictionary<decimal, SimpleAttachments> createdAttachments = fileService.ListAttachmentsAsDictionary(rsSync.created.Select(x => (decimal)x.id).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);
                // Contract stops are fetched with elevated privilege for the isLoadStop flag, as
                // in the manifest read.
                ContractStops rsContractStops = contractStopService.Get(rsSync.created.Where(x => x.contractStopId.HasValue).Select(x => x.contractStopId.Value).ToList(), user.ElevatePrivilege());
                var contractStopDict = rsContractStops.PropertiesToDictionary(x => x.id, x => x);
                rsSync.created.ForEach(x => retVal.created.Add(this.ConvertRouteStop(x, user, createdAttachments, contractStopDict)));
            }

            if (rsSync != null && rsSync.updated?.Count > 0)
            {
                IDictionary<decimal, SimpleAttachments> updatedAttachments = fileService.ListAttachmentsAsDictionary(rsSync.updated.Select(x => (decimal)x.id).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);
                ContractStops rsContractStops = contractStopService.Get(rsSync.updated.Where(x => x.contractStopId.HasValue).Select(x => x.contractStopId.Value).ToList(), user.ElevatePrivilege());
                var contractStopDict = rsContractStops.PropertiesToDictionary(x => x.id, x => x);
                rsSync.updated.ForEach(x => retVal.updated.Add(this.ConvertRouteStop(x, user, updatedAttachments, contractStopDict)));
            }

            rsSync?.deletedIds?.ForEach(x => retVal.deletedIds.Add(ROUTE_PREFIX + x.ToString()));

            // Set Sequence, Accessiorials, and Geofence data
            PopulateSequencesAccessorialsGeofenceDataForWorkOrders(retVal.created, driverId, user);
            PopulateSequencesAccessorialsGeofenceDataForWorkOrders(retVal.updated, driverId, user);

            return retVal;
        }

        /// <summary>
        /// Same sync shape as SyncDriverWorkOrders, but for route stops only and scoped to a
        /// facility. No driver filter is passed, and no on-demand orders are involved.
        /// </summary>
        public WorkOrderSync SyncReceiveStopsForFacility(RouteStopSyncRequests requests, int facilityId, DateTime? additionalDate, DateTime? currentDate, int lookbackMinutes, User user)
        {
            WorkOrderSync retVal = new WorkOrderSync();

            IRouteStopService routeStopService = new RouteStopService();
            IContractStopService contractStopService = new ContractStopService();

            RouteStopSync rsSync = routeStopService.SyncRouteStops(requests, additionalDate, currentDate, lookbackMinutes, user, facilityId: facilityId, driverId: null);

            // The null-conditional operators pass a null id list onward when the sync result or
            // its list is null, instead of skipping the lookup as the driver sync does.
            IDictionary<decimal, SimpleAttachments> createdAttachments = fileService.ListAttachmentsAsDictionary(rsSync?.created?.Select(x => (decimal)x.id).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);
            ContractStops createdRsContractStops = contractStopService.Get(rsSync?.created?.Where(x => x.contractStopId.HasValue).Select(x => x.contractStopId.Value).ToList(), user.ElevatePrivilege());
            var createdContractStopDic = createdRsContractStops.PropertiesToDictionary(x => x.id, x => x);
            rsSync?.created?.ForEach(x => retVal.created.Add(this.ConvertRouteStop(x, user, createdAttachments, createdContractStopDic)));

            IDictionary<decimal, SimpleAttachments> updatedAttachments = fileService.ListAttachmentsAsDictionary(rsSync?.updated?.Select(x => (decimal)x.id).ToList(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, user, false);
            ContractStops updatedRsContractStops = contractStopService.Get(rsSync?.updated?.Where(x => x.contractStopId.HasValue).Select(x => x.contractStopId.Value).ToList(), user.ElevatePrivilege());
            var updatedContractStopDic = updatedRsContractStops.PropertiesToDictionary(x => x.id, x => x);
            rsSync?.updated?.ForEach(x => retVal.updated.Add(this.ConvertRouteStop(x, user, updatedAttachments, updatedContractStopDic)));

            rsSync?.deletedIds?.ForEach(x => retVal.deletedIds.Add(ROUTE_PREFIX + x.ToString()));

            // Set Sequence, Accessiorials, and Geofence data
            PopulateSequencesAccessorialsGeofenceDataForWorkOrders(retVal.created, user.GetDriverUserID(), user);
            PopulateSequencesAccessorialsGeofenceDataForWorkOrders(retVal.updated, user.GetDriverUserID(), user);

            return retVal;
        }

        /// <summary>
        /// Reads the first row's Stops column from the procedure. Returns null when no row comes
        /// back, which callers treat as "do not show the location".
        /// </summary>
        private int? PickupDeliveryStopsAway(int driverId, int orderId)
        {
            int? stops = null;
            var sqlp = new List<SqlParameter>();
            sqlp.Add(SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@OrderId", SqlDbType.Int, orderId));
            using (var dt = db.FetchSP(SP_GET_PICKUP_DELIVERY_STOPS_AWAY, sqlp).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    stops = dr.GetFromDB<int>("Stops");
                }
            }
            return stops;
        }

        /// <summary>
        /// Same pattern as PickupDeliveryStopsAway, keyed only by the route stop id.
        /// </summary>
        private int? RouteStopsAway(int orderId)
        {
            int? stops = null;
            var sqlp = new List<SqlParameter>();
            sqlp.Add(SqlParameterHelper.createSqlParameter("@OrderId", SqlDbType.Int, orderId));
            using (var dt = db.FetchSP(SP_GET_ROUTE_STOPS_AWAY, sqlp).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    stops = dr.GetFromDB<int>("Stops");
                }
            }
            return stops;
        }

        /// <summary>
        /// Returns the latest GPS location of the driver serving an active work order, for internet
        /// users. What is shown depends on the customer's location-display setting: nothing, any
        /// position once dispatched, or a position only when the driver is at most one stop away.
        /// </summary>
        public DriverGPSLocation GetLastDriverLocationForWorkOrder(User user, string workOrderId)
        {
            ValidationUtility.ValidateStringNonNullNonEmpty(workOrderId, WORK_ORDER_ID, NULL_OR_EMPTY_WORKORDER_ID_ERR);
            UserAccessChecks.UserIsInetUser(user);
            // The first character is the action and the rest is the id. A one-character id leaves
            // an empty remainder and fails the length check below.
            var actionFromOrderId = workOrderId.Substring(0, 1);
            var orderId = workOrderId.Substring(1);
            ValidationUtility.ValidateStringNonNullNonEmpty(orderId, WORK_ORDER_ID, WORK_ORDER_ID_LENGTH_ERR);

            int order;
            // Route stop ids may carry an occurrence suffix, e.g. "r345.2" becomes "345" before
            // the int parse.
            if (orderId.Contains(".")) orderId = orderId.Split('.')[0]; //remove occurence number for route stops
            if (!int.TryParse(orderId, out order))
                throw new DataValidationException(string.Format(INVALID_ORDER_OR_ROUTE_ID, orderId));

            ILocationService locationService = new LocationService();
            // The location starts as an empty object rather than null. When display is DISABLED,
            // or too many stops away, that empty object is returned instead of a not-found error.
            DriverGPSLocation location = new DriverGPSLocation();

            if (actionFromOrderId == PICKUP_PREFIX || actionFromOrderId == DELIVERY_PREFIX)
            {
                IOnDemandService onDemandSerivce = new OnDemandService();
                OnDemandOrder order1 = onDemandSerivce.RetrieveOnDemandOrder(order, user, false);
                if (order1.isActive)
                {
                    IActiveDriverService service = new ActiveDriverService();
                    var driverIdList = service.GetActiveDriverIdsForOrder(order, user);
                    if (driverIdList.Count < 1)
                        throw new EntityDoesNotExistException(string.Format(NO_DRIVERS_FOUND_FOR_ORDER, order));
                    //Get the driver who has that specific pick up stop or delivery stop
                    var driverId = order1.orderStatus.pickedUp == null ? driverIdList.First() : driverIdList.Last();
                    var displayAccess = user.GetDriverLocationDisplayAccessibility(order1.custId);
                    switch (displayAccess)
                    {
                        case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.DISABLED:
                            break;
                        case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.AFTER_DISPATCH:
                            // A null history yields a null location, which ends in the
                            // NO_LOCATIONS_FOUND error below.
                            location = (locationService.GetDriverGpsLocationHistory(user, driverId, startDateTime: null, endDateTime: null, custId: order1.custId))?[0];
                            break;
                        case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.EN_ROUTE:
                            var stopCountAway = PickupDeliveryStopsAway(driverId, order);
                            // Only 0 or 1 stops away reveals the location, e.g. a count of 2
                            // leaves the empty object. The count is copied onto the returned
                            // location.
                            if (stopCountAway.HasValue && stopCountAway <= 1)
                            {
                                location = (locationService.GetDriverGpsLocationHistory(user, driverId, startDateTime: null, endDateTime: null, custId: order1.custId))?[0];
                                if (location != null) location.numStopsAway = stopCountAway.Value;
                            }
                            break;
                    }
                }
                else
                {
                    throw new DataValidationException(string.Format(WORK_ORDER_NOT_ACTIVE, workOrderId));
                }
            }
            else if (actionFromOrderId == ROUTE_PREFIX)
            {
                IRouteStopService stopService = new RouteStopService();
                RouteStop stop = stopService.GetRouteStop(order, user);
                // Only an active stop that is neither cancelled nor complete can be tracked.
                if (!stop.isCanceledOrComplete && stop.isActive)
                {
                    if(stop.driverId != null)
                    {
                        var displayAccess = user.GetDriverLocationDisplayAccessibility(stop.custId);
                        switch (displayAccess)
                        {
                            case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.DISABLED:
                                break;
                            case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.AFTER_DISPATCH:
                                location = (locationService.GetDriverGpsLocationHistory(user, driverId: (int)stop.driverId, startDateTime: null, endDateTime: null, custId: stop.custId))?[0];
                                break;
                            case DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.EN_ROUTE:
                                var stopCountAway = RouteStopsAway(order);
                                if (stopCountAway.HasValue && stopCountAway <= 1)
                                {
                                    location = (locationService.GetDriverGpsLocationHistory(user, driverId: (int)stop.driverId, startDateTime: null, endDateTime: null, custId: stop.custId))?[0];
                                    if (location != null) location.numStopsAway = stopCountAway.Value;
                                }
                                break;
                        }
                    }
                    else
                        throw new EntityDoesNotExistException(string.Format(NO_DRIVER_FOUND_FOR_ROUTESTOP, order));
                }
                else
                {
                    throw new DataValidationException(string.Format(WORK_ORDER_NOT_ACTIVE, workOrderId));
                }
            }
            else
                throw new DataValidationException(string.Format(INVALID_WORKORDER_TYPE, actionFromOrderId));

            // Reached only when a history lookup returned nothing; the empty placeholder is not
            // null and passes.
            if (location == null) throw new EntityDoesNotExistException(string.Format(NO_LOCATIONS_FOUND, workOrderId));

            return location;
        }

        /// <summary>
        /// Marks all of a work order's parcels as scanned in one stored-procedure call, optionally
        /// limited by a master barcode. The leg type decides the parent type and assignment type
        /// sent to the procedure.
        /// </summary>
        public void BatchScanParcels(string workOrderId, DateTime scannedWhen, User user, string masterBarcode = null)
        {
            ValidationUtility.ValidateArgumentNonNull(workOrderId, "workOrderId");
            ValidationUtility.ValidateArgumentNonNull(scannedWhen, "scannedWhen");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Everything after the prefix is sent as a decimal(19,2) order id, e.g. "r345" becomes
            // 345.
            decimal dWorkOrderId = Convert.ToDecimal(workOrderId.Substring(1));
            WorkOrderEnums.WORKORDER_TYPE workOrderType = WorkOrderUtility.GetTypeFromWorkOrderId(workOrderId);

            TopLevelEnums.TYPE_SELECTOR? parentType = null;
            ParcelEnums.PARCEL_ASSIGNMENT_TYPE? parcelType = null;

            // A work order type not listed here leaves both types null, and they are passed to the
            // procedure as is.
            switch (workOrderType)
            {
                case WorkOrderEnums.WORKORDER_TYPE.ONDEMAND_PICKUP:
                    parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
                    parcelType = ParcelEnums.PARCEL_ASSIGNMENT_TYPE.PICKUP;
                    break;
                case WorkOrderEnums.WORKORDER_TYPE.ONDEMAND_DELIVERY:
                    parentType = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
                    parcelType = ParcelEnums.PARCEL_ASSIGNMENT_TYPE.DELIVERY;
                    break;
                case WorkOrderEnums.WORKORDER_TYPE.ROUTE_STOP:
                    parentType = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;
                    parcelType = ParcelEnums.PARCEL_ASSIGNMENT_TYPE.ROUTE_STOP;
                    break;
            }

            var sqlp = new List<SqlParameter>();
            sqlp.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, dWorkOrderId, 19, 2));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@ODRType", SqlDbType.TinyInt, parentType));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@AssignmentType", SqlDbType.TinyInt, parcelType));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@ScannedWhen", SqlDbType.DateTime, scannedWhen));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            sqlp.Add(SqlParameterHelper.createSqlParameter("@MasterBarcode", SqlDbType.VarChar, masterBarcode, 50));
            db.FetchSP(SP_BATCH_SCAN_PARCELS, sqlp);
        }

        /// <summary>
        /// Lets plain lists share the WorkOrders-based enrichment by copying references into a
        /// WorkOrders collection, so the original objects are still the ones changed.
        /// </summary>
        private void PopulateAdditionalWorkOrderData(List<WorkOrder> lstWorkOrders, int driverId, User user, bool excludeAvailableCodes = false)
        {
            WorkOrders wo = new WorkOrders();
            wo.AddRange(lstWorkOrders);

            this.PopulateAdditionalWorkOrderData(wo, driverId, user, excludeAvailableCodes);
        }

        /// <summary>
        /// Sets each work order's available and disallowed status codes and parcel types, then its
        /// sequence, accessorials and geofence data.
        /// </summary>
        private void PopulateAdditionalWorkOrderData(WorkOrders lstWorkOrders, int driverId, User user, bool excludeAvailableCodes = false)
        {
            IParcelTypeService parcelTypesService = new ParcelTypeService();
            IStatusCodesService scSvc = new StatusCodesService();

            // The full status code list is read once with elevated privilege and serves as the
            // base for computing disallowed codes.
            var allStatusCodes = scSvc.Get(user.ElevatePrivilege());

            Dictionary<int, StatusCodes> statusCodeDict = new Dictionary<int, StatusCodes>();
            lstWorkOrders.ForEach(wo =>
            {
                int custId = wo.customer.id;
                // Allowed codes are fetched once per customer, so a manifest with ten work orders
                // for two customers makes two calls.
                if (!statusCodeDict.ContainsKey(custId))
                {
                    // Only store once per windows service cal
                    statusCodeDict.Add(custId, scSvc.GetAllowedStatusCodes(custId, user));
                }

                // The available lists are set to empty collections rather than null, but the
                // disallowed ids below are still computed.
                if (excludeAvailableCodes)
                {
                    // Initalize the codes to an empty collection
                    wo.availableStatusCodes = new StatusCodes();
                    wo.availableParcelTypes = new ParcelTypes();
                }
                else
                {
                    // Normal behavior: populate available codes
                    wo.availableParcelTypes = parcelTypesService.GetCustomerParcelTypesV0(custId);
                    wo.availableStatusCodes = statusCodeDict[custId];
                }
                // Unlike status codes, disallowed parcel types are fetched again for every work
                // order.
                wo.disallowedParcelTypeIds = parcelTypesService.GetDisallowedParcelTypeIdsForCustomer(custId, user);
                // Disallowed means all codes minus the customer's allowed codes, e.g. all
                // {1,2,3,4} and allowed {2,4} give {1,3}. The result is null when the full list is
                // null.
                wo.disallowedStatusCodeIds = allStatusCodes?.Select(s => s.id).Except(statusCodeDict[custId].Select(a => a.id)).ToList();
            });

            // Set Sequence, Accessiorials, and Geofence data
            PopulateSequencesAccessorialsGeofenceDataForWorkOrders(lstWorkOrders, driverId, user);
        }

        /// <summary>
        /// Wraps the list and runs the full PopulateAdditionalWorkOrderData with available codes
        /// included. List callers therefore also get status codes and parcel types, and then the
        /// WorkOrders overload of this method.
        /// </summary>
        private void PopulateSequencesAccessorialsGeofenceDataForWorkOrders(List<WorkOrder> workOrdersList, int driverId, User user)
        {
            WorkOrders workOrders = new WorkOrders();
            workOrders.AddRange(workOrdersList);
            this.PopulateAdditionalWorkOrderData(workOrders, driverId, user, false);
        }

        /// <summary>
        /// Fills in the data that is fetched in bulk: sequences and accessorials for on-demand
        /// legs, geofence radius and grace period for every work order, and finally the parcel
        /// check.
        /// </summary>
        private void PopulateSequencesAccessorialsGeofenceDataForWorkOrders(WorkOrders workOrders, int driverId, User user)
        {
            IOnDemandService onDemandSerivce = new OnDemandService(db);
            IGeofencingService geoSvc = new GeofencingService();

            //get data maps shared for work orders
            List<decimal> odIds = workOrders.Where(id => id.type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND).Select(id => id.stopId).ToList();
            var sequences = GetSequencesByOrderIds(odIds.Select(x => x.ToString()).ToList());
            // Accessorials are fetched and assigned only when the user may read them; otherwise
            // each work order keeps whatever value it already had.
            bool includeAccessorials = user.GetAccessorialPermissions().canRead;
            IDictionary<decimal, WorkOrderAccessorials> accessorials = null;
            if (includeAccessorials)
                accessorials = onDemandSerivce.RetrieveOrderAccessorialsAccessibleToDriver(odIds, driverId, user);

            //assign data to individual work orders
            workOrders.ForEach(wo =>
            {
                if (wo.type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                {
                    //set sequence
                    if (sequences.ContainsKey(wo.status.workOrderId))
                        wo.sequence = sequences[wo.status.workOrderId];

                    //set accessorials
                    if (includeAccessorials)
                        wo.accessorials = accessorials.GetValueIfExists(wo.stopId, new WorkOrderAccessorials());
                }

                //set geofence radius and grace period            
                var geoData = geoSvc.GetHighestPriorityData(driverId, wo.customer.id, wo.orderTypeId);
                wo.geofenceRadius = geoData.Item1;
                wo.geofenceGracePeriod = geoData.Item2;
            });

            // Runs after every work order has been filled in, over the whole collection.
            ParcelUtility.CheckWorkOrderParcelsCreateTypeFour(workOrders);
        }

        /// <summary>
        /// Writes a single assignment's scan time and manual-scan marker. Null values are passed as
        /// given, which is how UnscanMasterBarcode clears them.
        /// </summary>
        private void UpdateMasterBarcodeParcelAssignments(LordeVan.MiddleTier.DataAccess.Models.ParcelAssignment assignment)
        {
            DataSet set = db.FetchSP(SP_UPDATE_MASTER_BARCODE_PARCEL_ASSIGNMENT, new List<LordeVan.Utilities.General.Parameter>
                {
                    new LordeVan.Utilities.General.Parameter("@ORSID", System.Data.SqlDbType.Decimal, assignment.parcelParentId),
                    new LordeVan.Utilities.General.Parameter("@ParcelID", System.Data.SqlDbType.Int, assignment.parcelId),
                    new LordeVan.Utilities.General.Parameter("@ScannedWhen", System.Data.SqlDbType.DateTime, assignment.scannedWhen),
                    new LordeVan.Utilities.General.Parameter("@ManualScan", System.Data.SqlDbType.TinyInt, assignment.manualScan),
               }
               );
        }

        /// <summary>
        /// Copies one leg of an edited work order onto its order. The leg decides whether the
        /// address, time window, arrival, completion and scan flag land on the origin side or the
        /// destination side. Shared fields, customer data and row versions are always copied.
        /// </summary>
        private void ConvertWorkOrderToOnDemand(WorkOrder wo, OnDemandOrder ord, bool isPickup)
        {
            if (isPickup)
            {
                ord.origin = wo.address;
                ord.readyTimeFrom = wo.earliestTime;
                ord.readyTimeTo = wo.latestTime;

                ord.orderStatus.atOrigin = wo.status.arrivalTime;
                ord.orderStatus.pickedUp = wo.status.completedTime;
                ord.orderStatus.scannedAtPickup = wo.immediateScanEvent ?? false;
                // Editing the pickup leg keeps proof of delivery only if the order is already
                // delivered; otherwise it clears pod and its comments.
                ord.orderStatus.pod = ord.orderStatus.delivered.HasValue ? ord.orderStatus.pod : null;
                ord.orderStatus.podComments = ord.orderStatus.delivered.HasValue ? ord.orderStatus.podComments : null;
            }
            else
            {
                ord.destination = wo.address;
                ord.dueTimeFrom = wo.earliestTime;
                ord.dueTimeTo = wo.latestTime;
                ord.orderStatus.atDestination = wo.status.arrivalTime;
                ord.orderStatus.delivered = wo.status.completedTime;
                ord.orderStatus.scannedAtDelivery = wo.immediateScanEvent ?? false;
                ord.orderStatus.pod = wo.status.pod;
                ord.orderStatus.podComments = wo.status.podComments;
            }

            ord.orderStatus.confirmed = wo.status.confirmedTime;
            ord.orderStatus.rejectedByDriver = wo.status.rejectedTime;

            // The leg's action text, e.g. "pickup", overwrites the order type description.
            ord.orderTypeDescription = wo.action;

            ord.reference1 = wo.ref1;
            ord.reference2 = wo.ref2;
            ord.bol = wo.bol;
            ord.pieces = wo.pieces;
            ord.weight = wo.weight;
            // A missing post date becomes the server's current local time.
            ord.orderDate = wo.postDate ?? DateTime.Now;

            ord.availableStatusCodes = wo.availableStatusCodes;
            ord.custId = wo.customer.id;
            ord.customer = wo.customer;
            ord.statusCodes = wo.statusCodesAssigned;
            ord.disallowedStatusCodeIds = wo.disallowedStatusCodeIds;
            ord.parcelShortageAcknowledged = wo.parcelShortageAcknowledged;
           
            // set Rowversions for the stop
            ord.rowVersion = wo.rowVersion;
            ord.orderStatus.rowVersion = wo.status.rowVersion;

            ord.orderStatus.receivedAtDock = wo.status.receivedAtDock;
        }

        /// <summary>
        /// Overwrites a loaded route stop with the edited work order's fields, including its row
        /// version and active flag.
        /// </summary>
        private void ConvertWorkOrderToRouteStop(WorkOrder wo, RouteStop stop)
        {
            stop.address = wo.address;
            stop.stopTimeMin = wo.earliestTime;
            stop.stopTimeMax = wo.latestTime;
            stop.stoptimePreferredOverride = wo.preferredTime;
            stop.stopTypeName = wo.action;
            stop.routeId = wo.routeId;
            stop.reference1 = wo.ref1;
            stop.reference2 = wo.ref2;
            stop.bol = wo.bol;
            stop.pieces = wo.pieces;
            stop.weight = wo.weight;
            // As for orders, a missing post date becomes the server's current local time.
            stop.postDate = wo.postDate ?? DateTime.Now;
            stop.sequence = wo.sequence;

            stop.availableStatusCodes = wo.availableStatusCodes;
            stop.currentShortRemarks = wo.shortRemarks;
            stop.currentLongRemarks = wo.longRemarks;
            stop.customer = wo.customer;
            // Decimal.ToInt32 drops any fraction and throws OverflowException when the id is
            // outside int range.
            stop.id = Decimal.ToInt32(wo.stopId);
            stop.arrivalTime = wo.status.arrivalTime;
            stop.completedTime = wo.status.completedTime;
            stop.immediateScanEvent = wo.immediateScanEvent;
            stop.statusCodes = wo.statusCodesAssigned;
            stop.disallowedStatusCodeIds = wo.disallowedStatusCodeIds;
            stop.parcelShortageAcknowledged = wo.parcelShortageAcknowledged;
            stop.completionType = wo.status?.completionType;
            stop.pod = wo.status?.pod;
            stop.podComments = wo.status?.podComments;

            // set Rowversions for the stop
            stop.rowVersion = wo.rowVersion;
            stop.isActive = wo.isActive;
        }

        /// <summary>
        /// Builds one work order from a route stop. The work order id is "r" plus the stop id and
        /// the tracking id is "R" plus it, e.g. stop 345 gives "r345" and "R345". The attachment
        /// and contract stop dictionaries are expected to be prebuilt by the caller.
        /// </summary>
        private WorkOrder ConvertRouteStop(RouteStop stop, User user, IDictionary<decimal, SimpleAttachments> attachments, IDictionary<int, ContractStop> contractStops)
        {
            WorkOrder wo = new WorkOrder();

            wo.address = stop.address;
            wo.earliestTime = stop.stopTimeMin;
            wo.latestTime = stop.stopTimeMax;
            wo.preferredTime = stop.stoptimePreferredOverride;
            wo.updatedWhen = stop.updatedWhen;

            // The route stop's row version goes onto the status as well as onto the work order
            // itself below.
            wo.status = new WorkOrderStatus() { arrivalTime = stop.arrivalTime, completedTime = stop.completedTime, workOrderId = ROUTE_PREFIX + stop.id.ToString(), pod = stop.pod, podComments = stop.podComments, workOrderZip = stop.address.zip, completionType = stop.completionType, rowVersion = stop.rowVersion};
            wo.billingGroup = stop.billingGroup;
            wo.stopType = stop.stopType;
            wo.stopTypeDescription = stop.stopTypeName;
            wo.trackingId = "R" + stop.id.ToString();
            wo.parcels = stop.parcels;

            wo.type = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP;
            wo.action = stop.stopTypeName;
            wo.routeId = stop.routeId;
            wo.ref1 = stop.reference1;
            wo.ref2 = stop.reference2;
            wo.bol = stop.bol;
            wo.pieces = stop.pieces;
            wo.weight = stop.weight;
            wo.postDate = stop.postDate;
            wo.sequence = stop.sequence;
            wo.statusCodesAssigned = stop.statusCodes;
            wo.availableStatusCodes = stop.availableStatusCodes;
            wo.stopId = (decimal)stop.id;
            // A failed attachment lookup is logged as a warning and the conversion goes on without
            // attachments.
            try
            {
                if (attachments == null)
                {
                    wo.attachments = new SimpleAttachments();
                }
                else
                {
                    // A stop with no entry in the dictionary gets an empty attachment list rather
                    // than null.
                    wo.attachments = attachments?.GetValueIfExists(wo.stopId, new SimpleAttachments());
                }
            }
            catch (Exception e)
            {
                _log.Warn(string.Format(ATTACHMENT_ERR_FMT, user.GetIdAsString(), FileEnums.PARENT_DOC_TYPE.ROUTE_STOP.GetDescription()), e);
            }

            wo.stopNotes = stop.stopNotes;
            wo.shortRemarks = stop.currentShortRemarks;
            wo.longRemarks = stop.currentLongRemarks;
            wo.customer = stop.customer;
            wo.caller = string.Empty;
            wo.chainToStops = stop.chainToStops;
            wo.immediateScanEvent = stop.immediateScanEvent;
            // The stop must carry a value here; Value throws InvalidOperationException when it is
            // null.
            wo.forceLocationScan = stop.forceLocationScan.Value;
            wo.requiredParcelTypeCounts = stop.requiredTypeCounts;
            // Builds the route, contract and secondary-lookup barcodes this stop can be scanned
            // by.
            wo.locationBarcodes = GetLocationBarcodes(order: null, stop: stop);
            wo.disallowedStatusCodeIds = stop.disallowedStatusCodeIds;
            wo.requiredDriverInput = stop.requiredDriverInput;
            wo.rowVersion = stop.rowVersion;
            // Null when the stop has no contract stop or the contract stop was not fetched;
            // otherwise the contract stop's load flag. contractStops must be non-null whenever
            // contractStopId has a value.
            wo.isLoadStop = stop.contractStopId.HasValue && contractStops.ContainsKey(stop.contractStopId.Value) ? contractStops[stop.contractStopId.Value].isLoadStop : (bool?)null;
            wo.parcelShortageAcknowledged = stop.parcelShortageAcknowledged;
            wo.lastUpdated = stop.lastUpdated;
            wo.isActive = stop.isActive;

            return wo;
        }

        /// <summary>
        /// Returns the pickup leg and then the delivery leg of an order. Both legs share the same
        /// attachment list object.
        /// </summary>
        private WorkOrders ConvertOrder(OnDemandOrder order, User user, IDictionary<decimal, SimpleAttachments> allAttachments)
        {
            WorkOrder wo1 = ConvertOrderLeg(order, true);
            WorkOrder wo2 = ConvertOrderLeg(order, false);

            try
            {
                // A null dictionary skips the lookup and leaves both legs' attachments null. A
                // missing key gives an empty list, and a lookup failure is logged as a warning.
                SimpleAttachments attachmentsForOrder = allAttachments?.GetValueIfExists((decimal)order.id, new SimpleAttachments());
                wo1.attachments = attachmentsForOrder;
                wo2.attachments = attachmentsForOrder;
            }
            catch (Exception e)
            {
                _log.Warn(string.Format(ATTACHMENT_ERR_FMT, user.GetIdAsString(), FileEnums.PARENT_DOC_TYPE.ORDER.GetDescription()), e);
            }

            return new WorkOrders() { wo1, wo2 };
        }

        /// <summary>
        /// Builds one leg of an on-demand order. The leg decides the address, time window, status
        /// times, id prefix, chained stop and next-stop flag; the order's shared fields are copied
        /// onto both legs.
        /// </summary>
        private WorkOrder ConvertOrderLeg(OnDemandOrder order, bool isPickupLeg)
        {
            WorkOrder retVal = new WorkOrder();

            if (isPickupLeg)
            {
                retVal.address = order.origin;
                retVal.earliestTime = order.readyTimeFrom;
                retVal.latestTime = order.readyTimeTo;
                // The pickup leg counts as complete once the order is delivered, even without a
                // pickup time.
                retVal.status = new WorkOrderStatus() { confirmedTime = order.orderStatus.confirmed, arrivalTime = order.orderStatus.atOrigin, completedTime = order.orderStatus.pickedUp ?? order.orderStatus.delivered, workOrderId = PICKUP_PREFIX + order.id.ToString(), rejectedTime = order.orderStatus.rejectedByDriver, workOrderZip = order.origin.zip, rowVersion = order.orderStatus.rowVersion, receivedAtDock = order.orderStatus.receivedAtDock};
                retVal.action = OrderEnums.ORDER_LEG_ACTION_TYPE.PICKUP.GetDescription().ToLower();
                // The pickup leg chains to its own delivery leg, e.g. order 1234 gives ["d1234"];
                // the delivery leg chains to nothing.
                retVal.chainToStops = new string[] { DELIVERY_PREFIX + order.id.ToString() };
                // True only when the order's next-stop marker names this leg, compared
                // case-insensitively.
                retVal.nextStop = order.nextStop?.ToLower() == PICKUP_PREFIX;
            }
            else
            {
                retVal.address = order.destination;
                retVal.earliestTime = order.dueTimeFrom;
                retVal.latestTime = order.dueTimeTo;
                retVal.status = new WorkOrderStatus() { confirmedTime = order.orderStatus.confirmed, arrivalTime = order.orderStatus.atDestination, completedTime = order.orderStatus.delivered, workOrderId = DELIVERY_PREFIX + order.id.ToString(), pod = order.orderStatus.pod, podComments = order.orderStatus.podComments, workOrderZip = order.destination.zip, rowVersion = order.orderStatus.rowVersion, receivedAtDock = order.orderStatus.receivedAtDock};
                retVal.action = OrderEnums.ORDER_LEG_ACTION_TYPE.DELIVERY.GetDescription().ToLower();
                retVal.chainToStops = new string[0];
                retVal.nextStop = order.nextStop?.ToLower() == DELIVERY_PREFIX;
            }

            retVal.updatedWhen = order.updatedWhen;

            retVal.billingGroup = order.customerBillingGroup;
            retVal.customer = order.customer;
            retVal.orderTypeId = order.orderType;
            retVal.orderTypeDescription = order.orderTypeDescription;
            retVal.serviceType = order.serviceType;
            retVal.serviceTypeDescription = order.serviceTypeDescription;
            retVal.type = TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
            retVal.routeId = String.Empty;
            retVal.ref1 = order.reference1;
            retVal.ref2 = order.reference2;
            retVal.bol = order.bol;
            retVal.pieces = order.pieces;
            retVal.weight = order.weight;
            retVal.postDate = order.orderDate;
            retVal.statusCodesAssigned = order.statusCodes;
            retVal.sequence = 0; //We don't use the stop_seq_no for OnDemand so it's not set anywhere else, and mobile does some sorting using it.
            retVal.availableStatusCodes = order.availableStatusCodes;
            // Both legs share the "D" tracking id and the order id as stopId; an order without an
            // id gets stopId 0.
            retVal.trackingId = "D" + order.id.ToString();
            retVal.stopId = order.id ?? 0;
            retVal.caller = order.caller;
            retVal.mobileUserPay = order.mobileUserPay;
            retVal.stopNotes = string.Empty;
            retVal.requiredDriverInput = order.requiredDriverInput;
            retVal.rowVersion = order.rowVersion;

            Parcels parcels = new Parcels();
            // Each parcel is cloned so each leg can prune assignments down to its own work order
            // id without changing the order's parcels or the other leg's.
            foreach (Parcel parcel in order.parcels)
            {
                Parcel tempParcel = (Parcel)parcel.Clone();
                tempParcel.assignments = WorkOrderHelperFunctions.pruneParcelAssignments(parcel.assignments, retVal.status.workOrderId);
                parcels.Add(tempParcel);
            }

            retVal.parcels = parcels;

            retVal.locationBarcodes = GetLocationBarcodes(order, stop: null);
            retVal.disallowedStatusCodeIds = order.disallowedStatusCodeIds;
            retVal.parcelShortageAcknowledged = order.parcelShortageAcknowledged;
            retVal.lastUpdated = order.lastUpdated;

            return retVal;
        }

        private List<string> GetLocationBarcodes(OnDemandOrder order, RouteStop stop)
        {
            List<string> retVal = new List<string>();
            // The global profile is read on every call, once per converted work order.
            GlobalProfile globalProfile = profileService.GetGlobalProfile(true);

            if (order != null)
            {
                // An order with id 1234.00 formats as "X-12-D1234" with customer 12, a fractional
                // id keeps up to two decimals, and a null id becomes 0.
                retVal.Add(string.Format(ON_DEMAND_BARCODE_FMT, globalProfile.custId, order.id.GetValueOrDefault().ToString("0.##")));
            }
            else if (stop != null)
            {
                retVal.Add(string.Format(ROUTE_STOP_BARCODE_FMT, globalProfile.custId, stop.id));

                // A stop can yield up to three barcodes, e.g. customer 12, stop 345 and contract
                // stop 67 give "X-12-R345" and "X-12-C67", plus any secondary lookup value.
                if (stop.contractStopId != null) retVal.Add(string.Format(CONTRACT_STOP_BARCODE_FMT, globalProfile.custId, stop.contractStopId));
                if (!string.IsNullOrEmpty(stop.xMobileSecondaryLookup)) retVal.Add(stop.xMobileSecondaryLookup);
            }

            return retVal;
        }

        /// <summary>
        /// Fetches the pickup and delivery sequences for a set of order ids and returns them keyed
        /// by leg id, so two entries per order.
        /// </summary>
        private Dictionary<string, int> GetSequencesByOrderIds(List<string> orderIds)
        {
            // An empty list returns without a database call. A null list does not return here, and
            // the HashSet constructor below throws ArgumentNullException.
            if (orderIds?.Count == 0) return new Dictionary<string, int>();

            orderIds = new HashSet<string>(orderIds).ToList(); // getting rid of duplicates
            // The case-insensitive keys let lookups with "P1234" or "p1234" both succeed.
            Dictionary<string, int> retDic = new StringKeyDictionary<int>(ignoreCase: true); // Key is: (p/d) + OrderID
            // The ids are sent as a one-column table-valued parameter named ID.
            DataTable dtIDs = LordeVan.MiddleTier.Utilities.DataTableUtility.ListToDataTable(orderIds, "ID");
            var sqlp = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@OrderIDs", SqlDbType.Structured, dtIDs),
            };

            var dtbls = db.FetchSP(SP_GET_SEQUENCES_BY_ORDERIDS, sqlp);
            if (dtbls?.Tables?[0] != null && dtbls.Tables[0].Rows != null)
            {
                foreach (DataRow dr in dtbls.Tables[0].Rows)
                {
                    decimal orderID = decimal.Parse(dr["OrderID"].ToString());
                    // A null sequence becomes 0, the same value a converted leg starts with.
                    int pickupSeq = dr["PickupSequence"] is DBNull ? 0 : (int)dr["PickupSequence"];
                    int deliverySeq = dr["DeliverySequence"] is DBNull ? 0 : (int)dr["DeliverySequence"];

                    // Two rows with the same OrderID would make Add throw, since each key can be
                    // added only once.
                    retDic.Add(PICKUP_PREFIX + orderID.ToString(), pickupSeq);
                    retDic.Add(DELIVERY_PREFIX + orderID.ToString(), deliverySeq);
                }
            }

            return retDic;
        }
    }
}
