using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;

namespace WebReports.Api.Export
{
    /// <summary>The fields of a pdf template: its form's fields (check boxes and radio buttons as such).</summary>
    public static partial class PdfMerger
    {
        public static ReportPdfMapCollection GetFields(PageInfo pageInfo, string templateName)
        {
            var maps = new ReportPdfMapCollection();
            FileExporter.UseFonts();
            using (var doc = PdfReader.Open(ReportMgmtBase.GetObject(pageInfo).GetTemplateFile(templateName), PdfDocumentOpenMode.Import))
            {
                if (doc.AcroForm == null) return maps;
                foreach (string name in doc.AcroForm.Fields.Names)
                {
                    var field = doc.AcroForm.Fields[name];
                    maps.Add(new PdfMap(name)
                    {
                        OptionType = field is PdfCheckBoxField || field is PdfRadioButtonField ? PdfMapOptionType.CheckboxRadioButton : PdfMapOptionType.Text
                    });
                }
            }
            return maps;
        }
    }

    /// <summary>The fields of a Word or rtf template: its merge fields (MERGEFIELD name).</summary>
    public static partial class RtfMerger
    {
        static readonly Regex mergeField = new Regex(@"MERGEFIELD\s+""?([^\s""\\}<]+)");

        public static ReportPdfMapCollection GetFields(PageInfo pageInfo, string templateName)
        {
            string file = ReportMgmtBase.GetObject(pageInfo).GetTemplateFile(templateName), text;
            if (templateName.EndsWith(".docx", StringComparison.OrdinalIgnoreCase) || templateName.EndsWith(".docm", StringComparison.OrdinalIgnoreCase))
                using (var zip = ZipFile.OpenRead(file))
                    // the body, headers and footers; a simple field's instruction is its w:instr attribute
                    text = string.Concat(zip.Entries.Where(e => Regex.IsMatch(e.FullName, @"^word/(document|header\d*|footer\d*)\.xml$"))
                        .Select(e => { using (var reader = new StreamReader(e.Open())) return Regex.Replace(Regex.Replace(reader.ReadToEnd(), "<w:fldSimple [^>]*w:instr=\"([^\"]*)\"[^>]*>", " $1 "), "<[^>]+>", ""); }));
            else
                text = File.ReadAllText(file);
            var maps = new ReportPdfMapCollection();
            maps.AddRange(mergeField.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Select(n => new PdfMap(n)));
            return maps;
        }
    }

    /// <summary>The fields of an Excel template: its named cells.</summary>
    public static partial class ExcelMerger
    {
        public static ReportPdfMapCollection GetFields(PageInfo pageInfo, string templateName)
        {
            var maps = new ReportPdfMapCollection();
            using (var stream = File.OpenRead(ReportMgmtBase.GetObject(pageInfo).GetTemplateFile(templateName)))
            {
                var workbook = NPOI.SS.UserModel.WorkbookFactory.Create(stream);
                maps.AddRange(workbook.GetAllNames().Select(n => new PdfMap(n.NameName)));
            }
            return maps;
        }
    }
}

namespace WebReports.Api.ReportMgmt
{
    public partial class ReportMgmtBase
    {
        /// <summary>The path of a template file of the store's Templates folder.</summary>
        public string GetTemplateFile(string name) { return TemplatePath(name); }
    }
}

namespace WebReports.Api.Reports
{
    public enum PdfMapOptionType { Text = 0, CheckboxRadioButton = 1 }
    public enum PdfMapDataType { Field = 0, Report = 1 }

    /// <summary>
    /// A template field and the report cell whose value fills it (CellId, -1 for none); AllowEdit leaves a pdf field editable.
    /// A repeated field is written name[index]: FieldBaseName is the name, Index the place (0 for the first or only one).
    /// </summary>
    public partial class PdfMap
    {
        public PdfMap() { }
        public PdfMap(string fieldName) { FieldName = fieldName; }

        public string FieldName { get; set; }
        public int CellId { get; set; } = -1;
        public bool AllowEdit { get; set; }
        public PdfMapOptionType OptionType { get; set; }
        public PdfMapDataType FieldType { get; set; }
        public string FieldBaseName { get { var m = Regex.Match(FieldName ?? "", @"^(.*)\[(\d+)\]$"); return m.Success ? m.Groups[1].Value : FieldName; } }
        public int Index { get { var m = Regex.Match(FieldName ?? "", @"\[(\d+)\]$"); return m.Success ? int.Parse(m.Groups[1].Value) : 0; } }
    }

    public partial class ReportPdfMapCollection : System.Collections.Generic.List<PdfMap>
    {
        public PdfMap GetItemByName(string name) { return Find(m => m.FieldBaseName == name); }
    }

    public partial class Report
    {
        /// <summary>The template's fields the report fills (PdfTemplate names the template).</summary>
        public ReportPdfMapCollection PdfMaps { get; set; } = new ReportPdfMapCollection();
    }

    public partial class Row
    {
        /// <summary>The row's place in the session's report (-1 when it is not one of its rows).</summary>
        public int Index { get { var report = PageInfo.Active == null ? null : PageInfo.Active.Report; return report == null ? -1 : report.Rows.IndexOf(this); } }
    }

    public partial class RowCollection
    {
        public Row GetRow(int index) { return index >= 0 && index < Count ? this[index] : null; }
    }
}
