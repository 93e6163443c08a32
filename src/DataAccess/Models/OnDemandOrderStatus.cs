/*
 * A per-order timeline of nullable timestamps from ordering through invoicing and payment, with
 * scan flags, proof-of-delivery text and audit fields. OnDemandOrder reads dispatched, confirmed,
 * atOrigin, pickedUp, atDestination, delivered, pod and verifiedForBilling to derive its lifecycle
 * flags; the other fields are only carried.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandOrderStatus : SyradexBase
    {
        public OnDemandOrderStatus()
        {
        }

        /// <summary>
        /// Its Metadata names table tblOrderStatus for orderId.
        /// </summary>
        [Metadata(tableName = "tblOrderStatus")]
        public decimal? orderId { get; set; }
        public int? assignedFleet { get; set; }
        public string barcode { get; set; }
        public DateTime? ordered { get; set; }
        public DateTime? changed { get; set; }
        public DateTime? dispatched { get; set; }
        public DateTime? transmitted { get; set; }
        public DateTime? retransmitted { get; set; }
        public DateTime? confirmed { get; set; }
        public DateTime? received { get; set; }
        public DateTime? atOrigin { get; set; }
        public bool scannedAtPickup { get; set; }
        public DateTime? pickedUp { get; set; }
        public DateTime? atDestination { get; set; }
        public bool scannedAtDelivery { get; set; }
        /// <summary>
        /// Setting this alone makes the owning OnDemandOrder both complete and delivered. Setting
        /// atDestination, pod or verifiedForBilling alone makes it delivered but not complete.
        /// </summary>
        public DateTime? delivered { get; set; }
        public string pod { get; set; }
        public string podComments { get; set; }
        public DateTime? invoiced { get; set; }
        public decimal? invoiceNumber { get; set; }
        public DateTime? paid { get; set; }
        public string paidDocument { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public int? invoiceBatchID { get; set; }
        public DateTime? rejectedByDriver { get; set; }
        public DateTime? verifiedForBilling { get; set; }
        public bool? autoDispatchFlag { get; set; }
        /// <summary>
        /// A non-nullable byte, so it reads 0 when never set, unlike the nullable timestamps.
        /// </summary>
        public byte depotScan { get; set; }
        public DateTime? receivedAtDock { get; set; }
        public DateTime? receivedAtDepot { get; set; }
        /// <summary>
        /// originZip and destZip are the only members of this class whose Metadata marks them as
        /// excluded.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string originZip { get; set; }
        [Metadata(isExcluded = true)]
        public string destZip { get; set; }
        public byte[] rowVersion { get; set; }
        public string canceledBy { get; set; }  
    }
}
