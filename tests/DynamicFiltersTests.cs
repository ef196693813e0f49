using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;
using static ReportDialogsTests;

/// <summary>The html options' dynamic filters and sorts, the linked report's fields, the custom windows and date popup, remote parameter dropdowns.</summary>
public class DynamicFiltersTests
{
    static AdminSite Site(string general, string setup = "") => new AdminSite(root =>
    {
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</General>", general + "</General>").Replace("</WebReportsConfig>", setup + "</WebReportsConfig>"));
    });

    [Fact]
    public void DynamicFiltersAndSortsAreSavedReopenedAndRun()
    {
        using (var site = Site("<AllowInteractiveHtml>true</AllowInteractiveHtml>"))
        {
            string reportData = SavedReport(site, "Sales\\Dyn");
            var loaded = V(site, site.Call("Controls.ReportOptionsHtmlDialog.LoadCallback", reportData));
            Assert.Contains("DynamicFiltersFieldText", (string)loaded["Html"]);
            Assert.Contains("DynamicSortsFieldTitle", (string)loaded["Html"]);
            var data = (JObject)loaded["Data"];
            data["Filters"]["Filters"] = JArray.FromObject(new[] { new { Id = "", Title = "Region", Text = "customers.region", SortDirection = "descending", Type = "multichoice", Break = "", ShouldDisplay = true,
                Format = new { Type = "General" }, Values = new[] { "South" }, DataType = 0 } });
            data["Sorts"]["ShowSorts"] = false;
            data["Sorts"]["Sorts"][1]["Title"] = "By name";
            string xml = Save(site, "Sales\\Dyn", (string)V(site, site.Call("Controls.ReportOptionsHtmlDialog.OkCallback", AdminSite.Obj("Client.ClientReportOptionsHtml", data), reportData))["reportData"]);

            // reopened: the filter, its type and value, the sort's title and the sorts switched off
            var again = V(site, site.Call("Controls.ReportOptionsHtmlDialog.LoadCallback", Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))))["Data"];
            var filter = again["Filters"]["Filters"].Single();
            Assert.Equal(new object[] { "Region", "customers.region", "multichoice", "descending", "South" }, new object[] { (string)filter["Title"], (string)filter["Text"], (string)filter["Type"], (string)filter["SortDirection"], (string)filter["Values"][0] });
            Assert.Equal(new object[] { false, "By name" }, new object[] { (bool)again["Sorts"]["ShowSorts"], (string)again["Sorts"]["Sorts"][1]["Title"] });

            // the viewer's run offers the filter in its dock, no interactive sorts, and runs on the filter's value
            var run = V(site, site.Call("Callbacks.Execute.StartExecuteStartupReport", "Sales\\Dyn", false));
            Assert.Equal("customers.region", (string)run["HtmlOptions"]["DockFilters"]["Filters"][0]["Text"]);
            Assert.False((bool)run["HtmlOptions"]["CanSort"]);
            Assert.Equal("Customer\nSouth\nBirch", Csv(xml));
            // the report's own or-ed filters narrowed as a whole by the dock's value: (Alder or Birch) and South
            string ored = System.Text.RegularExpressions.Regex.Replace(xml, "<Filters ?/>|<Filters>.*?</Filters>", "<Filters><Filter FilterText=\"customers.name\" Operator=\"EqualTo\"><Value>Alder</Value></Filter>"
                + "<Filter FilterText=\"customers.name\" Operator=\"EqualTo\" AndFlag=\"false\"><Value>Birch</Value></Filter></Filters>");
            Assert.Equal("Customer\nSouth\nBirch", Csv(ored));
        }
    }

    [Fact]
    public void LinkedReportFieldsTabListsBothReportsFields()
    {
        using (var site = Site("<IsShowLinkReportFields>true</IsShowLinkReportFields>"))
        {
            string reportData = SavedReport(site, "Sales\\Link");
            string html = (string)V(site, site.Call("Controls.LinkedReportFieldsCtrl.ReloadCallback", "Sales\\Link", reportData, null))["Html"];
            Assert.Contains("<option selected=\"selected\" value=\"customers\">", html);
            // a linked report that is no longer in the store: the tab opens empty
            Assert.DoesNotContain("<option", (string)V(site, site.Call("Controls.LinkedReportFieldsCtrl.ReloadCallback", "Sales\\Gone", reportData, null))["Html"]);
            // another pair of data objects chosen: the grid offers their columns for the rows the user adds
            Assert.Contains("<option value=\"customer_id\">", (string)V(site, site.Call("Controls.LinkedReportFieldsGridCtrl.ReloadCallback", "customers", "orders"))["Html"]);
            // the fields tab of the dialog opened on a link: each linked pair a row, its two fields chosen from their data objects' columns
            html = (string)V(site, site.Call("Controls.LinkedReportCtrl.LoadCallback", "Sales\\Link", reportData, null, "customers.region|^|customers.name"))["Html"];
            Assert.Contains("<option value=\"region\" selected=\"selected\">", html);
            Assert.Contains("<option value=\"name\" selected=\"selected\">", html);
        }
    }

    [Fact]
    public void CustomFilterWindowsAndDatePopupRender()
    {
        using (var site = Site("<FilterExecutionWindow>control=CustomFilterWindow;height=300;width=400</FilterExecutionWindow>"))
        {
            SavedReport(site, "Sales\\Custom");
            var custom = V(site, site.Call("Controls.ReportFiltersDialog.LoadCallback", "Sales\\Custom", true, false, null, true));
            Assert.Contains("Hello Custom Filter Dialog", (string)custom["Html"]);
            Assert.Equal(new object[] { true, 300L, 400L }, new object[] { (bool)custom["Data"]["IsCustomWindow"], (long)custom["Data"]["Height"], (long)custom["Data"]["Width"] });
            Assert.Contains("customers.region", (string)custom["Data"]["FilterString"]);
            // the date-time popup: its calendar and the half hours of its clock
            Assert.Contains(">12:30 am</div>", (string)V(site, site.Call("Controls.DateTimePopupCtrl.LoadCallback"))["Html"]);
        }
        using (var site = Site("<FilterExecutionWindow>url=http://127.0.0.1/filters.html;height=200</FilterExecutionWindow>"))
        {
            SavedReport(site, "Sales\\Url");
            var custom = V(site, site.Call("Controls.ReportFiltersDialog.LoadCallback", "Sales\\Url", true, false, null, true));
            Assert.Contains("data-src=\"http://127.0.0.1/filters.html\"", (string)custom["Html"]);
        }
    }

    /// <summary>With data sources reached through a scheduler host, a parameter's dropdown lists each value with its display text; a lookup of a display text finds its row.</summary>
    [Fact]
    public void RemoteParameterDropdownHasValuesAndDisplayText()
    {
        using (var scheduler = new SchedulerProcess())
        using (var site = Site("<IsAccessDataSourcesRemotely>true</IsAccessDataSourcesRemotely><SynchronousRemotingHost>127.0.0.1:" + scheduler.Port + "</SynchronousRemotingHost>",
            "<Parameters><Parameter Id=\"Customer\"><Value>2</Value><DropdownDataSourceId>1</DropdownDataSourceId>" +
                "<DropdownSqlStmt>SELECT id, name FROM customers</DropdownSqlStmt><DropdownValueField>id</DropdownValueField><DropdownDisplayValueField>name</DropdownDisplayValueField></Parameter></Parameters>"))
        {
            var values = V(site, site.Call("Controls.ParameterValuesCtrl.GetDropdownValues", "Customer", "", "", false, null, null, null, AdminSite.Obj("Reports.DropDownValueSearchDirection", 0)))["Values"];
            Assert.Equal("Alder=1 Birch=2 Cedar=3 Damson=4", string.Join(" ", values.Select(v => (string)v["Title"] + "=" + (string)v["Value"])));
            Assert.Equal("Cedar", (string)V(site, site.Call("Controls.ParameterValuesCtrl.LookupParameterValue", "Customer", "Cedar", false, null, null)));
        }
    }
}
