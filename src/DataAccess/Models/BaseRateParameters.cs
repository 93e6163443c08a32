/*
 * Carries the inputs for a rate calculation: rate chart and adjustment, origin and destination,
 * order type, zone set, distance, weight, pieces, parcels, customer, user and the ready and due
 * time windows. It holds data only. Of the dates, only datePlaced is nullable, so unset ready and
 * due times read as DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BaseRateParameters : SyradexBase, IBaseRateParameters
    {
        public decimal rateAdjustment { get; set; }
        public int rateChart { get; set; }
        public Address origin { get; set; }
        public Address destination { get; set; }
        public int orderType { get; set; }
        /// <summary>
        /// zoneSet is a byte, so it holds only 0 to 255.
        /// </summary>
        public byte zoneSet { get; set; }
        public double distance { get; set; }
        public bool omitSurcharges { get; set; }
        public int weight { get; set; }
        public int custId { get; set; }
        public Parcels parcels { get; set; }
        public DateTime? datePlaced { get; set; }
        public int pieces { get; set; }
        public DateTime readyTimeFrom { get; set; }
        public DateTime readyTimeTo { get; set; }
        public DateTime dueTimeFrom { get; set; }
        public DateTime dueTimeTo { get; set; }
        public User user { get; set; }

        public BaseRateParameters() { }
    }
}
