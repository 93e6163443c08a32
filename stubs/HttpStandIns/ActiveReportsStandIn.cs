// Stands in for the ActiveReports rendering service (not to be had here), which turns a report layout and its data
// into a PDF. This stand-in renders no layout: it answers each request with a minimal PDF (as the JSON byte array the
// service returns) whose page lists the data the request carries, one line per data row ("Column: value; ...").
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HttpStandIns
{
    public class ActiveReportsStandIn : StandInServer
    {
        public ActiveReportsStandIn(string prefix) : base(prefix)
        {
            Handle("/GenerateInvoiceRpxPdf", r => JsonConvert.SerializeObject(Pdf(Rows(JObject.Parse(r.Body)["invoiceData"]))));
            Handle("/GenerateRpxReportPdf", r => JsonConvert.SerializeObject(Pdf(Rows(JObject.Parse(r.Body)["table"]))));
        }

        /// <summary>The rows of a DataTable as the proxy's DataContractJsonSerializer wrote it (XML schema + diffgram, or JSON rows).</summary>
        public static List<string> Rows(JToken table)
        {
            var lines = new List<string>();
            if (table == null || table.Type == JTokenType.Null) return lines;
            if (table.Type == JTokenType.String)
            {
                string xml = (string)table;
                XElement root = XElement.Parse("<r>" + xml + "</r>");
                XElement data = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "DocumentElement" || e.Name.LocalName == "NewDataSet")
                    ?? root.Descendants().FirstOrDefault(e => e.Name.LocalName == "diffgram");
                foreach (XElement row in (data?.Elements() ?? Enumerable.Empty<XElement>()).Where(e => e.HasElements))
                    lines.Add(string.Join("; ", row.Elements().Select(c => c.Name.LocalName + ": " + c.Value)));
                return lines;
            }
            foreach (JToken row in table is JArray ? (IEnumerable<JToken>)table : table.SelectTokens("$..*").OfType<JArray>().FirstOrDefault() ?? new JArray())
                if (row is JObject o)
                    lines.Add(string.Join("; ", o.Properties().Select(p => p.Name + ": " + p.Value)));
            return lines;
        }

        /// <summary>A one-page PDF 1.4 with the lines as text (Helvetica 9 pt).</summary>
        public static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 9 Tf 36 806 Td 11 TL\n");
            foreach (string line in lines)
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
            text.Append("ET");
            string content = text.ToString();

            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.GetEncoding(28591).GetByteCount(content) + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }
    }
}
