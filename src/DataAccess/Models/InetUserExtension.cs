/*
 * Decides what an INET user, identified by a string id, may see and do. It combines flags on that
 * user's record with customer links, the global profile and per-customer settings. The user record
 * is loaded lazily on first use and kept until ClearInternalDbObjects drops it. Most checks return
 * early with a broad grant when HasElevatedPrivileges is set. Otherwise they compute a result
 * through CacheUtility.Memoize into a per-instance concurrent dictionary, so each key is worked
 * out once for this object's lifetime. Customer membership through IsCustomerAllowed is the shared
 * gate that the order, route stop, file and photo checks pass through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using static LordeVan.MiddleTier.Enums.RouteEnums;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using static LordeVan.MiddleTier.Enums.FileEnums;
using LordeVan.Utilities.General.Exceptions;
using static LordeVan.MiddleTier.Enums.DriverLocationTrackingEnums;
using static LordeVan.MiddleTier.Enums.InetOrderEnums;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using static LordeVan.MiddleTier.Enums.ProfileEnums;
using LordeVan.Utilities;
using ProfileService = LordeVan.MiddleTier.NextstopServices.ProfileService;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InetUserExtension : UserWithStringId
    {
        public const String INET_USER_FORMAT_STRING = "inet user {0}";
        public const String INET_OVERRIDE_USER_FORMAT_STRING = "super user for {0}";

        public const String CANNOT_UPDATE_ORDER_FMT = "Orders with status {0} cannot be updated";
        public const String CANNOT_UPDATE_ORDER_NEVER = "You do not have permission to update orders";
        public const String CANNOT_UPDATE_ORDER_DISPATCHED = "You do not have permission to update orders that have been dispatched";
        public const String CANNOT_UPDATE_ORDER_CONFIRMED = "You do not have permission to update orders that have been confirmed";
        public const String CANNOT_UPDATE_ORDER_PICKEDUP = "You do not have permission to update orders that have been picked up";

        public const String ORDER_NOT_CANCELABLE_FMT = "Order {0} cannot be canceled because it has status {1}";
        public const String ORDER_NOT_CANCELABLE_DISPATCHED = "You do not have permission to cancel orders that have been dispatched";
        public const String ORDER_NOT_CANCELABLE_NEVER = "You do not have permission to cancel orders";
        public const String ORDER_NOT_CANCELABLE_INVOICE = "Order {0} is part of an invoice that has been authorized, and so may not be canceled";

        /// <summary>
        /// Backing field for the lazily loaded user record; null means it has not been loaded yet
        /// or was cleared by ClearInternalDbObjects.
        /// </summary>
        private InetUser _inetUser;

        public bool isSuperUser { get; }

        /// <summary>
        /// Memo caches: nothing in this class removes entries, so a result lasts as long as this
        /// object. This one is keyed by strID, so in practice it holds a single entry.
        /// </summary>
        private ConcurrentDictionary<String, bool> _CanViewCharges = new ConcurrentDictionary<String, bool>();
        private ConcurrentDictionary<int, bool> _CanViewPhoto = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// Per-customer grant returned by CustomerIsAllowed, built from the boolean answers cached
        /// in _CustomerAccess.
        /// </summary>
        private ConcurrentDictionary<int, UserAccessPermissions> _CustomerPermissions = new ConcurrentDictionary<int, UserAccessPermissions>();
        private ConcurrentDictionary<int, bool> _CustomerAccess = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// Keyed by document type plus parent key, for example (ORDER, 1234).
        /// </summary>
        private ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions> _FilePermissions = new ConcurrentDictionary<Tuple<PARENT_DOC_TYPE, decimal>, UserAccessPermissions>();
        /// <summary>
        /// Keyed by the text "driverId_customerId"; a null customer gives a key such as "7_".
        /// </summary>
        private ConcurrentDictionary<String, UserAccessPermissions> _DriverTracking = new ConcurrentDictionary<String, UserAccessPermissions>();

        public InetUserExtension() { }

        public InetUserExtension(String inetUserId, bool isSuperUser)
        {
            this.strID = inetUserId;
            this.isSuperUser = isSuperUser;
        }

        /// <summary>
        /// Loads the user record without permission checks the first time it is read and reuses it
        /// afterwards; ClearInternalDbObjects forces a reload.
        /// </summary>
        private InetUser inetUser => _inetUser ?? (_inetUser = new NextstopServices.InetUserService().GetBypassPermissionChecks(strID));

        public override String GetCreatedByUpdatedByString()
        {
            // With strID "abc", a super user gets "super user for abc" and anyone else gets "inet
            // user abc"; OnDemandOrderIsAllowed compares order creators against this text.
            return String.Format(isSuperUser ? INET_OVERRIDE_USER_FORMAT_STRING : INET_USER_FORMAT_STRING, strID);
        }

        public override UserType userType => UserType.Inet;

        public override bool CanViewCharges()
        {
            String key = strID;

            // The elevated answer returns before the cache, so it is never stored for later calls.
            if (HasElevatedPrivileges)
                return true;

            // Both conditions must hold: the user must not hide rates, and the global profile must
            // display charges on the order tracking page.
            return CacheUtility.Memoize(_CanViewCharges, key, (k) =>
            {
                IProfileService profileService = new ProfileService();
                GlobalProfile globalProfile = profileService.GetGlobalProfile();
                return !inetUser.hideRates && globalProfile.displayChargesOnOrderTrackingPage;
            });

        }

        public override bool CanViewDeliverBy()
        {
            /** INET users set this option on a per-customer basis, so we don't worry about the global profile setting.
             */
            return HasElevatedPrivileges || !inetUser.hideDeliverBy;
        }

        public override bool CanViewDriverPhoto(int driverId)
        {
            if (HasElevatedPrivileges)
                return true;

            // Shows the photo only when the global profile allows driver photos and at least one
            // customer linked to the driver is one this user may access; an empty customer list
            // gives false.
            return CacheUtility.Memoize(_CanViewPhoto, driverId, (key) =>
            {
                bool result = false;

                IProfileService profileService = new ProfileService();
                GlobalProfile globalProfile = profileService.GetGlobalProfile();

                if (globalProfile.displayDriverPhoto)
                {
                    IDriverService driverService = new DriverService();
                    // Passes this user, not an elevated one, to the driver's customer lookup.
                    List<int> custIds = driverService.GetDriverCustomerIds(this, driverId);
                    result = custIds.Any(this.IsCustomerAllowed);
                }

                return result;
            });
        }

        public override bool CanViewDetailTracking()
        {
            return HasElevatedPrivileges || inetUser.viewDetailTracking;
        }

        public override bool CanViewTrackOrder()
        {
            return HasElevatedPrivileges || inetUser.allowTrackOrder;
        }

        public override String GetInetUserID()
        {
            return strID;
        }

        public override UserAccessPermissions CustomerIsAllowed(int custId)
        {
            // Elevation yields read-only here rather than the broader grants used by most other
            // checks in this class.
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetReadOnly();

            // Maps the boolean customer check onto read-only or all-forbidden; both the boolean
            // and the mapped grant are cached per customer id.
            return CacheUtility.Memoize(_CustomerPermissions, custId, k => IsCustomerAllowed(k) ? UserAccessPermissions.GetReadOnly() : UserAccessPermissions.GetAllForbidden());
        }

        private bool IsCustomerAllowed(int custId)
        {
            if (HasElevatedPrivileges)
                return true;

            // Fetches the full list of customers allowed for strID once for each distinct customer
            // id asked about.
            return CacheUtility.Memoize(_CustomerAccess, custId, (key) =>
            {
                CustomerService customerService = new CustomerService();
                // An id of 0 never matches, so custId 0 is refused for any non-elevated user.
                return customerService.GetInetAllowedCustomers(strID).Exists(cust => cust.id != 0 && cust.id == key);
            });
        }

        public override UserAccessPermissions GetRouteStopPermissions(RouteStop stop)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetCannotDelete();

            if (!IsCustomerAllowed(stop.custId))
                return UserAccessPermissions.GetAllForbidden();

            // View plus modify gives cannot-delete and view alone gives read-only; modify without
            // view falls through to forbidden.
            if (inetUser.viewRouteStops)
            {
                if (inetUser.modifyRouteStops)
                    return UserAccessPermissions.GetCannotDelete();

                return UserAccessPermissions.GetReadOnly();
            }

            
            return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions OnDemandOrderIsAllowed(OnDemandOrder order)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetCannotDelete();

            if (!IsCustomerAllowed(order.custId))
                return UserAccessPermissions.GetAllForbidden();

            bool canRead = true;
            // With this flag set, only orders with no creator, or created under either form of
            // this user's identity (the created-by text or the bare id), are readable.
            if (inetUser.viewInetUserOrdersOnly)
                canRead = order.createdBy == null || order.createdBy == GetCreatedByUpdatedByString() || order.createdBy == GetInetUserID();

            bool canUpdate = true;
            String updateErrorMessage = null;
            // A null status allows updates; any status other than NEW, RATED or CREDITCARD blocks
            // them with a message naming the status.
            if (order.status.HasValue
                && order.status != LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.NEW
                && order.status != LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.RATED
                && order.status != LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.CREDITCARD)
            {
                canUpdate = false;
                updateErrorMessage = String.Format(CANNOT_UPDATE_ORDER_FMT, order.status.Value);
            }

            // The user's edit option is checked after the status, so its message replaces the
            // status message; for example, a DISPATCHED order for a user set to NEVER reports the
            // NEVER message.
            EDIT_ORDER_VALUE editOrderValue = inetUser.GetEditOrderValue();
            if (editOrderValue == EDIT_ORDER_VALUE.NEVER)
            {
                canUpdate = false;
                updateErrorMessage = CANNOT_UPDATE_ORDER_NEVER;
            }
            else if (editOrderValue == EDIT_ORDER_VALUE.UNTIL_PICKEDUP && order.isPickedUp)
            {
                canUpdate = false;
                updateErrorMessage = CANNOT_UPDATE_ORDER_PICKEDUP;
            }
            else if (editOrderValue == EDIT_ORDER_VALUE.UNTIL_CONFIRMED && order.isConfirmed)
            {
                canUpdate = false;
                updateErrorMessage = CANNOT_UPDATE_ORDER_CONFIRMED;
            }
            else if (editOrderValue == EDIT_ORDER_VALUE.UNTIL_DISPATCHED && order.isDispatched)
            {
                canUpdate = false;
                updateErrorMessage = CANNOT_UPDATE_ORDER_DISPATCHED;
            }

            // The update flag is ANDed with canRead, so an order the user cannot read is never
            // reported as updatable, though the error message may still be set.
            return new UserAccessPermissions(true, canRead, canUpdate && canRead, false, null, updateErrorMessage);
        }

        public override UserAccessPermissions GetAccessorialPermissions()
        {
            // Accessorial permission is all or nothing, taken from the user's accessorialCharges
            // flag.
            return HasElevatedPrivileges || inetUser.accessorialCharges 
                ? UserAccessPermissions.GetAllAllowed() 
                : UserAccessPermissions.GetAllForbidden();
        }

        public override bool CanUpdatePiecesWeight() => true;

        /// <summary>
        /// Drops only the cached user record so the next access reloads it; the permission
        /// dictionaries keep their entries.
        /// </summary>
        public override void ClearInternalDbObjects() => _inetUser = null;

        public override UserAccessPermissions GetFilePermissions(PARENT_DOC_TYPE parentDocType, decimal parentPkid)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            // Parent records are loaded under ElevatePrivilege(), and the decision then rests on
            // the parent's customer and this user's flags.
            return CacheUtility.Memoize(_FilePermissions, Tuple.Create(parentDocType, parentPkid), key =>
            {
                switch (key.Item1)
                {
                    case PARENT_DOC_TYPE.ORDER:
                        IOnDemandService orderService = new OnDemandService();
                        OnDemandOrder order = orderService.RetrieveOnDemandOrder(key.Item2, user: ElevatePrivilege());
                        // An order grants everything only when its customer is allowed and the
                        // user may view detail tracking; otherwise it grants nothing.
                        return IsCustomerAllowed(order.custId) && inetUser.viewDetailTracking ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
                    case PARENT_DOC_TYPE.ROUTE_STOP:
                        IRouteStopService stopService = new RouteStopService();
                        // The decimal key is cast to int for route stops, dropping any fraction; a
                        // value outside the int range makes the cast throw OverflowException.
                        RouteStop stop = stopService.GetRouteStop((int)key.Item2, ElevatePrivilege());
                        bool isAllowed = IsCustomerAllowed(stop.custId);
                        bool canView = isAllowed && inetUser.viewRouteStops;
                        bool canModify = isAllowed && inetUser.modifyRouteStops;
                        UserAccessPermissions stopPermissions = UserAccessPermissions.GetAllForbidden();

                        // Viewing is required: modify rights alone leave the stop forbidden, view
                        // with modify gives all rights, and view alone gives read-only.
                        if (isAllowed && canView)
                            stopPermissions = canModify ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly();

                        return stopPermissions;
                    // Any other document type is refused.
                    default:
                        return UserAccessPermissions.GetAllForbidden();
                }
            });
        }

        /// <summary>
        /// Every driver is granted for this user type, with no lookup.
        /// </summary>
        public override UserAccessPermissions DriverIsAllowed(int driverId) => UserAccessPermissions.GetAllAllowed();

        public override UserAccessPermissions GetDriverTrackingPermissions(int driverId, int? customerId = null)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            // The cached result depends on the read flag from DriverIsAllowed and on
            // GetAllowDriverTracking for the customer; isElevated inside the lambda can also grant
            // everything.
            return CacheUtility.Memoize(_DriverTracking, $"{driverId}_{customerId}", key =>
            {
                bool driverIsAllowed = DriverIsAllowed(driverId).canRead;
                return isElevated || (driverIsAllowed && GetAllowDriverTracking(customerId)) ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
            });
        }

        /// <summary>
        /// Returns true if the requesting INET user is allowed to see driver location for the passed in customer
        /// </summary>
        public bool GetAllowDriverTracking(int? customerId)
        {
            // Any display mode other than DISABLED counts as allowed.
            DRIVER_LOCATION_DISPLAY dispay = GetDriverLocationDisplayAccessibility(customerId);
            return dispay != DRIVER_LOCATION_DISPLAY.DISABLED;
        }

        /// <summary>
        /// Returns the type of driver tracking (historical or realtime) (or none) for the inet user
        /// </summary>
        public override DRIVER_LOCATION_DISPLAY GetDriverLocationDisplayAccessibility(int? custId)
        {
            // Resolution order is the user's own setting first; when it defers to the customer,
            // the customer's setting is used, and that may in turn defer to the global profile.
            if (inetUser.driverLocationDisplayAccessibility == INET_DRIVER_LOCATION_DISPLAY.USE_CUSTOMER)
            {
                // Deferring to the customer without a customer id leaves tracking disabled.
                if (!custId.HasValue)
                    return DRIVER_LOCATION_DISPLAY.DISABLED;

                ICustomerService customerService = new CustomerService();
                // The customer is read with elevated privilege so its setting can be consulted.
                Customer customer = customerService.GetCustomer(custId.Value, ElevatePrivilege());

                if (customer.driverLocationDisplayAccessibility == CUSTOMER_DRIVER_LOCATION_DISPLAY.USE_GLOBAL)
                {
                    IProfileService profileService = new ProfileService();
                    GlobalProfile globalProfile = profileService.GetGlobalProfile();

                    // Values move between the three display enums by their integer position, so
                    // the enums must keep matching order.
                    return EnumUtility.GetByIndex<DRIVER_LOCATION_DISPLAY>((int)globalProfile.driverLocationDisplayAccessibility).Value;
                }

                return EnumUtility.GetByIndex<DRIVER_LOCATION_DISPLAY>((int)customer.driverLocationDisplayAccessibility).Value;
            }

            if (inetUser.driverLocationDisplayAccessibility == INET_DRIVER_LOCATION_DISPLAY.USE_GLOBAL)
            {
                IProfileService profileService = new ProfileService();
                GlobalProfile globalProfile = profileService.GetGlobalProfile();

                return EnumUtility.GetByIndex<DRIVER_LOCATION_DISPLAY>((int)globalProfile.driverLocationDisplayAccessibility).Value;
            }
            
            // At this point the user's own setting is neither USE_CUSTOMER nor USE_GLOBAL, so it
            // is converted directly.
            return EnumUtility.GetByIndex<DRIVER_LOCATION_DISPLAY>((int)inetUser.driverLocationDisplayAccessibility).Value;
        }

        public override Tuple<bool, string> OnDemandOrderIsCancelable(OnDemandOrder order)
        {
            if (HasElevatedPrivileges)
                return new Tuple<bool, string>(true, null);

            // A refusal for a disallowed customer carries no message.
            if (!IsCustomerAllowed(order.custId))
                return new Tuple<bool, string>(false, null);
            
            decimal? orderIdValue = order.id;
            bool canCancel = true;
            String cancelErrorMessage = null;
            // CANCELED, INVOICED and PAID orders cannot be canceled; for example, order 1234 with
            // status PAID gives "Order 1234 cannot be canceled because it has status PAID".
            if(order.status == LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.CANCELED
                || order.status == LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.INVOICED
                || order.status == LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.PAID)
            {
                canCancel = false;
                cancelErrorMessage = String.Format(ORDER_NOT_CANCELABLE_FMT, orderIdValue, order.status.Value);
            }
            else if(order.status == LordeVan.MiddleTier.Enums.OrderEnums.ORDER_STATUS.CREDITCARD && order.orderStatus.invoiceNumber != null)
            {
                canCancel = false;
                cancelErrorMessage = String.Format(ORDER_NOT_CANCELABLE_INVOICE, orderIdValue);
            }

            // As with editing, the user's cancel option is checked last, and its message overrides
            // any status message.
            CANCEL_ORDER_OPTION cancelOrderOption = inetUser.GetCancelOrderOption();
            if(cancelOrderOption == CANCEL_ORDER_OPTION.NEVER)
            {
                canCancel = false;
                cancelErrorMessage = ORDER_NOT_CANCELABLE_NEVER;
            }
            else if (cancelOrderOption == CANCEL_ORDER_OPTION.UNTIL_DISPATCHED && order.isDispatched)
            {
                canCancel = false;
                cancelErrorMessage = ORDER_NOT_CANCELABLE_DISPATCHED;
            }
            return new Tuple<bool, string>(canCancel, cancelErrorMessage);
        }

        public override UserAccessPermissions GetPushInfoPermissions()
        {
            return UserAccessPermissions.GetAllAllowed();
        }

        public override void ValidateOverrideRatePermission()
        {
            // Throws instead of returning a flag; RATE_OVERRIDE_NOT_ALLOWED is formatted with this
            // user's id.
            if (!HasElevatedPrivileges && !inetUser.allowRateOverride)
                throw new PermissionDeniedException(String.Format(RATE_OVERRIDE_NOT_ALLOWED, strID));
        }

        public override UserAccessPermissions GetInetUsersPermissions()
        {
            // Uses isElevated rather than HasElevatedPrivileges, as InetUserIsAllowed does too.
            return isElevated ? UserAccessPermissions.GetAllAllowed() : new UserAccessPermissions(false, true, true);
        }

        public override UserAccessPermissions InetUserIsAllowed(String inetUserId)
        {
            if(isElevated)
                return UserAccessPermissions.GetAllAllowed();

            // A non-elevated user gets the limited grant only for its own id; any other id is
            // forbidden.
            return GetInetUserID() == inetUserId ? new UserAccessPermissions(false, true, true) : UserAccessPermissions.GetAllForbidden();
        }

        public override bool CanChangePassword()
        {
            return HasElevatedPrivileges || inetUser.allowPasswordChange;
        }

        public override UserAccessPermissions GetAddressBookPermissions(int? addressId)
        {
            if(HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            // The default origin and destination addresses stay reachable even without address
            // book access; addressBookLocked then cuts the grant down to read-only.
            if (inetUser.allowAddressBookAccess || addressId == inetUser.defaultDestAddressId || addressId == inetUser.defaultOriginAddressId)
                return !inetUser.addressBookLocked ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly();

            return UserAccessPermissions.GetAllForbidden();
        }

        public override bool CanReadShippingLabels()
        {
            if (HasElevatedPrivileges)
                return true;

            return inetUser.canViewShippingOptions;
        }

        public override bool CanSearchContractStopsByAddress() => true;

        public override bool GuestInetUserIsAllowed()
        {
            if (HasElevatedPrivileges)
                return true;

            // Reads the global profile on every call, since nothing in this method is cached.
            IProfileService profileService = new ProfileService();
            GlobalProfile globalProfile = profileService.GetGlobalProfile();

            // All three must hold: MERCURY card processing, an approved user and a nonzero
            // customer id.
            bool allowedForGuests = globalProfile.creditCardProcessingMethod == CREDIT_CARD_PROCESSING_METHOD.MERCURY
                && inetUser.approved
                && inetUser.custId != 0;

            return allowedForGuests;
        }
    }
}
