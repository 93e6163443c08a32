/*
 * Grants permissions to a worker identified by an integer id. Customers, routes, orders and
 * accessorials get a fixed cannot-delete grant. Driver checks instead compare the driver's
 * workerId with this worker's id. File access depends on whether the parent order or route stop is
 * finished, and those parents are loaded under ElevatePrivilege(). Several results are memoized
 * per key in per-instance concurrent dictionaries for the object's lifetime.
 */
using System;
using System.Collections.Concurrent;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using static LordeVan.MiddleTier.Enums.RouteEnums;
using LordeVan.MiddleTier.NextstopServices.Order;
using static LordeVan.MiddleTier.Enums.FileEnums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.LocationData;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.DataAccess.DataMappers;
using LordeVan.MiddleTier.DataAccess.DataMappers.Order;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WorkerUser : UserWithIntId
    {
        /// <summary>
        /// Memo caches: nothing in this class removes entries, so each key is computed once per
        /// instance.
        /// </summary>
        private ConcurrentDictionary<int, bool> _CanViewPhoto = new ConcurrentDictionary<int, bool>();
        private ConcurrentDictionary<int, bool> _CanViewManifest = new ConcurrentDictionary<int, bool>();
        private ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions> _FilePermissions = new ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions>();
        private ConcurrentDictionary<int, UserAccessPermissions> _DriverPermissions = new ConcurrentDictionary<int, UserAccessPermissions>();

        public WorkerUser() { }

        public WorkerUser(int workerId) 
        {
            this.intID = workerId;
        }

        public override String GetCreatedByUpdatedByString() => StringFormatUtility.getWorkerUpdatedCreatedByString(intID);

        public override User.UserType userType => User.UserType.Worker;

        public override int GetWorkerUserID() => intID;

        /// <summary>
        /// Every customer gets the same cannot-delete grant, with no lookup.
        /// </summary>
        public override UserAccessPermissions CustomerIsAllowed(int custId) => UserAccessPermissions.GetCannotDelete();

        public override bool CanViewDriverPhoto(int driverId)
        {
            // Caches the read flag from DriverIsAllowed; the cache is filled even while privileges
            // are elevated, so the first answer for a driver is reused on later calls.
            return CacheUtility.Memoize(_CanViewPhoto, driverId, (key) =>
            {
                return DriverIsAllowed(driverId).canRead;
            });
        }

        public override bool CanViewDriverManifest(int driverId)
        {
            // Loads the driver with this user rather than an elevated one and returns its
            // canViewManifests flag, cached per driver.
            return CacheUtility.Memoize(_CanViewManifest, driverId, (key) =>
            {
                IDriverService driverService = new DriverService();
                Driver driver = driverService.Get(driverId, this);
                return driver.canViewManifests;
            });
        }

        public override UserAccessPermissions RouteIsAllowed(String routeId) => UserAccessPermissions.GetCannotDelete();
  
        public override UserAccessPermissions OnDemandOrderIsAllowed(OnDemandOrder order) => UserAccessPermissions.GetCannotDelete();

        public override UserAccessPermissions GetAccessorialPermissions() => UserAccessPermissions.GetCannotDelete();

        public override bool CanUpdatePiecesWeight() => true;

        public override UserAccessPermissions GetFilePermissions(PARENT_DOC_TYPE parentDocType, decimal parentPkid)
        {
            // Open work gets every right and finished work only listing: an undelivered order or
            // an uncompleted stop is all-allowed, otherwise list-only.
            return CacheUtility.Memoize(_FilePermissions, Tuple.Create(parentDocType, parentPkid), key =>
            {
                switch (key.Item1)
                {
                    case PARENT_DOC_TYPE.ORDER:
                        IOnDemandService orderService = new OnDemandService();
                        OnDemandOrder order = orderService.RetrieveOnDemandOrder(key.Item2, user: ElevatePrivilege());
                        return order.orderStatus.delivered == null ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetListOnly();
                    case PARENT_DOC_TYPE.ROUTE_STOP:
                        IRouteStopService stopService = new RouteStopService();
                        // The decimal key is cast to int, dropping any fraction; a value outside
                        // the int range makes the cast throw OverflowException.
                        RouteStop stop = stopService.GetRouteStop((int)key.Item2, ElevatePrivilege());
                        return stop.completedTime == null ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetListOnly();
                    // Any other document type is refused.
                    default:
                        return UserAccessPermissions.GetAllForbidden();
                }
            });
        }

        public override UserAccessPermissions DriverIsAllowed(int driverId)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            // A driver is allowed only when its workerId equals this worker's id; elevated calls
            // skip both the check and the cache.
            return CacheUtility.Memoize(_DriverPermissions, driverId, key =>
            {
                IDriverService driverService = new DriverService();
                Driver driver = driverService.Get(driverId, ElevatePrivilege());
                return driver.workerId == intID ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
            });
        }

        public override UserAccessPermissions GetDriverTrackingPermissions(int driverId, int? customerId = null)
        {
            // Applies the same ownership test as DriverIsAllowed but with no elevation shortcut
            // and no cache, so the driver is reloaded on every call; customerId is not used.
            IDriverService driverService = new DriverService();
            Driver driver = driverService.Get(driverId, ElevatePrivilege());
            return driver.workerId == intID ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
        }

        public override bool CanEditRouteStopUserFields() => true;

        public override bool CanEditOtherRouteStopFields() => true;

        /// <summary>
        /// Follows CanUpdatePiecesWeight, which returns true for this user type.
        /// </summary>
        public override bool CanEditRouteStopPiecesWeight() => CanUpdatePiecesWeight();

        public override UserAccessPermissions GetHumanResourcePermissions(int? workerId = null)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            // With a worker id, only this worker's own record gets cannot-delete and any other is
            // forbidden; without one, a fixed limited grant is returned.
            if (workerId != null)
                return workerId == intID ? UserAccessPermissions.GetCannotDelete() : UserAccessPermissions.GetAllForbidden();

            return new UserAccessPermissions(false, true, true);
        }

        public override bool CanChangePassword() => true;
    }
}
