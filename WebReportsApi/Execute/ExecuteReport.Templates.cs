using System;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    public partial class OutputRow
    {
        /// <summary>The report row the output row was laid out from (null for a crosstab's rows).</summary>
        public Row Source;
    }

    // The report's template (the templates dialog's PdfTemplate and field maps) filled with the run's values.
    public partial class ExecuteReport
    {
        /// <summary>
        /// Writes the run into the report's template when the template's kind fits the export type (pdf form for pdf,
        /// rtf/doc/docx for rtf and Word, xls/xlsx for Excel): each mapped field gets its cell's value, a field name[i] the
        /// value of the cell's i-th laid-out row; the output keeps the template's extension. False when no template applies.
        /// </summary>
        bool MergeTemplate()
        {
            string name = report.PdfTemplate, ext = Path.GetExtension(name ?? "").ToLowerInvariant(), file;
            if (report.PdfMaps.Count == 0 || string.IsNullOrEmpty(name) || Path.GetFileName(name) != name) return false;
            bool pdf = ext == ".pdf" && (ExportType == wrExportType.Pdf || ExportType == wrExportType.PdfSnapshot);
            bool docx = (ext == ".docx" || ext == ".docm") && (ExportType == wrExportType.Rtf || ExportType == wrExportType.Word);
            bool rtf = (ext == ".rtf" || ext == ".doc") && (ExportType == wrExportType.Rtf || ExportType == wrExportType.Word);
            bool excel = (ext == ".xlsx" || ext == ".xls" || ext == ".xlsm") && ExportType == wrExportType.Excel;
            if (!(pdf || rtf || docx || excel) || !File.Exists(file = ReportMgmtBase.GetObject(pageInfo).GetTemplateFile(name))) return false;
            DownloadFn = Path.ChangeExtension(DownloadFn, ext);
            Func<PdfMap, string> value = map =>
            {
                var cell = map.CellId < 0 ? null : report.Cells.GetCellById(map.CellId);
                var row = cell == null ? null : report.Rows.FirstOrDefault(r => r.Cells.Contains(cell));
                var output = row == null ? null : Output.Rows.Where(o => o.Source == row).Skip(map.Index).FirstOrDefault();
                return output == null ? "" : output.GetText(row.Cells.IndexOf(cell));
            };
            if (docx) MergeDocx(file, DownloadFn, n => { var m = report.PdfMaps.Find(x => x.FieldName == n); return m == null ? null : value(m); });
            else if (rtf)
            {
                // rtf is 7-bit text with escapes: read and written byte for byte
                var latin1 = Encoding.GetEncoding(28591);
                File.WriteAllText(DownloadFn, MergeRtf(File.ReadAllText(file, latin1), n => { var m = report.PdfMaps.Find(x => x.FieldName == n); return m == null ? null : value(m); }), latin1);
            }
            else if (pdf)
                using (var doc = PdfReader.Open(file, PdfDocumentOpenMode.Modify))
                {
                    Export.FileExporter.UseFonts();
                    foreach (var map in report.PdfMaps.Where(m => doc.AcroForm != null && doc.AcroForm.Fields[m.FieldName] != null))
                    {
                        var field = doc.AcroForm.Fields[map.FieldName];
                        var text = value(map);
                        if (field is PdfCheckBoxField) ((PdfCheckBoxField)field).Checked = text != "" && text != "0" && !text.Equals("false", StringComparison.OrdinalIgnoreCase);
                        else field.Value = new PdfString(text);
                        field.ReadOnly = !map.AllowEdit;
                    }
                    if (doc.AcroForm != null) doc.AcroForm.Elements["/NeedAppearances"] = new PdfBoolean(true);
                    doc.Save(DownloadFn);
                }
            else
            {
                NPOI.SS.UserModel.IWorkbook book;
                using (var stream = File.OpenRead(file)) book = NPOI.SS.UserModel.WorkbookFactory.Create(stream);
                foreach (var map in report.PdfMaps)
                {
                    var named = book.GetName(map.FieldName);
                    if (named == null) continue;
                    var at = new NPOI.SS.Util.AreaReference(named.RefersToFormula, book.SpreadsheetVersion).FirstCell;
                    var sheet = book.GetSheet(at.SheetName);
                    var cell = (sheet.GetRow(at.Row) ?? sheet.CreateRow(at.Row)).GetCell(at.Col) ?? sheet.GetRow(at.Row).CreateCell(at.Col);
                    double number;
                    var text = value(map);
                    if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) cell.SetCellValue(number);
                    else cell.SetCellValue(text);
                }
                using (var stream = File.Create(DownloadFn)) book.Write(stream);
            }
            return true;
        }

        /// <summary>The rtf with each {\field ...MERGEFIELD name...} group that has a value replaced by the value's text.</summary>
        static string MergeRtf(string rtf, Func<string, string> value)
        {
            var sb = new StringBuilder();
            int pos = 0;
            for (int start; (start = rtf.IndexOf(@"{\field", pos, StringComparison.Ordinal)) >= 0;)
            {
                int depth = 0, end = start;
                for (; end < rtf.Length; end++)
                {
                    if (rtf[end] == '\\') end++;
                    else if (rtf[end] == '{') depth++;
                    else if (rtf[end] == '}' && --depth == 0) break;
                }
                var m = System.Text.RegularExpressions.Regex.Match(rtf.Substring(start, Math.Min(end + 1, rtf.Length) - start), @"MERGEFIELD\s+""?([^\s""\\}<]+)");
                var text = m.Success ? value(m.Groups[1].Value) : null;
                sb.Append(rtf, pos, start - pos);
                if (text == null) sb.Append(rtf, start, Math.Min(end + 1, rtf.Length) - start);
                else foreach (var ch in text) sb.Append(ch == '\\' || ch == '{' || ch == '}' ? "\\" + ch : ch > 127 ? "\\u" + (short)ch + "?" : ch.ToString());
                pos = Math.Min(end + 1, rtf.Length);
            }
            return sb.Append(rtf, pos, rtf.Length - pos).ToString();
        }
    }
}
