/*
 * Defines the abstract user whose virtual methods answer permission questions. Most default checks
 * return their allowed answer when isElevated is true, and forbidden or read-only when it is
 * false, until a derived kind overrides them. ElevatePrivilege makes an elevated shallow copy. The
 * id-based checks pass that copy to a service to fetch the order, route stop, parcel assignment
 * item or application setting, then judge the entity with this instance's object-based overload.
 * Those id-based results, and the mobile option set, go through Memoize on per-instance concurrent
 * dictionaries keyed by the id. Static factories build the concrete kinds, and the constants are
 * String.Format templates for permission and validation errors.
 */
using System;
using System.Linq;
using System.Web;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Concurrent;
using System.Security.Principal;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Order;
using log4net;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Holds no permission state of its own beyond isElevated and the cache dictionaries. The
    /// protected strID and intID carry the identity, and intID is also the GetMos cache key.
    /// </summary>
    public abstract class User : SyradexBase
    {
        /// <summary>
        /// The kinds reported by userType. The Is* properties compare against these, with
        /// Dispatcher being the value IsXdUser tests for.
        /// </summary>
        public enum UserType
        {
            Anonymous,
            Inet,
            Driver,
            Dispatcher,
            Worker
        }

        /// <summary>
        /// Each concrete kind returns its fixed kind here. The Is* properties, GetUserType and the
        /// error text of the Get*UserID methods all read it.
        /// </summary>
        public abstract UserType userType { get; }
        /// <summary>
        /// Give the user's id as an int or a string. GetIdAsString is what fills placeholder {0} of
        /// a permission message, as ValidateOverrideRatePermission shows.
        /// </summary>
        public abstract int GetIdAsInt();
        public abstract string GetIdAsString();
        public abstract string GetCreatedByUpdatedByString();//END interface

        /// <summary>
        /// Backing values for the two id forms. intID is also the key GetMos passes to Memoize on
        /// _UserMos.
        /// </summary>
        protected string strID { get; set; }
        protected int intID { get; set; }
        /// <summary>
        /// Protected on an abstract class, so instances come only from derived kinds such as those
        /// the factory methods below return.
        /// </summary>
        protected User() { }

        #region USER_ERROR_STATICS

        /// <summary>
        /// Message templates meant for String.Format. {0} is the user in most of them, but the
        /// order of the other arguments differs from template to template, so check the braces
        /// before formatting. Here the user goes in {0} and the customer in {1}.
        /// </summary>
        public const string CUSTID_IS_NOT_ALLOWED_ACCOUNT = "Customer {1} is not accessible to user {0}";
        public const string CANNOT_EDIT_ACCESSORIALS = "The user {0} does not have permission to edit accessorials";
        public const string CANNOT_VIEW_ACCESSORIALS = "The user {0} does not have permission to view accessorials";
        public const string CANNOT_CREATE_ACCESSORIALS = "The user {0} does not have permission to create accessorials";
        public const string CANNOT_ADD_ACCESSORIALS = "The user {0} does not have permission to add accessorials";
        /// <summary>
        /// {0} here is the accessorial id that was looked up, not the user.
        /// </summary>
        public const string ACCESSORIAL_NOT_FOUND = "No data found for accessorial Id '{0}'";
        public const string RATE_OVERRIDE_NOT_ALLOWED = "The user {0} does not have permission to override rates";
        /// <summary>
        /// Two arguments: the driver first, then the accessorial id.
        /// </summary>
        public const string NO_DRIVER_CAPABILITY = "The driver '{0}' is not permitted to interact with accessorial '{1}'";
        public const string NOT_NSM_ACCESSORIAL = "The accessorial Id '{0}' is not an NSM item";
        public const string NO_NULL_ACCESSORIAL_ID = "The accessorial ID cannot be null";
        public const string NON_MODIFIABLE_ACCESSORIAL_ID = "Upserts are not permitted for accessorial Id {0}";
        /// <summary>
        /// Two arguments: the accessorial id and the rejected quantity. For example, ids 'A1' and 3
        /// produce "...the quantity must be 0 or 1. Received quantity: '3'".
        /// </summary>
        public const string QUANTITY_ENFORCEMENT_FOR_CHECKBOX = "Accessorial Id '{0}' is of type 'Checkbox', so the quantity must be 0 or 1. Received quantity: '{1}'";
        /// <summary>
        /// {0} is the CreatedBy value of the accessorial, not the acting user.
        /// </summary>
        public const string NO_CREATE_NO_DELETE_ERR = "Drivers are not permitted to delete accessorials they did not create [CreatedBy: '{0}']";
        public const string DELIVERY_TIME_FROM_PERMISSION_ERROR = "The user {0} does not have permission to override 'Delivery Time From'";
        /// <summary>
        /// Has no placeholder, so it reads the same whatever is passed to String.Format.
        /// </summary>
        public const string CUSTID_CANNOT_BE_ZERO = "Order cannot be created for Customer 0";
        public const string PARCEL_DIMENSIONS_CANNOT_BE_NEGATIVE = "Parcel dimensions (height, width, length and weight) cannot be negative";
        public const string CANNOT_CREATE_ORDER = "User {0} does not have permission to create orders.";
        public const string CANNOT_MODIFY_ORDER = "USER {0} does not have permission to modify order {1}.";
        public const string CANNOT_DELETE_ORDER = "USER {0} does not have permission to delete order {1}.";
        public const string CANNOT_READ_ORDER = "USER {0} does not have permission to read order {1}.";
        public const string ROUTE_STOP_ACCESS_DENIED = "USER {0} does not have permission to {1} route stops";
        public const string SPECIFIC_ROUTE_STOP_ACCESS_DENIED = "USER {0} does not have permission to {1} route stop {2}";
        /// <summary>
        /// The argument order is user, customer, verb. String.Format(CUSTOMER_ACCESS_DENIED, "u1",
        /// 42, "read") yields "USER u1 does not have permission to read customer 42".
        /// </summary>
        public const string CUSTOMER_ACCESS_DENIED = "USER {0} does not have permission to {2} customer {1}";
        public const string SPECIFIC_DRIVER_ACCESS_DENIED = "USER {0} does not have permission to {2} driver {1}";
        public const string FLEET_ACCESS_DENIED = "USER {0} does not have permission to {1} fleets";
        public const string STATUS_CODE_ACCESS_DENIED = "USER {0} does not have permission to {1} status codes";
        public const string BUSINESS_UNIT_ACCESS_DENIED = "USER {0} does not have permission to {1} business units";
        public const string GLACCOUNT_ACCESS_DENIED = "USER {0} does not have permission to {1} GL accounts";
        public const string DEDUCTION_ITEM_ACCESS_DENIED = "USER {0} does not have permission to {1} Deduction Items";
        public const string HOLIDAY_ACCESS_DENIED = "USER {0} does not have permission to {1} Holidays";
        public const string ADDRESSES_ACCESS_DENIED = "USER {0} does not have permission to {1} addresses";
        public const string DETAIL_TRACKING_ACCESS_DENIED = "USER {0} does not have permission to {1} detail tracking";
        public const string TRACKING_ORDER_ACCESS_DENIED = "USER {0} does not have permission to {1} track order";
        public const string SERVICE_TYPE_ACCESS_DENIED = "USER {0} does not have permission to {1} service types";
        public const string BILLING_CYCLE_ACCESS_DENIED = "USER {0} does not have permission to {1} billing cycles";
        public const string MANUAL_ADDRESS_VALIDATION_DENIED = "The user {0} does not have permission to manually validate addresses";
        public const string PUSH_INFO_ACCESS_DENIED = "USER {0} does not have permission to {1} web push information";
        public const string USER_FIELD_ACCESS_DENIED = "USER {0} does not have permission to {1} user fields";
        public const string CREDIT_CARD_TYPE_ACCESS_DENIED = "USER {0} does not have permission to {1} credit card types";
        public const string NOTE_TYPE_ACCESS_DENIED = "USER {0} does not have permission to {1} note types";
        public const string HUMAN_RESOURCE_ACCESS_DENIED = "USER {0} does not have permission to {1} human resources";
        /// <summary>
        /// Here the verb is {1} and the human resource {2}, the opposite of CUSTOMER_ACCESS_DENIED.
        /// </summary>
        public const string SPECIFIC_HUMAN_RESOURCE_ACCESS_DENIED = "USER {0} does not have permission to {1} human resource {2}";
        public const string DRIVER_ACCESS_DENIED = "USER {0} does not have permission to {1} drivers";
        public const string DRIVER_TRACKING_ACCESS_DENIED = "USER {0} does not have permission to access driver tracking";
        public const string PARCEL_TYPE_DENIED = "USER {0} does not have permission to {1} parcel types";
        public const string ORDER_TYPE_DENIED = "USER {0} does not have permission to {1} order types";
        public const string CANNOT_VIEW_DRIVER_PHOTO = "The user {0} does not have permission to view the photo for driver {1}";
        public const string CANNOT_VIEW_DRIVER_MANIFESTS = "The user {0} does not have permission to view manifests";
        public const string ORDER_ACCESS_DENIED = "USER {0} does not have permission to {1} orders";
        public const string PARCEL_ITEM_ACCESS_DENIED = "USER {0} does not have permission to {1} parcel items";
        public const string PARCEL_ASSIGNMENT_ITEM_ACCESS_DENIED = "USER {0} does not have permission to {1} parcel assignment item {2}";
        public const string PARCEL_ASSIGNMENT_ITEM_ACCESS_FOR_ASSIGNMENT_DENIED = "USER {0} does not have permission to {1} parcel assignment items for parcel assignment {2}";
        public const string DEPOT_ACCESS_DENIED = "USER {0} does not have permission to {1} depots";
        public const string CUSTOMER_SOURCE_ACCESS_DENIED = "USER {0} does not have permission to {2} customer source {1}";
        public const string CUSTOMER_TYPE_ACCESS_DENIED = "USER {0} does not have permission to {1} customer types";
        public const string SALES_TAXES_ACCESS_DENIED = "USER {0} does not have permission to {1} sales taxes";
        public const string INET_USERS_ACCESS_DENIED = "USER {0} does not have permission to {1} Inet users";
        /// <summary>
        /// The verb is {2} and the Inet user id is {1}.
        /// </summary>
        public const string SPECIFIC_INET_USER_ACCESS_DENIED = "USER {0} does not have permission to {2} Inet user {1}";
        public const string QUERY_GROUP_ACCESS_DENIED = "USER {0} does not have permission to {1} query groups";
        public const string SPECIFIC_QUERY_GROUP_ACCESS_DENIED = "USER {0} does not have permission to {2} query group {1}";
        public const string QUERY_DEFS_ACCESS_DENIED = "USER {0} does not have permission to {1} query definitions";
        public const string QUERY_MAX_ROW_VALUE_ACCESS_DENIED = "USER {0} does not have permission to {1} maximum rows value";
        public const string LABELS_ACCESS_DENIED = "USER {0} does not have permission to {1} labels";
        public const string BASIC_FIND_ACCESS_DENIED = "USER {0} does not have permission to run {1} finds";
        public const string ADVANCED_FIND_ACCESS_DENIED = "USER {0} does not have permission to {1} advanced finds";
        public const string CUSTOM_PROCEDURE_ACCESS_DENIED = "USER {0} does not have permission to {1} custom procedures";
        public const string SPECIFIC_CUSTOM_PROCEDURE_ACCESS_DENIED = "USER {0} does not have permission to {2} custom procedure {1}";
        public const string CONTRACT_STOP_ACCESS_DENIED = "USER {0} does not have permission to {1} contract stops";
        public const string CONTRACT_STOP_RATE_ACCESS_DENIED = "USER {0} does not have permission to {1} contract stop rates";
        public const string CONTRACT_STOP_REMARKS_ACCESS_DENIED = "USER {0} does not have permission to {1} contract stop remarks";
        public const string CONTRACT_STOP_SCHEDULE_ACCESS_DENIED = "USER {0} does not have permission to {1} contract stop schedule";
        public const string CUSTOM_REPORT_FORMATS_ACCESS_DENIED = "USER {0} does not have permission to {1} custom report formats";
        public const string SET_INET_USER_TEMP_PASSWORD_ACCESS_DENIED = "USER {0} does not have permission to {1} temporary password for Internet Users";
        public const string CHANGE_PASSWORD_ACCESS_DENIED = "USER {0} does not have permission to {1} their password";
        public const string INET_ADDRESS_BOOK_ACCESS_DENIED = "USER {0} does not have permission to {1} addresses";
        /// <summary>
        /// {1} receives the rerate options the caller asked for, formatted as one value.
        /// </summary>
        public const string BULK_RERATE_ACCESS_DENIED = "USER {0} does not have permission to run bulk order rerate wizard with the following options: {1}";
        public const string EXPORT_FIND_RESULTS_DENIED = "USER {0} does not have permission to export query results";
        public const string EMAIL_FIND_RESULTS_DENIED = "USER {0} does not have permission to email query results";
        public const string FIND_SUBSCRIPTION_ACCESS_DENIED = "USER {0} does not have permission to access query definition subscriptions";
        public const string RECURRING_ORDER_ACCESS_DENIED = "USER {0} does not have permission to {1} recurring orders";
        public const string RECURRING_ORDER_RATE_ACCESS_DENIED = "USER {0} does not have permission to edit recurring order rates";
        public const string RECURRING_ORDER_ITEM_QTY_ACCESS_DENIED = "USER {0} does not have permission to edit recurring order item quantities";
        public const string ADJUST_STOP_TIMES_WIZARD_ACCESS_DENIED = "USER {0} does not have permission to access adjust stop times wizard";
        public const string MESSAGE_FORMAT_ACCESS_DENIED = "USER {0} does not have permission to {1} message formats";
        public const string POSTED_ROUTE_STOP_ACCESS_DENIED = "USER {0} does not have permission to {1} posted route stops";
        public const string INVOICED_ROUTE_STOP_ACCESS_DENIED = "USER {0} does not have permission to {1} invoiced route stops";
        public const string CANNOT_TOGGLE_ACTIVITY_ROUTE_STOPS = "USER {0} does not have permission to change the activity for route stops";
        public const string CANNOT_EDIT_ROUTE_STOP_USER_FIELDS = "USER {0} does not have permission to edit the user fields for route stops";
        public const string CANNOT_EDIT_ROUTE_STOP_PIECS_AND_WEIGHT = "USER {0} does not have permission to edit pieces and weight for route stops";
        public const string CANNOT_EDIT_ROUTE_STOP_ITEM_QUANTITIES = "USER {0} does not have permission to edit the item quantities for route stops";
        public const string CANNOT_X_VEHICLES = "USER {0} does not have permission to {1} vehicles";
        public const string CANNOT_X_ZONES = "USER {0} does not have permission to {1} zones";
        public const string ROUTE_SORT_RULES_ACCESS_DENIED = "USER {0} does not have permission to {1} route sort rules";
        public const string CANNOT_READ_SHIPPING_LABELS = "USER {0} does not have permission to read Shipping Labels";
        public const string CANNOT_SEARCH_CONTRACT_STOPS_BY_ADDRESS = "USER {0} does not have permission to search Contract Stops by address";
        public const string FLIGHT_MANIFEST_ACCESS_DENIED = "USER {0} does not have permission to {1} flight manifests";
        public const string NO_IMAGE = "USER {0} does not have permission to {1} images";
        public const string ON_DEMAND_DISPATCH_BOARD_ACCESS_DENIED = "USER {0} does not have permission to access on-demand order dispatch board";
        /// <summary>
        /// {1} receives the fleet id or ids as a single formatted value.
        /// </summary>
        public const string SPECIFIC_FLEETS_ACCESS_DENIED = "USER {0} does not have requisite permissions for fleet(s) {1}";
        /// <summary>
        /// {0} is the driver, not the acting user, and the text speaks to the reader directly.
        /// </summary>
        public const string DRIVER_BUSINESS_UNIT_ACCESS_DENIED = "You do not have access to the Business Unit that driver {0}'s Human Resource record is assigned to.";
        public const string CANNOT_CANCEL_ORDERS = "USER {0} does not have permission to cancel orders";
        public const string DISPATCH_DRIVERS_ACCESS_DENIED = "USER {0} does not have permission to access drivers on the dispatch board";
        public const string APPLICATION_SETTINGS_ACCESS_DENIED = "USER {0} does not have permission to access application settings";
        public const string SPECIFIC_APPLICATION_SETTING_ACCESS_DENIED = "USER {0} does not have permission to access application setting {1}";
        public const string XD_USER_ACCESS_DENIED = "USER {0} does not have permission to {1} XD users";
        /// <summary>
        /// The verb is {1} and the target XD user is {2}, the reverse of
        /// SPECIFIC_INET_USER_ACCESS_DENIED.
        /// </summary>
        public const string SPECIFIC_XD_USER_ACCESS_DENIED = "USER {0} does not have permission to {1} XD user {2}";
        public const string AGENTS_ACCESS_DENIED = "USER {0} does not have permission to {1} agents";
        /// <summary>
        /// {2} is a status text. For example, the verb 'edit' and the status 'Invoiced' give "to
        /// edit Invoiced orders".
        /// </summary>
        public const string ORDER_WITH_SPECIFIC_STATUS_ACCESS_DENIED = "USER {0} does not have permissions to {1} {2} orders";
        public const string ORDER_DISTANCE_ACCESS_DENIED = "USER {0} does not have permissions to {1} order distance";
        public const string ORDER_ITEM_QTY_ACCESS_DENIED = "USER {0} does not have permissions to {1} order item quantities";
        /// <summary>
        /// Concatenating literals still yields a compile-time constant, equal to the single literal
        /// with {0} in place.
        /// </summary>
        public const string ORDER_CANCEL_ACCESS_DENIED = "USER " + "{0}" + " does not have permissions to cancel orders";
        public const string ORDER_RATE_UNLOCK_ACCESS_DENIED = "USER " + "{0}" + " does not have permissions to unlock order rates";
        public const string ORDER_DRIVER_PAY_UNLOCK_ACCESS_DENIED = "USER " + "{0}" + " does not have permissions to unlock driver pay";
        public const string ORDER_COMMENTS_WITH_SPECIFIC_STATUS_ACCESS_DENIED = "USER {0} does not have permissions to {1} comments on {2} orders";
        public const string ORDER_STATUS_WITH_SPECIFIC_STATUS_ACCESS_DENIED = "USER {0} does not have permissions to {1} order status on {2} orders";
        public const string ORDER_DRIVER_PAY_ACCESS_DENIED = "USER {0} does not have permissions to {1} driver pay on invoiced orders";
        public const string ORDER_RATE_ACCESS_DENIED = "USER {0} does not have permissions to {1} order rates";
        public const string ORDER_PARCEL_ACCESS_DENIED = "USER {0} does not have permissions to {1} order parcels";
        public const string ORDER_SURCHARGE_OVERRIDE_ACCESS_DENIED = "USER {0} does not have permissions to override order surcharges";
        public const string DRIVER_PAY_OVERRIDE_ACCESS_DENIED = "USER {0} does not have permissions to override driver pay";
        public const string ORDER_TYPE_ACCESS_DENIED = "USER {0} does not have permission to {1} order types";
        /// <summary>
        /// Has no placeholder and names a license rather than a user permission, the same kind of
        /// condition CanAccessXRoute reads.
        /// </summary>
        public const string ROUTE_FORMATS_DISABLED = "Manipulating X Route message formats is not supported without the purchase of an X Route license.";
        public const string VISUAL_DISPATCH_ACCESS_DENIED = "USER {0} does not have permission to access visual dispatch";
        public const string CONTRACT_STOP_ALERTS_ACCESS_DENIED = "USER {0} does not have access to contract stop alerts";
        public const string CANNOT_EDIT_CONTRACT_ALERT_MESSAGES = "USER {0} does not have permission to edit contract alert enforcement level or messages";
        public const string CANNOT_EDIT_CONTRACT_STOPS_LIST = "USER {0} does not have permission to edit contract stops lists";
        public const string X_STREAM_ACCESS_DENIED = "USER {0} does not have permission to access XStream";
        public const string ROUTE_PLANNING_ACCESS_DENIED = "USER {0} does not have permission to access Route Planning";
        public const string ROUTE_PAY_ACCESS_DENIED = "USER {0} does not have permission to {1} Route Pay";
        public const string MAIL_MANAGER_ACCESS_DENIED = "USER {0} does not have permission to access Mail Manager";
        public const string DATABASE_BACKUP_SETTINGS_ACCESS_DENIED = "USER {0} does not have permission to {1} Database Backup Settings";
        public const string RATE_CHART_ACCESS_DENIED = "USER {0} does not have permission to {1} Rate Charts";
        public const string CONTRACT_ACCESS_DENIED = "USER {0} does not have permission to {1} Contracts";
        public const string DISPATCH_TICKET_ACCESS_DENIED = "USER {0} does not have permission to {1} dispatch tickets";
        public const string DASHBOARD_ACCESS_DENIED = "USER {0} does not have permission to {1} this dashboard";
        public const string CANNOT_CHECK_IN_DRIVER = "USER {0} does not have permission to check in driver {1}";
        public const string CANNOT_CHECK_OUT_DRIVER = "USER {0} does not have permission to check out driver {1}";
        /// <summary>
        /// Has no placeholder and names no user.
        /// </summary>
        public const string ONLY_INET_USERS = "This feature is only accessible to internet users";
        public const string RAPIDSHIP_CUSTOMIZATION_ACCESS_DENIED = "USER {0} does not have permission to {1} Rapidship customizations";
        public const string TASK_ACCESS_DENIED = "USER {0} does not have permission to {1} tasks";
        #endregion USER_ERROR_STATICS

        #region Factory Methods

        /// <summary>
        /// Each factory returns a new instance of the matching derived kind and passes the id to
        /// its constructor unchanged.
        /// </summary>
        public static DriverUser CreateDriverUser(int id) { return new DriverUser(id); }
        /// <summary>
        /// isSuperUser defaults to false and goes straight to the constructor. The Inet and XD
        /// factories take string ids, while drivers and workers take ints.
        /// </summary>
        public static InetUserExtension CreateInetUser(string id, bool isSuperUser = false) { return new InetUserExtension(id, isSuperUser); }
        public static xdUser CreateXdUser(string id, bool isSuperUser = false) { return new xdUser(id, isSuperUser); }
        public static WorkerUser CreateWorkerUser(int id) { return new WorkerUser(id); }
        /// <summary>
        /// Takes no id at all.
        /// </summary>
        public static AnonymousUser CreateAnonymousUser() { return new AnonymousUser(); }

        #endregion Factory Methods


        #region Type Conversion
        /// <summary>
        /// The base version always throws a DataValidationException naming the actual kind, e.g.
        /// "This user is NOT an INET user: Driver" for a driver. Only an override returns a value.
        /// </summary>
        public virtual string GetInetUserID()
        {
            throw new DataValidationException(String.Format("This user is NOT an INET user: {0}", userType));
        }
        /// <summary>
        /// Same pattern as GetInetUserID for driver and worker ids, returning int instead of
        /// string.
        /// </summary>
        public virtual int GetDriverUserID() { throw new DataValidationException(String.Format("This user is NOT a DRIVER user: {0}", userType)); }
        public virtual int GetWorkerUserID() { throw new DataValidationException(String.Format("This user is NOT a WORKER user: {0}", userType)); }
        public virtual string GetXdUserID()
        {
            throw new DataValidationException(String.Format("This user is NOT an XD user: {0}", userType));
        }

        /// <summary>
        /// These compare userType only and ignore isElevated. An elevated copy keeps its runtime
        /// type, so it answers them the same as its source.
        /// </summary>
        public bool IsDriver { get { return userType == UserType.Driver; } }
        public bool IsWorker { get { return userType == UserType.Worker; } }
        /// <summary>
        /// True for UserType.Dispatcher.
        /// </summary>
        public bool IsXdUser { get { return userType == UserType.Dispatcher; } }
        public bool IsInetUser { get { return userType == UserType.Inet; } }
        public bool IsAnonymous { get { return userType == UserType.Anonymous; } }
        #endregion Type Conversion

        /// <summary>
        /// Starts false. This class sets it only on the clone made by ElevatePrivilege, so the
        /// instance that method is called on stays unelevated.
        /// </summary>
        protected bool isElevated = false;
        /// <summary>
        /// Per-instance cache read by GetMos. MemberwiseClone copies the reference, so an elevated
        /// copy shares this dictionary with its source.
        /// </summary>
        private readonly ConcurrentDictionary<int, MobileOptionSet> _UserMos = new ConcurrentDictionary<int, MobileOptionSet>();

        public bool HasElevatedPrivileges { get { return isElevated; } }
        public UserType GetUserType() { return userType; }

        /// <summary>
        /// Charges, deliver-by, detail tracking and track order default to true for every user,
        /// whether elevated or not.
        /// </summary>
        public virtual bool CanViewCharges() { return true; }
        public virtual bool CanViewDeliverBy() { return true; }
        /// <summary>
        /// Driver photo, manifest and pay default to false even when elevated, and the driverId is
        /// ignored.
        /// </summary>
        public virtual bool CanViewDriverPhoto(int driverId) { return false; }
        public virtual bool CanViewDriverManifest(int driverId) { return false; }
        public virtual bool CanViewDriverPay(int driverId) { return false; }
        public virtual bool CanViewDetailTracking() { return true; }
        public virtual bool CanViewTrackOrder() { return true; }
        /// <summary>
        /// The base version always throws PermissionDeniedException with RATE_OVERRIDE_NOT_ALLOWED
        /// and the string id, elevated or not. A kind that allows overrides must replace it with a
        /// method that returns normally.
        /// </summary>
        public virtual void ValidateOverrideRatePermission() { throw new PermissionDeniedException(String.Format(RATE_OVERRIDE_NOT_ALLOWED, GetIdAsString())); }
        /// <summary>
        /// A new MobileOptionSetService is built on every call, even when the dictionary already
        /// has an entry. Memoize gets the key intID and a factory that ignores its key and requests
        /// the global option set with false, so the per-user key does not change which set is
        /// fetched.
        /// </summary>
        public virtual MobileOptionSet GetMos()
        {
            var mosSvc = new MobileOptionSetService();
            return _UserMos.Memoize(intID, id => mosSvc.GetGlobalMobileOptionSet(false));
        }

        /// <summary>
        /// Returns a shallow copy with isElevated set and leaves this instance unchanged. The
        /// id-based checks below pass such a copy to services so their lookups run with the
        /// elevated flag.
        /// </summary>
        public User ElevatePrivilege()
        {
            var retVal = (User)Clone();
            retVal.isElevated = true;
            return retVal;
        }

        /// <summary>
        /// This clears the private ubiquitous DBML contexts. Originally added to resolve issues with the
        /// PayDataMigrationUtility but can be used elsewhere.
        /// Consider a similar method if other SPECIFIC internal db objects are required in the User class
        /// </summary>
        public virtual void ClearInternalDbObjects()
        {
            // NB: Internal DB Contexts keep their Object Trackers around even when we use 'using' statements.
            //     If you make many changes/calls in one execution thread, then it can balloon in memory size.
            //     For example: PayDataMigrationUtility.
            //     Store DBML contexts globally (like we do with _companyDb), and 'dispose/dirty it' in this method.
            //     Test to see if Garbage Collection can clear it all out.
            // NB: dbdc.Dispose() is not working as we expect it to. The object tracker state DOES still exist, so
            // it must be re-assigned to null to properly get rid of it.
            // To be safe, call this from any methods that you are calling on the global User object
            // that is shared across all calls.
        }

        /// <summary>
        /// This currently affects the following columns:  "driverLastOnlineReport", "driverLastLocationReport",
        /// "driverLastLocationReportSent", "driverLastForegroundAppReport", "driverLastBackgroundAppReport",
        /// "servicesLastConnectionReport if IPHONE or ANDROID"
        ///     NB: This does not persist any values.
        /// </summary>
        public virtual void UpdateReportTime()
        { }
        /// <summary>
        /// MemberwiseClone copies fields one by one. Value fields such as isElevated are
        /// independent afterwards, while reference fields such as the ConcurrentDictionary caches
        /// point to the same objects in both copies.
        /// </summary>
        public object Clone() { return MemberwiseClone(); }

        /// <summary>
        /// Default for driver, customer and route access: all allowed when elevated, all forbidden
        /// otherwise. The id is not used.
        /// </summary>
        public virtual UserAccessPermissions DriverIsAllowed(int driverId) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions CustomerIsAllowed(int custId) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions RouteIsAllowed(string routeId) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Unlike its neighbours, the unelevated default here is GetCannotDelete rather than all
        /// forbidden.
        /// </summary>
        public virtual UserAccessPermissions RecurringOrderIsAllowed(RecurringOrder order) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetCannotDelete(); }
        /// <summary>
        /// Fleet and business unit checks return the elevation flag itself.
        /// </summary>
        public virtual bool FleetIsAllowed(int fleetId) { return isElevated; }
        public virtual bool BusinessUnitIsAllowed(int businessUnitId) { return isElevated; }

        /// <summary>
        /// Holds results of OnDemandOrderIsAllowed(decimal?), keyed by order id.
        /// </summary>
        private ConcurrentDictionary<decimal, UserAccessPermissions> _OnDemandOrderPermissions = new ConcurrentDictionary<decimal, UserAccessPermissions>();

        /// <summary>
        /// The object-based check that the id-based overload ends in, so overriding this one
        /// changes the answer of both.
        /// </summary>
        public virtual UserAccessPermissions OnDemandOrderIsAllowed(OnDemandOrder order)
        {
            return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden();
        }

        /// <summary>
        /// A null id or an elevated instance counts as all allowed before any lookup. Otherwise,
        /// for order 1001 the factory fetches the order through OnDemandService and its answer is
        /// stored under 1001 in _OnDemandOrderPermissions.
        /// </summary>
        public virtual UserAccessPermissions OnDemandOrderIsAllowed(decimal? orderId)
        {
            if (!orderId.HasValue || isElevated) return UserAccessPermissions.GetAllAllowed();
            var orderIdVal = orderId.Value;
            return _OnDemandOrderPermissions.Memoize(orderIdVal, k =>
            {
                var on = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
                // The retrieval runs with ElevatePrivilege() instead of this user, and the third
                // argument true is passed as given.
                var order = on.RetrieveOnDemandOrder(orderIdVal, ElevatePrivilege(), true);

                // Calls the object overload on this instance, not on the elevated copy, so the
                // answer reflects the caller's own rights.
                return OnDemandOrderIsAllowed(order);
            });
        }

        private ConcurrentDictionary<decimal, UserAccessPermissions> _RecurringOrderPermissions = new ConcurrentDictionary<decimal, UserAccessPermissions>();

        /// <summary>
        /// A null id gives all allowed. There is no elevation shortcut here, unlike the on-demand
        /// overload: an elevated instance still fetches the order and relies on
        /// RecurringOrderIsAllowed(RecurringOrder) returning all allowed.
        /// </summary>
        public virtual UserAccessPermissions RecurringOrderIsAllowed(decimal? orderId)
        {
            if (!orderId.HasValue) return UserAccessPermissions.GetAllAllowed();
            var orderIdVal = orderId.Value;
            return _RecurringOrderPermissions.Memoize(orderIdVal, k =>
            {
                var ro = new LordeVan.MiddleTier.NextstopServices.Order.RecurringOrderService();
                // The order is fetched with an elevated copy, then judged by this instance's
                // object overload.
                var order = ro.Get(orderIdVal, ElevatePrivilege());

                return RecurringOrderIsAllowed(order);
            });
        }

        /// <summary>
        /// Holds results of GetRouteStopPermissions(int), keyed by pkid.
        /// </summary>
        private ConcurrentDictionary<int, UserAccessPermissions> _RouteStopPermissions = new ConcurrentDictionary<int, UserAccessPermissions>();

        /// <summary>
        /// The unelevated default is a fixed set built from the four flags (false, true, true,
        /// false) rather than one of the named presets.
        /// </summary>
        public virtual UserAccessPermissions GetRouteStopPermissions(RouteStop stop)
        {
            return isElevated ? UserAccessPermissions.GetAllAllowed() : new UserAccessPermissions(false, true, true, false);
        }

        /// <summary>
        /// An elevated instance returns at once. Otherwise the stop is fetched with an elevated
        /// copy and judged by this instance's object overload.
        /// </summary>
        public virtual UserAccessPermissions GetRouteStopPermissions(int pkid)
        {
            if (isElevated) return UserAccessPermissions.GetAllAllowed();
            return _RouteStopPermissions.Memoize(pkid, k =>
            {
                var rt = new LordeVan.MiddleTier.NextstopServices.Web.Route.RouteStopService();
                try
                {
                    var s = rt.GetRouteStop(pkid, ElevatePrivilege());
                    return GetRouteStopPermissions(s);
                }
                catch (EntityDoesNotExistException e)
                {
                    // Special circumstance for DELETE in order to delete errored CRM Rail imports.
                    // As a last operation, the caller (DELETE OrderResources) will perform a CRM Rail
                    // sync record cleanup in our DB after this process completes
                    if (pkid > 0)
                    {
                        // A positive pkid that does not exist is logged at debug level, and the
                        // EntityDoesNotExistException is rethrown with its stack intact. The
                        // caller then gets the error instead of a permission answer.
                        _log.Debug(e.Message, e);
                        throw;
                    }
                    // For a pkid of zero or below, a missing stop is not an error: a RouteStop
                    // holding only that id is judged instead. For example, pkid -3 gets the object
                    // overload's answer for an otherwise empty stop, which in this class is the
                    // four-flag default.
                    return GetRouteStopPermissions(new RouteStop { id = pkid });
                }
            });
        }

        /// <summary>
        /// Holds results of GetParcelAssignmentItemPermissions(int), keyed by item id. It is
        /// protected so derived kinds can use it.
        /// </summary>
        protected ConcurrentDictionary<int, UserAccessPermissions> _parcelAssignmentItemPermissions = new ConcurrentDictionary<int, UserAccessPermissions>();
        protected ConcurrentDictionary<int, UserAccessPermissions> _parcelAssignmentItemPermissionsByAssignmentId = new ConcurrentDictionary<int, UserAccessPermissions>();
        /// <summary>
        /// Accessorial access follows the usual elevation split of all allowed or all forbidden.
        /// </summary>
        public virtual UserAccessPermissions GetAccessorialPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Non-virtual. It unpacks the attachment's parent doc type and id and defers to the
        /// virtual overload, so overriding that overload covers both. The attachment must not be
        /// null, or the property access throws.
        /// </summary>
        public UserAccessPermissions GetFilePermissions(Attachment attachment) { return GetFilePermissions(attachment.parentDocType, attachment.parentDocID); }
        /// <summary>
        /// Pieces and weight updates, manual or not, follow the elevation flag.
        /// </summary>
        public virtual bool CanUpdatePiecesWeight() { return isElevated; }
        public virtual bool CanUpdatePiecesWeightManually() { return isElevated; }
        /// <summary>
        /// The parent doc type and pkid are ignored in this default.
        /// </summary>
        public virtual UserAccessPermissions GetFilePermissions(LordeVan.MiddleTier.Enums.FileEnums.PARENT_DOC_TYPE parentDocType, decimal parentPkid) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Fleets fall back to read-only rather than all forbidden when not elevated.
        /// </summary>
        public virtual UserAccessPermissions GetFleetPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }
        public virtual UserAccessPermissions GetBusinessUnitPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetStatusCodePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// The driverId and the optional customerId are both ignored here.
        /// </summary>
        public virtual UserAccessPermissions GetDriverTrackingPermissions(int driverId, int ? customerId = null) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Returns AFTER_DISPATCH for any custId, null included, regardless of elevation.
        /// </summary>
        public virtual DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY GetDriverLocationDisplayAccessibility(int? custId) { return DriverLocationTrackingEnums.DRIVER_LOCATION_DISPLAY.AFTER_DISPATCH; }
        public virtual UserAccessPermissions GetGlAccountPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetDeductionItemPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetHolidayPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetXdAddressPointPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetServiceTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetNoteTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Item1 is the elevation flag, and Item2 is null in both cases.
        /// </summary>
        public virtual Tuple<bool, string> OnDemandOrderIsCancelable(OnDemandOrder order) { return isElevated ? new Tuple<bool, string> (true, null) : new Tuple<bool, string> (false, null); }

        /// <summary>
        /// A null id is cancelable with no message. Otherwise the order is retrieved on every call
        /// with an elevated copy, with no cache, unlike OnDemandOrderIsAllowed(decimal?). The
        /// nullable id goes straight to RetrieveOnDemandOrder, and this instance's object overload
        /// decides.
        /// </summary>
        public virtual Tuple<bool, string> OnDemandOrderIsCancelable(decimal? orderId)
        {
            if (!orderId.HasValue) return new Tuple<bool, string>(true, null);
            var ro = new LordeVan.MiddleTier.NextstopServices.Order.OnDemandService();
            var order = ro.RetrieveOnDemandOrder(orderId, ElevatePrivilege(), true);

            return OnDemandOrderIsCancelable(order);
        }

        public virtual UserAccessPermissions GetBillingCyclePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetXdAddressValidationOverridePermission() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetPushInfoPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetUserFieldPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetCreditCardTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// workerId is ignored, and unelevated users get read-only.
        /// </summary>
        public virtual UserAccessPermissions GetHumanResourcePermissions(int? workerId = null) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }
        /// <summary>
        /// True for every user by default.
        /// </summary>
        public virtual bool CanViewHumanResourcesAdvanced() { return true; }
        /// <summary>
        /// Drivers and parcel types fall back to read-only when not elevated.
        /// </summary>
        public virtual UserAccessPermissions GetDriverPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }
        public virtual UserAccessPermissions GetParcelTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }

        public virtual UserAccessPermissions GetImagePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }

        /// <summary>
        /// All allowed for every user, elevated or not. A derived kind must override this to
        /// restrict orders.
        /// </summary>
        public virtual UserAccessPermissions GetOrderPermissions() { return UserAccessPermissions.GetAllAllowed(); }

        /// <summary>
        /// Parcel items fall back to read-only when not elevated.
        /// </summary>
        public virtual UserAccessPermissions GetParcelItemPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }

        /// <summary>
        /// An elevated instance returns at once. Otherwise item itemId is fetched with an elevated
        /// copy and its parcelAssignmentId decides. The answer is stored under the item id, so two
        /// items of one assignment are each fetched and stored separately.
        /// </summary>
        public virtual UserAccessPermissions GetParcelAssignmentItemPermissions(int itemId)
        {
            if (isElevated) return UserAccessPermissions.GetAllAllowed();
            return _parcelAssignmentItemPermissions.Memoize(itemId, k =>
            {
                var psService = new ParcelAssignmentItemService();
                var result = psService.Get(itemId, ElevatePrivilege());

                // Delegating to the by-assignment check gives an item the same rights as its
                // owning assignment.
                return GetParcelAssignmentItemPermissionsByAssignment(result.parcelAssignmentId);
            });
        }

        /// <summary>
        /// Needs a non-null item. It skips both the fetch and the cache because the assignment id
        /// is already on the item.
        /// </summary>
        public virtual UserAccessPermissions GetParcelAssignmentItemPermissions(ParcelAssignmentItem item)
        {
            return GetParcelAssignmentItemPermissionsByAssignment(item.parcelAssignmentId);
        }

        /// <summary>
        /// Read-only when not elevated; the assignment id is unused in this default.
        /// </summary>
        public virtual UserAccessPermissions GetParcelAssignmentItemPermissionsByAssignment(int parcelAssignmentId)
        {
            return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly();
        }

        public virtual UserAccessPermissions GetDepotPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetCustomerSourcePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetCustomerTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetSalesTaxPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetInetUsersPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// inetUserId is not consulted in this default.
        /// </summary>
        public virtual UserAccessPermissions InetUserIsAllowed(string inetUserId) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }

        public virtual UserAccessPermissions GetOrderTypePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetReadOnly(); }
        /// <summary>
        /// The optional queryGroupId is ignored here.
        /// </summary>
        public virtual UserAccessPermissions GetQueryGroupPermissions(int? queryGroupId = null) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetQueryGroupMovePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetQueryDefinitionPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetQueryMaxRowValuePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetLabelsPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// findTable is ignored; the elevation flag alone decides.
        /// </summary>
        public virtual bool CanRunFindsForTable(LordeVan.MiddleTier.Enums.FindEnums.FIND_OPTIONS findTable) { return isElevated; }
        public virtual UserAccessPermissions GetAdvancedFindPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetCustomProcedurePermissions(int? customProcedureId = null) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetContractStopPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetContractStopRatePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetContractStopRemarksPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetContractStopSchedulePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetCustomReportFormatPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanSetInetUserTempPassword() { return isElevated; }
        public virtual bool CanChangePassword() { return isElevated; }
        /// <summary>
        /// addressId is unused in this default.
        /// </summary>
        public virtual UserAccessPermissions GetAddressBookPermissions(int? addressId) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// The base version ignores the four requested options and sets every out flag to the
        /// elevation state. Elevated gives four trues and all allowed; otherwise it gives four
        /// falses and all forbidden.
        /// </summary>
        public virtual UserAccessPermissions GetBulkReratePermissions(bool rerateBase, bool rerateItems, bool rerateSurcharges, bool rerateLocked, out bool rerateBaseCheck, out bool rerateItemsCheck, out bool rerateSurchargesCheck, out bool rerateLockedCheck)
        {
            // Out parameters must be assigned on every path, which is why each branch sets all
            // four.
            if (isElevated)
            {
                rerateBaseCheck = true;
                rerateItemsCheck = true;
                rerateSurchargesCheck = true;
                rerateLockedCheck = true;
                return UserAccessPermissions.GetAllAllowed();
            }
            else
            {
                rerateBaseCheck = false;
                rerateItemsCheck = false;
                rerateSurchargesCheck = false;
                rerateLockedCheck = false;
                return UserAccessPermissions.GetAllForbidden();
            }
        }
        public virtual bool CanExportFindResults() { return isElevated; }
        public virtual bool CanEmailFindResults() { return isElevated; }
        public virtual bool CanAccessFindSubscriptions() { return isElevated; }
        public virtual UserAccessPermissions GetRecurringOrderPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanEditRecurringOrderRates() { return isElevated; }
        public virtual bool CanEditRecurringOrderItemQty() { return isElevated; }
        public virtual bool CanAccessAdjustStopTimesWizard() { return isElevated; }
        public virtual UserAccessPermissions GetMessageFormatPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// Each route stop edit right below follows the elevation flag.
        /// </summary>
        public virtual bool CanDeletePostedRouteStops() { return isElevated; }
        public virtual bool CanEditInvoicedRouteStops() { return isElevated; }
        public virtual bool CanToggleActivityRouteStops() { return isElevated; }
        public virtual bool CanEditRouteStopUserFields() { return isElevated; }
        public virtual bool CanEditOtherRouteStopFields() { return isElevated; }
        public virtual bool CanEditRouteStopPiecesWeight() { return isElevated; }
        public virtual bool CanEditRouteStopItemQuantities() { return isElevated; }
        public virtual bool CanReadShippingLabels() { return isElevated; }
        public virtual bool CanDeleteImportedOrders() { return isElevated; }
        public virtual UserAccessPermissions GetRouteSortRulePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetVehiclePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetZonePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetNextFlightManifestPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanAccessOnDemandDispatchBoard() { return isElevated; }

        /// <summary>
        /// Holds results of CanAccessApplicationSetting(int), keyed by setting id.
        /// </summary>
        private ConcurrentDictionary<int, bool> _ApplicationSettingPermissions = new ConcurrentDictionary<int, bool>();
        public virtual bool CanAccessApplicationSettings() { return isElevated; }

        /// <summary>
        /// An elevated instance returns true at once. Otherwise the setting is fetched with an
        /// elevated copy, judged by this instance's ApplicationSetting overload, and the bool is
        /// stored under the id.
        /// </summary>
        public virtual bool CanAccessApplicationSetting(int id)
        {
            if (isElevated) return true;
            return _ApplicationSettingPermissions.Memoize(id, k =>
            {
                var appSettingsService = new ApplicationSettingService();
                var result = appSettingsService.Get(id, ElevatePrivilege());

                return CanAccessApplicationSetting(result);
            });
        }

        /// <summary>
        /// The setting's content is not consulted in this default.
        /// </summary>
        public virtual bool CanAccessApplicationSetting(ApplicationSetting appSetting) { return isElevated; }
        public virtual bool CanReadDriversBusinessUnit(int driverId) { return isElevated; }
        public virtual bool CanSearchContractStopsByAddress() { return isElevated; }
        public virtual bool CanEditContractAlertMessages() { return isElevated; }
        public virtual bool CanEditContractStopsList() { return isElevated; }
        public virtual bool CanAccessContractStopAlerts() { return isElevated; }
        public virtual bool CanAccessRouteDispatchBoard() { return isElevated; }
        public virtual UserAccessPermissions GetXdUserPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanAccessOtherXdUsers() { return isElevated; }
        public virtual bool CanAccessXdUser(string xdUserId) { return isElevated; }
        public virtual UserAccessPermissions GetAgentPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanEditOrderCustomerNotes() { return isElevated; }
        public virtual UserAccessPermissions GetOrderParcelPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }

        public virtual bool CanViewAdditionalDataForOrders() { return isElevated; }
        public virtual bool CanViewAdditionalDataForParcels() { return isElevated; }

        public virtual UserAccessPermissions GetOrderRatePermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }

        /// <summary>
        /// Driver pay amount and percentage are visible to every user by default.
        /// </summary>
        public virtual bool CanViewDriverPayAmount() { return true; }
        public virtual bool CanViewDriverPayPercentage() { return true; }
        /// <summary>
        /// Order status and settlement status are ignored here; the elevation flag alone decides.
        /// </summary>
        public virtual bool CanEditOrderStatus(OrderEnums.ORDER_STATUS? status, OrderEnums.SETTLEMENT_STATUS settlementStatus) { return isElevated; }
        public virtual bool CanEditOrderParcelItems() { return isElevated; }
        public virtual bool CanEditDispatchedOrders() { return isElevated; }
        /// <summary>
        /// Invoiced and settled order edits, split by status, comments, driver pay and all other
        /// fields, each follow the elevation flag.
        /// </summary>
        public virtual bool CanEditInvoicedOrders() { return isElevated; }
        public virtual bool CanEditInvoicedOrderStatus() { return isElevated; }
        public virtual bool CanEditInvoicedOrderComments() { return isElevated; }
        public virtual bool CanEditInvoicedOrderDriverPay() { return isElevated; }
        public virtual bool CanEditInvoicedOrderAllOther() { return isElevated; }
        public virtual bool CanEditSettledOrders() { return isElevated; }
        public virtual bool CanEditSettledOrderStatus() { return isElevated; }
        public virtual bool CanEditSettledOrderComments() { return isElevated; }
        public virtual bool CanEditSettledOrderAllOther() { return isElevated; }
        public virtual bool CanEditOrderItemQuantities() { return isElevated; }
        public virtual bool CanEditOrderDistance() { return isElevated; }
        public virtual bool CanCancelOrders() { return isElevated; }
        public virtual bool CanUnlockOrderRates() { return isElevated; }
        public virtual bool CanUnlockOrderDriverPay() { return isElevated; }
        public virtual bool CanOverrideOrderSurcharge() { return isElevated; }
        public virtual bool CanOverrideDriverPay() { return isElevated; }
        public virtual bool CanAccessXStream() { return isElevated; }

        /// <summary>
        /// Not virtual and independent of the user. It reads xRouteEnabled from the license key
        /// permissions fetched with a null argument, so elevation does not change it.
        /// </summary>
        public bool CanAccessXRoute() { return PermissionsBusinessLogic.GetLicenseKeyPermissions(null).xRouteEnabled; }

        public virtual bool CanAccessVisualDispatch() { return isElevated; }
        public virtual bool CanAccessRoutePlanning() { return isElevated; }
        public virtual UserAccessPermissions GetRoutePayPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool CanAccessMailManager() { return isElevated; }
        public virtual UserAccessPermissions GetDatabaseBackupPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetRateChartPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetContractPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetDispatchTicketPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        /// <summary>
        /// The optional dashboardId is ignored in this default.
        /// </summary>
        public virtual UserAccessPermissions GetDashboardPermissions(int? dashboardId = null) { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual bool GuestInetUserIsAllowed() { return isElevated; }
        /// <summary>
        /// driverId is not consulted in the check-in and check-out defaults.
        /// </summary>
        public virtual bool CanCheckInDriver(int driverId) { return isElevated; }
        public virtual bool CanCheckOutDriver(int driverId) { return isElevated; }
        public virtual UserAccessPermissions GetRapidshipCustomizationPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }
        public virtual UserAccessPermissions GetTaskPermissions() { return isElevated ? UserAccessPermissions.GetAllAllowed() : UserAccessPermissions.GetAllForbidden(); }

        /// <summary>
        /// Static logger shared by every instance. GetRouteStopPermissions(int) writes to it before
        /// rethrowing a missing-stop error.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(User));
    }
}
