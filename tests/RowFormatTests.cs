using System;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using Xunit;

/// <summary>What the advanced designer saves of a row's look (height, section shading, conditional formats) in the html run, and its grids' control templates.</summary>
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

    [Fact]
    public void TallerShadedRowsAndConditionalFormatsShowInTheHtmlRun()
    {
        // a detail row 30px high, shaded in two colours in turn; the id bold past 2 and blue in the North
        string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Shaded\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"customers.id\" AscendingFlag=\"true\" /></Sorts></Report>"));
        string grid = "<table><col><col><col style=\"width:100px\"><col style=\"width:60px\"><tr style=\"height:30px\"><th data-section=\"Detail\" data-group=\"\" data-shading=\"#eeeeee|#ffffff\"></th><th>1</th>" +
            "<td style=\"text-align:left\">customers.name</td><td style=\"text-align:left\" data-u-cond=\"CellValue()&gt;2~Bold~true|[customers.region]=&quot;North&quot;~ForeColor~#0000ff\">customers.id</td></tr></table>";
        Assert.True((bool)Value("Callbacks.Design.SaveReport", grid, reportData, true, true, new object[0])["didSaveOccur"]);

        string data = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Shaded", "html", false, true, "")["Data"]["ReportData"];
        string id = (string)Value("Callbacks.Execute.StartExecute", data, "", "", null, "html", true, null, null, null, null)["ExecutionId"];
        string tempPath = SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
        string html = (string)Value("Controls.HtmlViewer.GetPage", id, 1)["Html"];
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
