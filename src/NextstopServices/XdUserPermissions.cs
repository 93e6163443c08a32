using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// The permissions of a dispatcher (XD) user, as stored in the user's permission XML: every public const string is one permission.
    /// The names are those the XdUser model and the services read; a parent is the permission the code checks first.
    /// </summary>
    public static class XdUserPermissions
    {
        /// <summary>
        /// Every value is a const, so it is copied into each assembly that uses it at compile time,
        /// and changing one means rebuilding those callers. Literal values repeat the constant name
        /// in PascalCase. The rest come from PermissionStrings, so both classes carry the same
        /// string. Declaration order is alphabetical by name and has no effect on any value.
        /// </summary>
        public const string ADDRESSES = "Addresses";

        public const string ADDRESSES_VALIDATE_OVERRIDE = "AddressesValidateOverride";

        public const string ADD_CONTRACTS = "AddContracts";

        public const string ADD_CONTRACT_STOPS = "AddContractStops";

        public const string ADD_ROUTE_STOPS = "AddRouteStops";

        public const string ADJUST_ROUTE_SURCHARGES = "AdjustRouteSurcharges";

        public const string ADJUST_STOP_TIMES_WIZARD = "AdjustStopTimesWizard";

        public const string AGENTS = "Agents";

        /// <summary>
        /// Attribute arguments must be compile-time constants, which is why every parent is itself
        /// a const of this class. A parent can be declared further down, as BUSINESSUNITS is.
        /// </summary>
        [Permission(parent = BUSINESSUNITS)]
        public const string ALLOWEDBUSINESSUNITS = PermissionStrings.ALLOWEDBUSINESSUNITS;

        [Permission(parent = CUSTOMPROCEDURES)]
        public const string ALLOWEDCUSTOMPROCEDURES = PermissionStrings.ALLOWEDCUSTOMPROCEDURES;

        /// <summary>
        /// The declared parent is DISPATCH, not FLEETS. EDIT_FLEETS is the one under FLEETS.
        /// </summary>
        [Permission(parent = DISPATCH)]
        public const string ALLOWEDFLEETS = PermissionStrings.ALLOWEDFLEETS;

        /// <summary>
        /// Query groups sit directly under FIND, beside FIND_ALLOWED_FINDS rather than under it.
        /// </summary>
        [Permission(parent = FIND)]
        public const string ALLOWEDQUERYGROUPS = PermissionStrings.ALLOWEDQUERYGROUPS;

        public const string ALLOW_SURCHARGE_OVERRIDE = "AllowSurchargeOverride";

        public const string BILLING_CYCLES = "BillingCycles";

        public const string BULK_RERATE_BASE = "BulkRerateBase";

        public const string BULK_RERATE_ITEMS = "BulkRerateItems";

        public const string BULK_RERATE_LOCKED = "BulkRerateLocked";

        public const string BULK_RERATE_SURCHARGES = "BulkRerateSurcharges";

        /// <summary>
        /// Parent of both ALLOWEDBUSINESSUNITS and EDIT_BUSINESS_UNITS. Its value is defined in
        /// PermissionStrings.
        /// </summary>
        public const string BUSINESSUNITS = PermissionStrings.BUSINESSUNITS;

        public const string CANCEL_ORDERS = "CancelOrders";

        public const string CC_TYPES = "CCTypes";

        public const string CONTRACTS = "Contracts";

        public const string CONTRACTS_DELETE = "ContractsDelete";

        public const string CONTRACT_STOPS = "ContractStops";

        public const string CONTRACT_STOPS_DELETE = "ContractStopsDelete";

        public const string CUSTOMERS = "Customers";

        public const string CUSTOMER_SOURCES = "CustomerSources";

        public const string CUSTOMER_TYPES = "CustomerTypes";

        public const string CUSTOMPROCEDURES = PermissionStrings.CUSTOMPROCEDURES;

        /// <summary>
        /// Takes its value from PermissionStrings, while CUSTOM_REPORT_FORMATS is a literal and is
        /// the one that parents EDIT_CUSTOM_REPORT_FORMATS.
        /// </summary>
        public const string CUSTOM_REPORTS = PermissionStrings.CUSTOM_REPORTS;

        public const string CUSTOM_REPORT_FORMATS = "CustomReportFormats";

        public const string DATABASE_BACKUP_SETTINGS = PermissionStrings.DATABASE_BACKUP_SETTINGS;

        /// <summary>
        /// This entry and its parent both take their values from PermissionStrings, so the pair
        /// must change there.
        /// </summary>
        [Permission(parent = DATABASE_BACKUP_SETTINGS)]
        public const string DATABASE_BACKUP_SETTINGS_EDIT = PermissionStrings.DATABASE_BACKUP_SETTINGS_EDIT;

        public const string DEDUCTION_ITEMS = "DeductionItems";

        public const string DELETE_CUSTOMERS = "DeleteCustomers";

        public const string DELETE_ROUTE_STOPS = "DeleteRouteStops";

        public const string DELETE_TASK = "DeleteTask";

        public const string DEPOTS = "Depots";

        public const string DISPATCH = PermissionStrings.DISPATCH;

        public const string DISPATCH_ROUTES = "DispatchRoutes";

        public const string DISPATCH_TICKETS = "DispatchTickets";

        public const string DRIVERS = "Drivers";

        [Permission(parent = ADDRESSES)]
        public const string EDIT_ADDRESSES = "EditAddresses";

        [Permission(parent = AGENTS)]
        public const string EDIT_AGENTS = "EditAgents";

        /// <summary>
        /// Base-rate editing is declared under VIEW_ORDER_CHARGES, not under RATES or EDIT_RATES.
        /// </summary>
        [Permission(parent = VIEW_ORDER_CHARGES)]
        public const string EDIT_BASE_RATES = "EditBaseRates";

        [Permission(parent = BILLING_CYCLES)]
        public const string EDIT_BILLING_CYCLES = "EditBillingCycles";

        [Permission(parent = BUSINESSUNITS)]
        public const string EDIT_BUSINESS_UNITS = "EditBusinessUnits";

        [Permission(parent = CC_TYPES)]
        public const string EDIT_CC_TYPES = "EditCCTypes";

        /// <summary>
        /// No Permission attribute means no parent is declared, even though CONTRACTS exists. The
        /// same holds for EDIT_CUSTOMERS, EDIT_VEHICLES, EDIT_ZONES and every other entry without
        /// the attribute.
        /// </summary>
        public const string EDIT_CONTRACTS = "EditContracts";

        public const string EDIT_CONTRACT_STOPS = "EditContractStops";

        /// <summary>
        /// Each rate edit pairs with its view permission: this one with VIEW_CONTRACT_STOP_RATES,
        /// and EDIT_ROUTE_PAY_RATES with VIEW_ROUTE_PAY_RATES.
        /// </summary>
        [Permission(parent = VIEW_CONTRACT_STOP_RATES)]
        public const string EDIT_CONTRACT_STOP_RATES = "EditContractStopRates";

        public const string EDIT_CONTRACT_STOP_REMARKS = "EditContractStopRemarks";

        public const string EDIT_CONTRACT_STOP_SCHEDULE = "EditContractStopSchedule";

        public const string EDIT_CUSTOMERS = "EditCustomers";

        public const string EDIT_CUSTOMER_NOTES = "EditCustomerNotes";

        [Permission(parent = CUSTOMER_SOURCES)]
        public const string EDIT_CUSTOMER_SOURCES = "EditCustomerSources";

        [Permission(parent = CUSTOMER_TYPES)]
        public const string EDIT_CUSTOMER_TYPES = "EditCustomerTypes";

        public const string EDIT_CUSTOM_PROCEDURES = "EditCustomProcedures";

        [Permission(parent = CUSTOM_REPORT_FORMATS)]
        public const string EDIT_CUSTOM_REPORT_FORMATS = "EditCustomReportFormats";

        [Permission(parent = DEDUCTION_ITEMS)]
        public const string EDIT_DEDUCTION_ITEMS = "EditDeductionItems";

        [Permission(parent = DEPOTS)]
        public const string EDIT_DEPOTS = "EditDepots";

        public const string EDIT_DISPATCHED_ORDERS = "EditDispatchedOrders";

        [Permission(parent = DISPATCH_TICKETS)]
        public const string EDIT_DISPATCH_TICKETS = "EditDispatchTickets";

        [Permission(parent = DRIVERS)]
        public const string EDIT_DRIVERS = "EditDrivers";

        [Permission(parent = EXCEPTION_CODES)]
        public const string EDIT_EXCEPTION_CODES = "EditExceptionCodes";

        [Permission(parent = FLEETS)]
        public const string EDIT_FLEETS = "EditFleets";

        [Permission(parent = GL_ACCOUNTS)]
        public const string EDIT_GL_ACCOUNTS = "EditGLAccounts";

        [Permission(parent = HOLIDAYS)]
        public const string EDIT_HOLIDAYS = "EditHolidays";

        public const string EDIT_HUMAN_RESOURCES = "EditHumanResources";

        public const string EDIT_INET_ADDRESSES = "EditInetAddresses";

        [Permission(parent = INET_USERS)]
        public const string EDIT_INET_USERS = "EditInetUsers";

        public const string EDIT_INVOICED_ATTACHMENTS = "EditInvoicedAttachments";

        public const string EDIT_INVOICED_COMMENTS = "EditInvoicedComments";

        public const string EDIT_INVOICED_DRIVER_PAY = "EditInvoicedDriverPay";

        public const string EDIT_INVOICED_ORDERS = "EditInvoicedOrders";

        public const string EDIT_INVOICED_ORDER_STATUS = "EditInvoicedOrderStatus";

        public const string EDIT_INVOICED_OTHER = "EditInvoicedOther";

        public const string EDIT_ITEM_QUANTITIES = "EditItemQuantities";

        [Permission(parent = LABELS)]
        public const string EDIT_LABELS = "EditLabels";

        [Permission(parent = MESSAGE_FORMATS)]
        public const string EDIT_MESSAGE_FORMATS = "EditMessageFormats";

        [Permission(parent = NOTE_TYPES)]
        public const string EDIT_NOTE_TYPES = "EditNoteTypes";

        /// <summary>
        /// Only EDIT_ORDERS declares ORDERS as parent. The dispatched, invoiced and settled order
        /// edits declare none.
        /// </summary>
        [Permission(parent = ORDERS)]
        public const string EDIT_ORDERS = "EditOrders";

        public const string EDIT_ORDER_DISTANCE = "EditOrderDistance";

        public const string EDIT_ORDER_PARCEL_ITEMS = "EditOrderParcelItems";

        [Permission(parent = ORDER_TYPES)]
        public const string EDIT_ORDER_TYPES = "EditOrderTypes";

        [Permission(parent = PARCEL_ITEMS)]
        public const string EDIT_PARCEL_ITEMS = "EditParcelItems";

        [Permission(parent = PARCEL_TYPES)]
        public const string EDIT_PARCEL_TYPES = "EditParcelTypes";

        [Permission(parent = PERMISSIONS)]
        public const string EDIT_PERMISSIONS = "EditPermissions";

        public const string EDIT_RAPIDSHIP_CUSTOMIZATION = "EditRapidshipCustomization";

        public const string EDIT_RATES = "EditRates";

        public const string EDIT_RECURRING_ITEM_QTY = "EditRecurringItemQty";

        [Permission(parent = RECURRING_ORDERS)]
        public const string EDIT_RECURRING_ORDERS = "EditRecurringOrders";

        public const string EDIT_RECURRING_RATES = "EditRecurringRates";

        public const string EDIT_REMAINING_SETTINGS_ROUTE_STOPS = "EditRemainingSettingsRouteStops";

        [Permission(parent = VIEW_ROUTE_PAY_RATES)]
        public const string EDIT_ROUTE_PAY_RATES = "EditRoutePayRates";

        public const string EDIT_ROUTE_STOP_ITEM_QUANTITIES = "EditRouteStopItemQuantities";

        public const string EDIT_ROUTE_STOP_PARCEL_ITEMS = "EditRouteStopParcelItems";

        public const string EDIT_ROUTE_STOP_USER_FIELDS = "EditRouteStopUserFields";

        [Permission(parent = SALES_TAX)]
        public const string EDIT_SALES_TAX = "EditSalesTax";

        public const string EDIT_SETTLED_ATTACHMENTS = "EditSettledAttachments";

        public const string EDIT_SETTLED_COMMENTS = "EditSettledComments";

        public const string EDIT_SETTLED_ORDERS = "EditSettledOrders";

        public const string EDIT_SETTLED_ORDER_STATUS = "EditSettledOrderStatus";

        public const string EDIT_SETTLED_OTHER = "EditSettledOther";

        public const string EDIT_TASK = "EditTask";

        [Permission(parent = USER_FIELDS)]
        public const string EDIT_USER_FIELDS = "EditUserFields";

        public const string EDIT_VEHICLES = "EditVehicles";

        public const string EDIT_ZONES = "EditZones";

        public const string EMAIL_FIND_RESULTS = "EmailFindResults";

        public const string EXCEPTION_CODES = "ExceptionCodes";

        public const string FIND = PermissionStrings.FIND;

        /// <summary>
        /// Second level of a chain: FIND_ADDRESS and the other lookup types hang off
        /// FIND_ALLOWED_FINDS, which in turn has FIND as parent.
        /// </summary>
        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_ADDRESS = "FindAddress";

        public const string FIND_ADVANCED = "FindAdvanced";

        public const string FIND_ADVANCED_EDIT = "FindAdvancedEdit";

        public const string FIND_ADVANCED_EXPORT = "FindAdvancedExport";

        /// <summary>
        /// The advanced, export, max-rows, subscription and query-group management finds declare no
        /// parent, so they sit outside this chain.
        /// </summary>
        [Permission(parent = FIND)]
        public const string FIND_ALLOWED_FINDS = "FindAllowedFinds";

        public const string FIND_ALLOW_SUBSCRIPTIONS = "FindAllowSubscriptions";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_CONTRACT_STOPS = "FindContractStops";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_CUSTOMER = "FindCustomer";

        public const string FIND_DELETE_QUERY_GROUP = "FindDeleteQueryGroup";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_DRIVER = "FindDriver";

        public const string FIND_EDIT_MAX_ROWS = "FindEditMaxRows";

        public const string FIND_MOVE_QUERY_GROUP = "FindMoveQueryGroup";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_ORDERS = "FindOrders";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_RECURRING_ORDERS = "FindRecurringOrders";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_ROUTE_STOP = "FindRouteStop";

        public const string FIND_SAVE_QUERY_DEFS = "FindSaveQueryDefs";

        [Permission(parent = FIND_ALLOWED_FINDS)]
        public const string FIND_TASK = "FindTask";

        public const string FLEETS = "Fleets";

        /// <summary>
        /// FLIGHT_MANIFEST_DELETE and FLIGHT_MANIFEST_EDIT declare no parent, unlike IMAGES_EDIT
        /// and SERVICE_TYPES_EDIT.
        /// </summary>
        public const string FLIGHT_MANIFEST = "FlightManifest";

        public const string FLIGHT_MANIFEST_DELETE = "FlightManifestDelete";

        public const string FLIGHT_MANIFEST_EDIT = "FlightManifestEdit";

        public const string GL_ACCOUNTS = "GLAccounts";

        public const string HOLIDAYS = "Holidays";

        public const string HUMAN_RESOURCES = "HumanResources";

        public const string IMAGES = "Images";

        [Permission(parent = IMAGES)]
        public const string IMAGES_EDIT = "ImagesEdit";

        /// <summary>
        /// Parent only of EDIT_INET_USERS. The INET_USER_* entries below declare no parent.
        /// </summary>
        public const string INET_USERS = "InetUsers";

        public const string INET_USER_CONTRACT_STOP_ALERTS = "InetUserContractStopAlerts";

        public const string INET_USER_EDIT_ALERT_MESSAGE = "InetUserEditAlertMessage";

        public const string INET_USER_EDIT_STOPS = "InetUserEditStops";

        public const string INET_USER_SUPER_USER = "InetUserSuperUser";

        public const string INVOICED_ROUTE_STOP_EDIT = "InvoicedRouteStopEdit";

        public const string LABELS = "Labels";

        public const string MAIL_MANAGER = "MailManager";

        /// <summary>
        /// MAIL_STARTAGENT and MAIL_STARTSTOP take their values from PermissionStrings, unlike
        /// MAIL_MANAGER.
        /// </summary>
        public const string MAIL_STARTAGENT = PermissionStrings.MAIL_STARTAGENT;

        public const string MAIL_STARTSTOP = PermissionStrings.MAIL_STARTSTOP;

        public const string MESSAGE_FORMATS = "MessageFormats";

        public const string NOTE_TYPES = "NoteTypes";

        public const string ORDERS = "Orders";

        /// <summary>
        /// The parent is declared just below, so the edit permission hangs off the view one.
        /// </summary>
        [Permission(parent = ORDER_PARCEL_VIEW)]
        public const string ORDER_PARCEL_EDIT = "OrderParcelEdit";

        public const string ORDER_PARCEL_VIEW = "OrderParcelView";

        public const string ORDER_TYPES = "OrderTypes";

        public const string OSD = PermissionStrings.OSD;

        public const string OVERRIDE_PAY_EDIT = "OverridePayEdit";

        public const string PARCEL_ITEMS = "ParcelItems";

        public const string PARCEL_TYPES = "ParcelTypes";

        public const string PERMISSIONS = "Permissions";

        public const string POSTED_ROUTE_STOP_DELETE = "PostedRouteStopDelete";

        public const string RAPIDSHIP_CUSTOMIZATION = "RapidshipCustomization";

        public const string RATES = "Rates";

        public const string RECURRING_ORDERS = "RecurringOrders";

        public const string RESTRICT_EDIT_ROUTE_STOPS = "RestrictEditRouteStops";

        public const string RESTRICT_VIEW_ROUTE_STOPS = "RestrictViewRouteStops";

        public const string ROUTE_PLANNING = "RoutePlanning";

        public const string ROUTE_SORT_RULES = "RouteSortRules";

        /// <summary>
        /// Declares no parent, unlike SERVICE_TYPES_EDIT.
        /// </summary>
        public const string ROUTE_SORT_RULES_EDIT = "RouteSortRulesEdit";

        public const string ROUTE_STOPS = "RouteStops";

        public const string SALES_TAX = "SalesTax";

        public const string SERVICE_TYPES = "ServiceTypes";

        [Permission(parent = SERVICE_TYPES)]
        public const string SERVICE_TYPES_EDIT = "ServiceTypesEdit";

        public const string SETCXTREPORTSPASSWORD = PermissionStrings.SETCXTREPORTSPASSWORD;

        public const string TASKS = "Tasks";

        public const string TOGGLE_ACTIVITY_ROUTE_STOPS = "ToggleActivityRouteStops";

        public const string TROUBLESHOOTING = PermissionStrings.TROUBLESHOOTING;

        public const string UNLOCK_DRIVER_PAY = "UnlockDriverPay";

        public const string UNLOCK_RATES = "UnlockRates";

        public const string USER_FIELDS = "UserFields";

        public const string VEHICLES = "Vehicles";

        public const string VIEW_CONTRACT_STOP_RATES = "ViewContractStopRates";

        public const string VIEW_DRIVER_PAY_AMOUNTS = "ViewDriverPayAmounts";

        public const string VIEW_DRIVER_PAY_PERCENTS = "ViewDriverPayPercents";

        public const string VIEW_HR_ADVANCED = "ViewHRAdvanced";

        public const string VIEW_HR_CONTRACTORS = "ViewHRContractors";

        public const string VIEW_HR_EMPLOYEES = "ViewHREmployees";

        public const string VIEW_ORDER_CHARGES = "ViewOrderCharges";

        public const string VIEW_OTHERS_PERMISSIONS = "ViewOthersPermissions";

        public const string VIEW_ROUTE_PAY_RATES = "ViewRoutePayRates";

        public const string VIEW_XS_DATA = "ViewXSData";

        public const string VIEW_XS_ORDER_PARCEL_DATA = "ViewXSOrderParcelData";

        public const string VISUAL_DISPATCH = "VisualDispatch";

        public const string X_IMPORT = "XImport";

        public const string ZONES = "Zones";
    }
}
