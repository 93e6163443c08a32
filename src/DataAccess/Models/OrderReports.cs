/*
 * Gives List<OrderReport> a named collection type, with an empty constructor and one that copies a
 * given sequence.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderReports : List<OrderReport>
    {
        public OrderReports()
        {
        }

        public OrderReports(IEnumerable<OrderReport> orderReport) : base(orderReport)
        {
        }
    }
}
