using System;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Linq.Expressions;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.Utilities.General.Extensions;
using System.Linq;
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ShipmentDetail : SyradexBase
    {
        public ShipmentDetail()
        {
        }

        #region Regular Fields

        /// <summary>
        /// The proof-of-delivery of the shipment.
        /// </summary>
        public string pod { get; set; }

        public string podComment { get; set; }

        /// <summary>
        /// The unique identifier associated with the Shipment. This Id must match that of the Shipment you wish
        /// to update on the backend. Despite this, it will NOT be the value of the Update key on the side of Syradex.
        /// </summary>
        public string barcode { get; set; }

        /// <summary>
        /// <para>The cost associated with the Shipment. This value may be censored based on user role. The value may
        /// be left out to censor it from any users who can normally see it.</para>
        /// <para>There are two specific cases on the update end that track whether to update this value to refresh the current Shipment charges.
        /// If this value is passed as null - Syradex will set the Shipment charges to 0.0.</para>
        /// <para>If the value is passed as -1.0, Syradex will recompute the Shipment charges.</para>
        /// <para>If this value is passed any other valid monetary format number, the charges will be set to that value on update.</para>
        /// </summary>
        public decimal? charges { get; set; }

        /// <summary>
        /// Describes the billing group tied to the Shipment, and should match the update key <see cref="xbiltgrp"/>
        /// if you intend to change the billing group.
        /// </summary>
        public string billingGroup { get; set; }

        /// <summary>
        /// Specifies the username responsible for creating the Shipment.
        /// </summary>
        public string createdBy { get; set; }

        public string canceledBy { get; set; }

        /// <summary>
        /// The assigned trip identifier of the Shipment.
        /// </summary>
        public string routeId { get; set; }

        /// <summary>
        /// The signature tied to the Shipment, if it applies.
        /// </summary>
        public string signature { get; set; }

        /// <summary>
        /// The total piece-count tied to the Shipment.
        /// </summary>
        public int pieces { get; set; }

        /// <summary>
        /// This list is separate from pieces, and nothing keeps pieces equal to the number of
        /// parcels.
        /// </summary>
        public Parcels parcels { get; set; }

        /// <summary>
        /// This is a decimal, the same type AdditionalData.id uses for the key it points at.
        /// </summary>
        public decimal id { get; set; }

        /// <summary>
        /// type is always set, while status below may be null.
        /// </summary>
        public ShipmentEnums.SHIPMENT_TYPE type { get; set; }

        public string typeDescription { get; set; }

        /// <summary>
        /// The status of the shipment even if the shipment is not linked to routes 
        /// </summary>
        public ShipmentEnums.STATUS? status { get; set; }

        /// <summary>
        /// This text is always derived from status, and it is null when status is null.
        /// </summary>
        public string statusDescription
        {
            get
            {
                return status?.GetDescription();
            }
            // The setter drops any value, so the text cannot drift from status.
            private set
            {

            }
        }

        #endregion

        #region Datetimes and Timings

        /// <summary>
        /// The time that the shipment was dispatched.
        /// </summary>
        public DateTime? dispatched { get; set; }

        /// <summary>
        /// The time the original shipment order request was received.
        /// </summary>
        public DateTime? ordered { get; set; }

        /// <summary>
        /// The time that the shipment was confirmed, if applicable.
        /// </summary>
        public DateTime? confirmed { get; set; }

        /// <summary>
        /// The time that the driver signaled that he/she had arrived at origin.
        /// </summary>
        public DateTime? atOrigin { get; set; }

        /// <summary>
        /// The time that the driver signaled that he/she had arrived at destination.
        /// </summary>
        public DateTime? atDestination { get; set; }

        /// <summary>
        /// The timestamp recording when the driver picked up the shipment.
        /// </summary>
        public DateTime? pickedUp { get; set; }

        /// <summary>
        /// The timestamp recording when the driver delivered the shipment.
        /// </summary>
        public DateTime? delivered { get; set; }

        /// <summary>
        /// Both times are null until they happen.
        /// </summary>
        public DateTime? arrivalTime { get; set; }
        public DateTime? completedTime { get; set; }

        #endregion

        /// <summary>
        /// Suggests how much the stop weighs, likely in pounds.
        /// </summary>
        public int weight { get; set; }

        /// <summary>
        /// Sequence is nullable here, unlike the required pieces and weight.
        /// </summary>
        public int? sequence { get; set; }

        public DateTime? statusTimestamp { get; set; }

        public Address origin { get; set; }
        public Address destination { get; set; }

        /// <summary>
        /// Top-level reference number fields
        /// </summary>
        public string reference1 { get; set; }
        public string reference2 { get; set; }


        /// <summary>
        /// exceptions and attachmentDetails stay null unless assigned.
        /// </summary>
        public ShipmentExceptions exceptions { get; set; }

        public SimpleAttachments attachmentDetails { get; set; }

        /// <summary>
        /// Only the start of the ready window and the end of the due window are carried, and both
        /// may be null.
        /// </summary>
        public DateTime? readyTimeFrom { get; set; }

        public DateTime? dueTimeTo { get; set; }

        /// <summary>
        /// ETAs are nullable and may be absent.
        /// </summary>
        public DateTime? pickupEta { get; set; }

        public DateTime? deliverEta { get; set; }
    }
}
