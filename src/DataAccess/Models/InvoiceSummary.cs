/*
 * Summarises one invoice: a non-nullable number plus an optional date and total.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InvoiceSummary : SyradexBase
    {
        public InvoiceSummary()
        {
        }

        public decimal invoiceNumber { get; set; }
        public DateTime? date { get; set; }
        public decimal? invoiceTotal { get; set; }
    }
}
