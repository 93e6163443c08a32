// Stands in for LordeVan.Utilities.General.GeneralUtility of the maker's utility library (not published).
// ParseOutbound fills a message format: every "[Field]" in it is replaced by the value of the column of that name
// in the given data row (dates in the given format, moved by the time zone offset in minutes); fields the row
// lacks stay as written. The first argument is the middle tier's StatusAlert, typed object here, as the library
// can't see the middle tier's types.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace LordeVan.Utilities.General
{
    public static class GeneralUtility
    {
        /// <summary>Actions queued for the message service.</summary>
        public enum ActionTypes
        {
            SEND_STATUS_ALERT = 1
        }

        private const string SIGNATURE_COLUMN = "Signature";
        private static readonly Regex FieldPattern = new Regex(@"\[([^\[\]]+)\]");

        /// <summary>Whether the text is a number.</summary>
        public static bool IsNumeric(string text)
        {
            return !string.IsNullOrWhiteSpace(text)
                && double.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>The format with its fields filled from the row; cut to length when length is positive.</summary>
        public static ParsedFormatWithAttachments ParseOutbound(object statusAlert, string fieldName, string dataSource,
            string format, int length, string dateFormat, DataRow row, int timezoneOffset, bool isHtml, bool isPreview,
            string connectionString)
        {
            return new ParsedFormatWithAttachments { Text = Fill(format, length, dateFormat, row, timezoneOffset) };
        }

        /// <summary>As ParseOutbound, with the row's signature image (column "Signature") when it has one.</summary>
        public static ParsedFormatWithAttachments ParseOutboundWithAttachments(object statusAlert, string fieldName, string dataSource,
            string format, int length, string dateFormat, DataRow row, int timezoneOffset, bool isHtml, bool isPreview,
            string connectionString)
        {
            ParsedFormatWithAttachments parsed = ParseOutbound(statusAlert, fieldName, dataSource, format, length, dateFormat,
                row, timezoneOffset, isHtml, isPreview, connectionString);
            DataColumn signature = row?.Table.Columns.Cast<DataColumn>()
                .FirstOrDefault(c => string.Equals(c.ColumnName, SIGNATURE_COLUMN, StringComparison.OrdinalIgnoreCase));
            parsed.Signature = signature == null ? null : row[signature] as byte[];
            return parsed;
        }

        private static string Fill(string format, int length, string dateFormat, DataRow row, int timezoneOffset)
        {
            if (format == null) return string.Empty;
            string text = FieldPattern.Replace(format, match =>
            {
                string field = match.Groups[1].Value.Trim();
                DataColumn column = row?.Table.Columns.Cast<DataColumn>()
                    .FirstOrDefault(c => string.Equals(c.ColumnName, field, StringComparison.OrdinalIgnoreCase));
                if (column == null) return match.Value;
                object value = row[column];
                if (value == null || value is DBNull) return string.Empty;
                if (value is DateTime date)
                {
                    date = date.AddMinutes(timezoneOffset);
                    return string.IsNullOrEmpty(dateFormat) ? date.ToString(CultureInfo.InvariantCulture) : date.ToString(dateFormat, CultureInfo.InvariantCulture);
                }
                if (value is byte[]) return string.Empty;
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            });
            return length > 0 && text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
