/*
 * Carries one invoice's on-demand and routed totals and derives their sum.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InvoiceTotals : SyradexBase
    {
        public InvoiceTotals() : base() { }

        public decimal invoiceNumber { get; set; }
        public decimal onDemandTotal { get; set; }
        public decimal routedTotal { get; set; }
        /// <summary>
        /// Computed on each read and has no setter, so totals of 120.50 and 30.25 give 150.75.
        /// </summary>
        public decimal grandTotal { get { return onDemandTotal + routedTotal; } }
    }
}
