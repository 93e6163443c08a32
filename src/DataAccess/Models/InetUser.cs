using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// A login profile tied to one customer through custId. Properties marked with Metadata
    /// isExcluded are not read from or saved to tblInetUsers with the rest of the row. The global
    /// values among them (globalViewInvoices, globalEditOrderValue, editOrderFunctionalityEnabled,
    /// globalCancelOrderOption, cancelOrderFunctionalityEnabled) have to be filled in separately
    /// before the Get methods give meaningful results. For example, GetViewInvoiceValue is true
    /// only when both viewInvoices and globalViewInvoices are true. A profile loaded without its
    /// global value keeps the default false, so it never shows invoices, whatever its own
    /// viewInvoices says.
    /// </summary>
    public class InetUser : UserBase
    {
        /// <summary>
        /// Leaves every value at its type default. The four associated id lists and
        /// additionalNotificationEmails start empty, and all other reference properties start null.
        /// </summary>
        public InetUser() : base() { }

        #region user IDs
        /// <summary>
        /// An <see cref="InetUser"/>'s id.
        /// </summary>
        [Utilities.Metadata(columnName = "UserID", tableName = "tblInetUsers")]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        #endregion user IDs

        #region excluded properties (not retrieved from or saved to database)
        /// <summary>
        /// Excluded from persistence, so it has to be filled by a separate lookup. It starts as an
        /// empty list rather than null, so callers can add to it or enumerate it without a null
        /// check. Assigning null removes that guarantee.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public List<int> associatedCustomerIds { get; set; } = new List<int>();
        /// <summary>
        /// Same rules as associatedCustomerIds: excluded from persistence and empty rather than
        /// null on a new instance.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public List<int> associatedDriverIds { get; set; } = new List<int>();
        /// <summary>
        /// Same rules as associatedCustomerIds: excluded from persistence and empty rather than
        /// null on a new instance.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public List<int> associatedCustomProceduresIds { get; set; } = new List<int>();
        /// <summary>
        /// Same rules as associatedCustomerIds: excluded from persistence and empty rather than
        /// null on a new instance.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public List<int> associatedContractStopIds { get; set; } = new List<int>();
        /// <summary>
        /// Unlike the lists above, this one is mapped to the AdditionalNotifEmails column even
        /// though it sits inside the excluded region. It carries the EmailOrPhone attribute instead
        /// of the Email attribute used on email, so an entry is not limited to an email address. It
        /// starts empty rather than null.
        /// </summary>
        [Utilities.Metadata(columnName = "AdditionalNotifEmails")]
        [Utilities.Attributes.EmailOrPhone]
        public List<string> additionalNotificationEmails { get; set; } = new List<string>();
        #endregion excluded properties (not retrieved from or saved to database)

        /// <summary>
        /// The hashed password of this profile.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public string hashedPassword { get; set; }
        /// <summary>
        /// Additional password
        /// </summary>
        [StringLength(100)]
        [Utilities.Metadata(isExcluded = true)]
        public string additionalPassword { get; set; }
        /// <summary>
        /// Additional password (hashed)
        /// Meant to be used in certain cases for tenants who open up the survey url and don't want to require a login to get into inet-lite. Can also hide certain fields based on a survey login
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public string hashedAdditionalPassword { get; set; }

        #region properties from old tblInetUsers fields + UserID
        /// <summary>
        /// The CUSTOMER id of this profile
        /// </summary>
        [Utilities.Metadata(columnName = "CustID", fkTableName = "tblCustomer", fkColumnName = "CustID")]
        [Required]
        public int custId { get; set; }

        #region user information
        /// <summary>
        /// The user's email address.
        /// </summary>
        [StringLength(200)]
        [Utilities.Attributes.Email]
        public string email { get; set; }
        /// <summary>
        /// The user's phone number.
        /// </summary>
        [StringLength(50)]
        public string phone { get; set; }
        /// <summary>
        /// The user's real life name.
        /// </summary>
        [StringLength(50)]
        public string friendlyName { get; set; }
        #endregion user information

        #region user restrictions
        /// <summary>
        /// Restricts users from seeing charges being applied to shipments.
        /// </summary>
        public bool hideRates { get; set; }
        /// <summary>
        /// Gives the user to select a service type different than the one set by their parent customer. Setting the initial AdvBook type to 'nothing' will allow the user to select their own service type.
        /// </summary>
        public bool addressBookOnDemand { get; set; }
        /// <summary>
        /// Default/restricted service type for this profile's entries.
        /// </summary>
        public int? defaultServiceType { get; set; }
        /// <summary>
        /// Default/restricted billing group for this profile's entries.
        /// </summary>
        public int? defaultBillingGroup { get; set; }
        /// <summary>
        /// (aka DOT Charges)
        /// Allows the user to override any of the accessorials that have been configured for invoicing.
        /// </summary>
        public bool accessorialCharges { get; set; }
        /// <summary>
        /// Allows the user to override the EarliestPickupTime from their address book entries.
        /// </summary>
        public bool allowDueTimeFrom { get; set; }
        /// <summary>
        /// (aka Enable Front Door) Enabled access to the tracking and tracerouting functionality of Inet-Lite to this profile's users.
        /// </summary>
        public bool allowTrackOrder { get; set; }
        /// <summary>
        /// Allows user to view invoices associated with profile
        /// </summary>
        public bool viewInvoices { get; set; }
        /// <summary>
        /// Value for global viewInvoice setting
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public bool globalViewInvoices { get; set; }
        /// <summary>
        /// Returns calculated viewInvoices value based off of both user level and global level settings
        /// </summary>
        /// <returns></returns>
        public bool GetViewInvoiceValue() => viewInvoices && globalViewInvoices;
        /// <summary>
        /// Locks the user from editing their address book group.
        /// </summary>
        public bool addressBookLocked { get; set; }
        /// <summary>
        /// If true, user can't access OriginID.Example from the Pickup tab
        /// </summary>
        public bool billingGroupLocked { get; set; }
        /// <summary>
        /// Default origin address for address book entries (overridden by the OriginID value returned by an address book entry lookup).
        /// </summary>
        [Utilities.Metadata(columnName = "DefaultPointIDOrigin", fkTableName = "tblInetAddressPoints", fkColumnName = "PointID")]
        public int? defaultOriginAddressId { get; set; }
        /// <summary>
        /// Default destination address for address book entries (overridden by the DestinationID value returned by an address book entry lookup).
        /// </summary>
        [Utilities.Metadata(columnName = "DefaultPointIDDest", fkTableName = "tblInetAddressPoints", fkColumnName = "PointID")]
        public int? defaultDestAddressId { get; set; }

        #region address book

        /// <summary>
        /// Allows the user to use AddressBook with Track My Shipment
        /// </summary>
        public bool userAddressBookEnabled { get; set; }
        /// <summary>
        /// Allows user to use consolidated address book
        /// </summary>
        public bool useConsolidatedAddresses { get; set; }
        /// <summary>
        /// Group for locating address book entries for shipments. If null, the customer's default advanced book group will be used.
        /// </summary>
        [StringLength(50)]
        public string addressBookGroup { get; set; }
        #endregion address book

        /// <summary>
        /// Nullable, so null means no shipping label is set for this profile. It carries no
        /// attributes, unlike the neighbouring mapped ids.
        /// </summary>
        public int? shippingLabelId { get; set; }
        /// <summary>
        /// Allow the user to view detailed stop information through the "Routes" tab of the inet-lite web application.
        /// </summary>
        public bool viewRouteStops { get; set; }
        /// <summary>
        /// Modify route stops for drivers who have the proper Driver Capabilities available. 
        /// </summary>
        public bool modifyRouteStops { get; set; }
        /// <summary>
        /// Allow the user to view performance metrics for their assigned drivers through the "Account" tab of the inet-lite web application.
        /// </summary>
        public bool viewAccountReports { get; set; }
        /// <summary>
        /// Allows the most granular level of stop information available for export or download through the "Route" tab of the inet-lite web application.
        /// </summary>
        public bool viewDetailTracking { get; set; }
        /// <summary>
        /// Allows the user to change his or her password.
        /// </summary>
        public bool allowPasswordChange { get; set; }
        /// <summary>
        /// Allows the user to work off of the tenant's address book.
        /// (Note: This column does not actually control the stops received through the Routes tab on inet-lite. 
        /// The modifyRouteStops (RequiresSigRoutingTrans) does this instead.)
        /// </summary>
        public bool allowAddressBookAccess { get; set; }
        /// <summary>
        /// If set to true, and the addressBookGroup is valid, the inet user will be able to assign address book entries
        /// to the drivers in the address book group.
        /// </summary>
        public bool filterInetUserDrivers { get; set; }
        /// <summary>
        /// Hides inactive stops in the route stops tab
        /// </summary>
        public bool hideInactiveRouteStops { get; set; }
        /// <summary>
        /// Allows the inet user to manually enter rates in the inet user UI.
        /// </summary>
        public bool allowRateOverride { get; set; }
        /// <summary>
        /// Determines if the rate adjustments entered by the inet user is a percentage or a value.
        /// </summary>
        public bool rateAdjustmentIsPercent { get; set; }
        /// <summary>
        /// The amount to adjust the rates by
        /// </summary>
        public decimal rateAdjustment { get; set; }
        /// <summary>
        /// Lets inet user see an extra section on the define stops page to print shipping labels
        /// </summary>
        public bool printShippingLabel { get; set; }

        #region credit card related booleans

        /// <summary>
        /// Indicates whether the credit card number may be entered in plain text or masked text.
        /// </summary>
        [Utilities.Metadata(columnName = "IsCreditCardAllowed", enumType = typeof(InetUserEnums.CREDIT_CARD_USAGE))]
        [Utilities.Attributes.Enum]
        public InetUserEnums.CREDIT_CARD_USAGE creditCardUsage { get; set; }
        #endregion credit card related booleans

        /// <summary>
        /// The profile's default option in the 'Results Display' section of the Check Status screen.
        /// </summary>
        [Utilities.Metadata(columnName = "DefaultReportType", enumType = typeof(ReportEnums.DETAIL_LEVEL))]
        [Utilities.Attributes.Enum]
        public ReportEnums.DETAIL_LEVEL defaultReportType { get; set; }

        /// <summary>
        /// Defaults the address search to Search Address Book or Search RouteStop.
        /// Set by the preferences in the Inet user interface
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        [Utilities.Attributes.Enum]
        public AddressEnums.DEFAULT_ADDRESS_SEARCH defaultAddressSearch { get; set; }

        /// <summary>
        /// Determines the behaviour of the 'Edit Order' button in inet-user. Does not apply to inet-lite orders, see <see cref="CANCEL_ORDER_OPTION">CANCEL_ORDER_OPTION </see> for the equivalent for inet-lite
        /// </summary>
        [Utilities.Metadata(enumType = typeof(InetOrderEnums.EDIT_ORDER_VALUE))]
        [Utilities.Attributes.Enum]
        public InetOrderEnums.EDIT_ORDER_VALUE editOrderValue { get; set; }

        /// <summary>
        /// The global preference found in the tenant preferences under iOnDemand->Edit order activity
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        [Utilities.Attributes.Enum]
        public InetOrderEnums.EDIT_ORDER_VALUE globalEditOrderValue { get; set; }

        /// <summary>
        /// The global setting for whether or not the "Edit Order" button should be shown in inet-user
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public bool editOrderFunctionalityEnabled { get; set; }

        /// <summary>
        /// The user's last login date
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public DateTime? lastLogin { get; set; }

        /// <summary>
        /// Returns calculated editOrderValue based off of both user level and global level settings
        /// </summary>
        /// <returns></returns>
        public InetOrderEnums.EDIT_ORDER_VALUE GetEditOrderValue()
        {
            // The global on/off switch is checked first. That way, turning the feature off forces
            // NEVER even when the user has an explicit option of their own. Only USE_GLOBAL_OPTION
            // defers to the tenant preference; any other user value takes precedence over it.
            // Example: with the feature enabled, a user value of USE_GLOBAL_OPTION and a global
            // value of NEVER, the result is NEVER. If the global value is itself
            // USE_GLOBAL_OPTION, it is returned unchanged, because no further resolution happens.
            // Both global inputs are excluded from persistence. If they are never set, the switch
            // stays false and the result is always NEVER.
            if (!editOrderFunctionalityEnabled)
                return InetOrderEnums.EDIT_ORDER_VALUE.NEVER;
            else if (editOrderValue == InetOrderEnums.EDIT_ORDER_VALUE.USE_GLOBAL_OPTION)
                return globalEditOrderValue;
            else
                return editOrderValue;
        }

        /// <summary>
        /// Determines the behaviour of the 'cancel' button in inet-lite.
        /// </summary>
        [Utilities.Metadata(enumType = typeof(InetOrderEnums.CANCEL_ORDER_OPTION))]
        [Utilities.Attributes.Enum]
        public InetOrderEnums.CANCEL_ORDER_OPTION cancelOrderOption { get; set; }

        /// <summary>
        /// The global preference found in the tenant preferences under iOnDemand->Cancel order activity
        /// </summary>        
        [Utilities.Metadata(isExcluded = true)]
        [Utilities.Attributes.Enum]
        public InetOrderEnums.CANCEL_ORDER_OPTION globalCancelOrderOption { get; set; }

        /// <summary>
        /// The global setting for whether or not the "Cancel Order" button should be shown in inet-user
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public bool cancelOrderFunctionalityEnabled { get; set; }

        /// <summary>
        /// Returns calculated cancelOrderOption based off of both user level and global level settings
        /// </summary>
        /// <returns></returns>
        public InetOrderEnums.CANCEL_ORDER_OPTION GetCancelOrderOption()
        {
            // Same resolution order as GetEditOrderValue. The disabled switch wins, then
            // USE_GLOBAL_OPTION falls through to globalCancelOrderOption, and any other user value
            // is returned as is. A global value of USE_GLOBAL_OPTION comes back unchanged. If
            // cancelOrderFunctionalityEnabled was never loaded, it stays false and the method
            // always returns NEVER.
            if (!cancelOrderFunctionalityEnabled)
                return InetOrderEnums.CANCEL_ORDER_OPTION.NEVER;
            else if (cancelOrderOption == InetOrderEnums.CANCEL_ORDER_OPTION.USE_GLOBAL_OPTION)
                return globalCancelOrderOption;
            else
                return cancelOrderOption;
        }

        /// <summary>
        /// Send tenant customer push notifications (Not implemented/supported)
        /// </summary>
        public bool confirmedPush { get; set; }
        /// <summary>
        /// Send tenant customer push notifications (Not implemented/supported)
        /// </summary>
        public bool arrivedPush { get; set; }
        /// <summary>
        /// Send tenant customer push notifications (Not implemented/supported)
        /// </summary>
        public bool pickedUpPush { get; set; }
        /// <summary>
        /// Send tenant customer push notifications (Not implemented/supported)
        /// </summary>
        public bool deliveredPush { get; set; }
        /// <summary>
        /// Holds the row version bytes that came with the record. It is null on a newly constructed
        /// instance and carries no Metadata attribute, unlike the other mapped columns in this
        /// region.
        /// </summary>
        public byte[] rowVersion { get; set; }
        /// <summary>
        /// Send tenant customer push notifications (Not implemented/supported)
        /// </summary>
        public bool etaPush { get; set; }
        /// <summary>
        /// The legacy password saved with reversible encryption (Do not use for new appliations)
        /// </summary>
        [StringLength(100)]
        [Utilities.Metadata(isExcluded = true)]
        public string password { get; set; }
        #endregion user restrictions
        /// <summary>
        /// A flag indicating if the inet-lite/restful login account has been approved.
        /// </summary>
        [Required]
        public bool approved { get; set; }
        /// <summary>
        /// The date this profile was created.
        /// </summary>
        public DateTime createdWhen { get; set; }
        /// <summary>
        /// Indicates whether this profile can be used by Dispatchers to create templates for tmsClient.
        /// </summary>
        [Required]
        public bool isTemplate { get; set; }
        /// <summary>
        /// Allowed user to use 3rd party APIs and has access to attachments
        /// </summary>
        [Required]
        public bool allowThirdPartyApis { get; set; }
        /// <summary>
        /// Hides deliver by option
        /// </summary>
        [Required]
        [Utilities.Metadata(isExcluded = true)]
        public bool hideDeliverBy { get; set; }
        /// <summary>
        /// If true, users can make calls to map service so delivery locations are searched/geocoded (Client view only)
        /// </summary>
        [Required]
        public bool allowMapValidation { get; set; }
        /// <summary>
        /// Enabled for RapidShip client access 
        /// </summary>
        [Required]
        [Utilities.Metadata(columnName = "AllowRSDAccess")]
        public bool allowRapidshipClientAccess { get; set; }
        /// <summary>
        /// Indicates if the user is allowed to book from the cart in Inet new web.
        /// </summary>
        [Required]
        public bool allowCartCheckout { get; set; }
        /// <summary>
        /// Indicates if the user can view recent orders in the Inet New web.
        /// </summary>
        [Required]
        public bool allowRecentOrders { get; set; }
        /// <summary>
        /// Indicates if the user can view recent templates in the Inet New web.
        /// </summary>
        [Required]
        public bool allowRecentTemplates { get; set; }
        /// <summary>
        /// Profile that created this profile.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        /// <summary>
        /// The date this profile was last updated.
        /// </summary>
        public DateTime? updatedWhen { get; set; }
        /// <summary>
        /// Profile that last updated this profile.
        /// </summary>
        [StringLength(50)]
        public string updatedBy { get; set; }
        /// <summary>
        /// If set, this alert will override the alert found on the contract stop and will be display instead of it to the user. 
        /// </summary>
        [StringLength(500)]
        public string contractAlertMessage { get; set; }
        /// <summary>
        /// Overrides the user's enforcement level of the contract stop
        /// </summary>
        [Utilities.Attributes.Enum]
        [Utilities.Metadata(fkTableName = "tblLkupContractAlertEnforcement", fkColumnName = "EnforcementLevel", enumType = typeof(ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT))]
        public ContractStopEnums.CONTRACT_ALERT_ENFORCEMENT contractAlertEnforcement { get; set; }

		#region Special Actions
		/// <summary>
		/// Specifies if the user is able to view a read only version of their user info
		/// </summary>
		[Required]
		[Utilities.Metadata(columnName = "ViewUserProfile")]
		public bool canViewOwnProfile { get; set; }
		/// <summary>
		/// Specifies whether SPOTs are enabled for this user. Right now it works as an on/off switch for all spot types
		/// </summary>
		[Utilities.Metadata(columnName = "CustomProcedureEnabled")]
		[Required]
		[Description("Whether or not the user can print/email shipping labels")]
		public bool canViewShippingOptions { get; set; }
        #endregion

        /// <summary>
        /// The user's default order type. If set, the order type field will default to the value here instead of getting it from the customer
        /// </summary>
        [Utilities.Metadata(columnName = "DefaultOrderType", fkTableName = "tblOrderTypes", fkColumnName = "OrderTypeID")]
        public int? defaultOrderTypeId { get; set; }

        /// <summary>
        /// If set, defaultOrderTypeId will be ignored and the user's default order type will be obtained from their primary customer record
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        [Description("Whether or not the user's default order type should be obtained from their primary customer record")]
        public bool? followCustomerOrderType { get; set; }

        /// <summary>
        /// Setting for driver location restrictions
        /// </summary>
        [Utilities.Metadata(enumType = typeof(DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY))]
        public DriverLocationTrackingEnums.INET_DRIVER_LOCATION_DISPLAY driverLocationDisplayAccessibility { get; set; }

        /// <summary>
        /// Setting for whether or not to limit the user to the orders they have entered only
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public bool viewInetUserOrdersOnly { get; set; }
        #endregion properties from old tblInetUsers fields + UserID
    }
}
