using System;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using Xunit;

/// <summary>What the advanced designer saves of a row's look (height, section shading, conditional formats, page breaks) and a cell's style in the html run, and its grids' control templates.</summary>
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

    /// <summary>Saves the design grid through the designer, runs the report as html and gives its pages by number.</summary>
    Func<int, string> SaveAndRun(string grid, string reportData, string name)
    {
        Assert.True((bool)Value("Callbacks.Design.SaveReport", grid, reportData, true, true, new object[0])["didSaveOccur"]);
        string data = (string)Value("Client.BaseExecuteCtrl.LoadCallback", name, "html", false, true, "")["Data"]["ReportData"];
        string id = (string)Value("Callbacks.Execute.StartExecute", data, "", "", null, "html", true, null, null, null, null)["ExecutionId"];
        string tempPath = SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
        return page => (string)Value("Controls.HtmlViewer.GetPage", id, page)["Html"];
    }

    [Fact]
    public void CellStylesShowAndPagesBreakAfterFlaggedRowsAndConditionalBreaks()
    {
        // by region: the name in bold red Verdana 10pt with a bottom border, a page break after Alder and after each region's footer
        string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Breaks\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"customers.region\" AscendingFlag=\"true\" /><Sort SortText=\"customers.name\" AscendingFlag=\"true\" /></Sorts></Report>"));
        string grid = "<table><col><col><col style=\"width:100px\"><tr><th data-section=\"Group Header\" data-group=\"customers.region\"></th><th>1</th><td style=\"text-align:left\">customers.region</td></tr>" +
            "<tr><th data-section=\"Detail\" data-group=\"\"></th><th>2</th><td style=\"font-family:Verdana;font-size:10pt;font-weight:bold;color:#ff0000;border-bottom:1px solid #000000;text-align:center\" data-u-cond=\"CellValue()=&quot;Alder&quot;~PageBreak~true\">customers.name</td></tr>" +
            "<tr data-pg=\"1\"><th data-section=\"Group Footer\" data-group=\"customers.region\"></th><th>3</th><td style=\"text-align:left\">End</td></tr></table>";
        var pages = SaveAndRun(grid, reportData, "Sales\\Breaks");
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
}
