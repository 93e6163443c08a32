/*
 * Answers access questions for a dispatcher-type user whose id is held in strID, as a yes/no or as
 * a UserAccessPermissions value. Almost every check returns full access first when
 * HasElevatedPrivileges is true. Otherwise it reads named boolean flags from the record exposed by
 * the permissions property, which XdUserService fetches on first use and ClearInternalDbObjects
 * drops. Checks tied to one customer, file, driver, worker, dashboard or parcel assignment also
 * load that entity through its service, passing ElevatePrivilege() as the caller. They combine it
 * with the record's business unit, fleet, query group or custom procedure lists. Several
 * per-entity answers are kept in dictionaries keyed by id, so later calls on the same instance can
 * reuse them.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{

    /// <summary>
    /// Each instance holds a loaded permission record and per-id answers, so everything it returns
    /// reflects the user named by strID at the time those values were filled.
    /// </summary>
    public class xdUser : UserWithStringId
    {
        /// <summary>
        /// Holds the permission record once the permissions getter has loaded it. Null means not
        /// loaded yet, and ClearInternalDbObjects sets it back to null so the next read reloads it.
        /// </summary>
        private XdUser _permissions;
        #region caches
        /// <summary>
        /// Photo answers keyed by driver id, passed to Memoize from CanViewDriverPhoto.
        /// </summary>
        private ConcurrentDictionary<int, bool> _CanViewPhoto = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// Yes/no results of IsCustomerAllowed keyed by customer id. An entry is written on the
        /// first lookup of an id and read back afterwards, so the customer service is asked once
        /// per customer per instance.
        /// </summary>
        private Dictionary<int, bool> _allowedCustomers = new Dictionary<int, bool>();
        /// <summary>
        /// Permission objects built by CustomerIsAllowed from the boolean customer result, keyed by
        /// customer id.
        /// </summary>
        private ConcurrentDictionary<int, UserAccessPermissions> _CustomerPermissions = new ConcurrentDictionary<int, UserAccessPermissions>();
        /// <summary>
        /// File permission results keyed by the pair of parent document type and parent pkid, so
        /// the same pkid under two document types gets two separate entries.
        /// </summary>
        private ConcurrentDictionary<Tuple<FileEnums.PARENT_DOC_TYPE, decimal>, UserAccessPermissions> _FilePermissions = new ConcurrentDictionary<Tuple<FileEnums.PARENT_DOC_TYPE, decimal>, UserAccessPermissions>();
        /// <summary>
        /// Driver tracking results keyed by the string driverId_customerId. For example, driver 12
        /// gives 12_ when customerId is null and 12_7 when it is 7.
        /// </summary>
        private ConcurrentDictionary<string, UserAccessPermissions> _DriverTracking = new ConcurrentDictionary<string, UserAccessPermissions>();
        #endregion

        /// <summary>
        /// Leaves strID unset. The permissions getter creates such an instance and passes it
        /// through ElevatePrivilege to act as the caller when loading a record.
        /// </summary>
        public xdUser() { }

        /// <summary>
        /// Sets strID, which is both the key used to load the permission record and the value
        /// reported as the user id.
        /// </summary>
        public xdUser(string username)
        {
            strID = username;
        }

        /// <summary>
        /// Also sets isElevated from isSuperUser. GetDriverTrackingPermissions reads isElevated
        /// directly, while the other checks go through HasElevatedPrivileges.
        /// </summary>
        public xdUser(string username, bool isSuperUser)
        {
            strID = username;
            isElevated = isSuperUser;
        }

        /// <summary>
        /// The created-by/updated-by text is strID itself, and the user type is the constant
        /// Dispatcher.
        /// </summary>
        public override string GetCreatedByUpdatedByString() => strID;
        public override User.UserType userType => User.UserType.Dispatcher;

        /// <summary>
        /// Returns strID unchanged. CanAccessXdUser compares it with a requested id so that a user
        /// can always reach their own record.
        /// </summary>
        public override string GetXdUserID()
        {
            return strID;
        }

        /// <summary>
        /// Pulling this from the database, but I dont know why. Just copied existing behavior from old way of doing it
        /// </summary>
        protected XdUser permissions
        {
            // Loads lazily. The first read calls XdUserService.Get for strID, with an elevated
            // blank user as caller and false as the last argument, then stores and returns the
            // result. Later reads return the stored record. If Get returns null, the null test
            // repeats on the next read and the load is tried again.
            get
            {
                if (_permissions == null) {
                    IXdUserService tmpService = new XdUserService();
                    _permissions = tmpService.Get(strID, new xdUser().ElevatePrivilege(), false);
                }
                return _permissions;
            }
        }

        /// <summary>
        /// Photo access follows driver read access: the answer is
        /// DriverIsAllowed(driverId).canRead, handed to Memoize with _CanViewPhoto under the driver
        /// id. DriverIsAllowed in this class returns GetAllAllowed for every id.
        /// </summary>
        public override bool CanViewDriverPhoto(int driverId)
        {
            return _CanViewPhoto.Memoize(driverId, key => DriverIsAllowed(driverId).canRead);
        }

        /// <summary>
        /// Decides customer visibility by business unit. The customer service supplies the unit, a
        /// customer with no unit is allowed, and otherwise BusinessUnitIsAllowed decides. For
        /// example, a customer in unit 4 is allowed only when the user is elevated or
        /// allowedBusinessUnits contains 4.
        /// </summary>
        private bool IsCustomerAllowed(int custId)
        {
            if (!_allowedCustomers.ContainsKey(custId))
            {
                CustomerService tmpService = new CustomerService();
                var bu = tmpService.GetBusinessUnit(custId);
                // A missing business unit counts as allowed, so a customer without one is visible
                // to every user of this type.
                if (!bu.HasValue) _allowedCustomers[custId] = true;
                else _allowedCustomers[custId] = BusinessUnitIsAllowed(bu.Value);
            }
            // The indexer finds the key here because the branch above writes it whenever it was
            // absent.
            return _allowedCustomers[custId];
        }

        /// <summary>
        /// Turns the boolean customer check into a permission object with no read-only middle
        /// ground. Allowed customers get GetAllAllowed and others GetAllForbidden, handed to
        /// Memoize over _CustomerPermissions by customer id.
        /// </summary>
        public override UserAccessPermissions CustomerIsAllowed(int custId)
        {
            return _CustomerPermissions.Memoize(custId,k=> IsCustomerAllowed(k) ?
                UserAccessPermissions.GetAllAllowed() :
                UserAccessPermissions.GetAllForbidden());
        }

        /// <summary>
        /// Every route id gets full access for this user type; no flag or elevation is read.
        /// </summary>
        public override UserAccessPermissions RouteIsAllowed(string routeId)
        {
            return UserAccessPermissions.GetAllAllowed();
        }

        /// <summary>
        /// Order access is decided in a fixed order. Elevation grants everything, a customer
        /// outside the user's business units blocks everything, then Orders grants reading and
        /// EditOrders adds editing. For example, Orders true and EditOrders false on an allowed
        /// customer gives read-only.
        /// </summary>
        public override UserAccessPermissions OnDemandOrderIsAllowed(OnDemandOrder order)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            // The customer test runs before the flags, so even a user holding Orders and
            // EditOrders is forbidden an order whose customer lies outside their business units.
            if (!IsCustomerAllowed(order.custId))
                return UserAccessPermissions.GetAllForbidden();
            else if (permissions.permissions.GetValueIfExists("Orders", false))
                return permissions.permissions.GetValueIfExists("EditOrders", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Elevation or the EditCustomerNotes flag. Like every flag read in this class, the lookup
        /// passes false as the fallback value.
        /// </summary>
        public override bool CanEditOrderCustomerNotes()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditCustomerNotes", false);
        }

        /// <summary>
        /// OrderParcelView opens read access and OrderParcelEdit upgrades it to full access.
        /// OrderParcelEdit without OrderParcelView still yields forbidden, because the view flag is
        /// tested first.
        /// </summary>
        public override UserAccessPermissions GetOrderParcelPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("OrderParcelView", false))
                return permissions.permissions.GetValueIfExists("OrderParcelEdit", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Extra order data is gated by the ViewXSData key, and the parcel variant below uses
        /// ViewXSOrderParcelData.
        /// </summary>
        public override bool CanViewAdditionalDataForOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewXSData", false);
        }

        public override bool CanViewAdditionalDataForParcels()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewXSOrderParcelData", false);
        }

        /// <summary>
        /// Charges are visible exactly when the rate permissions allow reading, so
        /// ViewOrderCharges, or elevation, governs both answers.
        /// </summary>
        public override bool CanViewCharges() => GetOrderRatePermissions().canRead;

        /// <summary>
        /// ViewOrderCharges grants reading and EditBaseRates grants editing. EditBaseRates has no
        /// effect unless ViewOrderCharges is also set.
        /// </summary>
        public override UserAccessPermissions GetOrderRatePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ViewOrderCharges", false))
                return permissions.permissions.GetValueIfExists("EditBaseRates", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Pay amounts and pay percentages use separate flags, so a user can see one without the
        /// other.
        /// </summary>
        public override bool CanViewDriverPayAmount()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewDriverPayAmounts", false);
        }

        public override bool CanViewDriverPayPercentage()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewDriverPayPercents", false);
        }

        /// <summary>
        /// Editing status is allowed by default and blocked only by the two locked states. An
        /// INVOICED status needs EditInvoicedOrderStatus, a SETTLED settlement status needs
        /// EditSettledOrderStatus, and a null status skips the invoiced test. For example, an
        /// invoiced and settled order with only EditInvoicedOrderStatus passes the first test,
        /// fails the second and returns false.
        /// </summary>
        public override bool CanEditOrderStatus(OrderEnums.ORDER_STATUS? status, OrderEnums.SETTLEMENT_STATUS settlementStatus)
        {
            if (HasElevatedPrivileges)
                return true;
            else if (status == OrderEnums.ORDER_STATUS.INVOICED && !permissions.permissions.GetValueIfExists("EditInvoicedOrderStatus", false))
                return false;
            else if (settlementStatus == OrderEnums.SETTLEMENT_STATUS.SETTLED && !permissions.permissions.GetValueIfExists("EditSettledOrderStatus", false))
                return false;

            // Reached when neither locked state applies or the matching flags are held. An order
            // in any other status is editable without any flag.
            return true;
        }

        /// <summary>
        /// The checks from here to CanOverrideDriverPay each map to one key and treat elevation as
        /// a bypass. Holding one key implies nothing about the others.
        /// </summary>
        public override bool CanEditOrderParcelItems()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditOrderParcelItems", false);
        }

        public override bool CanEditDispatchedOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditDispatchedOrders", false);
        }

        /// <summary>
        /// EditInvoicedOrders is separate from the finer invoiced keys below, such as
        /// EditInvoicedComments and EditInvoicedDriverPay, so each must be granted on its own.
        /// </summary>
        public override bool CanEditInvoicedOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditInvoicedOrders", false);
        }

        /// <summary>
        /// Reads the same EditInvoicedOrderStatus key that CanEditOrderStatus checks for INVOICED
        /// orders, so for an invoiced, unsettled order the two answers stay in step.
        /// </summary>
        public override bool CanEditInvoicedOrderStatus()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditInvoicedOrderStatus", false);
        }

        public override bool CanEditInvoicedOrderComments()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditInvoicedComments", false);
        }

        public override bool CanEditInvoicedOrderDriverPay()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditInvoicedDriverPay", false);
        }

        public override bool CanEditInvoicedOrderAllOther()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditInvoicedOther", false);
        }

        public override bool CanEditSettledOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditSettledOrders", false);
        }

        /// <summary>
        /// Shares EditSettledOrderStatus with the settled test in CanEditOrderStatus.
        /// </summary>
        public override bool CanEditSettledOrderStatus()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditSettledOrderStatus", false);
        }

        public override bool CanEditSettledOrderComments()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditSettledComments", false);
        }

        public override bool CanEditSettledOrderAllOther()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditSettledOther", false);
        }

        public override bool CanEditOrderItemQuantities()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditItemQuantities", false);
        }

        public override bool CanEditOrderDistance()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditOrderDistance", false);
        }

        /// <summary>
        /// CancelOrders is also the key behind CanDeleteImportedOrders, so changing it changes both
        /// answers.
        /// </summary>
        public override bool CanCancelOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("CancelOrders", false);
        }

        public override bool CanUnlockOrderRates()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("UnlockRates", false);
        }

        /// <summary>
        /// Unlocking driver pay uses UnlockDriverPay, while overriding pay below uses
        /// OverridePayEdit. The two are granted independently.
        /// </summary>
        public override bool CanUnlockOrderDriverPay()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("UnlockDriverPay", false);
        }

        public override bool CanOverrideOrderSurcharge()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("AllowSurchargeOverride", false);
        }

        public override bool CanOverrideDriverPay()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("OverridePayEdit", false);
        }

        /// <summary>
        /// Accessorial permissions and piece/weight updates are open to every user of this type
        /// without reading any flag.
        /// </summary>
        public override UserAccessPermissions GetAccessorialPermissions() => UserAccessPermissions.GetAllAllowed();

        public override bool CanUpdatePiecesWeight() => true;

        /// <summary>
        /// Works out attachment access for one parent record. It picks the rule by parentDocType
        /// and usually loads the parent through its service with an elevated caller. The
        /// computation is handed to Memoize with _FilePermissions under the (type, pkid) tuple.
        /// Document types without a case are forbidden.
        /// </summary>
        public override UserAccessPermissions GetFilePermissions(FileEnums.PARENT_DOC_TYPE parentDocType, decimal parentPkid)
        {
            return _FilePermissions.Memoize(Tuple.Create(parentDocType, parentPkid), key =>
            {
                UserAccessPermissions tmp;

                switch (parentDocType)
                {

                    // Orders need the Orders flag and an allowed customer before writing is
                    // considered. Settlement and invoicing state then decide whether attachments
                    // can be changed or only read.
                    case FileEnums.PARENT_DOC_TYPE.ORDER:
                        if (HasElevatedPrivileges) tmp = UserAccessPermissions.GetAllAllowed();
                        else
                        {
                            LordeVan.MiddleTier.NextstopServices.Order.OnDemandService onDemandService = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
                            // The order is loaded even when the Orders flag is missing, because
                            // its custId feeds the combined test below.
                            OnDemandOrder tmpOrder = onDemandService.RetrieveOnDemandOrder(parentPkid, ElevatePrivilege(), false);
                            Boolean tmpAllowed = permissions.permissions.GetValueIfExists("Orders", false);

                            if (IsCustomerAllowed(tmpOrder.custId) && tmpAllowed)
                            {
                                // Drivers are loaded only for orders the user may see, to learn
                                // whether any stop on the order has a settlement number.
                                var tmpDrivers = onDemandService.RetrieveOnDemandDrivers(parentPkid, ElevatePrivilege());

                                /* NOTE: Settlements numbers are return as -1 if not settled!!! Do not check the pkid on the new stop driver */
                                bool onSettledStop = tmpDrivers.FirstOrDefault(x => x.settlementNumber != null && x.settlementNumber != -1) != null;
                                // An order counts as invoiced whenever orderStatus.invoiced holds
                                // any value.
                                bool onInvoicedStop = tmpOrder.orderStatus.invoiced != null;

                                // Each attachment flag counts only when the order is actually in
                                // that state. On an unsettled order, editSettledAttachments is
                                // false whatever the record holds.
                                bool editSettledAttachments = onSettledStop && permissions.permissions.GetValueIfExists("EditSettledAttachments", false);
                                bool editInvoicedAttachments = onInvoicedStop && permissions.permissions.GetValueIfExists("EditInvoicedAttachments", false);

                                // Together these make an order that is both settled and invoiced
                                // need both attachment keys. cannotEditInvoicedStop marks the
                                // double state, and cannotEditSettledStop marks holding both keys.
                                bool cannotEditSettledStop = editInvoicedAttachments && editSettledAttachments;
                                bool cannotEditInvoicedStop = onSettledStop && onInvoicedStop;

                                // Orders in neither locked state fall back to the ordinary
                                // EditOrders flag.
                                bool editAnyways = (!onSettledStop && !onInvoicedStop && permissions.permissions.GetValueIfExists("EditOrders", false));

                                // Worked cases: settled only, with EditSettledAttachments, is true
                                // through the second term; invoiced only, with
                                // EditInvoicedAttachments, is true through the third. Settled and
                                // invoiced with only EditSettledAttachments makes every term
                                // false, giving read-only. A visible order is never forbidden
                                // here, only read-only.
                                bool updateable = (cannotEditInvoicedStop && cannotEditSettledStop) || (editSettledAttachments && !onInvoicedStop) || (editInvoicedAttachments && !onSettledStop);
                                if (updateable || editAnyways)
                                    tmp = UserAccessPermissions.GetAllAllowed();
                                else
                                    tmp = UserAccessPermissions.GetReadOnly();
                            }
                            else
                                tmp = UserAccessPermissions.GetAllForbidden();
                        }
                        break;
                    // The stop is fetched before the elevation test, with parentPkid cast to int,
                    // dropping any fraction. The result is all-or-nothing on the stop's customer,
                    // and no flag is read.
                    case FileEnums.PARENT_DOC_TYPE.ROUTE_STOP:
                        LordeVan.MiddleTier.NextstopServices.Web.Route.RouteStopService routeStopService = new LordeVan.MiddleTier.NextstopServices.Web.Route.RouteStopService();
                        RouteStop stop = routeStopService.GetRouteStop((int)parentPkid, ElevatePrivilege());
                        tmp = (HasElevatedPrivileges || IsCustomerAllowed(stop.custId)) ? UserAccessPermissions.GetAllAllowed() :
                        UserAccessPermissions.GetAllForbidden();
                        break;
                    // Here parentPkid is the customer id itself. Viewing needs the Customers flag
                    // and an allowed customer. The permission object then takes EditCustomers in
                    // its first and third positions, DeleteCustomers in the fourth, and true in
                    // the second and fifth.
                    case FileEnums.PARENT_DOC_TYPE.CUSTOMER:
                        if (HasElevatedPrivileges) tmp = UserAccessPermissions.GetAllAllowed();
                        else
                        {
                            Boolean hasPermissionToViewCustomer = permissions.permissions.GetValueIfExists("Customers", false);
                            if (IsCustomerAllowed((int)parentPkid) && hasPermissionToViewCustomer)
                            {
                                Boolean hasPermissionToEditCustomer = permissions.permissions.GetValueIfExists("EditCustomers", false);
                                Boolean hasPermissionToDeleteCustomer = permissions.permissions.GetValueIfExists("DeleteCustomers", false);
                                tmp = new UserAccessPermissions(hasPermissionToEditCustomer, true, hasPermissionToEditCustomer,
                                                                hasPermissionToDeleteCustomer, true, null);
                            }
                            else
                                tmp = UserAccessPermissions.GetAllForbidden();
                        }
                        break;
                    // Human resource files need both HumanResources and ViewHRAdvanced before the
                    // worker record is loaded. Missing either gives forbidden without a lookup.
                    case FileEnums.PARENT_DOC_TYPE.HUMAN_RESOURCE:
                        if (HasElevatedPrivileges) tmp = UserAccessPermissions.GetAllAllowed();
                        else
                        {
                            var hasHRPermissions = permissions.permissions.GetValueIfExists("HumanResources", false);
                            var viewAdvancedHumanResources = permissions.permissions.GetValueIfExists("ViewHRAdvanced", false);
                            if (hasHRPermissions && viewAdvancedHumanResources)
                            {
                                var hr = new LordeVan.MiddleTier.NextstopServices.HumanResourceService().Get((int)parentPkid, ElevatePrivilege());
                                var isContractor = hr.classId == HumanResourceEnums.EMPLOYEE_CLASS.CONTRACTOR_DRIVER;
                                var isEmployee = hr.classId == HumanResourceEnums.EMPLOYEE_CLASS.EMPLOYEE_DRIVER;
                                var editHumanResources = permissions.permissions.GetValueIfExists("EditHumanResources", false);
                                var viewContractors = permissions.permissions.GetValueIfExists("ViewHRContractors", false);
                                var viewEmployees = permissions.permissions.GetValueIfExists("ViewHREmployees", false);
                                // hideFiles is true only for a contractor driver without
                                // ViewHRContractors or an employee driver without ViewHREmployees;
                                // workers of other classes are never hidden. For example, a
                                // contractor driver with ViewHRContractors but no
                                // EditHumanResources gets read-only.
                                var hideFiles = (isContractor && !viewContractors) || (isEmployee && !viewEmployees);
                                if (editHumanResources && !hideFiles)
                                    tmp = UserAccessPermissions.GetAllAllowed();
                                else if (!hideFiles)
                                    tmp = UserAccessPermissions.GetReadOnly();
                                else
                                    tmp = UserAccessPermissions.GetAllForbidden();
                            }
                            else
                                tmp = UserAccessPermissions.GetAllForbidden();
                        }
                        break;
                    // parentPkid is passed to IsCustomerAllowed as a customer id. Contracts opens
                    // the record, and AddContracts, EditContracts and ContractsDelete fill the
                    // first, third and fourth positions.
                    case FileEnums.PARENT_DOC_TYPE.CUSTOMER_CONTRACT:
                        if (HasElevatedPrivileges) tmp = UserAccessPermissions.GetAllAllowed();
                        else
                        {
                            Boolean hasPermissionToViewContract = permissions.permissions.GetValueIfExists("Contracts", false);
                            if (IsCustomerAllowed((int)parentPkid) && hasPermissionToViewContract)
                            {
                                Boolean hasPermissionToAddContract = permissions.permissions.GetValueIfExists("AddContracts", false);
                                Boolean hasPermissionToEditContract = permissions.permissions.GetValueIfExists("EditContracts", false);
                                Boolean hasPermissionToDeleteContract = permissions.permissions.GetValueIfExists("ContractsDelete", false);
                                tmp = new UserAccessPermissions(hasPermissionToAddContract, true, hasPermissionToEditContract,
                                                                hasPermissionToDeleteContract, true, null);
                            }
                            else
                                tmp = UserAccessPermissions.GetAllForbidden();
                        }
                        break;
                    // Stream import files are all-or-nothing on XImport, the same key
                    // CanAccessXStream reads.
                    case FileEnums.PARENT_DOC_TYPE.X_STREAM:
                        if (HasElevatedPrivileges) tmp = UserAccessPermissions.GetAllAllowed();
                        else if (permissions.permissions.GetValueIfExists("XImport", false))
                            tmp = UserAccessPermissions.GetAllAllowed();
                        else
                            tmp = UserAccessPermissions.GetAllForbidden();
                        break;
                    default:
                        tmp = UserAccessPermissions.GetAllForbidden();
                        break;
                }

                return tmp;
            });
        }

        /// <summary>
        /// Drivers are not restricted by id for this user type. CanViewDriverPhoto and
        /// GetDriverTrackingPermissions build on this result.
        /// </summary>
        public override UserAccessPermissions DriverIsAllowed(int driverId) => UserAccessPermissions.GetAllAllowed();

        /// <summary>
        /// Fleet membership comes from the record's allowedFleets list, so a non-elevated user with
        /// an empty list passes for no fleet.
        /// </summary>
        public override bool FleetIsAllowed(int fleetId)
        {
            return HasElevatedPrivileges || permissions.allowedFleets.Contains(fleetId);
        }

        /// <summary>
        /// Customer visibility depends on this list through IsCustomerAllowed, and
        /// CanReadDriversBusinessUnit uses it for drivers.
        /// </summary>
        public override bool BusinessUnitIsAllowed(int businessUnitId)
        {
            return HasElevatedPrivileges || permissions.allowedBusinessUnits.Contains(businessUnitId);
        }

        /// <summary>
        /// Tests filteredBusinessUnits, a list separate from allowedBusinessUnits.
        /// GetHumanResourcePermissions checks workers against this one.
        /// </summary>
        private bool BusinessUnitIsFiltered(int businessUnitId)
        {
            return HasElevatedPrivileges || permissions.filteredBusinessUnits.Contains(businessUnitId);
        }
        
        /// <summary>
        /// Order types follow the usual pair: OrderTypes for reading and EditOrderTypes to upgrade
        /// to full access.
        /// </summary>
        public override UserAccessPermissions GetOrderTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("OrderTypes", false))
                return permissions.permissions.GetValueIfExists("EditOrderTypes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Fleets and EditFleets. These govern the fleet area as a whole, while FleetIsAllowed
        /// answers for one fleet id.
        /// </summary>
        public override UserAccessPermissions GetFleetPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Fleets", false))
                return permissions.permissions.GetValueIfExists("EditFleets", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// The BusinessUnits pair governs the business unit area itself, not which units a user may
        /// see; that comes from the record's lists.
        /// </summary>
        public override UserAccessPermissions GetBusinessUnitPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("BusinessUnits", false))
                return permissions.permissions.GetValueIfExists("EditBusinessUnits", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Status codes are stored under the ExceptionCodes and EditExceptionCodes keys.
        /// </summary>
        public override UserAccessPermissions GetStatusCodePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ExceptionCodes", false))
                return permissions.permissions.GetValueIfExists("EditExceptionCodes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetGlAccountPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("GLAccounts", false))
                return permissions.permissions.GetValueIfExists("EditGLAccounts", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetDeductionItemPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("DeductionItems", false))
                return permissions.permissions.GetValueIfExists("EditDeductionItems", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetHolidayPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Holidays", false))
                return permissions.permissions.GetValueIfExists("EditHolidays", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// The edit key here is ServiceTypesEdit, with the suffix after the name, unlike most pairs
        /// in this class.
        /// </summary>
        public override UserAccessPermissions GetServiceTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ServiceTypes", false))
                return permissions.permissions.GetValueIfExists("ServiceTypesEdit", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Addresses is the view key here and is also required by GetAddressBookPermissions.
        /// </summary>
        public override UserAccessPermissions GetXdAddressPointPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Addresses", false))
                return permissions.permissions.GetValueIfExists("EditAddresses", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetBillingCyclePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("BillingCycles", false))
                return permissions.permissions.GetValueIfExists("EditBillingCycles", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetNoteTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("NoteTypes", false))
                return permissions.permissions.GetValueIfExists("EditNoteTypes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Validation override is all-or-nothing, with no read-only state.
        /// </summary>
        public override UserAccessPermissions GetXdAddressValidationOverridePermission()
        {
            if (HasElevatedPrivileges || permissions.permissions.GetValueIfExists("AddressesValidateOverride", false))
                return UserAccessPermissions.GetAllAllowed();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Dropping the record makes the next permissions read fetch it again. The dictionaries in
        /// the caches region keep their entries, so answers already stored there still reflect the
        /// earlier record.
        /// </summary>
        public override void ClearInternalDbObjects() => _permissions = null;

        /// <summary>
        /// Loads the driver with an elevated caller and grants full access when isElevated is set.
        /// It also grants full access when the driver is readable and either has no fleet or sits
        /// in an allowed fleet. customerId only shapes the key. For example, a driver in fleet 3 is
        /// trackable only if allowedFleets contains 3.
        /// </summary>
        public override UserAccessPermissions GetDriverTrackingPermissions(int driverId, int? customerId = null)
        {
            return _DriverTracking.Memoize($"{driverId}_{customerId}", key =>
            {
                IDriverService tmpService = new DriverService();
                var tmpDriver = tmpService.Get(driverId, ElevatePrivilege());
                bool isAllowedDriver = DriverIsAllowed(driverId).canRead;
                // A driver without a fleet skips the fleet test, so it is trackable whenever
                // DriverIsAllowed reports it readable.
                if (isElevated || (isAllowedDriver && (!tmpDriver.fleetId.HasValue || FleetIsAllowed(tmpDriver.fleetId.Value))))
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetAllForbidden();
            });
        }

        public override UserAccessPermissions GetUserFieldPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("UserFields", false))
                return permissions.permissions.GetValueIfExists("EditUserFields", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }


        /// <summary>
        /// Credit card types use the CCTypes and EditCCTypes keys.
        /// </summary>
        public override UserAccessPermissions GetCreditCardTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("CCTypes", false))
                return permissions.permissions.GetValueIfExists("EditCCTypes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Given a worker id, the worker is loaded and must pass three gates before the general
        /// flags apply. Its business unit must be in filteredBusinessUnits, and employee or
        /// contractor drivers need ViewHREmployees or ViewHRContractors. Without a worker id, only
        /// HumanResources and EditHumanResources decide.
        /// </summary>
        public override UserAccessPermissions GetHumanResourcePermissions(int? workerId = null)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
            {
                if (workerId.HasValue)
                {
                    IHumanResourceService hrService = new HumanResourceService();
                    HumanResource worker = hrService.Get(workerId.Value, ElevatePrivilege());
                    // The elevated case has already returned, so BusinessUnitIsFiltered here
                    // reduces to the filteredBusinessUnits list.
                    if (!BusinessUnitIsFiltered(worker.businessUnitId))
                        return UserAccessPermissions.GetAllForbidden();
                    else if (worker.classId == HumanResourceEnums.EMPLOYEE_CLASS.EMPLOYEE_DRIVER &&
                        !permissions.permissions.GetValueIfExists("ViewHREmployees", false))
                        return UserAccessPermissions.GetAllForbidden();
                    else if (worker.classId == HumanResourceEnums.EMPLOYEE_CLASS.CONTRACTOR_DRIVER &&
                        !permissions.permissions.GetValueIfExists("ViewHRContractors", false))
                        return UserAccessPermissions.GetAllForbidden();
                }
                // Workers that pass the gates, or calls without an id, get the general pair:
                // HumanResources for reading and EditHumanResources for full access.
                if (permissions.permissions.GetValueIfExists("HumanResources", false))
                    return permissions.permissions.GetValueIfExists("EditHumanResources", false) ?
                        UserAccessPermissions.GetAllAllowed() :
                        UserAccessPermissions.GetReadOnly();
                else
                    return UserAccessPermissions.GetAllForbidden();
            }
        }

        /// <summary>
        /// ViewHRAdvanced is also one of the two gates for human resource files in
        /// GetFilePermissions.
        /// </summary>
        public override bool CanViewHumanResourcesAdvanced()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewHRAdvanced", false);
        }

        public override UserAccessPermissions GetDriverPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Drivers", false))
                return permissions.permissions.GetValueIfExists("EditDrivers", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// The edit key here is ImagesEdit.
        /// </summary>
        public override UserAccessPermissions GetImagePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Images", false))
                return permissions.permissions.GetValueIfExists("ImagesEdit", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetParcelTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ParcelTypes", false))
                return permissions.permissions.GetValueIfExists("EditParcelTypes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// The same Orders/EditOrders pair that OnDemandOrderIsAllowed applies after its customer
        /// test; this version does not look at customers.
        /// </summary>
        public override UserAccessPermissions GetOrderPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Orders", false))
                return permissions.permissions.GetValueIfExists("EditOrders", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetParcelItemPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ParcelItems", false))
                return permissions.permissions.GetValueIfExists("EditParcelItems", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Elevated users return before Memoize is reached. Otherwise the assignment is loaded and
        /// judged by its parent: an on-demand parent must be readable through
        /// OnDemandOrderIsAllowed, and a route stop parent through GetRouteStopPermissions.
        /// EditOrderParcelItems or EditRouteStopParcelItems then chooses full or read-only access.
        /// </summary>
        public override UserAccessPermissions GetParcelAssignmentItemPermissionsByAssignment(int parcelAssignmentId)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
            {
                // The factory result goes to Memoize over
                // _parcelAssignmentItemPermissionsByAssignmentId, keyed by assignment id.
                return _parcelAssignmentItemPermissionsByAssignmentId.Memoize(parcelAssignmentId, k =>
                {
                    LordeVan.MiddleTier.NextstopServices.Order.OnDemandService onDemandService = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
                    ParcelAssignment parcelAssignment = onDemandService.RetrieveParcelAssignment(parcelAssignmentId, ElevatePrivilege());

                    if (parcelAssignment != null)
                    {
                        if (parcelAssignment.parcelParentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                        {
                            if (OnDemandOrderIsAllowed(parcelAssignment.parcelParentId).canRead)
                            {
                                if (permissions.permissions.GetValueIfExists("EditOrderParcelItems", false))
                                    return UserAccessPermissions.GetAllAllowed();
                                else
                                    return UserAccessPermissions.GetReadOnly();
                            }
                        }
                        else if (parcelAssignment.parcelParentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
                        {
                            // parcelParentId is nullable and is unwrapped with .Value before the
                            // int cast. A route stop parent without an id would make .Value throw
                            // InvalidOperationException.
                            if (GetRouteStopPermissions((int)parcelAssignment.parcelParentId.Value).canRead)
                            {
                                if (permissions.permissions.GetValueIfExists("EditRouteStopParcelItems", false))
                                    return UserAccessPermissions.GetAllAllowed();
                                else
                                    return UserAccessPermissions.GetReadOnly();
                            }
                        }
                    }
                    // A missing assignment, any other parent type, or a parent the user cannot
                    // read all end here as forbidden.
                    return UserAccessPermissions.GetAllForbidden();
                });
            }
        }

        public override UserAccessPermissions GetDepotPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Depots", false))
                return permissions.permissions.GetValueIfExists("EditDepots", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Customer sources use the CustomerSources and EditCustomerSources keys.
        /// </summary>
        public override UserAccessPermissions GetCustomerSourcePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("CustomerSources", false))
                return permissions.permissions.GetValueIfExists("EditCustomerSources", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Governs the inet user area as a whole, while InetUserIsAllowed below answers for one
        /// user id.
        /// </summary>
        public override UserAccessPermissions GetInetUsersPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("InetUsers", false))
                return permissions.permissions.GetValueIfExists("EditInetUsers", false) ?
                UserAccessPermissions.GetAllAllowed() :
                UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Every inet user id gets full access. The area-wide restriction is
        /// GetInetUsersPermissions.
        /// </summary>
        public override UserAccessPermissions InetUserIsAllowed(string inetUserId) =>
                UserAccessPermissions.GetAllAllowed();

        public override UserAccessPermissions GetCustomerTypePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("CustomerTypes", false))
                return permissions.permissions.GetValueIfExists("EditCustomerTypes", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetSalesTaxPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("SalesTax", false))
                return permissions.permissions.GetValueIfExists("EditSalesTax", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Without an id, FindDeleteQueryGroup chooses between full access and GetCannotDelete.
        /// With an id, the group must also be in allowedQueryGroups or the result is forbidden. For
        /// example, group 5 listed without FindDeleteQueryGroup gives GetCannotDelete, and group 6
        /// unlisted gives forbidden.
        /// </summary>
        public override UserAccessPermissions GetQueryGroupPermissions(int? queryGroupId)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (!queryGroupId.HasValue)
            {
                if (permissions.permissions.GetValueIfExists("FindDeleteQueryGroup", false))
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetCannotDelete();
            }
            else
            {
                if (permissions.allowedQueryGroups.Contains(queryGroupId.Value))
                {
                    if (permissions.permissions.GetValueIfExists("FindDeleteQueryGroup", false))
                        return UserAccessPermissions.GetAllAllowed();
                    else
                        return UserAccessPermissions.GetCannotDelete();
                }
                else
                    return UserAccessPermissions.GetAllForbidden();
            }

        }

        /// <summary>
        /// Moving groups, saving query definitions and editing maximum rows are each all-or-nothing
        /// on one Find key, with no read-only state.
        /// </summary>
        public override UserAccessPermissions GetQueryGroupMovePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
                return permissions.permissions.GetValueIfExists("FindMoveQueryGroup", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetQueryDefinitionPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
                return permissions.permissions.GetValueIfExists("FindSaveQueryDefs", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetQueryMaxRowValuePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
                return permissions.permissions.GetValueIfExists("FindEditMaxRows", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetLabelsPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Labels", false))
                return permissions.permissions.GetValueIfExists("EditLabels", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// ContractStops opens the area. AddContractStops, EditContractStops and
        /// ContractStopsDelete fill the first, third and fourth positions, and the last two are
        /// null.
        /// </summary>
        public override UserAccessPermissions GetContractStopPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ContractStops", false))
            {
                Boolean hasAddContractStopPermission = permissions.permissions.GetValueIfExists("AddContractStops", false);
                Boolean hasEditContractStopPermission = permissions.permissions.GetValueIfExists("EditContractStops", false);
                Boolean hasDeleteContractStopPermission = permissions.permissions.GetValueIfExists("ContractStopsDelete", false);
                return new UserAccessPermissions(hasAddContractStopPermission, true, hasEditContractStopPermission, hasDeleteContractStopPermission, null, null);
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Contract stop rates have their own view key, ViewContractStopRates, separate from
        /// ContractStops.
        /// </summary>
        public override UserAccessPermissions GetContractStopRatePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ViewContractStopRates", false))
                return permissions.permissions.GetValueIfExists("EditContractStopRates", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// There is no view gate here: without EditContractStopRemarks the result is read-only,
        /// never forbidden. The schedule check below works the same way.
        /// </summary>
        public override UserAccessPermissions GetContractStopRemarksPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
                return permissions.permissions.GetValueIfExists("EditContractStopRemarks", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
        }

        public override UserAccessPermissions GetContractStopSchedulePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
                return permissions.permissions.GetValueIfExists("EditContractStopSchedule", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
        }

        /// <summary>
        /// Both alert edits first require CanAccessContractStopAlerts and then their own key.
        /// Elevation short-circuits at both levels.
        /// </summary>
        public override Boolean CanEditContractAlertMessages() =>
            HasElevatedPrivileges || (CanAccessContractStopAlerts() && permissions.permissions.GetValueIfExists("InetUserEditAlertMessage", false));

        public override Boolean CanEditContractStopsList() =>
            HasElevatedPrivileges || (CanAccessContractStopAlerts() && permissions.permissions.GetValueIfExists("InetUserEditStops", false));

        public override Boolean CanAccessContractStopAlerts() =>
            HasElevatedPrivileges || permissions.permissions.GetValueIfExists("InetUserContractStopAlerts", false);

        public override UserAccessPermissions GetCustomReportFormatPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("CustomReportFormats", false))
                return permissions.permissions.GetValueIfExists("EditCustomReportFormats", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Needs Find, FindAllowedFinds and an entry for the table in findTablePermissionMapping.
        /// The key paired with the first matching entry then decides. A table without a mapping
        /// entry returns false even when the Find flags are held.
        /// </summary>
        public override Boolean CanRunFindsForTable(FindEnums.FIND_OPTIONS findTable)
        {
            if (HasElevatedPrivileges) return true;

            Boolean hasFindOptions = permissions.permissions.GetValueIfExists("Find", false);
            Boolean hasAllowedFinds = permissions.permissions.GetValueIfExists("FindAllowedFinds", false);
            Boolean isAValidTablePermission = FindEnums.findTablePermissionMapping.Exists(x => x.Item1 == findTable);

            if (hasFindOptions && hasAllowedFinds && isAValidTablePermission)
            {
                String PermissionString = FindEnums.findTablePermissionMapping.First(x => x.Item1 == findTable).Item2;
                Boolean hasPermission = permissions.permissions.GetValueIfExists(PermissionString, false);
                return hasPermission;
            }
            else
                return false;
        }

        /// <summary>
        /// Three levels: Find, then FindAdvanced for reading, then FindAdvancedEdit for full
        /// access. Missing either of the first two gives forbidden.
        /// </summary>
        public override UserAccessPermissions GetAdvancedFindPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
            {
                if (permissions.permissions.GetValueIfExists("Find", false))
                {
                    if (permissions.permissions.GetValueIfExists("FindAdvanced", false))
                        return permissions.permissions.GetValueIfExists("FindAdvancedEdit", false) ?
                           UserAccessPermissions.GetAllAllowed() :
                           UserAccessPermissions.GetReadOnly();
                    else
                        return UserAccessPermissions.GetAllForbidden();
                }
                else
                    return UserAccessPermissions.GetAllForbidden();
            }
        }

        /// <summary>
        /// CustomProcedures opens the area. Without an id, EditCustomProcedures yields an object
        /// with only the first position true. With an id, the procedure must be in
        /// allowedCustomProcedures and EditCustomProcedures picks full or read-only. Every other
        /// combination is forbidden.
        /// </summary>
        public override UserAccessPermissions GetCustomProcedurePermissions(int? customProcedureId)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
            {
                if (permissions.permissions.GetValueIfExists("CustomProcedures", false))
                {
                    if (!customProcedureId.HasValue && permissions.permissions.GetValueIfExists("EditCustomProcedures", false))
                        return new UserAccessPermissions(true, false, false, false, null, null);
                    else if (customProcedureId.HasValue && permissions.allowedCustomProcedures.Contains(customProcedureId.Value))
                    {
                        if (permissions.permissions.GetValueIfExists("EditCustomProcedures", false))
                            return UserAccessPermissions.GetAllAllowed();
                        else
                            return UserAccessPermissions.GetReadOnly();
                    }

                }

                return UserAccessPermissions.GetAllForbidden();
            }
        }
        /// <summary>
        /// Setting a temporary password needs InetUsers and then InetUserSuperUser.
        /// </summary>
        public override Boolean CanSetInetUserTempPassword()
        {
            if (HasElevatedPrivileges)
                return true;
            else if (permissions.permissions.GetValueIfExists("InetUsers", false))
                return permissions.permissions.GetValueIfExists("InetUserSuperUser", false);
            else
                return false;
        }

        /// <summary>
        /// Checks the rerate options requested in one bulk operation. It returns full access when
        /// every requested option is permitted and read-only when any is not. The out flags tell
        /// the caller which option failed.
        /// </summary>
        public override UserAccessPermissions GetBulkReratePermissions(Boolean rerateBase, Boolean rerateItems, Boolean rerateSurcharges, Boolean rerateLocked,
            out Boolean rerateBaseCheck, out Boolean rerateItemsCheck, out Boolean rerateSurchargesCheck, out Boolean rerateLockedCheck)
        {
            // The out flags start as true so they are assigned on every return path, including the
            // elevated and forbidden ones where nothing is compared.
            rerateBaseCheck = true;
            rerateItemsCheck = true;
            rerateSurchargesCheck = true;
            rerateLockedCheck = true;

            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("AdjustRouteSurcharges", false))
            {

                // A requested option compares its flag with true, so its check ends up equal to
                // the flag; options not requested keep true. For example, requesting base and
                // items with BulkRerateBase true and BulkRerateItems false leaves rerateItemsCheck
                // false and returns read-only.
                if (rerateBase)
                    rerateBaseCheck = permissions.permissions.GetValueIfExists("BulkRerateBase", false) == rerateBase;
                if (rerateItems)
                    rerateItemsCheck = permissions.permissions.GetValueIfExists("BulkRerateItems", false) == rerateItems;
                if (rerateSurcharges)
                    rerateSurchargesCheck = permissions.permissions.GetValueIfExists("BulkRerateSurcharges", false) == rerateSurcharges;
                if (rerateLocked)
                    rerateLockedCheck = permissions.permissions.GetValueIfExists("BulkRerateLocked", false) == rerateLocked;

                if (rerateBaseCheck && rerateItemsCheck && rerateSurchargesCheck && rerateLockedCheck)
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetReadOnly();
            }
            else
            {
                return UserAccessPermissions.GetAllForbidden();
            }
        }

        /// <summary>
        /// Exporting, emailing and subscriptions each need their own key together with Find.
        /// </summary>
        public override Boolean CanExportFindResults()
        {
            if (HasElevatedPrivileges)
                return true;
            else
                return permissions.permissions.GetValueIfExists("FindAdvancedExport", false) && permissions.permissions.GetValueIfExists("Find", false);

        }

        public override Boolean CanEmailFindResults()
        {
            if (HasElevatedPrivileges)
                return true;
            else
                return permissions.permissions.GetValueIfExists("EmailFindResults", false) && permissions.permissions.GetValueIfExists("Find", false);
        }

        public override Boolean CanAccessFindSubscriptions()
        {
            if (HasElevatedPrivileges)
                return true;
            else
                return permissions.permissions.GetValueIfExists("FindAllowSubscriptions", false) && permissions.permissions.GetValueIfExists("Find", false);

        }

        /// <summary>
        /// Recurring orders use RecurringOrders for reading and EditRecurringOrders for full
        /// access. The rate and quantity checks below also need RecurringOrders.
        /// </summary>
        public override UserAccessPermissions GetRecurringOrderPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("RecurringOrders", false))
                return permissions.permissions.GetValueIfExists("EditRecurringOrders", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Rate edits on recurring orders need both RecurringOrders and EditRecurringRates, so the
        /// rate key alone is not enough.
        /// </summary>
        public override Boolean CanEditRecurringOrderRates()
        {
            if (HasElevatedPrivileges) return true;

            return permissions.permissions.GetValueIfExists("RecurringOrders", false)
                        && permissions.permissions.GetValueIfExists("EditRecurringRates", false);
        }

        public override Boolean CanEditRecurringOrderItemQty()
        {

            if (HasElevatedPrivileges) return true;

            return permissions.permissions.GetValueIfExists("RecurringOrders", false)
                        && permissions.permissions.GetValueIfExists("EditRecurringItemQty", false);
        }

        /// <summary>
        /// The stop times wizard is a single key with no view/edit pair.
        /// </summary>
        public override Boolean CanAccessAdjustStopTimesWizard()
        {
            if (HasElevatedPrivileges)
                return true;
            return permissions.permissions.GetValueIfExists("AdjustStopTimesWizard", false);
        }

        public override UserAccessPermissions GetMessageFormatPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("MessageFormats", false))
                return permissions.permissions.GetValueIfExists("EditMessageFormats", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Route stops need the RouteStops flag and, for stops with a positive id, an allowed
        /// customer. Add and delete come from their own keys. View and edit can then be narrowed by
        /// day limits in the global profile.
        /// </summary>
        public override UserAccessPermissions GetRouteStopPermissions(RouteStop stop)
        {
            Boolean canEditOrDelete = true;
            Boolean canEdit = true;
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else
            {
                if (!permissions.permissions.GetValueIfExists("RouteStops", false))
                    return UserAccessPermissions.GetAllForbidden();

                // Stops whose id is not above zero skip the customer test and are judged on flags
                // alone.
                if (stop.id > 0 && !IsCustomerAllowed(stop.custId))
                    return UserAccessPermissions.GetAllForbidden();

                Boolean addPermission = permissions.permissions.GetValueIfExists("AddRouteStops", false);
                Boolean deletePermission = permissions.permissions.GetValueIfExists("DeleteRouteStops", false);
                Boolean viewPermission = true;

                // The day limits apply only to stops with a positive id, and each applies only
                // when both the profile switch and the user's restrict key are on.
                if (stop.id > 0)
                {
                    // Modify record for Today restriction for addt'l read-only based on GPC Settings
                    IProfileService tmpService = new ProfileService();
                    // Today is taken as the date part of the TimezoneService clock, so the limits
                    // move at midnight of that clock.
                    GlobalProfile profile = tmpService.GetGlobalProfile(true);
                    DateTime today = TimezoneService.GetSyradexNow().Date;

                    if (profile.enableRestrictedRouteStopView && permissions.permissions.GetValueIfExists("RestrictViewRouteStops", false))
                    {
                        // The comparison is strictly less than. With restrictedRouteStopViewDays
                        // at 30, a stop posted on day D is viewable through day D+29 and hidden
                        // from day D+30. The edit window below works the same way with
                        // restrictedRouteStopEditDays.
                        DateTime viewRestrictedDate = stop.postDate.AddDays(profile.restrictedRouteStopViewDays);
                        viewPermission = today < viewRestrictedDate;
                    }

                    if (profile.enableRestrictedRouteStopEdit && permissions.permissions.GetValueIfExists("RestrictEditRouteStops", false))
                    {
                        DateTime editRestrictedDate = stop.postDate.AddDays(profile.restrictedRouteStopEditDays);
                        canEditOrDelete = today < editRestrictedDate;
                    }
                }

                // Delete needs both DeleteRouteStops and the edit window, while add ignores the
                // date rules. For example, a stop past its edit window still gets delete false
                // even with DeleteRouteStops.
                return new UserAccessPermissions(addPermission, viewPermission, canEditOrDelete, deletePermission && canEditOrDelete, null, null);
            }
        }

        /// <summary>
        /// The flags from here to CanEditRouteStopItemQuantities each map to one key, with
        /// elevation as a bypass.
        /// </summary>
        public override Boolean CanDeletePostedRouteStops()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("PostedRouteStopDelete", false);
        }

        public override Boolean CanEditInvoicedRouteStops()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("InvoicedRouteStopEdit", false);
        }

        public override Boolean CanToggleActivityRouteStops()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ToggleActivityRouteStops", false);
        }

        public override Boolean CanEditRouteStopUserFields()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditRouteStopUserFields", false);
        }

        public override Boolean CanEditOtherRouteStopFields()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditRemainingSettingsRouteStops", false);
        }

        /// <summary>
        /// Pieces and weight on route stops share the item quantity answer, so
        /// EditRouteStopItemQuantities controls both.
        /// </summary>
        public override Boolean CanEditRouteStopPiecesWeight() => CanEditRouteStopItemQuantities();

        public override Boolean CanEditRouteStopItemQuantities()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("EditRouteStopItemQuantities", false);
        }

        public override Boolean CanReadShippingLabels() => true;

        /// <summary>
        /// addressId plays no part in the decision. Both EditInetAddresses and Addresses are
        /// required for full access, and there is no read-only result.
        /// </summary>
        public override UserAccessPermissions GetAddressBookPermissions(int? addressId)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            if (permissions.permissions.GetValueIfExists("EditInetAddresses", false) &&
                permissions.permissions.GetValueIfExists("Addresses", false))
                return UserAccessPermissions.GetAllAllowed();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// FlightManifest opens the area. FlightManifestEdit fills the first and third positions,
        /// FlightManifestDelete the fourth, and true the second and fifth.
        /// </summary>
        public override UserAccessPermissions GetNextFlightManifestPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("FlightManifest", false))
            {
                Boolean hasEditManifestPermissions = permissions.permissions.GetValueIfExists("FlightManifestEdit", false);
                Boolean hasDeleteManifestPermissions = permissions.permissions.GetValueIfExists("FlightManifestDelete", false);
                return new UserAccessPermissions(hasEditManifestPermissions, true, hasEditManifestPermissions, hasDeleteManifestPermissions, true, null);
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Route sort rules use RouteSortRules for reading and RouteSortRulesEdit for full access.
        /// </summary>
        public override UserAccessPermissions GetRouteSortRulePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("RouteSortRules", false))
            {
                if (permissions.permissions.GetValueIfExists("RouteSortRulesEdit", false))
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetReadOnly();
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override UserAccessPermissions GetVehiclePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Vehicles", false))
            {
                if (permissions.permissions.GetValueIfExists("EditVehicles", false))
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetReadOnly();
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Shares the CancelOrders key with CanCancelOrders.
        /// </summary>
        public override Boolean CanDeleteImportedOrders()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("CancelOrders", false);
        }

        public override UserAccessPermissions GetZonePermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Zones", false))
            {
                if (permissions.permissions.GetValueIfExists("EditZones", false))
                    return UserAccessPermissions.GetAllAllowed();
                else
                    return UserAccessPermissions.GetReadOnly();
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// On-demand and route dispatch boards use separate keys, Dispatch and DispatchRoutes.
        /// </summary>
        public override Boolean CanAccessOnDemandDispatchBoard()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("Dispatch", false);
        }

        public override Boolean CanAccessRouteDispatchBoard()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("DispatchRoutes", false);
        }

        /// <summary>
        /// Application settings are open to every user of this type; access to one setting is
        /// decided below.
        /// </summary>
        public override Boolean CanAccessApplicationSettings()
        {
            return true;
        }

        /// <summary>
        /// A setting is reachable when the user is elevated, when it has no userId, or when its
        /// userId equals GetIdAsString().
        /// </summary>
        public override Boolean CanAccessApplicationSetting(ApplicationSetting appSetting)
        {
            return ((HasElevatedPrivileges || appSetting.userId == null) || appSetting.userId == GetIdAsString());
        }

        /// <summary>
        /// A driver without a human resource record passes. Otherwise the record's business unit
        /// must pass BusinessUnitIsAllowed.
        /// </summary>
        public override Boolean CanReadDriversBusinessUnit(int driverId)
        {
            var driverSvc = new DriverService();
            var driverHr = driverSvc.GetHumanResourceForDriver(driverId, ElevatePrivilege());
            return (driverHr == null || BusinessUnitIsAllowed(driverHr.businessUnitId));
        }

        /// <summary>
        /// Viewing and editing permission records use Permissions and EditPermissions.
        /// </summary>
        public override UserAccessPermissions GetXdUserPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Permissions", false))
                return permissions.permissions.GetValueIfExists("EditPermissions", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override Boolean CanAccessOtherXdUsers()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("ViewOthersPermissions", false);
        }

        /// <summary>
        /// Users can always reach their own record through the GetXdUserID comparison. Other ids
        /// need ViewOthersPermissions or elevation.
        /// </summary>
        public override Boolean CanAccessXdUser(string xdUserId)
        {
            return HasElevatedPrivileges || GetXdUserID() == xdUserId || CanAccessOtherXdUsers();
        }

        public override Boolean CanAccessXStream()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("XImport", false);
        }

        public override UserAccessPermissions GetAgentPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Agents", false))
                return permissions.permissions.GetValueIfExists("EditAgents", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override Boolean CanAccessVisualDispatch()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("VisualDispatch", false);
        }

        public override Boolean CanAccessRoutePlanning()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("RoutePlanning", false);
        }

        /// <summary>
        /// Route pay rates use ViewRoutePayRates for reading and EditRoutePayRates for full access.
        /// </summary>
        public override UserAccessPermissions GetRoutePayPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("ViewRoutePayRates", false))
                return permissions.permissions.GetValueIfExists("EditRoutePayRates", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        public override Boolean CanAccessMailManager()
        {
            return HasElevatedPrivileges || permissions.permissions.GetValueIfExists("MailManager", false);
        }

        /// <summary>
        /// Backup settings use DatabaseBackupSettings and DatabaseBackupSettingsEdit.
        /// </summary>
        public override UserAccessPermissions GetDatabaseBackupPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            if (permissions.permissions.GetValueIfExists("DatabaseBackupSettings", false))
                return permissions.permissions.GetValueIfExists("DatabaseBackupSettingsEdit", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Rate charts use the Rates and EditRates pair.
        /// </summary>
        public override UserAccessPermissions GetRateChartPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            if (permissions.permissions.GetValueIfExists("Rates", false))
                return permissions.permissions.GetValueIfExists("EditRates", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// Contracts gates every other flag, so add, edit and delete are false without it. There is
        /// no separate forbidden branch; lacking Contracts simply yields all four positions false.
        /// </summary>
        public override UserAccessPermissions GetContractPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            Boolean hasViewPermission = permissions.permissions.GetValueIfExists("Contracts", false);
            Boolean hasAddPermission = hasViewPermission && permissions.permissions.GetValueIfExists("AddContracts", false);
            Boolean hasEditPermission = hasViewPermission && permissions.permissions.GetValueIfExists("EditContracts", false);
            Boolean hasDeletePermission = hasViewPermission && permissions.permissions.GetValueIfExists("ContractsDelete", false);
            return new UserAccessPermissions(hasAddPermission, hasViewPermission, hasEditPermission, hasDeletePermission, null, null);
        }

        /// <summary>
        /// Dispatch tickets use DispatchTickets and EditDispatchTickets.
        /// </summary>
        public override UserAccessPermissions GetDispatchTicketPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            else if (permissions.permissions.GetValueIfExists("DispatchTickets", false))
                return permissions.permissions.GetValueIfExists("EditDispatchTickets", false) ?
                    UserAccessPermissions.GetAllAllowed() :
                    UserAccessPermissions.GetReadOnly();
            else
                return UserAccessPermissions.GetAllForbidden();
        }


        /// <summary>
        /// Add is always true for non-elevated users. View, edit and delete stay false unless a
        /// dashboard id is given. The owner gets view, edit and delete; a user listed in
        /// usersWithAccess gets view, and canEdit on their entry adds edit.
        /// </summary>
        public override UserAccessPermissions GetDashboardPermissions(int? dashboardId = null)
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();

            bool hasViewPermission = false;
            bool hasAddPermission = true;
            bool hasEditPermission = false;
            bool hasDeletePermission = false;

            if (dashboardId.HasValue)
            {
                IDashboardService dashboardService = new DashboardService();
                // The dashboard is loaded with an elevated caller so its owner and access list can
                // be read whatever the user's own rights.
                Dashboard dashboard = dashboardService.Get(dashboardId.Value, ElevatePrivilege());
                bool isUserOwner = (dashboard.owner == strID);
                bool userIsInPermissionsLookup = dashboard.usersWithAccess.FindAll(x => x.userId == strID).Count > 0;
                // Edit needs a list entry for this user with canEdit set. For example, an entry
                // with canEdit false gives view true and edit false.
                bool userIsInEditPermissionsLookup = dashboard.usersWithAccess.FindAll(x => x.userId == strID && x.canEdit).Count > 0;
                hasViewPermission = isUserOwner || userIsInPermissionsLookup;
                hasEditPermission = isUserOwner || userIsInEditPermissionsLookup;
                // Only the owner can delete; list entries never grant it.
                hasDeletePermission = isUserOwner;
            }
            return new UserAccessPermissions(hasAddPermission, hasViewPermission, hasEditPermission, hasDeletePermission, null, null);
        }

        /// <summary>
        /// Driver check-in and check-out are open to every user of this type for every driver id.
        /// </summary>
        public override bool CanCheckInDriver(int driverId) => true;

        public override bool CanCheckOutDriver(int driverId) => true;

        /// <summary>
        /// Rapidship customization uses RapidshipCustomization and EditRapidshipCustomization.
        /// </summary>
        public override UserAccessPermissions GetRapidshipCustomizationPermissions()
        {
            if (HasElevatedPrivileges) return UserAccessPermissions.GetAllAllowed();

            if (permissions.permissions.GetValueIfExists("RapidshipCustomization", false))
                return permissions.permissions.GetValueIfExists("EditRapidshipCustomization", false) ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly();

            return UserAccessPermissions.GetAllForbidden();
        }
        
        /// <summary>
        /// Tasks opens the area. EditTask fills the first and third positions, DeleteTask the
        /// fourth, and the second is true.
        /// </summary>
        public override UserAccessPermissions GetTaskPermissions()
        {
            if (HasElevatedPrivileges)
                return UserAccessPermissions.GetAllAllowed();
            else if (permissions.permissions.GetValueIfExists("Tasks", false))
            {
                Boolean hasEditPermission = permissions.permissions.GetValueIfExists("EditTask", false);
                Boolean hasDeletePermission = permissions.permissions.GetValueIfExists("DeleteTask", false);
                return new UserAccessPermissions(hasEditPermission, true, hasEditPermission, hasDeletePermission, null, null);
            }
            else
                return UserAccessPermissions.GetAllForbidden();
        }
    }
}
