using System;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Enums.Mappings;
using LordeVan.MiddleTier.Enums.ColumnEnums.Mappings;
using LordeVan.MiddleTier.Enums.ProfileEnums;
using LordeVan.MiddleTier.Enums.Mappings.ProfileEnums;
using LordeVan.MiddleTier.Enums.AddressEnums;
using LordeVan.MiddleTier.Enums.Mappings.AddressEnums;
using LordeVan.MiddleTier.Enums.DistanceEnums;
using LordeVan.MiddleTier.Enums.ShipmentEnums;
using LordeVan.MiddleTier.Enums.InetOrderEnums;
using LordeVan.MiddleTier.Enums.OrderEnums;
using LordeVan.MiddleTier.Enums.CustomerEnums;
using LordeVan.MiddleTier.Enums.DriverLocationTrackingEnums;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class GlobalProfile : SyradexBase
    {
        public GlobalProfile()
        {

        }
        [Metadata(tableName = "tblProfile", columnName = "ID")]
        public int pkid { get; set; }

        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public Guid guid { get; set; }

        public decimal? dbVersion { get; set; }

        public string googleAuth { get; set; }

        public string webSitesBaseUrl { get; set; }

        [Metadata(columnName = "MaximumImageSize")]
        [Range(0,99)]
        public int maximumImageSize { get; set; }
        [Metadata(columnName = "AutoCompressImageEnabled")]
        public bool isAutoCompressImageEnabled { get; set; }
        [Metadata(columnName = "AttachmentSize")]
        public byte companyMaxAttachmentSize { get; set; }

        public string serverPostalCode { get; set; }

        public string scannedDocsUrl { get; set; }

        [Metadata(isExcluded = true)]
        public string custId { get; set; }

        [Metadata(columnName = "syradexCustomerId")]
        public string syradexCustomerName { get; set; }

        public short syradexId { get; set; }

        public SHIPPING_LABEL_TYPE shippingLabelMethod { get; set; }

        public string shippingLabelUrl { get; set; }

        public int? shippingLabelProcedure { get; set; }

        public bool startAtHome { get; set; }

        public string companyLocationId { get; set; }

        public string companyName { get; set; }

        public string companyAddress { get; set; }

        public string companyAddressLine2 { get; set; }

        public string companyPhone { get; set; }

        public string companyFax { get; set; }

        public string companyWebAddress { get; set; }

        public string companyEmail { get; set; }

        public string homeUrl { get; set; }

        public string accessInvoiceFile { get; set; }

        public string accessReportFile { get; set; }

        [Metadata(columnName = "s3_AccessKey")]
        public string s3AccessKey { get; set; }

        [Metadata(columnName = "s3_SecretKey")]
        public string s3SecretKey { get; set; }

        [Metadata(columnName = "s3_BucketName")]
        public string s3BucketName { get; set; }

        [Metadata(columnName = "s3_RegionEndpoint")]
        public string s3RegionEndpoint { get; set; }

        [Metadata(columnName = "DuplicateOrderCheck")]
        public bool enableDuplicateOrderCheck { get; set; }

        public int duplicateOrderCheckThreshold { get; set; }

        public bool allowZeroPiecesOnOrders { get; set; }

        public bool polygonOverride { get; set; }

        public DISTANCE_UNIT distanceRateMethod { get; set; }

        public int? pickupWaitTimeItemId { get; set; }

        public int? pickupWaitThreshold { get; set; }

        public int? deliveryWaitTimeItemId { get; set; }

        public int? deliveryWaitThreshold { get; set; }

        [Metadata(columnName = "internetMapping")]
        public MAPPING_OPTIONS addressMappingLeftClick { get; set; }

        [Metadata(columnName = "internetMapping2")]
        public MAPPING_OPTIONS addressMappingRightClick { get; set; }

        public string defaultCity { get; set; }

        public string defaultState { get; set; }

        [Metadata(columnName = "OrderDisplayWarning")]
        public int openOrderDisplayWarning { get; set; }

        public string userFieldName0 { get; set; }

        public string userFieldName1 { get; set; }

        public string userFieldName2 { get; set; }

        public string userFieldName3 { get; set; }

        public string userFieldName4 { get; set; }

        public string userFieldName5 { get; set; }

        public string userFieldName6 { get; set; }

        public string userFieldName7 { get; set; }

        public string userFieldName8 { get; set; }

        public string userFieldName9 { get; set; }

        public string userFieldName10 { get; set; }

        public string userFieldName11 { get; set; }

        public string userFieldName12 { get; set; }

        [Metadata(columnName = "SurchargeConflict")]
        public SURCHARGE_CONFLICT_RESOLUTION_TYPE surchargeConflictResolution { get; set; }

        public ENFORCEMENT_LEVEL enforceXDispatchCreditLimit { get; set; }

        public ENFORCEMENT_LEVEL enforceXInternetCreditLimit { get; set; }

        [Metadata(columnName = "buRevenueBy")]
        public REVENUE_ALLOCATION allocateBusinessUnitRevenueBy { get; set; }

        public string plugNPayHost { get; set; }

        public string plugNPayUserId { get; set; }

        public string plugNPayPassword { get; set; }

        [Metadata(fkTableName = "tblCreditCardProcessingMethods", fkColumnName = "PKID")]
        public CREDIT_CARD_PROCESSING_METHOD creditCardProcessingMethod { get; set; }

        public string globalAccountGL { get; set; }

        [Metadata(columnName = "VSHost")]
        public string paypalHost { get; set; }

        [Metadata(columnName = "VSPartner")]
        public string paypalMerchantPartner { get; set; }

        [Metadata(columnName = "VSVendor")]
        public string paypalVendorId { get; set; }

        [Metadata(columnName = "VSPassword")]
        public string paypalPassword { get; set; }

        public bool isReceivedAtDockTrackingEnabled { get; set; }

        public ENFORCEMENT_LEVEL driverCapabilitiesRanking { get; set; }

        public ENFORCEMENT_LEVEL driverCapabilitiesLevel { get; set; }

        public ENFORCEMENT_LEVEL driverCapabilitiesOrder { get; set; }

        public ENFORCEMENT_LEVEL checkDispatchDates { get; set; }

        public string dispatchEmail { get; set; }

        public int? dispatchRefreshInterval { get; set; }

        public int dispatchRankRefreshInterval { get; set; }

        public int? dispatchStatus1Adjust { get; set; }

        public int? dispatchStatus2Adjust { get; set; }

        public int? dispatchDirectionAdjust { get; set; }

        public int? dispatchDistanceAdjust { get; set; }

        public string settlementCaption { get; set; }

        public string reportStyleSheet { get; set; }

        [Metadata(columnName = "RapidShipWelcomeMessage")]
        public string rapidShipClientWelcomeMessage { get; set; }

        [Metadata(columnName = "RapidShipLogo", fkTableName = "tblImages", fkColumnName = "ImageID")]
        [Obsolete("Only used by Rapidship Client. Use CustomizationProfileService to retrieve logo for Rapidship instead.")]
        public int? rapidShipClientLogo { get; set; }

        [Metadata(columnName = "RapidShipUpdateUrl")]
        public string rapidShipClientUpdateUrl { get; set; }

        [Metadata(columnName = "RapidShipStandardShippingLabelLogo")]
        public int? rapidShipClientShippingLabelLogo { get; set; }

        [Metadata(columnName = "ICDisableSmartSearch")]
        public bool enableGooglePlacesSearch { get; set; }

        [Metadata(columnName = "InetEditOrderEnable")]
        public bool canEditOrders { get; set; }

        [Metadata(columnName = "InetEditOrderValue")]
        public EDIT_ORDER_VALUE canEditOrdersUntil { get; set; }

        [Metadata(columnName = "CancelOrderEnabled")]
        public bool canCancelOrders { get; set; }

        [Metadata(columnName = "CancelOrderOption")]
        public CANCEL_ORDER_OPTION canCancelOrdersUntil { get; set; }

        public bool displayETA { get; set; }

        [Metadata(columnName = "xInternetCreditLimitMessage")]
        public string reachedCreditLimitMessage { get; set; }

        public bool canCreateCustAccount { get; set; }

        [Metadata(fkTableName = "tblInetUsers", fkColumnName = "UserID", columnName = "xInternetTemplate")]
        public string inetUserTemplate { get; set; }

        [Metadata(columnName = "icRequireParcelType")]
        public bool requireParcelTypeForOrders { get; set; }

        [Metadata(columnName = "icShowDriverId")]
        public bool displayDriverPhoto { get; set; }

        public bool? forceHTTPSRedirect { get; set; }

        public int? autoDispatchDriverId { get; set; }

        public string offHoursEmail { get; set; }

        public int? offHoursEmailMessageFormatId { get; set; }

        public INTERNET_STATUS? maintenanceWindow { get; set; }

        public string maintenanceMessage { get; set; }

        [Metadata(columnName = "FileSize")]
        public byte inetMaxAttachmentSize { get; set; }

        [Metadata(columnName = "InetViewInvoice")]
        public bool displayInvoices { get; set; }

        [Metadata(columnName = "xInternetComment")]
        public string orderOriginRemarks { get; set; }

        [Metadata(columnName = "xInternetDestComment")]
        public string orderDestRemarks { get; set; }

        [Metadata(columnName = "XInternetOriginDescription")]
        public string orderOriginDescription { get; set; }

        [Metadata(columnName = "XInternetDestDescription")]
        public string orderDestDescription { get; set; }

        [Metadata(columnName = "xInternetZipCodeNotFoundErrorEnabled")]
        public bool useCustomZipCodeNotFoundError { get; set; }

        [Metadata(columnName = "xInternetZipCodeNotFoundError")]
        public string customZipCodeNotFoundError { get; set; }

        [Metadata(columnName = "icDateFormat")]
        public string dateFormat { get; set; }

        [Metadata(columnName = "icTimeFormat")]
        public string timeFormat { get; set; }

        [Metadata(columnName = "icAllowUnknownDest")]
        public bool allowUnknownDestForOrders { get; set; }

        public bool validateInetAddresses { get; set; }

        [Metadata(columnName = "icDisplayNullPU")]
        public bool useCustomMessageForNullPickedup { get; set; }

        [Metadata(columnName = "icDisplayNullDel")]
        public bool useCustomMessageForNullDelivered { get; set; }

        [Metadata(columnName = "icNullPU")]
        public string customMessageForNullPickedup { get; set; }

        [Metadata(columnName = "icNullDel")]
        public string customMessageForNullDelivered { get; set; }

        [Metadata(columnName = "icDisplayAddresses")]
        public bool displayAddressesOnOrderTrackingPage { get; set; }

        [Metadata(columnName = "icDisplayCharges")]
        public bool displayChargesOnOrderTrackingPage { get; set; }

        [Metadata(columnName = "icDisplayRelease")]
        public bool displayReleaseInfo { get; set; }

        [Metadata(columnName = "icRelease")]
        public string releaseInfoLabel { get; set; }

        [Metadata(columnName = "icRequirePieces")]
        public bool requirePiecesForOrders { get; set; }

        [Metadata(columnName = "icRequireWeight")]
        public bool requireWeightForOrders { get; set; }

        [Metadata(columnName = "icDefaultPieces")]
        public string defaultPieceCountForOrders { get; set; }

        [Metadata(columnName = "icDefaultWeight")]
        public string defaultWeightAmountForOrders { get; set; }

        public string autoDispatchEmail { get; set; }

        [Metadata(columnName = "ParcelRefrigerationEnabled")]
        public bool isParcelRefrigerationEnabled { get; set; }

        [Metadata(columnName = "InactivityWarning")]
        public bool isInactivityWarningEnabled { get; set; }

        public int inactivityDays { get; set; }

        public bool enableAlternateLookup { get; set; }

        [Metadata(columnName="SalesTaxDate")]
        public SALES_TAX_EVAL_DATE salesTaxEvaluationDate { get; set; }

        [Metadata(columnName = "svgHeight")]
        public int signatureMaxHeight { get; set; }

        [Metadata(columnName = "svgWidth")]
        public int signatureMaxWidth { get; set; }

        [Metadata(columnName = "HRPayChartsOverride")]
        public bool isCustPayChartOverridden { get; set; }

        public CUST_ID_CREATION_METHOD custIdAlgorithm { get; set; }

        [Metadata(columnName = "canadaDefaultAddress")]
        public bool useCanadianAddressesByDefault { get; set; }

        [Metadata(columnName = "CallerIdEnabled")]
        public bool isCallerIdEnabled { get; set; }

        [Metadata(columnName = "SpellCheckEnabled")]
        public bool isSpellCheckEnabled { get; set; }

        [Metadata(columnName = "ServerTimeOnWS")]
        public bool isServerTimeDisplayedOnWorkStations { get; set; }

        [Metadata(fkTableName = "tblImages", fkColumnName = "ImageID")]
        public int? watermarkImageId { get; set; }

        [Metadata(columnName = "WatermarkDissolve")]
        public int watermarkOpacity { get; set; }

        [Metadata(columnName = "ItemCommentClassicMode")]
        public bool isItemCommentClassicModeEnabled { get; set; }

        [Metadata(columnName = "AllowNoDestination")]
        public bool areEmptyDestinationsAllowed { get; set; }

        [Metadata(columnName = "EnableSalesTax")]
        public bool isSalesTaxEnabled { get; set; }

        [Metadata(columnName = "RandomTips")]
        public bool areRandomTipsEnabled { get; set; }

        public int? orderRecordLimit { get; set; }

        [Metadata(columnName = "PayCharts")]
        public bool areDriverPayChartsEnabled { get; set; }

        public int ensendaCourierId { get; set; }

        public string ensendaUrl { get; set; }

        public string ensendaCarrierId { get; set; }

        public string ensendaAgentId { get; set; }

        [Metadata(columnName = "TextMsgEnabled")]
        [Required]
        public bool isTextMessagingEnabled { get; set; }
        [Metadata(columnName = "EnableRouteAutomatedMinMaxAllowed")]
        public bool areRouteAutoCalcMinMaxTimesEnabled { get; set; }

        public int routeAutomatedOffsetMax { get; set; }

        public int routeAutomatedOffsetMin { get; set; }

        [Metadata(columnName = "ManifestStampODBarcode")]
        public bool includeODAndStampBarcodes { get; set; }

        public int? routeSurchargeItem { get; set; }

        public decimal routeSurchargePercent { get; set; }

        public decimal driverRouteSurcharge { get; set; }

        [Metadata(columnName = "AutoAssignRoutes")]
        public bool isRouteAutoAssignmentEnabled { get; set; }

        [Metadata(columnName = "RotatingBagEnabled")]
        public bool isRotatingBagEnabled { get; set; }

        [Metadata(columnName = "MobilePcsWghtOnDemand")]
        public PIECES_WEIGHT_CALC_METHOD pcsWghtCalcMethodForOnDemandScan { get; set; }
        [Metadata(columnName = "MobilePcsWghtRouted")]
        public PIECES_WEIGHT_CALC_METHOD pcsWghtCalcMethodForRoutedScan { get; set; }

        [Metadata(columnName = "PathCompID")]
        public int pathfinderCompanyId { get; set; }

        [Metadata(columnName = "PathUserName")]
        public string pathfinderUserName { get; set; }

        [Metadata(columnName = "PathPassword")]
        public string pathfinderPassword { get; set; }

        [Metadata(columnName = "PathRadius")]
        public int pathfinderRadius { get; set; }

        public string cDyneLicenseKey { get; set; }

        [Metadata(columnName = "precision")]
        public CDYNE_PRECISION? cDynePrecision { get; set; }

        [Metadata(columnName = "validateAddresses")]
        public ALLOWED_VALIDATION_METHODS? addrValidationMethod { get; set; }

        [Metadata(columnName = "validateAddresses2")]
        public ALLOWED_VALIDATION_METHODS? addrValidationMethod2 { get; set; }
        [Metadata(columnName = "DistMethod")]
        public XD_HISTORIC_CALC_METHODS distCalcMethod { get; set; }

        [Metadata(columnName = "DistMethod2")]
        public XD_HISTORIC_CALC_METHODS distCalcMethod2 { get; set; }

        public string customDistanceProc { get; set; }

        public bool useShortestDistance { get; set; }

        public bool useShortestDistance2 { get; set; }

        public string geocodeUrl { get; set; }

        [Metadata(columnName = "AddrLookAhead")]
        public bool? isAddressTypeAheadEnabled { get; set; }
        [Metadata(columnName = "AutoAddressNameCorrect")]
        public bool isAutoAddressNameCorrectEnabled { get; set; }

        [Metadata(columnName = "nonUSAddressEnabled")]
        public bool areNonUSAddressesAllowed { get; set; }

        [Metadata(columnName = "adjustmentValue")]
        public decimal distanceMultiplier { get; set; }

        public byte distanceRoundingBreak { get; set; }
        public COORD_PRIORITY distanceCalcPrioritizationType { get; set; }

        [Metadata(columnName = "EnableRouteOptimization")]
        public bool isRouteOptimizationEnabled { get; set; }

        public string routeOptimizationUrl { get; set; }
        public byte routeOptSequencePriority { get; set; }

        [Metadata(columnName = "RouteOptimizationTimeout")]
        public int maxRouteOptimizationCalcTime { get; set; }

        public int routeOptRouteServiceTime { get; set; }

        public int routeOptRouteGraceTime { get; set; }

        public int routeOptODServiceTimePU { get; set; }

        public int routeOptODGraceTimePU { get; set; }

        public int routeOptODServiceTimeD { get; set; }

        public int routeOptODGraceTimeD { get; set; }

        [Metadata(columnName = "AuditXStreamDefinitionChanges")]
        public bool isXSDefChangeAuditingEnabled { get; set; }

        [Metadata(columnName = "QueueHistoricRetentionDays")]
        public int numDaysToStoreAuditTrails { get; set; }

        [Metadata(columnName = "ViewRecentOrders")]
        public bool canViewRecentOrders { get; set; }

        [Metadata(columnName = "DaylightTimeObserved")]
        public bool? isDaylightTimeObserved { get; set; }

        public string workerCaption { get; set; }

        public byte distanceRoundingBelow { get; set; }

        public byte distanceRoundingAbove { get; set; }

        [Metadata(columnName = "LastDBUpdate")]
        public DateTime lastLicenseKeyVerificationCheck { get; set; }

        public DateTime? lastXStreamCheckinTime { get; set; }

        public string licenseKey { get; set; }


        public byte? lastInvDataType { get; set; }

        public string yahooAppId { get; set; }

        [Metadata(columnName = "LegacyToolbar")]
        public bool isLegacyToolbarEnabled { get; set; }

        [Metadata(columnName = "vmProviderId")]
        public string viaMessengerProviderId { get; set; }

        [Metadata(columnName = "vmCustId")]
        public int viaMessengerCustId { get; set; }

        [Metadata(columnName = "vmCryptKey")]
        public string viaMessengerCryptKey { get; set; }

        [Metadata(columnName = "vmEnabled")]
        public bool viaMessengerEnabled { get; set; }

        /* OBSOLETE COLUMNS */

        [Obsolete("This property is not in use for any of our apps")]
        public string googleAPILicenseKey { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public DateTime? lastDaylightTimeObservedCheck { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public byte? accountingPackage { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public string arAccount { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public string arClass { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public int? userLicenses { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public int? driverLicenses { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool syradexManager { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool syradexAdmin { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public string xTrackingBingUrl { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool enableAdvancedThreading { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public int? ensendaDefaultCustomer { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public string javaScripts { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool? ignoreCapabilities { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool? ignoreExpirationDates { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public bool enableAuditTrail { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public string perfAnalysisUrl { get; set; }

        [Obsolete("This property is not in use for any of our apps")]
        public int manualRevision { get; set; }

        [Metadata(columnName = "ParcelEntryEnabled")]
        public bool isParcelEntryEnabled { get; set; }

        public bool enableRestrictedRouteStopEdit { get; set; }

        public bool enableRestrictedRouteStopView { get; set; }

        public int restrictedRouteStopEditDays { get; set; }

        public int restrictedRouteStopViewDays { get; set; }

        public bool plugNPayUseAuth { get; set; }
        public int inetSessionTimeout { get; set; }
        [Required, StringLength(27)]
        public string vehicleUserDataLabel1 { get; set; }
        [Required, StringLength(27)]
        public string vehicleUserDataLabel2 { get; set; }
        [Required, StringLength(27)]
        public string vehicleUserDataLabel3 { get; set; }
        [Required, StringLength(27)]
        public string vehicleUserDataLabel4 { get; set; }
        public int licenseKeyTimeout { get; set; }
        [Metadata(enumType = typeof(DRIVER_LOCATION_DISPLAY))]
        public DRIVER_LOCATION_DISPLAY driverLocationDisplayAccessibility { get; set; }
        [Required, StringLength(500)]
        public string contractAlertMessage { get; set; }
        [Metadata(columnName = "ContactlessServiceRapidship"), Required]
        public bool contactlessServiceRapidship { get; set; }
        [Description("Whether or not orders are eligible to be auto-optimized (only available when SYRADEX’s in-house optimization functionality is enabled)")]
        public bool isOrderAutoOptimizationEnabled { get; set; }
    }
}
