/*
 * Groups invoice periods by year: each InvoiceDate pairs one year with a list of months, and
 * InvoiceDates is a list of those.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InvoiceDates : List<InvoiceDate>
    {
        public InvoiceDates() : base()
        {
        }

        public InvoiceDates(IEnumerable<InvoiceDate> dates) : base(dates)
        {
        }
    }

    public class InvoiceDate : SyradexBase
    {
        public InvoiceDate()
        {
        }

        public int year { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it is null until assigned.
        /// </summary>
        public List<int> months { get; set; }
    }
}
