// Stands in for the ActiveReports service (a report renderer, not to be had here) that ActiveReportsServiceProxy
// posts to. It takes the JSON the proxy sends (the DataTable as DataContractJsonSerializer writes it, i.e. its XML
// schema and rows) and renders a plain one-page PDF: for /GenerateRpxReportPdf one line per data row holding, in
// the RPX layout's order, the value of every control bound to a DataField; for /GenerateInvoiceRpxPdf one line per
// invoice row with its columns; /RecordsetByteFromDataTable answers the table's rows as XML bytes. The answer is the
// byte array as JSON (base64), as the real service gave it.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HttpStandIns
{
    public class ActiveReportsStandIn : StandInServer
    {
        public ActiveReportsStandIn(string prefix) : base(prefix)
        {
            Handle("/GenerateRpxReportPdf", r =>
            {
                JObject body = JObject.Parse(r.Body);
                DataTable table = ReadTable(body["table"]);
                List<string> fields = BoundFields((string)body["rpxDocumentXml"]);
                var lines = table.Rows.Cast<DataRow>().Select(row =>
                    string.Join(" ", fields.Where(f => table.Columns.Contains(f)).Select(f => Convert.ToString(row[f]))));
                return JsonConvert.SerializeObject(Pdf(lines));
            });
            Handle("/GenerateInvoiceRpxPdf", r =>
            {
                DataTable table = ReadTable(JObject.Parse(r.Body)["invoiceData"]);
                var lines = table.Rows.Cast<DataRow>().Select(row => string.Join(" ", row.ItemArray.Select(v => Convert.ToString(v))));
                return JsonConvert.SerializeObject(Pdf(lines));
            });
            Handle("/RecordsetByteFromDataTable", r =>
            {
                DataTable table = ReadTable(JObject.Parse(r.Body)["dt"]);
                using (var writer = new StringWriter())
                {
                    table.WriteXml(writer);
                    return JsonConvert.SerializeObject(Encoding.UTF8.GetBytes(writer.ToString()));
                }
            });
        }

        /// <summary>The DataTable from its JSON form: a string of XML (schema and rows), or an array of row objects.</summary>
        private static DataTable ReadTable(JToken token)
        {
            var table = new DataTable();
            if (token == null || token.Type == JTokenType.Null) return table;
            if (token.Type == JTokenType.String)
            {
                string xml = (string)token;
                var dataSet = new DataSet();
                XElement root = XElement.Parse("<Root>" + xml + "</Root>");
                // the current rows only: a changed row's before-copy is not a row of the table
                root.Descendants(XName.Get("before", "urn:schemas-microsoft-com:xml-diffgram-v1")).Remove();
                dataSet.ReadXml(root.CreateReader(), XmlReadMode.ReadSchema);
                return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : table;
            }
            return token.ToObject<DataTable>();
        }

        /// <summary>The DataField names of the layout's controls, in the order they stand.</summary>
        private static List<string> BoundFields(string rpx)
        {
            if (string.IsNullOrWhiteSpace(rpx)) return new List<string>();
            return XDocument.Parse(rpx).Descendants()
                .Select(e => (string)e.Attribute("DataField"))
                .Where(f => !string.IsNullOrEmpty(f))
                .ToList();
        }

        /// <summary>A one-page PDF with the lines as text.</summary>
        public static byte[] Pdf(IEnumerable<string> lines)
        {
            var content = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL\n");
            foreach (string line in lines)
                content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
