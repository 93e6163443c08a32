/*
 * Declares calls that take DataTable input and return raw byte arrays; the invoice call also takes
 * three separate image byte arrays.
 */
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public interface IActiveReportsServiceProxy
    {
        byte[] GenerateRpxReportPdf(DataTable table, string rpxDocumentXml);
        byte[] GenerateInvoiceRpxPdf(DataTable invoiceData, DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3);
        byte[] RecordsetByteFromDataTable(DataTable table);
    }
}
