/*
 * Answers permission questions for a driver logged in by integer id. Most answers depend on
 * whether a target driver id equals this driver's own intID, on the elevated-privilege flags, on
 * fields of the driver record loaded lazily into _driver, or on mobile option set entries. Answers
 * that need a service call are kept in per-instance ConcurrentDictionary caches through Memoize,
 * keyed by driver id, parcel assignment id or (document type, pkid). ClearInternalDbObjects drops
 * only the driver record, not these caches.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using System;
using System.Collections.Concurrent;
using static LordeVan.MiddleTier.Enums.FileEnums;
using static LordeVan.MiddleTier.NextstopServices.MobileOptionSetService;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    using Utilities;
    using LordeVan.MiddleTier.NextstopServices.ActivityRoute;

    public class DriverUser : UserWithIntId
    {

		#region lazy load

		Driver _driver;

        #endregion

        #region caching

        private readonly ConcurrentDictionary<int, MobileOptionSet> _DriverMos = new ConcurrentDictionary<int, MobileOptionSet>();
        private readonly ConcurrentDictionary<int, bool> _CanViewPhoto = new ConcurrentDictionary<int, bool>();
        private readonly ConcurrentDictionary<int, bool> _CanViewPay = new ConcurrentDictionary<int, bool>();
        private readonly ConcurrentDictionary<int, bool> _CanToggleActivityRouteStops = new ConcurrentDictionary<int, bool>();
		private ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions> _FilePermissions = new ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions>();

		#endregion

		public DriverUser()
		{
		}

        public DriverUser(int driverId)
        {
            intID = driverId;
        }

        public override MobileOptionSet GetMos()
        {
            IMobileOptionSetService mosSvc = new MobileOptionSetService();

            // The lambda ignores k and always uses intID, so in practice the cache only ever holds
            // this driver's entry.
            return _DriverMos.Memoize(intID, k => mosSvc.GetMobileOptionSetByDriverId(intID, false));
        }

        private Driver driver
        {
            get
            {
                // The first access loads the record through DriverService with an elevated
                // privilege. Later reads reuse it until ClearInternalDbObjects sets _driver back
                // to null.
                if (_driver == null)
                    _driver = new DriverService().Get(GetDriverUserID(), ElevatePrivilege());
                return _driver;
            }
        }
		
		public override void ClearInternalDbObjects() => _driver = null;

        public override string GetCreatedByUpdatedByString() => LordeVan.Utilities.StringFormatUtility.getDriverUpdatedCreatedByString(this.intID);

        public override int GetIdAsInt() => intID;

        public override UserType userType
        {
            get { return UserType.Driver; }
        }

        public override int GetDriverUserID() => intID;

        /// <summary>
        /// Every customer id gets read-only access; custId is not consulted.
        /// </summary>
        public override UserAccessPermissions CustomerIsAllowed(int custId) => UserAccessPermissions.GetReadOnly();

        public override bool CanViewDriverPhoto(int driverId)
        {
            // DriverIsAllowed forbids every id except this driver's own, so only the driver's own
            // photo is viewable.
            return _CanViewPhoto.Memoize(driverId, k => DriverIsAllowed(driverId).canRead);
        }

        public override bool CanViewDriverManifest(int driverId) => driverId == intID;

        public override bool CanViewDriverPay(int driverId)
        {
            // The id check runs before Memoize, so for another driver's id false comes back
            // without an option lookup or a cache entry.
            return driverId == intID && _CanViewPay.Memoize(driverId, k =>
            {
                IMobileOptionSetService mosSvc = new MobileOptionSetService();
                bool value = false;
                string mosValue = mosSvc.GetMobileOptionEntryValue(this, MobileOptionEntryName.displayMobileUserPay);
                // TryParse leaves value false when the entry is null or not a boolean word, so
                // "True" gives true but "1" or "yes" give false.
                Boolean.TryParse(mosValue, out value);
                return value;
            });
        }

        public override bool CanToggleActivityRouteStops()
        {
            // Keyed by intID, so the option entry is read once per instance.
            return _CanToggleActivityRouteStops.Memoize(intID, k =>
            {
                IMobileOptionSetService mosSvc = new MobileOptionSetService();
                bool value = false;
                string mosValue = mosSvc.GetMobileOptionEntryValue(this, MobileOptionEntryName.enableRouteStopDeactivation);
                Boolean.TryParse(mosValue, out value);
                return value;
            });
        }

        public override UserAccessPermissions RouteIsAllowed(string routeId) => isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetCannotDelete();

        public override UserAccessPermissions GetRouteStopPermissions(int pkid) => isElevated ? UserAccessPermissions.GetAllAllowed() : new UserAccessPermissions(false, true, true, false);

        public override UserAccessPermissions OnDemandOrderIsAllowed(OnDemandOrder order) => OnDemandOrderIsAllowed(order.id);

        public override UserAccessPermissions OnDemandOrderIsAllowed(decimal? orderId) => isElevated ? UserAccessPermissions.GetAllAllowed() : new UserAccessPermissions(false, true, true, false);

        /// <summary>
        /// Unlike most other members, this reads the lazily loaded driver record, so it triggers
        /// the DriverService load on first use.
        /// </summary>
        public override UserAccessPermissions GetAccessorialPermissions() => new UserAccessPermissions(driver.canAddAccessorials, driver.canViewAccessorials, driver.canEditAccessorials, false);

        public override bool CanUpdatePiecesWeight() => driver.canUpdateStopOrOrderPcsWtViaScans;

        public override bool CanUpdatePiecesWeightManually() => driver.canUpdateStopOrOrderPcsWt;

        public override UserAccessPermissions GetFilePermissions(PARENT_DOC_TYPE parentDocType, decimal parentPkid)
        {
            return _FilePermissions.Memoize(Tuple.Create(parentDocType, parentPkid), key =>
            {
                // Orders stay fully allowed until a delivered timestamp exists, then drop to
                // list-only. Route stops stay fully allowed until completedTime is set, then
                // become fully forbidden. Any other document type falls through to forbidden.
                switch (key.Item1)
                {
                    case PARENT_DOC_TYPE.ORDER:
                        var svc3 = new OnDemandService();
                        var order = svc3.RetrieveOnDemandOrder(key.Item2, ElevatePrivilege(), false);
                        return !order.orderStatus.delivered.HasValue ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetListOnly();
                    case PARENT_DOC_TYPE.ROUTE_STOP:
                        var routeStopService = new RouteStopService();
                        // The decimal pkid is cast to int, which drops any fraction and throws
                        // OverflowException when it is out of int range.
                        RouteStop stop = routeStopService.GetRouteStop((int)key.Item2, ElevatePrivilege());
                        return !stop.completedTime.HasValue ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
                }
                return UserAccessPermissions.GetAllForbidden();
            });
        }

        public override UserAccessPermissions DriverIsAllowed(int driverId)
        {
            var perms = new UserAccessPermissions(false, true, true, false);
            // GetDriverUserID returns intID, so only the driver's own id gets the flags built
            // above.
            return GetDriverUserID() == driverId ? perms : UserAccessPermissions.GetAllForbidden();
        }

        public override void UpdateReportTime()
        {
            DriverService ds = new DriverService();
            // The driver itself is passed as the acting user for the report-time update.
            ds.UpdateDriverLastXTReportTime(intID, this);
        }

        public override UserAccessPermissions GetDriverTrackingPermissions(int driverId, int? customerId = null)
        {
            // customerId is ignored; tracking is all-or-nothing based on whether the id is the
            // driver's own.
            return driverId == intID ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetStatusCodePermissions() => UserAccessPermissions.GetReadOnly();

		public override UserAccessPermissions GetParcelAssignmentItemPermissionsByAssignment(int parcelAssignmentId)
		{
            // Elevated callers are answered before the cache is touched, so an elevated result is
            // never stored where a later non-elevated call could read it.
            if (HasElevatedPrivileges) return UserAccessPermissions.GetAllAllowed();

			return _parcelAssignmentItemPermissionsByAssignmentId.Memoize(parcelAssignmentId, k =>
			{
				IOnDemandService onDemandService = new OnDemandService();
				ParcelAssignment parcelAssignment = onDemandService.RetrieveParcelAssignment(parcelAssignmentId, ElevatePrivilege());
				if (parcelAssignment != null)
				{
					if (parcelAssignment.parcelParentType == Enums.TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
					{
						UserAccessPermissions orderPermissions = OnDemandOrderIsAllowed(parcelAssignment.parcelParentId);
						// The parent's update flag is repeated in the last three positions, so the
						// assignment item's access follows whether the parent order can be
						// updated.
						return new UserAccessPermissions(orderPermissions.canRead, orderPermissions.canUpdate, orderPermissions.canUpdate, orderPermissions.canUpdate);
					}

					if (parcelAssignment.parcelParentType == Enums.TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
					{
						// The parent id is cast to int for the route stop lookup.
						UserAccessPermissions routeStopPermissions = GetRouteStopPermissions((int)parcelAssignment.parcelParentId);
						return new UserAccessPermissions(routeStopPermissions.canRead, routeStopPermissions.canUpdate, routeStopPermissions.canUpdate, routeStopPermissions.canUpdate);
					}
				}

				// This also covers an assignment that was not found and parent types other than
				// on-demand and route stop.
				return UserAccessPermissions.GetAllForbidden();
			});
        }

        public override bool CanEditOtherRouteStopFields() => true;

        /// <summary>
        /// Route stop pieces and weight follow the manual-edit flag, not the scan flag used by
        /// CanUpdatePiecesWeight.
        /// </summary>
        public override bool CanEditRouteStopPiecesWeight() => CanUpdatePiecesWeightManually();

        public override bool CanChangePassword()
        {
            return HasElevatedPrivileges || driver.canChangePassword;
        }

        public override bool CanReadDriversBusinessUnit(int driverId)
        {
            return driverId == intID;
        }

        public override bool CanCheckInDriver(int driverId)
        {
            // Without elevation, the id must match the loaded record's id and the record must
            // allow remote check-in; CanCheckOutDriver applies the same rule with the check-out
            // flag.
            return HasElevatedPrivileges || (driver.id == driverId && driver.canCheckInRemotely);
        }

        public override bool CanCheckOutDriver(int driverId)
        {
            return HasElevatedPrivileges || (driver.id == driverId && driver.canCheckOutRemotely);
        }
    }
}
