using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Report helpers used by the invoice e-mails (spreadsheet attachments).
    /// </summary>
    public class ReportService
    {
        private const string CSV_SEPARATOR = ",";
        private const string CSV_LINE_END = "\r\n";

        /// <summary>
        /// Writes a data table as CSV: a header row of the column names, then one line per row.
        /// Fields holding a comma, a quote or a line break are quoted, with quotes doubled.
        /// </summary>
        /// <param name="table">The table to write</param>
        /// <returns>A stream positioned at its start, holding the CSV text (UTF-8)</returns>
        public static MemoryStream GenerateCsvFromDatatable(DataTable table)
        {
            if (table == null) throw new ArgumentNullException(nameof(table));

            var csv = new StringBuilder();

            csv.Append(string.Join(CSV_SEPARATOR, table.Columns.Cast<DataColumn>().Select(c => CsvField(c.ColumnName))));
            csv.Append(CSV_LINE_END);

            foreach (DataRow row in table.Rows)
            {
                // Deleted rows are skipped because reading ItemArray on a deleted row throws.
                if (row.RowState == DataRowState.Deleted) continue;

                csv.Append(string.Join(CSV_SEPARATOR, row.ItemArray.Select(v => CsvField(v is DBNull || v == null ? string.Empty : Convert.ToString(v)))));
                csv.Append(CSV_LINE_END);
            }

            var stream = new MemoryStream();
            // UTF-8 without a byte order mark, so the first header name is not prefixed with one.
            byte[] bytes = new UTF8Encoding(false).GetBytes(csv.ToString());
            stream.Write(bytes, 0, bytes.Length);
            // The stream is rewound so readers start at the header.
            stream.Position = 0;

            return stream;
        }

        private static string CsvField(string value)
        {
            // Null and empty fields both write nothing between separators.
            if (string.IsNullOrEmpty(value)) return string.Empty;

            // Leading or trailing spaces are quoted so that CSV readers keep them.
            bool mustQuote = value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
                || value.StartsWith(" ") || value.EndsWith(" ");

            return mustQuote ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
