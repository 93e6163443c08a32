/*
 * Reads custom report definitions and runs them against the database. `GetReports` lists the
 * reports for a report type, and `GetRpx` returns a report's stored layout. `GetReportDataTable`
 * calls `GetQuery`, which first checks the supplied name/value pairs against the parameters
 * expected for the report type. It then checks the names and builds a command text from either a
 * default procedure name or the SQL stored for a procedure id. The text is run through
 * `FetchNonSP`, and validation or execution problems reach the caller as
 * `DataValidationException`.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess
{
    public class ReportDbLayer : IReportDbLayer
    {
        private IdbUtility db;
        /// <summary>
        /// The shown code logs through `_log` directly.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ReportDbLayer));
        private static log4net.ILog log { get { return _log; } }
        
        public const string SP_GET_CUSTOM_PROCEDURE_TYPE_INFO = "spWS_GetCustomProcedureTypes";
        public const string SP_GET_CUSTOM_PROCEDURES = "spWS_GetCustomProcedures";
        public const string SP_GET_CUSTOM_REPORT_FORMAT = "spWS_GetCustomReportFormat";
        private const string SP_GET_PRINTER_LOOKUP = "spWS_GetPrinterLookup";

        /// <summary>
        /// In this message, {0} is the procedure id and {1} is the first space-separated word of
        /// the failed command text.
        /// </summary>
        public const string CUSTOM_REPORT_SP_ERROR = "The custom report (id: {0}) ran into an error in Procedure: {1}. Please see the logs for further details";
        public const string SP_DATA_NOT_FOUND = "No custom procedure found for id: {0}";

        public ReportDbLayer()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public ReportDbLayer(IdbUtility db)
        {
            this.db = db;
        }

        public ReportInfos GetReports(string userName, ShipmentEnums.REPORT_TYPE reportType, bool includeDefaults) 
        {
            ReportInfos reportsInfo = new ReportInfos();
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("@Type", SqlDbType.Int, (int)reportType));
            parameters.Add(new Parameter("@IncludeNegative", SqlDbType.Bit, includeDefaults));
            if (!string.IsNullOrEmpty(userName))
                parameters.Add(new Parameter("@UserID", SqlDbType.VarChar, userName, 50));

            using (DataSet reports = db.FetchSP(SP_GET_CUSTOM_PROCEDURES, parameters))
            {
                DataTable reportsTable = reports != null ? reports.GetFirstTable() : null;
                if (reportsTable != null)
                {
                    foreach (DataRow reportRow in reportsTable.Rows)
                    {
                        reportsInfo.Add(
                        new ReportInfo
                        {
                            description = reportRow["Description"].ToString(),
                            procedureId = (int)reportRow["ProcedureID"],
                            reportId = reportRow.GetFromDB<int>("CustomReportFormatID"),
                            isDefault = reportRow["SQL"].ToString() == "spWS_GetOrderShippingLabelRapidShip" && reportType == ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL
                        });
                    }
                }
            }

            return reportsInfo;
        }

        public string GetRpx(int reportId)
        {
            string result = String.Empty;
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("@CustomReportFormatID", SqlDbType.Int, reportId));

            // Any failure while fetching is logged and swallowed, so callers get an empty string
            // both on error and when no row exists.
            try
            {
                using (DataSet rpxDataSet = db.FetchSP(SP_GET_CUSTOM_REPORT_FORMAT, parameters))
                {
                    DataRow rpxDataRow = rpxDataSet != null ? rpxDataSet.GetFirstRow() : null;
                    if (rpxDataRow != null)
                        result = rpxDataRow["LayoutInfo"].ToString();
                }
            }
            catch (Exception ex)
            {
                _log.Warn("ShippingLabel_GetRPX failed", ex);
            }

            return result;
        }

        public DataTable GetReportDataTable(
            string procedureId, 
            string defaultSp, 
            ShipmentEnums.REPORT_TYPE reportType, 
            params KeyValuePair<string, string>[] parameters)
        {
            DataSet ds = null;
            string sqlQuery = GetQuery(procedureId, defaultSp, reportType, parameters);
            // A null or empty command text is reported as not found for the given id.
            if (string.IsNullOrEmpty(sqlQuery))
                throw new DataValidationException(string.Format(SP_DATA_NOT_FOUND, procedureId ));

            // Only execution sits in this try, so validation exceptions thrown by `GetQuery` reach
            // the caller unchanged.
            try
            {
                ds = db.FetchNonSP(sqlQuery);
            }
            catch (Exception ex)
            {
                _log.Warn("ShippingLabel_GetReportDataTable failed", ex);
                // The first word of the command text is the procedure name, which is used in the
                // error message.
                throw new DataValidationException(string.Format(CUSTOM_REPORT_SP_ERROR, procedureId, sqlQuery.Split(' ')[0]));
            }

            return ds != null ? ds.GetFirstTable() : null;
        }

        public string GetSqlFromStoredProcedure(string procedureId, ShipmentEnums.REPORT_TYPE reportType)
        {
            int id = 0;
            // Ids that don't parse as an integer return null without a database call.
            if (int.TryParse(procedureId, out id))
            {
                List<Parameter> parameters = new List<Parameter>() { new Parameter("@Type", SqlDbType.Int, reportType), new Parameter("@ProcedureID", SqlDbType.Int, procedureId) };
                using (DataSet ds = db.FetchSP(SP_GET_CUSTOM_PROCEDURES, parameters))
                {
                    DataRow dr = ds != null ? ds.GetFirstRow() : null;
                    if (dr != null)
                        return dr.GetFromDB<string>("SQL");
                }
            }
            return null;
        }

        private string GetQuery(
            string procedureId, 
            string defaultSp, 
            ShipmentEnums.REPORT_TYPE reportType,
            params KeyValuePair<string, string>[] parameters)
        {
            // Runs first, so a missing expected parameter is reported before any name-format
            // check.
            ValidateSpParameters(reportType, parameters);
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                if (!IsSqlIdentifier(kvp.Key))
                    throw new DataValidationException("Parameter name " + kvp.Key + " is not valid.");
            }
            // Each value is wrapped in single quotes, with embedded quotes doubled and null sent
            // as empty. For example, (OrderId, "12") and (Note, "O'Neil") become "@OrderId='12',
            // @Note='O''Neil'".
            string sqlParamString = string.Join(", ", parameters.Select(kvp => "@" + kvp.Key + "='" + (kvp.Value ?? string.Empty).Replace("'", "''") + "'"));

            string sqlQuery = null;
            if (procedureId == "default")
            {
                if (!IsSqlObjectName(defaultSp))
                    throw new DataValidationException("Procedure name " + defaultSp + " is not valid.");
                // For the "default" id, the given procedure name is used directly once it passes
                // the object-name check, for example "spX @OrderId='12'".
                sqlQuery = defaultSp + " " + sqlParamString;
            }
            else
            {
                string sql = GetSqlFromStoredProcedure(procedureId, reportType);
                if (sql == "spWS_GetOrderShippingLabelRapidShip")
                {
                    // The RapidShip label procedure is sent only the first pair, so the position
                    // of the pairs in the call matters.
                    KeyValuePair<string, string>[] rapidShipParameters = { parameters[0] };
                    sqlParamString = string.Join(", ", rapidShipParameters.Select(kvp => "@" + kvp.Key + "='" + (kvp.Value ?? string.Empty).Replace("'", "''") + "'"));
                }
                sqlQuery = sql + " " + sqlParamString;
            }

            return sqlQuery;
        }

        private static bool IsSqlIdentifier(string name)
        {
            // Rejects empty names and names that start with a digit or '$'. "OrderId" passes,
            // while "1abc" and "a-b" fail.
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]) || name[0] == '$')
                return false;
            // `char.IsLetterOrDigit` also accepts non-Latin letters and digits.
            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$');
        }

        private static bool IsSqlObjectName(string name)
        {
            // Each dot-separated part must be a plain identifier or a bracketed part whose first
            // ']' is its last character. "dbo.[My Proc]" passes, "[a]b]" fails, and "[]" is too
            // short.
            return !string.IsNullOrEmpty(name) && name.Split('.').All(part =>
                IsSqlIdentifier(part) ||
                (part.Length > 2 && part[0] == '[' && part.IndexOf(']') == part.Length - 1));
        }

        private Dictionary<string, string> GetExpectedSqlParameters(ShipmentEnums.REPORT_TYPE reportType)
        {
            List<Parameter> parameters = new List<Parameter>() { new Parameter("@TypeId", SqlDbType.Int, reportType) };
            using (DataSet ds = db.FetchSP(SP_GET_CUSTOM_PROCEDURE_TYPE_INFO, parameters))
            {
                DataRow dr = ds != null ? ds.GetFirstRow() : null;
                if (dr != null)
                {
                    string sqlParamsStr = dr.GetFromDB<string>("SqlParameters");
                    if (!string.IsNullOrEmpty(sqlParamsStr))
                    {
                        // The delimiter is the literal three characters backslash, n, comma, so
                        // "@OrderId int\n,@UserId varchar(50)" stored with a literal backslash
                        // splits into two entries.
                        string[] sqlParams = sqlParamsStr.Split(new string[] { "\\n," }, StringSplitOptions.RemoveEmptyEntries);
                        Dictionary<string, string> returnVal = new StringKeyDictionary<string>(ignoreCase: true);
                        foreach (string sqlParam in sqlParams)
                        {
                            // The first space-separated word is the parameter name and the second
                            // is its type. Entries with fewer than two words are skipped, and a
                            // repeated name makes `Add` throw.
                            string[] paramInfo = sqlParam.Split(' ');
                            if (paramInfo.Length > 1)
                            {
                                returnVal.Add(paramInfo[0], paramInfo[1]);
                            }
                        }
                        return returnVal;
                    }
                }
            }
            // Null means the report type has no row or no listed parameters, and
            // `ValidateSpParameters` then checks nothing.
            return null;
        }

        private void ValidateSpParameters
        (ShipmentEnums.REPORT_TYPE reportType, params KeyValuePair<string, string>[] parameters)
        {
            Dictionary<string, string> expectedSqlParameters = GetExpectedSqlParameters(reportType);
            // Names are compared without '@' and in lower case, so a supplied "ORDERID" satisfies
            // an expected "@OrderId".
            Func<string, string> sanitizeKey = key => key.Replace("@", string.Empty).ToLower();
            if (expectedSqlParameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in expectedSqlParameters)
                {
                    // Only missing expected names fail, and extra supplied pairs are allowed
                    // through.
                    if (!parameters.Select(x => sanitizeKey(x.Key)).Contains(sanitizeKey(kvp.Key)))
                        throw new DataValidationException("Parameter " + kvp.Key + " of type " + kvp.Value + " is missing.");
                }
            }
        }

        public string GetPrinterNameForOrder(decimal orderId)
        {
            List<Parameter> parameters = new List<Parameter>() { new Parameter("@OrderId", SqlDbType.Int, orderId) };
            using (DataSet ds = db.FetchSP(SP_GET_PRINTER_LOOKUP, parameters))
            {
                DataRow dr = ds != null ? ds.GetFirstRow() : null;
                // The printer name is the first column of the first row, and null is returned when
                // the lookup finds no row.
                return dr != null ? dr[0].ToString() : null;
            }
        }
    }
}
