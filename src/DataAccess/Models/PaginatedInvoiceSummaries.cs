/*
 * One page of invoice summaries plus the total result count. summaries stays null until assigned.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedInvoiceSummaries : SyradexBase
    {
        public PaginatedInvoiceSummaries()
        {
        }

        public System.Collections.Generic.List<InvoiceSummary> summaries { get; set; }
        public int totalResults { get; set; }
    }
}
