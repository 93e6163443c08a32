/*
 * Serves a customer's invoices in four ways: it renders one invoice as a PDF with a file name
 * built from a per-format template, emails an invoice in the customer's chosen export format,
 * lists paged invoice summaries, and lists the years and months that have invoices. Every public
 * method first checks through UserAccessChecks that the user can read the customer. All data comes
 * from stored procedures run through the shared IdbUtility. GenerateInvoicePdf gathers the print
 * rows, the format list and up to three format images, and passes them to the reports proxy.
 * EmailInvoice reads the dynamic field values once and uses them for the attachment's file name
 * and for every subject and body.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class InvoiceService : IInvoiceService
    {
        /// <summary>
        /// Stored procedure names passed to db.FetchSP.
        /// </summary>
        private const string SP_RPT_INVOICE_PRINT = "spWS_RptInvoicePrint";
        private const string SP_LIST_INVOICE_FORMATS = "spWS_ListInvoiceFormats";
        private const string SP_GET_INVOICE_SUMMARIES = "spWS_GetInvoices";
        private const string SP_GET_INVOICE_DATES = "spWS_GetInvoiceDates";
        private const string SP_GET_INVOICE_FORMAT_DETAILS = "spWS_InvoiceListCustBatchEmail";
        /// <summary>
        /// GetInvoiceSummaries throws these messages in DataValidationException. NULL_REFERENCE
        /// takes the name of the missing item as {0}.
        /// </summary>
        public static readonly string NO_SEARCH_CRITERIA = "Please supply search criteria";
        public static readonly string INVALID_MONTH = "Please enter a digit from 1 to 12 for month";
        public const string INVOICE_FMT_ERROR = "Unable to load invoice format";
        public static readonly string INVALID_SEARCH_CRITERIA = "Minimum partial search criteria is 2 digits";
        private const string CUSTOM_PROC_NOT_FOR_INVOICE_USE = "Selected custom procedure is not for use with invoice exports.";
        public static readonly string NULL_REFERENCE = "No value found for variable '{0}'.";

        /// <summary>
        /// The same IdbUtility runs every query in this class, and the two shorter constructors
        /// hand it to the ImageService as well.
        /// </summary>
        private IdbUtility db;
        /// <summary>
        /// Supplies the picture bytes for a format's Image1 to Image3 columns.
        /// </summary>
        private IImageService imageSerivce;

        /// <summary>
        /// Builds a dbUtility from the business-logic connection string and chains to the
        /// constructor below.
        /// </summary>
        public InvoiceService() :
            this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Builds the ImageService on the same db, so format images are read from the same database
        /// as the invoice data.
        /// </summary>
        public InvoiceService(IdbUtility db)
            : this(db, new ImageService(db))
        {

        }

        public InvoiceService(IdbUtility db, IImageService imageService)
        {
            this.db = db;
            this.imageSerivce = imageService;
        }

        public (byte[] pdf, string fileName) GenerateInvoicePdf(int custId, int invoiceNumber, User user, DataRow dynamicFields = null)
        {
            // Checks: permission
            UserAccessChecks.UserCanReadCustomer(custId, user);

            // Print rows come from spWS_RptInvoicePrint with the invoice number sent as Int. A
            // null means no DataSet was returned, and the method stops before any rendering.
            DataTable invoicePrintData = this.GetInvoicePrintData(custId, invoiceNumber);
            if (invoicePrintData == null)
            {
                throw new NoNullAllowedException(string.Format(NULL_REFERENCE, "invoice"));
            }

            DataTable invoiceFormats = this.GetInvoiceFormats();
            if (invoiceFormats == null)
            {
                throw new NoNullAllowedException(string.Format(NULL_REFERENCE, "invoiceFormats"));
            }

            // Get print format info
            int formatId = invoicePrintData.AsEnumerable().Select(x => (int)x["PrintInvoiceFormat"]).FirstOrDefault();
            // The format id is read from the first print row only, and is 0 when there are no
            // rows. InvoiceFormatID is unboxed as short and then compared with that int.
            DataRow format = invoiceFormats.AsEnumerable().FirstOrDefault(x => (short)x["InvoiceFormatID"] == formatId);
            // Each image column is optional. A missing id gives a null byte array, which is still
            // passed to the proxy.
            int? image1Id = format.GetFromDB<int>("Image1");
            int? image2Id = format.GetFromDB<int>("Image2");
            int? image3Id = format.GetFromDB<int>("Image3");

            // Get print Format images
            byte[] image1Raw = image1Id.HasValue ? this.imageSerivce.Get(image1Id.Value, user.ElevatePrivilege()).picture : null;
            byte[] image2Raw = image2Id.HasValue ? this.imageSerivce.Get(image2Id.Value, user.ElevatePrivilege()).picture : null;
            byte[] image3Raw = image3Id.HasValue ? this.imageSerivce.Get(image3Id.Value, user.ElevatePrivilege()).picture : null;

            // generate PDF
            IActiveReportsServiceProxy reportsService = new ActiveReportsServiceProxy();
            // The proxy receives the whole format table, not only the matched row.
            byte[] pdf = reportsService.GenerateInvoiceRpxPdf(invoicePrintData, invoiceFormats, image1Raw, image2Raw, image3Raw);

            // get filename
            string fileName;
            string filenameExpression = format.GetFromDB("FilenameOverride");
            // With no override, invoice 1042 gets the name "Invoice1042.pdf".
            if (string.IsNullOrWhiteSpace(filenameExpression))
            {
                fileName = "Invoice" + invoiceNumber.ToString() + ".pdf";
            }
            else
            {
                //Dynamic fields replacements
                filenameExpression = this.ReplaceInvoiceDynamicFields(filenameExpression, dynamicFields);

                //date expressions
                Regex expressionRegex = new Regex(@"\[(.+)\]");   //Only looks for brackets, no time zone support
                // The greedy pattern spans from the first '[' to the last ']' as a single match.
                // For example, "Inv_[yyyy-MM]" yields the format string "yyyy-MM".
                Match result = expressionRegex.Match(filenameExpression);
                if (result.Success && result.Groups.Count > 1)
                {
                    string expression = result.Groups[1].Value;
                    try
                    {
                        DateTime now = TimezoneService.GetSyradexNow();
                        // The captured text is used as a DateTime format string. A format that
                        // ToString rejects throws, and the catch below handles it.
                        string expressionValue = now.ToString(expression);
                        // The formatted text is kept only if it parses back as a date. Otherwise
                        // the bracketed span is removed. The parsed value in now is not used
                        // afterwards.
                        if (DateTime.TryParse(expressionValue, out now))
                            filenameExpression = expressionRegex.Replace(filenameExpression, expressionValue);
                        else
                            filenameExpression = expressionRegex.Replace(filenameExpression, string.Empty);
                    }
                    catch
                    {
                        // Any failure while formatting removes the bracketed span instead of
                        // failing the whole PDF.
                        filenameExpression = expressionRegex.Replace(filenameExpression, string.Empty);
                    }
                }

                // Strip leftover brackets and ensure the file extension.
                filenameExpression = filenameExpression.Replace("[", string.Empty).Replace("]", string.Empty);
                // The check is case-sensitive. "Statement" becomes "Statement.pdf", and
                // "Statement.PDF" becomes "Statement.PDF.pdf".
                if (!filenameExpression.EndsWith(".pdf")) filenameExpression += ".pdf";

                fileName = filenameExpression;
            }

            return (pdf, fileName);
        }


        private string ReplaceInvoiceDynamicFields(string dynamicText, DataRow dynamicFields)
        {
            // With no dynamic fields, tokens are left as they are. In GenerateInvoicePdf the
            // bracket stripping then turns "[CustID]" into the literal text "CustID".
            if (dynamicFields == null) return dynamicText;

            // The decimal invoice number is truncated to an int, so 1042.00 gives 1042. The same
            // value fills both [InvoiceNo] and [InvoiceID].
            int invoiceNo = (int)Decimal.ToInt32(dynamicFields.GetFromDB<decimal>("InvoiceNumber").Value);
            dynamicText = dynamicText.Replace("[InvoiceNo]", invoiceNo.ToString());
            dynamicText = dynamicText.Replace("[CustID]", dynamicFields.GetFromDB<int>("CustID").Value.ToString());
            dynamicText = dynamicText.Replace("[InvoiceID]", invoiceNo.ToString());
            // [InvoiceDate] comes from the EndDate column, formatted as MM-dd-yyyy.
            dynamicText = dynamicText.Replace("[InvoiceDate]", dynamicFields.GetFromDB<DateTime>("EndDate").Value.ToString("MM-dd-yyyy"));
            dynamicText = dynamicText.Replace("[CustomerName]", dynamicFields.GetFromDB("LocalName"));
            dynamicText = dynamicText.Replace("[BillingContactName]", dynamicFields.GetFromDB("BillingContact"));
            // The due date is read as text. If it parses, it is reformatted as MM-dd-yyyy. If it
            // does not parse, or is empty or null, [InvoiceDue Date] becomes an empty string.
            string dueDateString = dynamicFields.GetFromDB("InvoiceDueDate");
            if (!string.IsNullOrEmpty(dueDateString))
            {
                DateTime dueDate;
                if (DateTime.TryParse(dueDateString, out dueDate))
                    dueDateString = dueDate.ToString("MM-dd-yyyy");
                else
                    dueDateString = null;
            }
            dynamicText = dynamicText.Replace("[InvoiceDueDate]", dueDateString ?? string.Empty);

            return dynamicText;
        }

        /// <summary>
        /// Reads the dynamic field row from spWS_InvoiceListCustBatchEmail. Here the invoice number
        /// is sent as decimal(19,2), not as Int.
        /// </summary>
        private DataRow GetInvoiceDynamicFields(int custId, int invoiceNumber)
        {
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            parms.Add(SqlParameterHelper.createSqlParameter("@InvoiceNumber", SqlDbType.Decimal, invoiceNumber, (byte)19, (byte)2));

            DataRow dynamicFieldXRef = db.FetchSP(SP_GET_INVOICE_FORMAT_DETAILS, parms).GetFirstRow();

            return dynamicFieldXRef;
        }


        /// <summary>
        /// Returns the first table of the print procedure, or null when no DataSet comes back.
        /// </summary>
        private DataTable GetInvoicePrintData(int custId, int invoiceId)
        {
            List<Parameter> parms = new List<Parameter> {
                new Parameter("@CustID", SqlDbType.Int, custId),
                new Parameter("@InvoiceNumber", SqlDbType.Int, invoiceId)
            };
            using (DataSet ds = this.db.FetchSP(InvoiceService.SP_RPT_INVOICE_PRINT, parms))
            {
                return ds?.GetFirstTable();
            }
        }

        /// <summary>
        /// Lists every invoice format. The procedure takes no parameters.
        /// </summary>
        private DataTable GetInvoiceFormats()
        {
            using (DataSet ds = this.db.FetchSP(SP_LIST_INVOICE_FORMATS))
            {
                return ds?.GetFirstTable();
            }
        }

        public PaginatedInvoiceSummaries GetInvoiceSummaries(int custId, User user, string partialInvoiceNum = null, int numLookbackMonths = 0, int year = 0, int month = 0, int pageNum = 0, int pageSize = 0)
        {
            // Checks: permission
            UserAccessChecks.UserCanReadCustomer(custId, user);
            // The rules are as follows. With no partial number, either numLookbackMonths must be
            // non-zero or year must be set with a month from 1 to 12; year 2023 with month 0
            // throws INVALID_MONTH. A partial number must be at least 2 characters; "7" throws
            // INVALID_SEARCH_CRITERIA. When a partial number is given, year and month are not
            // checked.
            if (partialInvoiceNum == null)
            {
                if (year == 0)
                {
                    if (numLookbackMonths == 0)
                    {
                        throw new DataValidationException(NO_SEARCH_CRITERIA);
                    }
                }
                else if (month < 1 || month > 12)
                {
                    throw new DataValidationException(INVALID_MONTH);
                }
            }
            else if (partialInvoiceNum.Length < 2)
            {
                throw new DataValidationException(INVALID_SEARCH_CRITERIA);
            }

            List<InvoiceSummary> invoiceSum = new List<InvoiceSummary>();
            // Every criterion is sent, including zeros and a null partial number (as VarChar(20)),
            // so the procedure decides which filters apply.
            List<Parameter> spParams = new List<Parameter>
            {
                new Parameter("@CustID", SqlDbType.Int, custId),
                new Parameter("@InvoiceNumber", SqlDbType.VarChar, partialInvoiceNum, 20),
                new Parameter("@NumLookbackMonths", SqlDbType.Int, numLookbackMonths),
                new Parameter("@Year", SqlDbType.Int, year),
                new Parameter("@Month", SqlDbType.Int, month),
                new Parameter("@PageNum", SqlDbType.Int, pageNum),
                new Parameter("@PageSize", SqlDbType.Int, pageSize)
            };

            int totalCount;
            using (DataSet ds = this.db.FetchSP(InvoiceService.SP_GET_INVOICE_SUMMARIES, spParams))
            {
                DataTable invoiceSumTable = ds?.GetFirstTable();
                // The total is read from the OverallCount column through PagingUtility. If that
                // gives 0 while rows were returned, the row count is used instead.
                totalCount = PagingUtility.GetTotalResultFromDataTable(invoiceSumTable, "OverallCount");
                if (invoiceSumTable != null)
                {
                    foreach (DataRow row in invoiceSumTable.Rows)
                    {
                        // Each row triggers a further spWS_GetInvoiceTotals call, so a page of N
                        // rows costs N+1 procedure calls.
                        invoiceSum.Add(this.FillInvoiceSummaryFromDataRow(row, custId));
                    }
                    if (totalCount == 0)
                    {
                        totalCount = invoiceSum.Count;
                    }
                }
            }

            // Callers get null rather than an empty result when the total is 0.
            return totalCount != 0
                ? new PaginatedInvoiceSummaries
                {
                    summaries = invoiceSum,
                    totalResults = totalCount
                }
                : null;
        }

        /// <summary>
        /// The customer id arrives as a string. int.Parse throws on non-numeric text before any
        /// query runs.
        /// </summary>
        public InvoiceDates GetInvoiceDates(string custId, User user)
        {
            // Checks: permission
            UserAccessChecks.UserCanReadCustomer(int.Parse(custId), user);
            InvoiceDates invoiceDates = new InvoiceDates();

            List<Parameter> spParams = new List<Parameter> { new Parameter("@CustID", SqlDbType.Int, custId) };
            using (DataSet ds = this.db.FetchSP(InvoiceService.SP_GET_INVOICE_DATES, spParams))
            {
                DataTable invoicesByDateTable = ds?.GetFirstTable();
                if (invoicesByDateTable != null)
                {
                    foreach (DataRow row in invoicesByDateTable.Rows)
                    {
                        // isNewYear becomes true when an entry for this year already exists. A new
                        // year entry is added only when it stays false.
                        bool isNewYear = false;
                        int year = (int)row["Year"];
                        int month = (int)row["Month"];

                        foreach (InvoiceDate invoiceDate in invoiceDates)
                        {
                            if (invoiceDate.year == year)
                            {
                                isNewYear = true;
                                // Months are not duplicated. Rows (2023,1), (2023,3), (2023,1)
                                // produce a single 2023 entry with months [1,3], in the order the
                                // rows arrive.
                                if (!invoiceDate.months.Contains(month))
                                {
                                    invoiceDate.months.Add(month);
                                }
                            }
                        }

                        if (!isNewYear)
                        {
                            invoiceDates.Add(new InvoiceDate
                            {
                                year = year,
                                months = new List<int> { month }
                            });
                        }
                    }
                }
            }

            return invoiceDates;
        }

        public void EmailInvoice(EmailInvoice emailInvoice, User user)
        {
            // Checks: permission
            UserAccessChecks.UserCanReadCustomer(emailInvoice.customerId, user);

            // These services are created on every call rather than injected through the
            // constructor.
            IMessageService messageService = new MessageService();
            IInetUserService inetUserService = new InetUserService();
            ICustomerService customerService = new CustomerService();

            InetUser currentUser = inetUserService.Get(user.GetInetUserID(), user);
            Customer cust = customerService.GetCustomer(emailInvoice.customerId, user.ElevatePrivilege());

            CustomerEnums.EMAIL_INVOICE_FORMAT? exportType = cust.emailInvoiceFormat;
            // If emailInvoiceDetail is false or no format is set, the customer gets the
            // print-format PDF whatever emailInvoiceFormat holds.
            if (!cust.emailInvoiceDetail || !exportType.HasValue) exportType = CustomerEnums.EMAIL_INVOICE_FORMAT.USE_PRINT_FORMAT;

            //Invoice dynamic fields values
            DataRow dynamicFields = this.GetInvoiceDynamicFields(emailInvoice.customerId, emailInvoice.invoiceNumber);

            byte[] fileData = null;
            string filename = string.Empty;

            // A value with no matching case leaves fileData null and filename empty, and the
            // emails below are still created.
            switch (exportType)
            {
                case CustomerEnums.EMAIL_INVOICE_FORMAT.SPREADSHEET:
                    DataTable invoicePrintDataTable = this.GetInvoicePrintData(emailInvoice.customerId, emailInvoice.invoiceNumber);
                    // The spreadsheet option exports the raw print rows as CSV rather than a
                    // rendered layout.
                    MemoryStream csv = ReportService.GenerateCsvFromDatatable(invoicePrintDataTable);     //Attachment is a CSV
                    fileData = csv.ToArray();
                    filename = "Invoice" + emailInvoice.invoiceNumber.ToString() + ".csv";
                    break;
                case CustomerEnums.EMAIL_INVOICE_FORMAT.USE_PRINT_FORMAT:
                    (fileData, filename) = this.GenerateInvoicePdf(emailInvoice.customerId, emailInvoice.invoiceNumber, user, dynamicFields);
                    break;
                case CustomerEnums.EMAIL_INVOICE_FORMAT.USE_CUSTOM_PROCEDURE:
                    // Throws when the customer has no custom procedure id, before any export runs.
                    ValidationUtility.ValidateArgumentNonNull(cust.customExportProcId, nameof(cust.customExportProcId));
                    (fileData, filename) = this.GenerateInvoiceUsingCustomProc(emailInvoice, cust.customExportProcId.Value, user);
                    break;
                case CustomerEnums.EMAIL_INVOICE_FORMAT.USE_PRINT_FORMAT_AND_CUSTOM_PROCEDURE:
                    (byte[] pdfData, string pdfFilename) = this.GenerateInvoicePdf(emailInvoice.customerId, emailInvoice.invoiceNumber, user, dynamicFields);
                    (byte[] procData, string procFilename) = this.GenerateInvoiceUsingCustomProc(emailInvoice, cust.customExportProcId.Value, user);
                    // Only an exact name clash is handled. If both are "Invoice1042.pdf", the PDF
                    // becomes "Invoice1042(2).pdf".
                    if (pdfFilename == procFilename) pdfFilename = pdfFilename.Replace(".pdf", "(2).pdf"); //Just deal with same name scenarios only 2
                    ZipUtility zipUtility = new ZipUtility();
                    zipUtility.AddFile(pdfFilename, pdfData);
                    zipUtility.AddFile(procFilename, procData);
                    // SaveZip hands back an object, which is cast to the zip's byte array.
                    zipUtility.SaveZip(out object fileObject);
                    fileData = (byte[])fileObject;
                    filename = "Invoices.zip";
                    break;
            }


            // save in detailSMTP & AutoEmailSent tables
            foreach (string emailAddress in emailInvoice.emailAddresses)
            {
                // The same tokens are replaced as in file names, but brackets are not stripped, so
                // unknown tokens stay in the text.
                string subject = this.ReplaceInvoiceDynamicFields(emailInvoice.subject, dynamicFields);
                string body = this.ReplaceInvoiceDynamicFields(emailInvoice.body, dynamicFields);

                // One outgoing email is created per address, each with the same attachment and
                // with the current user's friendly name as the sender.
                messageService.createOutgoingEmail(currentUser.friendlyName, emailAddress, subject, body, attachment: fileData, attachmentFileName: filename);
            }
        }

        /// <summary>
        /// Use the Invoice only stored procedure and send it also
        /// </summary>
        private (byte[] data, string fileName) GenerateInvoiceUsingCustomProc(EmailInvoice emailInvoice, int customProcId, User user)
        {
            ICustomProcedureService customProcedureService = new CustomProcedureService();
            CustomProcedure customProc = customProcedureService.Get(customProcId, user.ElevatePrivilege());
            // The procedure type is checked before the procedure is run, so only INVOICE_EXPORT
            // procedures can produce an attachment.
            if (customProc.type != CustomReportFormatEnums.CUSTOM_PROCEDURE_TYPES.INVOICE_EXPORT)
            {
                throw new DataValidationException(CUSTOM_PROC_NOT_FOR_INVOICE_USE);
            }

            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, emailInvoice.customerId));
            parms.Add(SqlParameterHelper.createSqlParameter("@InvoiceNumber", SqlDbType.Decimal, emailInvoice.invoiceNumber, (byte)19, (byte)2));
            // customProc.sql is run as the stored procedure name, with the customer id and the
            // decimal(19,2) invoice number.
            DataTable invoiceCustomDataTable = this.db.FetchSP(customProc.sql, parms).GetFirstTable();

            byte[] fileData;
            string fileExt;
            // A linked report format renders the rows as a PDF. Without one, the rows are written
            // out as CSV.
            if (customProc.customReportFormatId.HasValue)
            {
                ICustomReportFormatService formatService = new CustomReportFormatService();
                IActiveReportsServiceProxy reportsService = new ActiveReportsServiceProxy();
                CustomReportFormat reportFormat = formatService.Get(customProc.customReportFormatId.Value, user.ElevatePrivilege());
                fileData = reportsService.GenerateRpxReportPdf(invoiceCustomDataTable, reportFormat.layoutInfo);
                fileExt = ".pdf";
            }
            else
            {
                MemoryStream csv = ReportService.GenerateCsvFromDatatable(invoiceCustomDataTable);
                fileData = csv.ToArray();
                fileExt = ".csv";
            }

            string fileName;
            // An outputFileSpecifier of "Export" with a CSV gives "Export.csv". Otherwise the name
            // follows the pattern "Invoice1042.csv".
            if (!string.IsNullOrWhiteSpace(customProc.outputFileSpecifier))
                fileName = customProc.outputFileSpecifier + fileExt;
            else
                fileName = "Invoice" + emailInvoice.invoiceNumber.ToString() + fileExt;

            return (fileData, fileName);
        }

        private InvoiceSummary FillInvoiceSummaryFromDataRow(DataRow row, int custId)
        {
            InvoiceSummary invoiceSum = new InvoiceSummary
            {
                invoiceNumber = (decimal)row["InvoiceNumber"],
                date = row["CreatedWhen"] is DBNull ? (DateTime?)null : (DateTime)row["CreatedWhen"]
            };

            // The summary total is the grandTotal of a separate per-invoice totals query.
            invoiceSum.invoiceTotal = this.GetInvoiceTotals(custId, invoiceSum.invoiceNumber).grandTotal;

            return invoiceSum;
        }

        private InvoiceTotals GetInvoiceTotals(int custId, decimal invoiceNumber)
        {
            // invoiceNumber is set up front, so it is filled in even when the procedure returns no
            // row.
            InvoiceTotals invoiceTotals = new InvoiceTotals { invoiceNumber = invoiceNumber };

            List<SqlParameter> spParams = new List<SqlParameter>();
            spParams.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId));
            spParams.Add(SqlParameterHelper.createSqlParameter("@InvoiceNumber", SqlDbType.Decimal, invoiceNumber, (byte)19, (byte)2));
            using (DataSet ds = this.db.FetchSP("spWS_GetInvoiceTotals", spParams))
            {
                DataRow invoiceTotalsRow = ds?.GetFirstRow();
                // When no row comes back, both totals keep their defaults. Null OnDemand or Routed
                // values fall back to zero.
                if (invoiceTotalsRow != null)
                {
                    invoiceTotals.onDemandTotal = invoiceTotalsRow.GetFromDB("OnDemand", decimal.Zero);
                    invoiceTotals.routedTotal = invoiceTotalsRow.GetFromDB("Routed", decimal.Zero);
                }
            }

            return invoiceTotals;
        }
    }
}
