/*
 * Pairs an order type summary with its time window, base rate and an optional initial display
 * rate. OrderTypeTimeAndRates is a plain List of these with empty, sequence and params
 * constructors.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderTypeTimeAndRate : SyradexBase
    {
        public OrderTypeTimeAndRate()
        {
        }

        public OrderTypeSummary orderTypeSummary { get; set; }

        public TimeWindow timeWindow { get; set; }

        public BaseRate baseRate { get; set; }

        public decimal? initialDisplayRate { get; set; }
    }

    public class OrderTypeTimeAndRates : List<OrderTypeTimeAndRate>
    {
        public OrderTypeTimeAndRates()
        {
        }

        public OrderTypeTimeAndRates(IEnumerable<OrderTypeTimeAndRate> orderTypeTimeAndRates) : base(
            orderTypeTimeAndRates)
        {
        }

        /// <summary>
        /// The cast makes this call bind to the sequence constructor rather than back to this
        /// params constructor.
        /// </summary>
        public OrderTypeTimeAndRates(params OrderTypeTimeAndRate[] orderTypeTimeAndRates) : this(
            (IEnumerable<OrderTypeTimeAndRate>) orderTypeTimeAndRates)
        {
        }
    }
}
