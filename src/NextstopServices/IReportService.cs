/*
 * Declares report generation into bytes or a CSV stream, report lookup by procedure id or by user
 * name and report type, and sending file bytes to a named cloud printer.
 */
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.GoogleCloudPrint;
using LordeVan.MiddleTier.Utility;
using System.Collections.Generic;
using System.IO;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IReportService
    {
        /// <summary>
        /// spParameters is a params array, so callers may pass any number of name/value pairs,
        /// including none.
        /// </summary>
        byte[] GenerateReport(ReportInfo info, ShipmentEnums.REPORT_TYPE reportType, string defaultSp, params KeyValuePair<string, string>[] spParameters);
        Stream GenerateReportCsv(OrderReports orders, string detailLevelIn, User user);
        ReportInfo GetReportInfo(int procedureId, string userName, ShipmentEnums.REPORT_TYPE reportType);
        ReportInfos GetReports(string username, ShipmentEnums.REPORT_TYPE reportType);
        bool CloudPrint(string printerName, string jobName, byte[] fileBytes, User user, MarginsTicketItem margins = null);
    }
}
