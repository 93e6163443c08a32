using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// A <see cref="WorkOrder"/> is a construct of sorts combining some elements of tblRoutes, tblRouteStops, and tblStops into a single searchable/displayable item.
    /// </summary>
    public class WorkOrder : SyradexBase
    {
        #region constructors
        /// <summary>
        /// These nested objects and collections are created up front, so callers can read from or
        /// add to them without null checks. The following are not created and stay null until
        /// assigned: customer, requiredParcelTypeCounts, locationBarcodes, chainToStops,
        /// accessorials and requiredDriverInput.
        /// </summary>
        public WorkOrder() : base()
        {
            address = new Address();
            status = new WorkOrderStatus();
            parcels = new Parcels();

            statusCodesAssigned = new AssignedStatusCodes();
            availableStatusCodes = new StatusCodes();

            attachments = new SimpleAttachments();

            availableParcelTypes = new ParcelTypes();
        }
        #endregion constructors

        #region properties
        public Address address { get; set; }

        public string billingGroup { get; set; }
        public DateTime? earliestTime { get; set; }
        /// <summary>
        /// Pay rate for the driver assigned to this WorkOrder/StopId.
        /// </summary>
        public decimal? mobileUserPay { get; set; }
        /// <summary>
        /// Indicates whether this <see cref="WorkOrder"/> is scheduled for a future timeframe.
        /// </summary>
        public bool? nextStop { get; set; }
        /// <summary>
        /// The calculated Inet-Lite 'latest pickup or delivery time' based off of either a datetime value or reftime offset returned by the server.
        /// </summary>
        public DateTime? latestTime { get; set; }
        /// <summary>
        /// Similar to <see cref="WorkOrder"/>.preDate except in terms of 'elapsed time windows' instead of datetimes.
        /// Indicates that the order should be completed when possible, but is not as hard of a requirement as latestTime.
        /// Example: Once per year (Anniversary), Once per month, Once per week (Preferred day of the week and week of the month), Preferred time of day, etc.
        /// </summary>
        public DateTime? preferredTime { get; set; }

        public WorkOrderStatus status { get; set; }
        public Parcels parcels { get; set; }
        /// <summary>
        /// A unique identifier, often times also referred to as a 'cro'.
        /// </summary>
        public string trackingId { get; set; }
        /// <summary>
        /// A decimal, not an int, so stop ids must keep their decimal type when copied between
        /// models.
        /// </summary>
        public decimal stopId { get; set; }

        /// <summary>
        /// Indicates whether or not this order was scheduled or submitted on-demand.
        /// </summary>
        public TopLevelEnums.TYPE_SELECTOR type { get; set; }

        /// <summary>
        /// Indicates whether or not this order is a delivery or pickup. Essentially the requested activity at the destination.
        /// Example: 'P' = Pickup
        /// </summary>
        public string action { get; set; }
        /// <summary>
        /// The route id that this order is assigned to or returned from, if any.
        /// </summary>
        public string routeId { get; set; }

        /// <summary>
        /// A CUSTOMER SPECIFIC free form field, or a "reference" or value that is required by a specific customer or group of customers.
        /// Example: A dropdown/select combo box menu with 'Will-Call' and 'Regular Pickup' as options.
        /// </summary>
        public string ref1 { get; set; }
        /// <summary>
        /// A CUSTOMER SPECIFIC free form field, or a "reference" or value that is required by a specific customer or group of customers.
        /// Example: A text box, that may or may not be available for input at the launch of the order creation page if ref1 is equal to 'Regular Pickup'
        /// </summary>
        public string ref2 { get; set; }
        /// <summary>
        /// Bill Of Lading: A value that is a valid identifier of the shipment in an outside database.
        /// Example: A text box, that may or may not be available for input at the launch of the order creation page if a certain checkbox is checked.
        /// </summary>
        public string bol { get; set; }

        /// <summary>
        /// Integer indicating the amount of shipment pieces.
        /// Example: '2'
        /// </summary>
        public int? pieces { get; set; }
        /// <summary>
        /// Integer indicating the amount of shipment weight.
        /// Example: '300'
        /// </summary>
        public int? weight { get; set; }

        /// <summary>
        /// Nullable, so null means no position has been set.
        /// </summary>
        public int? sequence { get; set; }

        /// <summary>
        /// Short remarks.
        /// </summary>
        public string shortRemarks { get; set; }
        /// <summary>
        /// Lengthy remarks.
        /// </summary>
        public string longRemarks { get; set; }
        /// <summary>
        /// Additional notes that are placed on a stop in a route (optional).
        /// Example: 'Will be returning on route 10-27-16
        /// </summary>
        public string stopNotes { get; set; }
        /// <summary>
        /// Usually an office day, used to indicate which routes this stop should be placed on.
        /// </summary>
        public DateTime? postDate { get; set; }

        public AssignedStatusCodes statusCodesAssigned { get; set; }
        public StatusCodes availableStatusCodes { get; set; }

        public SimpleAttachments attachments { get; set; }
        /// <summary>
        /// The <see cref="SimplifiedCustomer"/> assigned to this WorOrder. This is the tenant to which this <see cref="WorkOrder"/> belongs.
        /// </summary>
        public SimplifiedCustomer customer { get; set; }
        /// <summary>
        /// Free text, null unless set.
        /// </summary>
        public string caller { get; set; }

        public RequiredParcelTypeCounts requiredParcelTypeCounts { get; set; }
        public ParcelTypes availableParcelTypes { get; set; }
        public List<string> locationBarcodes { get; set; }

        /// <summary>
        /// An array rather than a list, so adding a stop means replacing the whole array. It is
        /// null until set.
        /// </summary>
        public string[] chainToStops { get; set; }

        /// <summary>
        /// If the publicly available, server-time preprocessed value, is returned as not null, this value will be set to true.
        /// </summary>
        public bool? immediateScanEvent { get; set; }

        #region New fields added specifically for the new order searching system
        public string orderTypeDescription { get; set; }
        public int? orderTypeId { get; set; }

        /// <summary>
        /// This is explicitly typed as a byte because the first column in the table is and identity column of type tinyint.
        /// </summary>
        public byte? stopType { get; set; }
        public string stopTypeDescription { get; set; }

        public int? serviceType { get; set; }
        public string serviceTypeDescription { get; set; }

        public bool? isLoadStop { get; set; }
        /// <summary>
        /// Null until set. The constructor does not create it, unlike the collections above.
        /// </summary>
        public RequiredDriverInputContainer requiredDriverInput { get; set; }

        /// <summary>
        /// The backing field starts as an empty list, but the setter accepts null. After a null is
        /// assigned, the getter returns null.
        /// </summary>
        private IList<string> _disallowedStatusCodeIds = new List<string>();
        public IList<string> disallowedStatusCodeIds
        {
            get { return _disallowedStatusCodeIds; }
            set { _disallowedStatusCodeIds = value; }
        }

        /// <summary>
        /// Same as disallowedStatusCodeIds: empty on a new instance, but it can become null through
        /// the setter.
        /// </summary>
        private IList<string> _disallowedParcelTypeIds = new List<string>();
        public IList<string> disallowedParcelTypeIds
        {
            get { return _disallowedParcelTypeIds; }
            set { _disallowedParcelTypeIds = value; }
        }

        /// <summary>
        /// Not created by the constructor, so it is null until assigned.
        /// </summary>
        public WorkOrderAccessorials accessorials { get; set; }
        public DateTime? parcelShortageAcknowledged { get; set; }
        public decimal? geofenceRadius { get; set; }
        public WorkOrderEnums.LOCATION_SCANS forceLocationScan { get; set; }
        /// <summary>
        /// A byte, so the grace period can only range from 0 to 255.
        /// </summary>
        public byte geofenceGracePeriod { get; set; }

        /// <summary>
        /// False on a new instance until set.
        /// </summary>
        public bool isActive { get; set; }

        public DateTime? updatedWhen { get; set; }
        /// <summary>
        /// Null on a new instance. updatedWhen and lastUpdated are separate nullable timestamps and
        /// are not kept in step by this class.
        /// </summary>
        public byte[] rowVersion { get; set; }
        public DateTime? lastUpdated { get; set; }

        #endregion New fields added specifically for the new order searching system
        #endregion properties
    }
}
