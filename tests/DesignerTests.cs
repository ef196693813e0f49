using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.ReportBuild;
using WebReports.Api.Reports;
using Xunit;

/// <summary>The report designers' dialogs over AJAX on the UI site, as the client posts them.</summary>
public class DesignerTests
{
    static string Xml(string reportData) { return Encoding.UTF8.GetString(Convert.FromBase64String(reportData)); }

    [Fact]
    public void NewReportIsNamedSortedLaidOutSavedAndReopened()
    {
        using (var site = new AdminSite())
        {
            // the client's copy of a new express report in the Sales folder
            string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Report Name=\"Sales\\NewReport\" Id=\"\" ReportType=\"Simple\" ExportType=\"Html\" />"));
            site.Call("Controls.ReportNameCtrl.ValidateReportName", "Sales\\Regions", false);

            var sorts = new { Sorts = new[] { new { SortText = "Customers.region", SortAscending = true }, new { SortText = "Customers.name", SortAscending = false } } };
            // the sorts dialog answers with the client copy as JSON text
            reportData = (string)JToken.Parse((string)site.Call("Controls.ReportSortsDialog.OkCallback", AdminSite.Obj("Client.ClientReportSorts", sorts), reportData)["value"]);
            reportData = (string)site.Call("Controls.ReportNameDialog.OkCallback", AdminSite.Obj("Client.ClientReportName", new { Name = "Sales\\Regions" }), reportData)["value"]["reportData"];
            reportData = (string)site.Call("Controls.ReportDescriptionDialog.OkCallback", AdminSite.Obj("Client.ClientReportDescription", new { Description = "Customers by region" }), reportData)["value"];
            var xml = Xml(reportData);
            Assert.Contains("Name=\"Sales\\Regions\"", xml);
            Assert.Contains("SortText=\"Customers.name\" AscendingFlag=\"false\"", xml);

            // the sorts dialog opened again on the report shows its sorts, descending where set
            string html = (string)site.Call("Controls.ReportSortsDialog.LoadCallback", reportData)["value"]["Html"];
            Assert.Contains("data-originalsorttext=\"Customers.name\"", html);
            Assert.Contains("<option value=\"desc\" selected=\"selected\">", html);
            Assert.Contains(">Customers by region</textarea>", (string)site.Call("Controls.ReportDescriptionDialog.LoadCallback", reportData)["value"]["Html"]);
            Assert.Equal("Sales\\Regions", (string)site.Call("Controls.ReportNameDialog.LoadCallback", reportData)["value"]["Data"]["Name"]);
            // the standalone name dialog on a name without a folder shows that name
            Assert.Contains("value=\"Regions\"", (string)site.Call("Controls.ReportNameDialog.LoadStandaloneCallback", "Regions")["value"]["Html"]);

            // the general options dialog: its options changed as the client sends them back, then shown again
            var options = (JObject)site.Call("Controls.ReportOptionsGeneralDialog.LoadCallback", reportData)["value"]["Data"];
            options["ExportType"] = "excel";
            options["ExcelFreezeRows"] = 2;
            options["PageOrientation"] = "Landscape";
            reportData = (string)site.Call("Controls.ReportOptionsGeneralDialog.OkCallback", AdminSite.Obj("Client.ClientReportOptionsGeneral", options), reportData)["value"]["reportData"];
            options = (JObject)site.Call("Controls.ReportOptionsGeneralDialog.LoadCallback", reportData)["value"]["Data"];
            Assert.Equal(new object[] { "excel", 2L, "Landscape" }, new object[] { (string)options["ExportType"], (long)options["ExcelFreezeRows"], (string)options["PageOrientation"] });

            // two columns and a group on the sorted region, saved as a layout and opened again
            var layout = new
            {
                Columns = new[] { new { Width = 120, HeaderCell = new { Text = "Region" }, BodyCell = new { Text = "Customers.region" }, AggregateMethod = "none", GroupTotalCells = new[] { new { Text = "" } } },
                                  new { Width = 200, HeaderCell = new { Text = "Customer" }, BodyCell = new { Text = "Customers.name" }, AggregateMethod = "count", GroupTotalCells = new[] { new { Text = "" } } } },
                Groups = new[] { new { Name = "Customers.region", HasHeader = true, HasTotal = true } },
                HasReportTotal = true
            };
            site.Call("Controls.SimpleLayoutAdvancedCtrl.SaveAsThemeCallback", "Regions", AdminSite.Obj("Client.ClientSimpleReportLayout", layout));
            var reopened = site.Call("Controls.SimpleLayoutAdvancedPreviewCtrl.GetThemeCallback", "Regions")["value"];
            Assert.Equal(new[] { "Customers.region", "Customers.name" }, reopened["Columns"].Select(c => (string)c["BodyCell"]["Text"]));
            Assert.Equal(new[] { "Region", "Customer" }, reopened["Columns"].Select(c => (string)c["HeaderCell"]["Text"]));
            Assert.Equal("count", (string)reopened["Columns"][1]["AggregateMethod"]);
            Assert.Equal("Customers.region", (string)reopened["Groups"][0]["Name"]);
            Assert.True((bool)reopened["HasReportTotal"]);
            // a median column keeps its function when the theme opens again
            var medians = new { Columns = new[] { new { Width = 200, HeaderCell = new { Text = "Customer" }, BodyCell = new { Text = "Customers.name" },
                AggregateMethod = "median", GroupTotalCells = new[] { new { Text = "" } } } }, Groups = layout.Groups, HasReportTotal = true };
            site.Call("Controls.SimpleLayoutAdvancedCtrl.SaveAsThemeCallback", "Medians", AdminSite.Obj("Client.ClientSimpleReportLayout", medians));
            var withMedian = site.Call("Controls.SimpleLayoutAdvancedPreviewCtrl.GetThemeCallback", "Medians")["value"]["Columns"];
            Assert.Contains("median", withMedian.Select(c => (string)c["AggregateMethod"]));
        }
    }

    [Fact]
    public void NameMistakesAreRefused()
    {
        using (var site = new AdminSite())
        {
            Assert.Contains("ReportNameEmptyFolderMsg", Error(() => site.Call("Controls.ReportNameDialog.ValidateNameCallback", "Sales\\")));
            Assert.Contains("ReportNameInvalidCharacterMsg", Error(() => site.Call("Controls.ReportNameCtrl.ValidateReportName", "Sales\\a*b", false)));
            // a copy of a report the store does not hold
            Assert.True((bool)site.Call("Controls.ReportNameDialog.DuplicateOkCallback", "Sales\\Missing", "Sales\\Copy", null)["isError"]);
        }
    }

    /// <summary>An express layout as the designer builds it (a group on the sorted region with totals), stored and run.</summary>
    [Fact]
    public void ExpressLayoutRunsAfterItIsStored()
    {
        var setup = new SetupData();
        setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = (string)WebReports.Tests.ExecutionTests.Sources[0][1] });
        setup.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
        var pageInfo = new PageInfo { SetupData = setup };
        var report = new Report(pageInfo) { Name = "Sales\\Regions" };
        pageInfo.ReportObjectFactory.Active = report;
        report.Sorts.Add(new Sort(pageInfo, "Customers.region", true));
        report.Sorts.Add(new Sort(pageInfo, "Customers.name", true));
        var builder = new ExpressReportBuilder(pageInfo);
        builder.AddDataColumn(120, "Customer", "Customers.name", CellAggFunction.AggMethod.Count);
        builder.AddDataColumn(80, "Note", "no field", CellAggFunction.AggMethod.None);
        builder.AddGroup("Customers.region", true, false, null, true);
        builder.AddReportTotal();
        builder.AddPageHeader(true, false, true, 2, 1, "");
        builder.PageHeaderTitleCell.Text = "Customers by region";

        var stored = (Report)ReportObject.FromClientSideData(pageInfo, report.GetClientSideData());
        var reread = new ExpressReportBuilder(pageInfo, stored);
        Assert.Equal(new[] { "Customers.region" }, reread.GroupNames);
        Assert.Equal(CellType.Text, reread.GetDataCell(1).Type);   // a text that names no field stays text
        Assert.Equal("Customers by region", reread.PageHeaderTitleCell.Text);
        var csv = stored.GetExecuteCsv().Replace("\r\n", "\n");
        Assert.StartsWith("Customers by region", csv);
        // each region's customers, the region's count, and the count of all at the end
        Assert.Contains("North\nAlder,no field\nCedar,no field\n2,\n", csv);
        Assert.EndsWith("\n4,\n", csv);
    }

    /// <summary>The express designer's save as the client posts it (data object, fields, a filter, a sort, a group), stored, opened again and run.</summary>
    [Fact]
    public void ExpressReportIsDesignedSavedReopenedAndRun()
    {
        using (var site = new AdminSite())
        {
            Func<string, string, object> express = (name, filterField) => new
            {
                Name = new { Name = name, OriginalName = "" },
                Description = new { Description = "North customers" },
                Categories = new { Categories = new[] { new { Name = "customers", Category = "customers" } } },
                Filters = new { FilterGridInfo = "<table><tr data-name=\"" + filterField + "\" data-operator=\"EqualTo\" data-value=\"North\" data-andor=\"and\" data-title=\"\" data-group=\"false\" data-groupstart=\"0\" data-groupend=\"0\" data-prompt=\"false\"><td></td><td></td><td></td></tr></table>" },
                Sorts = new { Sorts = new[] { new { SortText = "customers.region", SortAscending = true }, new { SortText = "customers.name", SortAscending = true } } },
                Layout = new
                {
                    Columns = new[] { new { Width = 200, HeaderCell = new { Text = "Customer" }, BodyCell = new { Text = "customers.name" }, AggregateMethod = "count", GroupTotalCells = new[] { new { Text = "" } } } },
                    Groups = new[] { new { Name = "customers.region", HasHeader = true, HasTotal = true } },
                    HasReportTotal = true
                },
                Options = new { ExportType = "csv", NoDataRenderType = "ShowReport", FilterExecutionWindow = "default", AllowExportCsv = true }
            };
            var saved = site.Call("Controls.SimpleDesignCtrl.SaveExpressCallback", AdminSite.Obj("Client.ClientExpressReport", express("Sales\\North", "customers.region")), false, true, null);
            Assert.True((bool)saved["value"]["didSaveOccur"]);
            string file = Path.Combine(site.Host.Root, "Reports/Sales/North.wr");
            string xml = File.ReadAllText(file);
            Assert.Contains("customers.region", xml);
            // the report tree shows it as an express report
            Assert.Contains("TreeExpressReport.png", (string)site.Call("Controls.ReportsCtrl.SearchReports", "North")["value"]["Html"]);

            // the wizard draws the express designer; the stored report reopens showing its field, filter and sort
            Assert.Contains("SimpleDesignCtrl", (string)site.Call("Controls.NewReportCtrl.LoadCallback", "express", "Sales", false)["value"]["Html"]);
            // the crosstab wizard's row header placements: a column each, or hierarchical
            Assert.Contains("<option value=\"column\">", (string)site.Call("Controls.NewReportCtrl.LoadCallback", "crosstab", "Sales", false)["value"]["Html"]);
            // the express designer's tabs drawn again on the client's report (layout, its preview, filters)
            var layoutTab = site.Call("Controls.SimpleLayoutAdvancedCtrl.ReloadCallback", AdminSite.Obj("Client.ClientAdvancedReport", express("Sales\\North", "customers.region")), "express");
            Assert.Equal("customers.name", (string)layoutTab["value"]["Data"]["Columns"][0]["BodyCell"]["Text"]);
            Assert.False((bool)site.Call("Controls.SimpleLayoutAdvancedPreviewCtrl.LoadCallback", true)["isError"]);
            Assert.Contains("ReportFiltersStandardTabCtrl", (string)site.Call("Controls.SimpleFiltersCtrl.ReloadCallback", AdminSite.Obj("Client.ClientSimpleReport", express("Sales\\North", "customers.region")), "express")["value"]["Html"]);
            string design = site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\North", false, null, false).ToString();
            Assert.Contains("customers.name", design);
            Assert.Contains("customers.region", design);
            // opened again through the designers' load (a report the store lacks is a message, not a fault)
            Assert.Contains("ReportNotFoundMsg", Error(() => site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Missing", false, null, false)));

            // the stored report runs: the North customers under their region, counted
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.DataSources.Add(new DataSource { Id = 1, Name = "Seed", DbType = "postgres", DataConnStr = AdminSite.Pg });
            pageInfo.SetupData.Entities.Add(new Entity { Id = "customers", Name = "customers", DbName = "customers", DataSourceId = 1 });
            var csv = ((Report)ReportObject.FromClientSideData(pageInfo, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)))).GetExecuteCsv().Replace("\r\n", "\n");
            Assert.Equal("Customer\nNorth\nAlder\nCedar\n2\n2", csv.Trim());

            // harmless mistakes, refused with the stored report left as it was: no name (a message), a filter on a column the data object lacks
            Assert.Equal("ReportNameEmptyFolderMsg", (string)site.Call("Controls.SimpleDesignCtrl.SaveExpressCallback", AdminSite.Obj("Client.ClientExpressReport", express("", "customers.region")), false, true, null)["messageText"]);
            Assert.Equal("ColumnNotFound", (string)site.Call("Controls.SimpleDesignCtrl.SaveExpressCallback", AdminSite.Obj("Client.ClientExpressReport", express("Sales\\North", "customers.nosuch")), false, true, null)["messageText"]);
            Assert.Equal(xml, File.ReadAllText(file));

            // saved as an advanced report with its fields taken out while the region group keeps its total: blank columns, no fault
            var bare = JObject.FromObject(express("Sales\\Bare", "customers.region"));
            bare["Layout"]["Columns"] = new JArray();
            Assert.True((bool)site.Call("Controls.SimpleDesignCtrl.SaveAdvancedCallback", AdminSite.Obj("Client.ClientAdvancedReport", bare), true, true, null)["value"]["didSaveOccur"]);
        }
    }

    static string Error(Func<JObject> call)
    {
        try { return call().ToString(); }
        catch (Exception e) { return e.Message; }
    }
}
