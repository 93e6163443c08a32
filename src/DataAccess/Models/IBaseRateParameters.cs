/*
 * Declares the read-only set of inputs a base rate calculation reads, covering charges, route,
 * timing, customer and shipment contents.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public interface IBaseRateParameters
    {
        decimal rateAdjustment { get; }

        int rateChart { get; }

        Address origin { get; }

        Address destination { get; }

        int orderType { get; }

        byte zoneSet { get; }

        double distance { get; }

        bool omitSurcharges { get; }

        int weight { get; }

        int custId { get; }

        Parcels parcels { get; }

        /// <summary>
        /// Nullable, unlike the four ready and due window times below, so an absent placement date
        /// is possible.
        /// </summary>
        DateTime? datePlaced { get; }

        int pieces { get; }

        DateTime readyTimeFrom { get; }

        DateTime readyTimeTo { get; }

        DateTime dueTimeFrom { get; }
        DateTime dueTimeTo { get; }
        /// <summary>
        /// The only member with a setter, so it can be assigned after the other values are fixed.
        /// </summary>
        User user { get; set; }
    }
}
