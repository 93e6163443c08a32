/*
 * An order model that extends OrderBase and bundles its status record, user fields, notes,
 * customer and status-code lists. Each of these is pre-created, so a new order never exposes them
 * as null. Computed flags read the orderStatus timestamps and the base status to place the order
 * in its lifecycle. Metadata attributes name the columns and tables some members map to and mark
 * other members as excluded.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandOrders : List<OnDemandOrder>
    {
        public OnDemandOrders() : base()
        {
        }

        public OnDemandOrders(IEnumerable<OnDemandOrder> orders) : base(orders)
        {
        }
    }

    public class OnDemandOrder : OrderBase
    {
        public OnDemandOrder()
        {
        }

        [Metadata(isExcluded = true)]
        public AdditionalData additionalOrderData { get; set; }

        /// <summary>
        /// Overrides the base id; its Metadata names column OrderID in table tblOrder.
        /// </summary>
        [Metadata(columnName = "OrderID", tableName = "tblOrder")]
        public override decimal? id { get; set; }

        [Metadata(isExcluded = true)]
        public string nextStop { get; set; }

        [Metadata(isExcluded = true)]
        public string orderTypeDescription { get; set; }

        [Metadata(isExcluded = true)]
        public AssignedStatusCodes statusCodes { get; set; } = new AssignedStatusCodes();

        [Metadata(isExcluded = true)]
        public string serviceTypeDescription { get; set; }

        public bool? autoDispatchFlag { get; set; }

        [Metadata(fkColumnName = "OrderID", fkTableName = "tblNFO")]
        public decimal? flightManifestId { get; set; }

        public decimal? caltevexQuotedPrice { get; set; }
        public DateTime? originalPostDate { get; set; }
        public decimal? caltevexSettledPrice { get; set; }

        [Metadata(isExcluded = true)]
        public decimal? mobileUserPay { get; set; }

        [Metadata(columnName = "Route")]
        public int? route { get; set; }

        public string caltevexOriginAddressType { get; set; }
        public string caltevexDestAddressType { get; set; }

        public int? importPkid { get; set; }

        [Metadata(isExcluded = true)]
        public RequiredDriverInputContainer requiredDriverInput { get; set; }

        public DateTime? parcelShortageAcknowledged { get; set; }

        /// <summary>
        /// The status flags below dereference orderStatus, so setting it to null makes them throw
        /// NullReferenceException.
        /// </summary>
        [Metadata(isExcluded = true)]
        public OnDemandOrderStatus orderStatus { get; set; } = new OnDemandOrderStatus();

        [Metadata(isExcluded = true)]
        public OnDemandUserFields userFields { get; set; } = new OnDemandUserFields();

        [Metadata(isExcluded = true)]
        public OnDemandOrderNotes notes { get; set; } = new OnDemandOrderNotes();

        /// <summary>
        /// Looks only at the delivered timestamp. An order with just atDestination set therefore
        /// has isDelivered true but isComplete false, and it still counts as active.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isComplete => orderStatus.delivered != null;

        /// <summary>
        /// Compares the status inherited from OrderBase with CANCELED.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isCanceled => status == OrderEnums.ORDER_STATUS.CANCELED;

        [Metadata(isExcluded = true)]
        public bool isCanceledOrComplete => isCanceled || isComplete;

        [Metadata(isExcluded = true)]
        public bool isActive => !isCanceledOrComplete;

        [Metadata(isExcluded = true)]
        public bool? hasAssociatedRouteStops { get; set; }

        /// <summary>
        /// True once dispatched is set or the order counts as confirmed, picked up or delivered, so
        /// each later milestone implies this one.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isDispatched => !((orderStatus.dispatched == null) && !isConfirmed && !isPickedUp) || isDelivered;

        /// <summary>
        /// True once confirmed is set or the order counts as picked up or delivered.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isConfirmed => !((orderStatus.confirmed == null) && !isPickedUp) || isDelivered;

        /// <summary>
        /// Either the pickedUp or the atOrigin timestamp is enough, as is any delivery signal.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isPickedUp => !((orderStatus.pickedUp == null) && (orderStatus.atOrigin == null)) || isDelivered;

        /// <summary>
        /// Any of four signals counts: delivered, atDestination or verifiedForBilling is set, or
        /// pod is a value for which IsNullOrEmpty is false. For example, setting only
        /// verifiedForBilling makes this, isPickedUp, isConfirmed and isDispatched all true.
        /// </summary>
        [Metadata(isExcluded = true)]
        public bool isDelivered => !((orderStatus.delivered == null) && (orderStatus.atDestination == null) && orderStatus.pod.IsNullOrEmpty() && (orderStatus.verifiedForBilling == null));

        [Metadata(isExcluded = true)]
        public IList<string> disallowedStatusCodeIds { get; set; } = new List<string>();

        [Metadata(isExcluded = true)]
        public DateTime? lastUpdated { get; set; }

        [Metadata(isExcluded = true)]
        public SimplifiedCustomer customer { get; set; } = new SimplifiedCustomer();

        /// <summary>
        /// Metadata maps this to column TemplateID and names PKID of tblOrderTemplates as the key
        /// it refers to.
        /// </summary>
        [Metadata(columnName = "TemplateID", fkTableName = "tblOrderTemplates", fkColumnName = "PKID")]
        public int? orderTemplateId { get; set; }

        [Metadata(isExcluded = true)]
        public bool? originIdIsValid { get; set; }

        [Metadata(isExcluded = true)]
        public bool? destIdIsValid { get; set; }

        [Metadata(isExcluded = true)]
        public bool? serviceTypeIdIsValid { get; set; }
        
        [Metadata(isExcluded = true)]
        public StatusCodes availableStatusCodes { get; set; } = new StatusCodes();
    }
}
