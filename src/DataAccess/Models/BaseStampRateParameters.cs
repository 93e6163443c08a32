/*
 * Holds every input a base stamp rate calculation takes, such as the rate adjustment, chart,
 * destination, weight, pieces, customer, stop, route, post date, lookups and parcels. There are
 * two ways to build it. The parameterless constructor gives the address, lookups, route and
 * parcels empty values instead of null. The full constructor copies each argument exactly as
 * given.
 */
using System;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BaseStampRateParameters : SyradexBase
    {
        /// <summary>
        /// Leaves rateChartOverrideLookup and rateChartOverrideLookup2 null and the numeric members
        /// at zero.
        /// </summary>
        public BaseStampRateParameters()
        {
            dest = new Address();
            lookup1 = String.Empty;
            lookup2 = String.Empty;
            routeId = string.Empty;
            // DateTime is not nullable here, so DateTime.MinValue is the empty value a default
            // instance carries.
            postDate = DateTime.MinValue;
            parcels = new Parcels();
        }

        /// <summary>
        /// Nothing here is replaced or checked, so dest, lookup1, lookup2, routeId and parcels stay
        /// null if null is passed; the two override lookups and parcels are null when omitted.
        /// </summary>
        public BaseStampRateParameters(
            decimal rateAdjustment,
            long rateChart,
            Address dest,
            int weight,
            int custId,
            string lookup1,
            string lookup2,
            string routeId,
            DateTime postDate,
            int stopId,
            int pieces, 
            string rateChartOverrideLookup = null, 
            string rateChartOverrideLookup2 = null,
            Parcels parcels = null)
        {
            this.rateAdjustment = rateAdjustment;
            this.rateChart = rateChart;
            this.dest = dest;
            this.weight = weight;
            this.custId = custId;
            this.lookup1 = lookup1;
            this.lookup2 = lookup2;
            this.routeId = routeId;
            this.postDate = postDate;
            this.stopId = stopId;
            this.pieces = pieces;
            this.rateChartOverrideLookup = rateChartOverrideLookup;
            this.rateChartOverrideLookup2 = rateChartOverrideLookup2;
            this.parcels = parcels;
        }

        public decimal rateAdjustment { get; set; }

        public long rateChart { get; set; }

        public Address dest { get; set; }

        public int weight { get; set; }

        public int custId { get; set; }

        public string lookup1 { get; set; }

        public string lookup2 { get; set; }

        public string routeId { get; set; }

        public DateTime postDate { get; set; }

        public int stopId { get; set; }

        public int pieces { get; set; }

        public string rateChartOverrideLookup { get; set; }

        public string rateChartOverrideLookup2 { get; set; }

        public Parcels parcels { get; set; }
    }
}
