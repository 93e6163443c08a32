using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using System.Data;

namespace LordeVan.MiddleTier.DataAccess
{
    /// <summary>
    /// Defines an interface for a database layer that can be called in order get report data.
    /// </summary>
    public interface IReportDbLayer
    {
        /// <summary>
        /// includeDefaults is a plain flag on the same call rather than a separate lookup.
        /// </summary>
        ReportInfos GetReports(string userName, ShipmentEnums.REPORT_TYPE reportType, bool includeDefaults);

        string GetRpx(int reportId);

        /// <summary>
        /// Because of params, callers may pass any number of name/value pairs; passing none gives
        /// an empty array, not null.
        /// </summary>
        DataTable GetReportDataTable(string procedureId, string defaultSp, ShipmentEnums.REPORT_TYPE reportType, params KeyValuePair<string, string>[] parameters);

        string GetPrinterNameForOrder(decimal orderId);

        string GetSqlFromStoredProcedure(string procedureId, ShipmentEnums.REPORT_TYPE reportType);
    }
}
