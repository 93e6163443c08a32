/*
 * Declares invoice operations on behalf of a User: a paged summary list for one customer, invoice
 * dates, emailing an invoice, and building an invoice PDF as bytes with a file name.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Invoices;
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IInvoiceService
    {
        /// <summary>
        /// partialInvoiceNum defaults to null. numLookbackMonths, year, month, pageNum and pageSize
        /// all default to 0.
        /// </summary>
        PaginatedInvoiceSummaries GetInvoiceSummaries(int custId, User user, string partialInvoiceNum = null,
                                                      int numLookbackMonths = 0, int year = 0, int month = 0,
                                                      int pageNum = 0, int pageSize = 0);
        /// <summary>
        /// custId is a string here, while GetInvoiceSummaries takes it as an int.
        /// </summary>
        InvoiceDates GetInvoiceDates(string custId, User user);
        void EmailInvoice(EmailInvoice emailInvoice, User user);
        (byte[] pdf, string fileName) GenerateInvoicePdf(int custId, int invoiceNumber, User user, DataRow dynamicFields = null);


    }
}
