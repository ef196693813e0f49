using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Export
{
    /// <summary>
    /// The file outputs of a run: csv, json, excel (NPOI), pdf (PDFsharp) and rtf; each holds every laid-out row (excel, pdf and
    /// rtf in the row look and page breaks of the html run, FileExporters.RowFormat.cs).
    /// </summary>
    public static partial class FileExporter
    {
        public static void WriteCsv(ReportOutput output, string fileName)
        {
            var sb = new StringBuilder();
            foreach (var row in output.Rows)
                sb.Append(string.Join(",", Enumerable.Range(0, row.Values.Length).Select(i => Csv(row.GetText(i))))).Append("\r\n");
            File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false));
        }

        private static string Csv(string s)
        {
            return s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        public static void WriteJson(Report report, ReportOutput output, string fileName)
        {
            File.WriteAllText(fileName, JsonConvert.SerializeObject(new
            {
                name = report.Name,
                rowCount = output.DataRowCount,
                rows = output.Rows.Select(r => new { section = r.Section, values = r.Values.Select(v => v is DBNull ? null : v) })
            }, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd" }));
        }

        public static void WriteExcel(Report report, ReportOutput output, string fileName)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet(string.IsNullOrEmpty(report.BaseName) ? "Report" : report.BaseName.Length > 31 ? report.BaseName.Substring(0, 31) : report.BaseName);
            var styles = new Dictionary<string, ICellStyle>();
            for (int r = 0; r < output.Rows.Count; r++)
            {
                var row = sheet.CreateRow(r);
                var src = output.Rows[r];
                if (src.Height > 0) row.HeightInPoints = src.Height * 0.75f;
                // a row break after a row that breaks the page, where a row other than the page footer (on every html page) follows
                if (r > 0 && output.Rows[r - 1].BreaksPage && src.Section != "Page Footer") sheet.SetRowBreak(r - 1);
                for (int c = 0; c < src.Values.Length; c++)
                {
                    var v = src.Values[c];
                    var cell = row.CreateCell(c);
                    if (v is decimal || v is double || v is float || v is int || v is long || v is short) cell.SetCellValue(Convert.ToDouble(v));
                    else cell.SetCellValue(src.GetText(c));
                    var look = HtmlExporter.Look(src, c);
                    if (look.Count > 0) cell.CellStyle = ExcelStyle(book, styles, look);
                }
            }
            using (var fs = File.Create(fileName)) book.Write(fs);
        }

        /// <summary>What an rtf output opens with before its rows (a chained run joins the rows after one head).</summary>
        internal const string RtfHead = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ";

        public static void WriteRtf(ReportOutput output, string fileName)
        {
            var sb = new StringBuilder(RtfHead);
            int width = 9000 / Math.Max(1, output.ColumnCount);
            bool breaks = false;
            foreach (var row in output.Rows)
            {
                if (breaks && row.Section != "Page Footer") sb.Append(@"\page ");
                breaks = row.BreaksPage;
                sb.Append(@"\trowd");
                for (int i = 1; i <= row.Values.Length; i++) sb.Append(@"\cellx").Append(i * width);
                for (int i = 0; i < row.Values.Length; i++) sb.Append(@"\intbl {").Append(RtfLook(HtmlExporter.Look(row, i))).Append(Rtf(row.GetText(i))).Append(@"}\cell ");
                sb.Append(@"\row ");
            }
            File.WriteAllText(fileName, sb.Append("}").ToString(), Encoding.ASCII);
        }

        private static string Rtf(string s)
        {
            var sb = new StringBuilder();
            foreach (var ch in s)
                if (ch == '\\' || ch == '{' || ch == '}') sb.Append('\\').Append(ch);
                else if (ch > 127) sb.Append(@"\u").Append((short)ch).Append('?');
                else sb.Append(ch);
            return sb.ToString();
        }

        /// <summary>Gives PDFsharp fonts where it has none (before any font is used: writing, a pdf form's text fields).</summary>
        internal static void UseFonts()
        {
            if (GlobalFontSettings.FontResolver == null && Environment.OSVersion.Platform == PlatformID.Unix)
                GlobalFontSettings.FontResolver = new UnixFontResolver();
        }

        public static void WritePdf(Report report, ReportOutput output, string fileName)
        {
            UseFonts();
            var doc = new PdfDocument();
            doc.Info.Title = report.BaseName ?? "";
            var font = new XFont("Arial", 9);
            var bold = new XFont("Arial", 9, XFontStyleEx.Bold);
            PdfPage page = null;
            XGraphics gfx = null;
            double y = 0, margin = 40;
            bool breaks = false;
            var head = output.Rows.Where(r => r.Section == "Page Header").ToList();
            foreach (var row in output.Rows.Where(r => r.Section != "Page Header"))
            {
                // a new page where the page is full, and after a row that breaks the page unless the page footer (on every html page) follows
                if (gfx == null || breaks && row.Section != "Page Footer" || y > page.Height.Point - margin)
                {
                    if (gfx != null) gfx.Dispose();
                    page = doc.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                    y = margin;
                    foreach (var h in head) y = Line(gfx, h, bold, page, margin, y, output.ColumnCount);
                }
                y = Line(gfx, row, row.Section == "Detail" ? font : bold, page, margin, y, output.ColumnCount);
                breaks = row.BreaksPage;
            }
            if (gfx != null) gfx.Dispose();
            if (doc.PageCount == 0) doc.AddPage();
            doc.Save(fileName);
        }

        /// <summary>Draws the row at y in the look of its cells (its height: 14pt at least); the y below it.</summary>
        private static double Line(XGraphics gfx, OutputRow row, XFont font, PdfPage page, double margin, double y, int columns)
        {
            double width = (page.Width.Point - 2 * margin) / Math.Max(1, columns), height = Math.Max(14, row.Height * 0.75);
            for (int i = 0; i < row.Values.Length; i++)
            {
                var look = HtmlExporter.Look(row, i);
                var back = PdfColour(Get(look, "background-color"));
                if (back != null) gfx.DrawRectangle(back, new XRect(margin + i * width, y, width, height));
                gfx.DrawString(row.GetText(i), PdfFont(look, font), PdfColour(Get(look, "color")) ?? XBrushes.Black, new XRect(margin + i * width, y, width - 4, height), PdfFormat(look));
            }
            return y + height;
        }

        /// <summary>Fonts for PDFsharp where it has no platform fonts (Linux, Mono): DejaVu or Liberation Sans from the system.</summary>
        private class UnixFontResolver : IFontResolver
        {
            private static readonly string[] Dirs = { "/usr/share/fonts/truetype/dejavu", "/usr/share/fonts/truetype/liberation" };

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "bold" : "regular", false, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                var names = faceName == "bold" ? new[] { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf" } : new[] { "DejaVuSans.ttf", "LiberationSans-Regular.ttf" };
                foreach (var d in Dirs)
                    foreach (var n in names)
                        if (File.Exists(Path.Combine(d, n))) return File.ReadAllBytes(Path.Combine(d, n));
                throw new FileNotFoundException("No TrueType font found for PDF output in " + string.Join(", ", Dirs));
            }
        }
    }
}
