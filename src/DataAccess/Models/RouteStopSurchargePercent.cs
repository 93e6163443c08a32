/*
 * Pairs a contract stop percent with a contract percent, and gathers such pairs in a List-based
 * collection with empty, sequence and params constructors.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class RouteStopSurchargePercent : SyradexBase
    {
        public RouteStopSurchargePercent()
        {
        }

        /// <summary>
        /// Both parameters are decimal, so their order matters: new RouteStopSurchargePercent(5m,
        /// 2m) sets contractStopPercent to 5 and contractPercent to 2.
        /// </summary>
        public RouteStopSurchargePercent(decimal contractStopPercent, decimal contractPercent)
        {
            this.contractPercent = contractPercent;
            this.contractStopPercent = contractStopPercent;
        }

        public decimal contractStopPercent { get; set; }
        public decimal contractPercent { get; set; }
    }

    public class RouteStopSurchargePercents : List<RouteStopSurchargePercent>
    {
        public RouteStopSurchargePercents()
        {
        }

        public RouteStopSurchargePercents(IEnumerable<RouteStopSurchargePercent> routeStopSurchargePercents) : base(
            routeStopSurchargePercents)
        {
        }

        public RouteStopSurchargePercents(params RouteStopSurchargePercent[] routeStopSurchargePercents)
        {
            // Adds the items in array order; a null array throws when foreach reads it.
            foreach (var routeStopSurchargePercent in routeStopSurchargePercents) Add(routeStopSurchargePercent);
        }
    }
}
