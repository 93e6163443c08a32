using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    /// <summary>
    /// Child of order, stops on a route
    /// </summary>
    public class RouteStop : RouteStopBase {
        /// <summary>
        /// Marked excluded, so it has no column mapping, unlike the properties that set columnName.
        /// It is a public field rather than a property, and nothing on this class sets it.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isReceiveStop;

        /// <summary>
        /// Starts as an empty instance, so a freshly built stop never has a null parcels. The
        /// public setter can still replace it with null, so code that receives assigned values
        /// should not assume it is non-null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Parcels parcels { get; set; } = new Parcels();
        /// <summary>
        /// List of statuses already chosen
        /// </summary>
        [Metadata(isExcluded = true)]
        public AssignedStatusCodes statusCodes { get; set; } = new AssignedStatusCodes();
        /// <summary>
        /// The stop's customer.
        /// </summary>
        [Metadata(isExcluded = true)]
        public SimplifiedCustomer customer { get; set; } = new SimplifiedCustomer();
        /// <summary>
        /// Excluded from column mapping. Like the other container members, it starts as an empty
        /// instance, and the public setter can replace or null it.
        /// </summary>
        [Metadata(isExcluded = true)]
        public RequiredParcelTypeCounts requiredTypeCounts { get; set; } = new RequiredParcelTypeCounts();
        /// <summary>
        /// Excluded from column mapping. It starts empty rather than null, so callers can add to it
        /// without first creating the container.
        /// </summary>
        [Metadata(isExcluded = true)]
        public SimpleAttachments simpleAttachments { get; set; } = new SimpleAttachments();
        /// <summary>
        /// List of Driver input that the route requires for this stop
        /// </summary>
        [Metadata(isExcluded = true)]
        public RequiredDriverInputContainer requiredDriverInput { get; set; } = new RequiredDriverInputContainer();

        /// <summary>
        /// The list of available status codes for the driver to select.
        /// </summary>
        [Metadata(isExcluded = true)]
        public StatusCodes availableStatusCodes { get; set; } = new StatusCodes();
        /// <summary>
        /// This list contains the status codes that were previously used and thus disallowed
        /// </summary>
        [Metadata(isExcluded = true)]
        public IList<string> disallowedStatusCodeIds { get; set; } = new List<string>();
        #region properties

        /// <summary>
        /// PK ID for row in database.
        /// </summary>
        [Metadata(columnName = "PKID", tableName = "tblOrderRouteStops")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// ID of the route where this stop resides.
        /// </summary>
        [Metadata(columnName = "RouteID", fkTableName = "tblRoutes", fkColumnName = "RouteID")]
        [Required]
        [StringLength(10)]
        public string routeId { get; set; }

        /// <summary>
        /// Reference to the compiled stop in the route
        /// </summary>
        [Metadata(columnName = "ContractStopID")]
        public int? contractStopId { get; set; }

        /// <summary>
        /// ID of the stamp associated with this stop.
        /// </summary>
        [Metadata(columnName = "StampID")]
        [PrecisionAndScale(19, 2)]
        public decimal? stampId { get; set; }

        /// <summary>
        /// Date the stop was added to the route and or the date it was completed. (May be replaced by arrival time/completed time in the future)
        /// </summary>
        [Metadata(columnName = "PostDate")]
        [Required]
        public DateTime postDate { get; set; }

        /// <summary>
        /// The status by which this stop will be billed. Can be unbillable or set for billing.
        /// </summary>
        /// <remarks>Enum BillingStatus</remarks>
        [Metadata(columnName = "BillingStatus")]
        [Required]
        public int billingStatus { get; set; }

        /// <summary>
        /// The status by which this stop will be settled/paid out/paid. Can be unsettleable, settle* (*=modifiers such as charged back)
        /// </summary>
        /// <remarks>Enum SettlementStatus</remarks>
        [Metadata(columnName = "SettlementStatus")]
        [Required]
        public int settlementStatus { get; set; }

        /// <summary>
        /// The rate used for settling this stop. This is not represented in the database as a single value.  This is represented as a rate line item in the database. This value is mapped from the rate list item for the front end
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? rate { get; set; }

        /// <summary>
        /// The settlement value of the stop.
        /// </summary>
        [Metadata(columnName = "Settlement")]
        public decimal? settlement { get; set; }

        /// <summary>
        /// The id of the driver (user) that that will settle this stop.
        /// </summary>
        [Metadata(columnName = "DriverID")]
        public int? driverId { get; set; }

        /// <summary>
        /// The id of the invoice batch this stop's invoice is grouped under. (May be removed and replaced by a table many to many table which also represents a group to which an invoice belongs i.e. batch, truck, approved, on hold, lost, just entered)
        /// </summary>
        [Metadata(columnName = "InvoiceBatch")]
        public int? invoiceBatch { get; set; }

        /// <summary>
        /// The invoice number of the customer ****@deprecated
        /// </summary>
        [Metadata(columnName = "InvoiceNumber")]
        [PrecisionAndScale(19, 2)]
        public decimal? invoiceNumber { get; set; }

        /// <summary>
        /// The stopTypeName not in the backend, but is populated when retrieved from database for client convenience
        /// </summary>
        [Metadata(isExcluded = true)]
        public string stopTypeName { get; set; }

        /// <summary>
        /// The charge for pieces (from rate data)
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? piecesCharge { get; set; }

        /// <summary>
        /// The charge for weight (from rate data)
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? weightCharge { get; set; }

        /// <summary>
        /// ICAL datetime for when the stop was completed
        /// </summary>
        [Metadata(columnName = "CompletedTime")]
        public DateTime? completedTime { get; set; }

        /// <summary>
        /// The Proof of Delivery (POD) array that was uploaded by driver under attachments. Currently unused
        /// </summary>
        [Metadata(columnName = "POD")]
        [StringLength(50)]
        public string pod { get; set; }

        /// <summary>
        /// Podcomments null with empty string.  Comment from driver regarding the POD. Not used yet. Potential for removal.
        /// </summary>
        [Metadata(columnName = "PodComments")]
        [StringLength(150)]
        public string podComments { get; set; }

        /// <summary>
        /// Special quantity that may be optionally used by some customer implementations depending on what kind of business the user is in
        /// </summary>
        [Metadata(columnName = "MiscQty1")]
        public decimal? miscQty1 { get; set; }

        /// <summary>
        /// Special quantity that may be optionally used by some customer implementations depending on what kind of business the user is in. Allows for distinct item qty charges
        /// </summary>
        [Metadata(columnName = "MiscQty2")]
        public decimal? miscQty2 { get; set; }

        /// <summary>
        /// Special trip item code that may be optionally used by some customer implementations depending on what kind of business the user is in e.g. medical
        /// </summary>
        [Metadata(columnName = "MiscItem1")]
        public int? miscItem1 { get; set; }

        /// <summary>
        /// Special trip item code that may be optionally used by some customer implementations depending on what kind of business the user is in e.g. medical
        /// </summary>
        [Metadata(columnName = "MiscItem2")]
        public int? miscItem2 { get; set; }

        /// <summary>
        /// Special trip item charge that may be optionally used by some customer implementations depending on what kind of business the user is in e.g. medical
        /// </summary>
        [Metadata(columnName = "MiscCharge1")]
        public decimal? miscCharge1 { get; set; }

        /// <summary>
        /// Special trip item charge that may be optionally used by some customer implementations depending on what kind of business the user is in e.g. medical
        /// </summary>
        [Metadata(columnName = "MiscCharge2")]
        public decimal? miscCharge2 { get; set; }

        /// <summary>
        /// The contract id associated with this stop (relic of the legacy system). The property will be reviewed under the new backend architecture.
        /// </summary>
        [Metadata(columnName = "ContractID")]
        public int? contractId { get; set; }

        /// <summary>
        /// Customer notes on the route for this stop
        /// </summary>
        [Metadata(columnName = "StopNotes")]
        [Required]
        [StringLength(2000)]
        public string stopNotes { get; set; }

        /// <summary>
        /// (0-Normal delivery Y/N,1-Normal Pickup Y/N,2-Receipt Only)
        /// </summary>
        [Metadata(columnName = "StopClass", enumType = typeof(RouteStopEnums.STOP_CLASS))]
        public RouteStopEnums.STOP_CLASS? stopClass { get; set; }

        /// <summary>
        /// (0-use none, 1-route has detail and drivers can add all, 2-route has detail and custom fields, 3-route has detail and custom fields and drivers can add all)
        /// </summary>
        [Metadata(columnName = "OverRideDetail")]
        public byte? overrideDetail { get; set; }

        /// <summary>
        /// The re-entry notes for this stop. Up to 200 characters in the historical VB implementation, new limit not yet determined as of 7/11/2017
        /// </summary>
        [Metadata(columnName = "CurrentLongRemarks")]
        [StringLength(200)]
        public string currentLongRemarks { get; set; }

        /// <summary>
        /// The shortened re-entry notes for this stop. Up to 200 characters in the historical VB implementation, new limit not yet determined as of 7/11/2017
        /// </summary>
        [Metadata(columnName = "CurrentShortRemarks")]
        [StringLength(200)]
        public string currentShortRemarks { get; set; }

        /// <summary>
        /// The id of the item code that will be charged for the route surcharge price for this stop
        /// </summary>
        [Metadata(columnName = "RouteSurchargeItem")]
        public int? routeSurchargeItem { get; set; }

        /// <summary>
        /// The item code (mapped somewhere in TMS) that will be used to charge the route surcharge
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? routeSurchargePrice { get; set; }

        /// <summary>
        /// Allow user to set the preferred time on the stop in question
        /// </summary>
        [Metadata(columnName = "StopTimePreferredOverride")]
        public DateTime? stoptimePreferredOverride { get; set; }

        /// <summary>
        /// When restoring a stop or a group of stops, the type of completion type of the stop. If a driver manually completes a stop or a stop is parcel scanned. Pulled and set from the enum.
        /// </summary>
        [Metadata(columnName = "CompletionType", enumType = typeof(WorkOrderEnums.COMPLETION_TYPE))]
        public WorkOrderEnums.COMPLETION_TYPE? completionType { get; set; }

        /// <summary>
        /// Nullable mapping of the ImportPKID column. Unlike routeId and overrideGlAccountId, its
        /// metadata declares no foreign key table or column, so no relationship is described here.
        /// </summary>
        [Metadata(columnName = "ImportPKID")]
        public int? importPkid { get; set; }

        /// <summary>
        /// Minimum stop time for this stop (not an actual database field. This is mapped from the min timestamp)
        /// </summary>
        [Metadata(isExcluded = true)]
        public DateTime? stopTimeMin { get; set; }

        /// <summary>
        /// Maximum stop time for this stop (not an actual database field. This is mapped from the max timestamp)
        /// </summary>
        [Metadata(isExcluded = true)]
        public DateTime? stopTimeMax { get; set; }

        /// <summary>
        /// The time the driver arrived at the stop
        /// </summary>
        [Metadata(columnName = "ArrivalTime")]
        public DateTime? arrivalTime { get; set; }

        /// <summary>
        /// The ID of the GL account that this stop may optionally use instead of the GL account referenced in the RTE_Chart (for future use).
        /// </summary>
        [Metadata(columnName = "OverrideGLAccountID", fkTableName = "tblGLAccounts", fkColumnName = "GLAccount_ID")]
        public int? overrideGlAccountId { get; set; }

        /// <summary>
        /// The original post date of the stop. If the stop is moved, the clone will have the original post date. The current post date will be set to the new post date.
        /// </summary>
        [Metadata(columnName = "OriginalPostDate")]
        public DateTime? originalPostDate { get; set; }

        /// <summary>
        /// The booked amount of this stop, pulled first from the linked invoice and secondly from the linked rate
        /// </summary>
        [Metadata(isExcluded = true)]
        public decimal? bookedAmount { get; set; }

        /// <summary>
        /// The lookup override that was used to look up the rate using baretails (previously known as lookup data).  This is referenced and set in the backend when the stop is settled/
        /// </summary>
        [Metadata(columnName = "RateChartOverrideLookup")]
        [StringLength(200)]
        public string ratechartOverrideLookup { get; set; }

        /// <summary>
        /// A bill of lading (BOL) number if one is present for this stop. The BOL is usually printed manually and given/mailed/faxed to the customer/consignee of a parcel stop.
        /// </summary>
        [Metadata(columnName = "BOL")]
        [StringLength(50)]
        public string bol { get; set; }

        /// <summary>
        /// An advanced fall back lookup that is a secondary identifier for rate chart lookup.  This field value is converted into a string that represents the item code mapped to miscQty1 and miscCharge1 when calculating charges for current stop.  (e.g. Let's say a customer has a unique mapping of STP to a custom stop code in the rate chart for pieces based pricing. This value would be "BOXr20.0" implying the stop uses boxes, 20 boxes, each box costing 20.0)
        /// </summary>
        [Metadata(columnName = "AdvancedFallbackLookup1")]
        [StringLength(50)]
        public string advancedFallbackLookup1 { get; set; }

        /// <summary>
        /// ***Not in use/reserved currently.  Allows for an additional secondary identifier for rate chart lookup.  This field value is converted into a string that represents the item code mapped to miscQty2 and miscCharge2 when calculating charges for current stop.  (e.g. Let's say a customer has a unique mapping of STP to a custom stop code in the rate chart for pieces based pricing. This value would be "BOXr20.0" implying the stop uses boxes, 20 boxes, each box costing 20.0)
        /// </summary>
        [Metadata(columnName = "AdvancedFallbackLookup2")]
        [StringLength(50)]
        public string advancedFallbackLookup2 { get; set; }

        /// <summary>
        /// This field references the remote outsourcer PKID.  If a driver scans a package into their manifest that is assigned to an outsourcer, then this stop will be uploaded back onto the outsourcer route.  This is the outsourcer route's reference to its associated outsourcer.
        /// </summary>
        [Metadata(columnName = "RemoteOPKID")]
        public int? remoteOpkid { get; set; }

        /// <summary>
        /// Indicates that this stop MUST be scanned immediately if it is a parcel related stop
        /// </summary>
        [Metadata(columnName = "ImmediateScanEvent")]
        public bool? immediateScanEvent { get; set; }

        /// <summary>
        /// An advanced fall back lookup that is a secondary identifier for rate chart lookup using the rate chart name.  This field value is converted into a string that represents the item code mapped to miscQty1 and miscCharge1 and rate chart name field (and possibly other fields not listed hre) when calculating charges for current stop. .  (e.g. Let's say a customer has a unique mapping of STP to a custom stop code in the rate chart for pieces based pricing. This value would be "BOXr20.0" implying the stop uses boxes, 20 boxes, each box costing 20.0 and there is a rate chart called 'Rate Chart 2' in the availability list. The value of this string implies a lookup config of  Stop type matching STP + the value 'BOX' for miscItem1 + 'r20.0' meaning miscQty1='20' and the value 'Rate Chart 2' (if there is a rate chart with the name 'Rate Chart 2' in the list of available/applicable rate charts applied to this stop).
        /// </summary>
        [Metadata(columnName = "RateChartSecondaryLookup")]
        [StringLength(200)]
        public string rateChartSecondaryLookup { get; set; }

        /// <summary>
        /// The base 64 encoded signature of the driver that is submitted to the server.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string base64EncodedSignature { get; set; }

        /// <summary>
        /// This array of stops ids is used to complete any children that are chained to this stop
        /// </summary>
        [Metadata(isExcluded = true)]
        public string[] chainToStops { get; set; }

        /// <summary>
        /// The status such as 'on route', 'driver', 'over', 'damage' etc of this route stop for this point in time.  This value is derived instead of populated by user action in the backend.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string routeStopStatus { get; set; }

        /// <summary>
        /// The timestamp by which driver confirms the shortage character that appears on the driver portal
        /// </summary>
        [Metadata(columnName = "ParcelShortageAcknowledged")]
        public DateTime? parcelShortageAcknowledged { get; set; }

        /// <summary>
        /// Excluded from column mapping, so it is neither loaded from nor written to a column
        /// through this metadata. It stays null unless code outside this mapping assigns it.
        /// </summary>
        [Metadata(isExcluded = true)]
        public DateTime? lastUpdated { get; set; }

        /// <summary>
        /// Completion depends only on completedTime being non-null. Billing and settlement status
        /// play no part, and clearing completedTime makes the stop incomplete again. Because this
        /// has no setter and is excluded from mapping, it is never stored.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isComplete => completedTime != null;

        /// <summary>
        /// Only an explicit false counts as canceled. If isActive is a nullable bool, a null value
        /// compares unequal to false, so the stop is not reported as canceled.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isCanceled => isActive == false;

        /// <summary>
        /// True when either condition holds. A stop with completedTime set and isActive still true
        /// returns true. So does a stop with isActive false and no completedTime, and one that is
        /// both canceled and completed.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isCanceledOrComplete => isCanceled || isComplete;

        #endregion properties

        /// <inheritdoc />
        /// <summary>
        /// Stop pieces requested by customer.
        /// </summary>
        [Required]
        public int? pieces { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Stop weight requested by customer.
        /// </summary>
        [Required]
        public int? weight { get; set; }
    }
}
