using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using Xunit;

/// <summary>The advanced designer (DesignCtrl) over AJAX on the UI site, as the client posts its design grid.</summary>
public class AdvancedDesignerTests
{
    /// <summary>
    /// The design grid as the client posts it: a col per grid column (section label, row number, then the report's
    /// columns by width), each section's label cell on its first row, the row number, then the row's cells (text, attributes).
    /// </summary>
    static string Grid(int[] widths, params object[][] rows)
    {
        var html = new StringBuilder("<table><col><col>" + string.Concat(widths.Select(w => "<col style=\"width:" + w + "px\">")));
        for (int r = 0; r < rows.Length; r++)
        {
            var row = rows[r];   // section, group, row attributes, cells: "text" or "attrs|text"
            bool first = r == 0 || (string)rows[r - 1][0] != (string)row[0] || (string)rows[r - 1][1] != (string)row[1];
            int span = rows.Skip(r).TakeWhile(x => (string)x[0] == (string)row[0] && (string)x[1] == (string)row[1]).Count();
            html.Append("<tr " + row[2] + ">" + (first ? "<th rowspan=\"" + span + "\" data-section=\"" + row[0] + "\" data-group=\"" + row[1] + "\"" + (row.Length > 4 ? " data-shading=\"" + row[4] + "\"" : "") + "></th>" : "") + "<th>" + (r + 1) + "</th>");
            foreach (string cell in (string[])row[3])
                html.Append("<td style=\"text-align:left\" " + (cell.Contains("|") ? cell.Replace("|", ">") : ">" + cell) + "</td>");
            html.Append("</tr>");
        }
        return html.Append("</table>").ToString();
    }

    static JToken Save(AdminSite site, string grid, string reportData)
    {
        return site.Call("Callbacks.Design.SaveReport", grid, reportData, true, true, new object[0]);
    }

    [Fact]
    public void AdvancedReportIsDesignedSavedReopenedAndRun()
    {
        using (var site = new AdminSite())
        {
            // an express layout on the customers data object, sorted on the region it groups by, saved as an advanced report
            var express = new
            {
                Name = new { Name = "Sales\\Advanced", OriginalName = "" },
                Description = new { Description = "" },
                Categories = new { Categories = new[] { new { Name = "customers", Category = "customers" } } },
                Filters = new { FilterGridInfo = "<table></table>" },
                Sorts = new { Sorts = new[] { new { SortText = "customers.region", SortAscending = true }, new { SortText = "customers.name", SortAscending = true } } },
                Layout = new { Columns = new[] { new { Width = 150, HeaderCell = new { Text = "Customer" }, BodyCell = new { Text = "customers.name" }, AggregateMethod = "none", GroupTotalCells = new object[0] } } },
                Options = new { ExportType = "csv", NoDataRenderType = "ShowReport", FilterExecutionWindow = "default", AllowExportCsv = true }
            };
            Assert.True((bool)site.Call("Controls.SimpleDesignCtrl.SaveExpressCallback", AdminSite.Obj("Client.ClientExpressReport", express), true, true, null)["value"]["didSaveOccur"]);

            // opened in the advanced designer, then changed: columns added (one a formula), a number format, a group on the region,
            // the detail rows shaded and taller; saved and opened again
            var opened = site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Advanced", false, null, false)["value"];
            Assert.Equal("advanced", (string)opened["Data"]["reportType"]);
            Assert.Contains(">customers.name<", (string)opened["Html"]);
            string grid = Grid(new[] { 150, 80, 60 },
                new object[] { "Page Header", "", "", new[] { "Customer", "Id", "&lt;span&gt;Twice" } },
                new object[] { "Group Header", "customers.region", "", new[] { "customers.region", "", "" } },
                new object[] { "Detail", "", "style=\"height:30px\"", new[] { "customers.name", "data-u-format=\"Number\" data-u-decpl=\"1\"|customers.id", "=[customers.id] * 2" }, "#eeeeee" },
                new object[] { "Group Footer", "customers.region", "", new[] { "", "data-u-sum=\"1\"|customers.id", "" } });
            var saved = Save(site, grid, (string)opened["Data"]["reportData"]);
            Assert.True((bool)saved["value"]["didSaveOccur"]);
            string html = (string)site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Advanced", false, null, false)["value"]["Html"];
            Assert.Contains("<col style=\"width:80px\"", html);
            Assert.Contains("data-group=\"customers.region\"", html);
            Assert.Contains("data-shading=\"#eeeeee\"", html);
            Assert.Contains("height:30px", html);
            Assert.Contains("data-u-format=\"Number\"", html);
            Assert.Contains(" data-cellitem>&lt;span&gt;Twice</div>", html); // a title typed with a tag shows as typed
            // the grid as drawn, its body posted back with a title changed, keeps the layout
            Func<string, string> body = h => Regex.Replace(Regex.Match(h, "<table id=\"wrGridTbl\".*?</table>", RegexOptions.Singleline).Value, "<tr class=\"wrGridHeader\">.*?</tr>", "");
            Assert.True((bool)Save(site, body(html).Replace(">Customer<", ">Client<"), (string)saved["value"]["reportData"])["value"]["didSaveOccur"]);
            Assert.Equal(body(html).Replace(">Customer<", ">Client<"), body((string)site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Advanced", false, null, false)["value"]["Html"]));

            // ShowSQL: the dialog, and the SQL the report runs
            string reportData = (string)saved["value"]["reportData"];
            Assert.Contains("wrShowSQLInnerDiv", (string)site.Call("Controls.ShowSQLCtrl.LoadCallback", reportData)["value"]["Html"]);
            string sql = (string)site.Call("Callbacks.Execute.GetReportSQL", reportData, null, null, null, "html", false, null)["value"][0]["statement"];
            Assert.Contains("customers", sql);

            // the stored report runs: each region, its customers, and their ids totalled under them
            string xml = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Advanced.wr"));
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.DataSources.Add(new DataSource { Id = 1, Name = "Seed", DbType = "postgres", DataConnStr = AdminSite.Pg });
            pageInfo.SetupData.Entities.Add(new Entity { Id = "customers", Name = "customers", DbName = "customers", DataSourceId = 1 });
            var csv = ((Report)ReportObject.FromClientSideData(pageInfo, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)))).GetExecuteCsv().Replace("\r\n", "\n");
            Assert.Contains("North\nAlder,1.0,2\nCedar,3.0,6\n,4", csv);

            // harmless mistakes: a formula the report errors list shows when it opens; no name (a message, nothing stored)
            Save(site, Grid(new[] { 100 }, new object[] { "Detail", "", "", new[] { "=ROUND(" } }), reportData);
            Assert.Contains("wrReportErrorsError", (string)site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Advanced", false, null, false)["value"]["Data"]["reportErrorsCtrlHtml"]);
            string unnamed = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"\" ReportType=\"Advanced\" />"));
            Assert.Equal("ReportNameEmptyFolderMsg", (string)Save(site, grid, unnamed)["messageText"]);
        }
    }

    /// <summary>The designer's dialogs open on the client's copy of the report (each answers with its html).</summary>
    [Fact]
    public void DesignerDialogsOpen()
    {
        using (var site = new AdminSite())
        {
            string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Dialogs\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Csv\"><Sorts><Sort SortText=\"customers.region\" AscendingFlag=\"true\" /></Sorts></Report>"));
            string grid = Grid(new[] { 100 }, new object[] { "Detail", "", "", new[] { "customers.name" } });
            Func<string, object[], string> html = (call, args) =>
            {
                var answer = site.Call(call, args);
                Assert.True(answer["value"] is JObject, call + ": " + answer);
                return (string)answer["value"]["Html"];
            };
            // the group dialog offers the sorted fields and their data objects to break on
            Assert.Contains(">customers.region</option>", html("Controls.DesignGroupCtrl.LoadCallback", new object[] { reportData, "Header" }));
            // a repeating group on it, saved, opens again between its start and end rows
            string marker = "<th></th><th></th><th></th></tr>";
            string repeating = "<table><col><col><col style=\"width:100px\"><tr><th data-subrep-start=\"1\" data-group=\"customers.region\">" + marker +
                "<tr><th data-section=\"Detail\"></th><th>1</th><td style=\"text-align:left\">customers.name</td></tr><tr><th data-subrep-end=\"1\">" + marker + "</table>";
            Assert.True((bool)Save(site, repeating, reportData)["value"]["didSaveOccur"]);
            string design = html("Client.BaseDesignCtrl.LoadCallback", new object[] { "Sales\\Dialogs", false, null, false });
            Assert.Matches("data-subrep-start=\"1\" data-group=\"customers.region\".*>customers.name<.*data-subrep-end=\"1\"", design);
            Assert.Contains("CellFormatConditionalAction", html("Controls.CellFormatCtrl.LoadCallback", new object[] { grid, reportData, true }));
            Assert.Contains("RowHeightTB", html("Controls.RowHeightDialog.LoadCallback", new object[0]));
            Assert.Contains("ShadingGrid", html("Controls.SectionShadingDialog.LoadCallback", new object[0]));
            foreach (var call in new[] { "ColumnWidthDialog", "DataFormatDialog", "BordersDialog", "ReportDebugPackageCtrl" })
                html("Controls." + call + ".LoadCallback", new object[0]);
            html("Controls.ColumnInfoDialog.LoadCallback", new object[] { reportData, 0 });
            html("Controls.LinkedActionCtrl.LoadCallback", new object[] { "" });
            html("Controls.CodeEditorDialog.LoadCallback", new object[] { -1, "ServerEvent" });

            // the report events dialog: an event set on the report is kept in its client copy and shown again
            string events = "<table><tr><td data-key=\"event\"><select><option value=\"PromptParameters\" selected=\"selected\"></option></select></td>" +
                "<td data-key=\"action\"><select><option value=\"7\" selected=\"selected\"></option></select></td></tr></table>";
            string withEvent = (string)site.Call("Controls.ReportEventCtrl.OkCallback", events, reportData)["value"];
            Assert.Contains("<ServerEvent EventType=\"PromptParameters\" EventId=\"7\" />", Encoding.UTF8.GetString(Convert.FromBase64String(withEvent)));
            Assert.Contains("value=\"PromptParameters\" selected=\"selected\"", html("Controls.ReportEventCtrl.LoadCallback", new object[] { withEvent }));
        }
    }
}
