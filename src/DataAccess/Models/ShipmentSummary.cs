/*
 * Defines ShipmentSummary, a shipment row with its type, status, timings, addresses, references,
 * exceptions and validity flags, together with list wrappers for summaries and exceptions.
 * ShipmentSummaries compares itself with another list by id only. ShipmentSummary checks that its
 * status belongs to its type through an enum mapping, and it computes statusDescription from
 * status on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.DataAccess.Models
{

    public class ShipmentSummaries : List<ShipmentSummary>
    {
        public ShipmentSummaries() : base() { }
        public ShipmentSummaries(IEnumerable<ShipmentSummary> summaries) : base(summaries) { }
        public ShipmentSummaries(params ShipmentSummary[] summaries) : this()
        {
            foreach (var v in summaries)
                this.Add(v);
        }

        /// <summary>
        /// Counts must match, and each id here must appear somewhere in the other list; no other
        /// fields are compared. Duplicates can pass: ids {1,1} against {1,2} have equal counts and
        /// each 1 is found, so the result is true. A null argument throws at the Count check.
        /// </summary>
        public bool ContentsAreEqual(ShipmentSummaries summaries)
        {
            if (this.Count != summaries.Count)
                return false;

            foreach (var summ in this)
            {
                if (!summaries.Exists(s => s.id == summ.id))
                    return false;
            }

            return true;

        }
    }

    public class ShipmentSummary : SyradexBase
    {
        public ShipmentSummary()
        {
        }

        public decimal id { get; set; }

        public List<SimplifiedDriver> drivers { get; set; }

        public ShipmentEnums.SHIPMENT_TYPE type { get; set; }


        public string typeDescription { get; set; }

        /// <summary>
        /// status is not nullable, so the description getter always has a value to describe.
        /// </summary>
        public ShipmentEnums.STATUS status { get; set; }

        public string canceledBy { get; set; }

        public string statusDescription
        {
            get
            {
                return this.status.GetDescription();
            }
            // The setter is empty, so any value written here is discarded and the getter keeps
            // deriving from status.
            private set
            {

            }
        }

        /// <summary>
        /// statusTimestamp is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime statusTimestamp { get; set; }


        public DateTime? arrivalTime { get; set; }
        public DateTime? completedTime { get; set; }

        public DateTime? ordered { get; set; }
        public DateTime? pickedUp { get; set; }
        public DateTime? delivered { get; set; }

        public string pod { get; set; }


        public Address origin { get; set; }
        public Address destination { get; set; }

        /// <summary>
        /// Top-level reference number fields
        /// </summary>
        public string reference1 { get; set; }
        public string reference2 { get; set; }


        public int parcelCount { get; set; }

        public ShipmentExceptions exceptions { get; set; }

        /// <summary>
        /// These flags are nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? isParent { get; set; }

        public bool? hasAssociatedRouteStops { get; set; }

        public DateTime? pickupEta { get; set; }

        public DateTime? deliverEta { get; set; }

        public int? serviceTypeId { get; set; }

        /// <summary>
        /// Nothing in this type sets the three validity flags; they hold whatever the code that
        /// fills the summary assigns.
        /// </summary>
        public bool? originIdIsValid { get; set; }

        public bool? destIdIsValid { get; set; }

        public bool? serviceTypeIdIsValid { get; set; }

        public bool StatusMatchesType()
        {
            // Looks up the shipment type related to status through ShipmentEnums.getStatusType and
            // returns true only when it equals type.
            var relatedType = this.status.GetRelatedEnum<ShipmentEnums.STATUS, ShipmentEnums.SHIPMENT_TYPE>(ShipmentEnums.getStatusType);
            return (this.type == relatedType);
        }

        /// <summary>
        /// Total number of physical parcels for this shipment summary (0-based)
        /// </summary>
        public int? pieces { get; set; }
    }

    public class ShipmentExceptions : List<ShipmentException>
    {
        public ShipmentExceptions() : base() { }
        public ShipmentExceptions(IEnumerable<ShipmentException> exceptions) : base(exceptions) { }
        /// <summary>
        /// Adds each exception in the given order; a null array makes the foreach throw.
        /// </summary>
        public ShipmentExceptions(params ShipmentException[] exceptions) : this()
        {
            foreach (var s in exceptions)
                this.Add(s);
        }
    }

    public class ShipmentException : SyradexBase
    {
        public ShipmentException()
        {
        }

        public string statusCode { get; set; }
        public string description { get; set; }
        /// <summary>
        /// createdWhen is not nullable, unlike most of the dates in this file.
        /// </summary>
        public DateTime createdWhen { get; set; }
        public string statusComment { get; set; }
    }
}
