using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using WebReports.Api.Common;
using Xunit;

/// <summary>What the advanced designer saves of a row's look (height, section shading, conditional formats, page breaks) and a cell's style in the html run and the pdf, Excel and rtf files, and its grids' control templates.</summary>
public class RowFormatTests : IClassFixture<AdminSite>
{
    readonly AdminSite site;

    public RowFormatTests(AdminSite site) { this.site = site; }

    JToken Value(string call, params object[] args)
    {
        var answer = site.Call(call, args);
        Assert.True(answer["value"] is JObject, call + ": " + answer);
        return answer["value"];
    }

    /// <summary>Saves the design grid through the designer, runs the report as html and gives its pages by number (null past the last).</summary>
    Func<int, string> SaveAndRun(string grid, string reportData, string name)
    {
        Assert.True((bool)Value("Callbacks.Design.SaveReport", grid, reportData, true, true, new object[0])["didSaveOccur"]);
        string id = Run(name, "html");
        return page => (string)Value("Controls.HtmlViewer.GetPage", id, page)["Html"];
    }

    /// <summary>Runs the stored report to the export type as the viewer does, to its end; the run's id.</summary>
    string Run(string name, string exportType)
    {
        string data = (string)Value("Client.BaseExecuteCtrl.LoadCallback", name, "html", false, true, "")["Data"]["ReportData"];
        string id = (string)Value("Callbacks.Execute.StartExecute", data, "", "", null, exportType, true, null, null, null, null)["ExecutionId"];
        string tempPath = SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
        return id;
    }

    // by region: the name in bold red Verdana 10pt with a bottom border, a page break after Alder and after each region's footer
    static string BreaksData(string name) => Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"" + name + "\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts>" +
        "<Sort SortText=\"customers.region\" AscendingFlag=\"true\" /><Sort SortText=\"customers.name\" AscendingFlag=\"true\" /></Sorts></Report>"));
    const string BreaksGrid = "<table><col><col><col style=\"width:100px\"><tr><th data-section=\"Group Header\" data-group=\"customers.region\"></th><th>1</th><td style=\"text-align:left\">customers.region</td></tr>" +
        "<tr><th data-section=\"Detail\" data-group=\"\"></th><th>2</th><td style=\"font-family:Verdana;font-size:10pt;font-weight:bold;color:#ff0000;border-bottom:1px solid #000000;text-align:center\" data-u-cond=\"CellValue()=&quot;Alder&quot;~PageBreak~true\">customers.name</td></tr>" +
        "<tr data-pg=\"1\"><th data-section=\"Group Footer\" data-group=\"customers.region\"></th><th>3</th><td style=\"text-align:left\">End</td></tr></table>";

    [Fact]
    public void CellStylesShowAndPagesBreakAfterFlaggedRowsAndConditionalBreaks()
    {
        var pages = SaveAndRun(BreaksGrid, BreaksData("Sales\\Breaks"), "Sales\\Breaks");
        Func<string, string> name = text => "<tr class=\"wrDetail\"><td style=\"font-family:Verdana;font-size:10pt;font-weight:bold;color:#ff0000;text-align:center;border-bottom:1px solid #000000\">" + text + "</td></tr>";
        string header = "<table class=\"wrReportPage\" style=\"font-family:Arial;font-size:8pt\" data-page=\"", footer = "<tr class=\"wrGroupFooter\"><td>End</td></tr></table>";
        Assert.Equal(header + "1\"><tr class=\"wrGroupHeader\"><td>East</td></tr>" + name("Damson") + footer, pages(1));
        Assert.Equal(header + "2\"><tr class=\"wrGroupHeader\"><td>North</td></tr>" + name("Alder") + "</table>", pages(2));
        Assert.Equal(header + "3\">" + name("Cedar") + footer, pages(3));
        Assert.StartsWith(header + "4\"><tr class=\"wrGroupHeader\"><td>South</td></tr>", pages(4));
    }

    [Fact]
    public void TallerShadedRowsAndConditionalFormatsShowInTheHtmlRun()
    {
        // a detail row 30px high, shaded in two colours in turn; the id bold past 2 and blue in the North
        string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Shaded\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"customers.id\" AscendingFlag=\"true\" /></Sorts></Report>"));
        string grid = "<table><col><col><col style=\"width:100px\"><col style=\"width:60px\"><tr style=\"height:30px\"><th data-section=\"Detail\" data-group=\"\" data-shading=\"#eeeeee|#ffffff\"></th><th>1</th>" +
            "<td style=\"text-align:left\">customers.name</td><td style=\"text-align:left\" data-u-cond=\"CellValue()&gt;2~Bold~true|[customers.region]=&quot;North&quot;~ForeColor~#0000ff\">customers.id</td></tr></table>";
        string html = SaveAndRun(grid, reportData, "Sales\\Shaded")(1);
        Func<string, string> row = shading => "<tr class=\"wrDetail\" style=\"height:30px;background-color:" + shading + "\">";
        Assert.Contains(row("#eeeeee") + "<td>Alder</td><td style=\"color:#0000ff\">1</td></tr>" + row("#ffffff") + "<td>Birch</td><td>2</td></tr>" +
            row("#eeeeee") + "<td>Cedar</td><td style=\"font-weight:bold;color:#0000ff\">3</td></tr>" + row("#ffffff") + "<td>Damson</td><td style=\"font-weight:bold\">4</td></tr>", html);
    }

    [Fact]
    public void ShadingAndConditionalGridsDrawTheirControlsForNewRows()
    {
        string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Grid\" Id=\"\" ReportType=\"Advanced\" />"));
        Func<string, string> template = html => Regex.Match(html, "<div class=\"wrGridColumnTemplate\" style=\"display:none\">.*?</div></th>", RegexOptions.Singleline).Value;
        Assert.Contains("data-dropid=\"wrColorPickerDD\"", template((string)Value("Controls.SectionShadingDialog.LoadCallback")["Html"]));
        string conditional = template((string)Value("Controls.CellFormatCtrl.LoadCallback", "<table><col><col><col></table>", reportData, true)["Html"]);
        Assert.Contains("id=\"ConditionalColorChooser\"", conditional);
        Assert.Contains("name=\"HorizontalAlign\"", conditional);
    }

    [Fact]
    public void StyledRowsAndPageBreaksShowInPdfExcelAndRtf()
    {
        // the breaks grid with the region's footer on yellow: its html run's pages, then the run to each file as the viewer fetches it
        var html = SaveAndRun(BreaksGrid.Replace("text-align:left\">End", "text-align:left;background-color:#ffff00\">End"), BreaksData("Sales\\Styled"), "Sales\\Styled");
        int pages = Enumerable.Range(1, 9).First(p => html(p) == null) - 1;
        Func<string, byte[]> file = type => site.Fetch("ExecuteExport.aspx?eid=" + Run("Sales\\Styled", type) + "&l=en-us&bt=Chrome");
        using (var pdf = PdfReader.Open(new MemoryStream(file("pdf")), PdfDocumentOpenMode.Import))
        {
            Assert.Equal(4, pages);
            Assert.Equal(pages, pdf.PageCount);
            // page 1: Damson in red at 10pt in the bold face (the group rows are bold at 9pt)
            var ops = string.Join("\n", ContentReader.ReadContent(pdf.Pages[0]).OfType<COperator>().Select(o => o.OpCode.Name + " " + string.Join(" ", o.Operands)));
            var damson = Regex.Match(ops, @"rg 1 0 0\nTf (/F\d+) 10\nTd [-\d. ]+\nTj \(Damson\)");
            Assert.True(damson.Success, ops);
            Assert.Contains("Bold", pdf.Pages[0].Resources.Elements.GetDictionary("/Font").Elements.GetDictionary(damson.Groups[1].Value).Elements.GetName("/BaseFont"));
        }
        // Excel: Damson bold red Verdana 10pt, centred, a thin bottom border; the footer filled yellow; a row break after each page's last row
        var sheet = (XSSFSheet)new XSSFWorkbook(new MemoryStream(file("excel"))).GetSheetAt(0);
        Assert.Equal("Damson", sheet.GetRow(1).GetCell(0).StringCellValue);
        var style = (XSSFCellStyle)sheet.GetRow(1).GetCell(0).CellStyle;
        Assert.Equal(new object[] { true, "Verdana", 10.0, "FF0000", HorizontalAlignment.Center, BorderStyle.Thin },
            new object[] { style.GetFont().IsBold, style.GetFont().FontName, style.GetFont().FontHeightInPoints, BitConverter.ToString(style.GetFont().GetXSSFColor().RGB).Replace("-", ""), style.Alignment, style.BorderBottom });
        Assert.Equal("FFFF00", BitConverter.ToString(((XSSFCellStyle)sheet.GetRow(2).GetCell(0).CellStyle).FillForegroundXSSFColor.RGB).Replace("-", ""));
        Assert.Equal(new[] { 2, 4, 6 }, sheet.RowBreaks);
        // rtf: the name bold, a page break before each html page after the first
        string rtf = Encoding.ASCII.GetString(file("rtf"));
        Assert.Contains(@"{\b Damson}", rtf);
        Assert.Equal(pages - 1, Regex.Matches(rtf, @"\\page ").Count);
    }
}
