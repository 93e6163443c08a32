namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Column names of the internet user stored procedures' results (InetUserService)
    /// </summary>
    internal static class FieldNames
    {
        /// <summary>
        /// Each value is spelled exactly like its constant, so the string must match the result
        /// column name character for character; changing a value changes which column is looked up.
        /// </summary>
        public const string AccessorialCharges = "AccessorialCharges";
        public const string AdditionalNotifEmails = "AdditionalNotifEmails";
        public const string AdditionalPasswordHash = "AdditionalPasswordHash";
        public const string AddressBookGroup = "AddressBookGroup";
        public const string AddressBookLocked = "AddressBookLocked";
        public const string AddressBookOnDemand = "AddressBookOnDemand";
        public const string AllowAddressBookAccess = "AllowAddressBookAccess";
        public const string AllowCartCheckout = "AllowCartCheckout";
        public const string AllowDueTimeFrom = "AllowDueTimeFrom";
        public const string AllowMapValidation = "AllowMapValidation";
        public const string AllowPasswordChange = "AllowPasswordChange";
        public const string AllowRateOverride = "AllowRateOverride";
        public const string AllowRecentOrders = "AllowRecentOrders";
        public const string AllowRecentTemplates = "AllowRecentTemplates";
        public const string AllowRSDAccess = "AllowRSDAccess";
        public const string AllowThirdPartyApis = "AllowThirdPartyApis";
        public const string AllowTrackOrder = "AllowTrackOrder";
        public const string Approved = "Approved";
        public const string ArrivedPush = "ArrivedPush";
        public const string BillingGroupLocked = "BillingGroupLocked";
        public const string CancelOrderEnabled = "CancelOrderEnabled";
        public const string CancelOrderOption = "CancelOrderOption";
        public const string ConfirmedPush = "ConfirmedPush";
        public const string ContractAlertEnforcement = "ContractAlertEnforcement";
        public const string ContractAlertMessage = "ContractAlertMessage";
        public const string ContractStopId = "ContractStopId";
        /// <summary>
        /// This differs from ContractStopId only in the case of the final letter. The two are
        /// separate constants, so use the one whose spelling matches the column in the result being
        /// read.
        /// </summary>
        public const string ContractStopID = "ContractStopID";
        public const string CreatedBy = "CreatedBy";
        public const string CreatedWhen = "CreatedWhen";
        public const string CustID = "CustID";
        public const string CustomProcedureEnabled = "CustomProcedureEnabled";
        public const string DefaultAddressSearch = "DefaultAddressSearch";
        public const string DefaultBillingGroup = "DefaultBillingGroup";
        public const string DefaultOrderType = "DefaultOrderType";
        public const string DefaultPointIDDest = "DefaultPointIDDest";
        public const string DefaultPointIDOrigin = "DefaultPointIDOrigin";
        public const string DefaultReportType = "DefaultReportType";
        public const string DefaultServiceType = "DefaultServiceType";
        public const string DeliveredPush = "DeliveredPush";
        public const string DriverID = "DriverID";
        public const string DriverLocationDisplayAccessibility = "DriverLocationDisplayAccessibility";
        public const string EditOrderValue = "EditOrderValue";
        public const string Email = "Email";
        public const string ETAPush = "ETAPush";
        public const string FilterInetUserDrivers = "FilterInetUserDrivers";
        public const string FollowCustomerOrderType = "FollowCustomerOrderType";
        public const string FriendlyName = "FriendlyName";
        /// <summary>
        /// The Global* entries are separate columns from their unprefixed counterparts
        /// (CancelOrderOption, EditOrderValue, ViewInvoices). Each one is read under its own name.
        /// </summary>
        public const string GlobalCancelOrderOption = "GlobalCancelOrderOption";
        public const string GlobalEditOrderValue = "GlobalEditOrderValue";
        public const string GlobalViewInvoices = "GlobalViewInvoices";
        public const string HashedPassword = "HashedPassword";
        public const string HideDeliverBy = "HideDeliverBy";
        public const string HideInactiveRouteStops = "HideInactiveRouteStops";
        public const string HideRates = "HideRates";
        public const string InetEditOrderEnable = "InetEditOrderEnable";
        public const string IsCreditCardAllowed = "IsCreditCardAllowed";
        public const string IsTemplate = "IsTemplate";
        public const string LastLogin = "LastLogin";
        public const string LockoutTime = "LockoutTime";
        public const string MiscData = "MiscData";
        public const string ModifyRouteStops = "ModifyRouteStops";
        public const string NumLoginAttempts = "NumLoginAttempts";
        public const string Phone = "Phone";
        public const string PickedUpPush = "PickedUpPush";
        public const string PrintShippingLabel = "PrintShippingLabel";
        public const string ProcedureID = "ProcedureID";
        public const string RateAdjustment = "RateAdjustment";
        public const string RateAdjustmentIsPercent = "RateAdjustmentIsPercent";
        public const string RowVersion = "RowVersion";
        public const string ShippingLabelID = "ShippingLabelID";
        public const string UpdatedBy = "UpdatedBy";
        public const string UpdatedWhen = "UpdatedWhen";
        public const string UseConsolidatedAddresses = "UseConsolidatedAddresses";
        public const string UserAddressBookEnabled = "UserAddressBookEnabled";
        public const string UserID = "UserID";
        public const string ViewAccountReports = "ViewAccountReports";
        public const string ViewDetailTracking = "ViewDetailTracking";
        public const string ViewInetUserOrdersOnly = "ViewInetUserOrdersOnly";
        public const string ViewInvoices = "ViewInvoices";
        public const string ViewRouteStops = "ViewRouteStops";
        public const string ViewUserProfile = "ViewUserProfile";
    }
}
