using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using Xunit;

/// <summary>The report dialogs over AJAX on the UI site, as the client posts them, on a report the express designer saved.</summary>
public class ReportDialogsTests
{
    /// <summary>The answer's value; a fault or message fails with the answer and the site's last logged error.</summary>
    internal static JToken V(AdminSite site, JObject answer)
    {
        if ((bool?)answer["isError"] == true || (bool?)answer["isMessage"] == true)
        {
            string log = string.Join("\n", Directory.GetFiles(Path.Combine(site.Host.Root, "Config/Logs")).Select(File.ReadAllText));
            Assert.True(false, answer + log.Substring(Math.Max(0, log.LastIndexOf(" ERROR "))));
        }
        return answer["value"];
    }

    static string Xml(string reportData) { return Encoding.UTF8.GetString(Convert.FromBase64String(reportData)); }

    static string FilterRow(string field, string value, string title = "") =>
        "<tr data-name=\"" + field + "\" data-operator=\"EqualTo\" data-value=\"" + value + "\" data-andor=\"and\" data-title=\"" + title + "\" data-group=\"false\" data-groupstart=\"0\" data-groupend=\"0\" data-prompt=\"false\"><td></td><td></td><td></td></tr>";

    /// <summary>The advanced designer's grid of the dialogs' report: a header, the customers (and the given detail cells) under their region.</summary>
    internal static string Grid(string detail = "") => "<table><col><col><col style=\"width:150px\"><col>" +
        "<tr><th data-section=\"Page Header\" data-group=\"\"></th><th>1</th><td style=\"text-align:left\">Customer</td></tr>" +
        "<tr><th data-section=\"Group Header\" data-group=\"customers.region\"></th><th>2</th><td style=\"text-align:left\">customers.region</td></tr>" +
        "<tr><th data-section=\"Detail\" data-group=\"\"></th><th>3</th><td style=\"text-align:left\">customers.name</td>" + detail + "</tr></table>";

    /// <summary>Saves the client's copy with the design grid as the advanced designer's save posts them; gives the stored XML.</summary>
    internal static string Save(AdminSite site, string name, string reportData, string detail = "")
    {
        Assert.True((bool)V(site, site.Call("Callbacks.Design.SaveReport", Grid(detail), reportData, true, true, new object[0]))["didSaveOccur"]);
        return File.ReadAllText(Path.Combine(site.Host.Root, "Reports/" + name.Replace('\\', '/') + ".wr"));
    }

    /// <summary>A new advanced report on the customers (sorted on the region it groups by, the North ones), saved; gives its client copy.</summary>
    internal static string SavedReport(AdminSite site, string name)
    {
        string xml = "<Report Name=\"" + name + "\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Csv\"><Filters><Filter FilterText=\"customers.region\" Operator=\"EqualTo\"><Value>North</Value></Filter></Filters>" +
            "<Sorts><Sort SortText=\"customers.region\" AscendingFlag=\"true\" /><Sort SortText=\"customers.name\" AscendingFlag=\"true\" /></Sorts><Design><Entity Name=\"customers\" Category=\"customers\" /></Design></Report>";
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(Save(site, name, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)))));
    }

    internal static string Csv(string xml)
    {
        var pageInfo = new PageInfo { SetupData = new SetupData() };
        pageInfo.SetupData.DataSources.Add(new DataSource { Id = 1, Name = "Seed", DbType = "postgres", DataConnStr = AdminSite.Pg });
        foreach (var t in new[] { "customers", "orders" })
            pageInfo.SetupData.Entities.Add(new Entity { Id = t, Name = t, DbName = t, DataSourceId = 1 });
        return ((Report)ReportObject.FromClientSideData(pageInfo, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)))).GetExecuteCsv().Replace("\r\n", "\n").Trim();
    }

    [Fact]
    public void FiltersWithGroupAndTopNAreSavedReopenedAndRun()
    {
        using (var site = new AdminSite())
        {
            string reportData = SavedReport(site, "Sales\\Filters");
            var dialog = site.Call("Controls.ReportFiltersDialog.LoadCallback", "Sales\\Filters", true, false, null, false);
            Assert.Contains("customers.region", (string)V(site, dialog)["Html"]);

            var filters = new { FilterGridInfo = "<table>" + FilterRow("customers.region", "South", "Region") + "</table>", GroupFilterGridHtml = "<table><tr data-name=\"customers.name\" data-groupname=\"customers.region\" data-operator=\"max\" data-ignoreothergroups=\"true\"><td></td></tr></table>" };
            var topN = new { CellId = "4,0", Number = 3, Action = "bottom", Direction = "desc", UseTopNItem = true, ForEachGroup = new[] { "customers.region" } };
            var answer = JArray.Parse((string)V(site, site.Call("Controls.ReportFiltersDialog.OkCallback", AdminSite.Obj("Client.ClientReportFilters", filters), reportData, JToken.FromObject(topN).ToString())));
            string xml = Save(site, "Sales\\Filters", (string)answer[0]);
            Assert.Contains("South", xml);

            // reopened: the dialog shows the new filter with its title, the top-N tab its setting
            string html = (string)V(site, site.Call("Controls.ReportFiltersDialog.LoadCallback", "Sales\\Filters", true, false, null, false))["Html"];
            Assert.Contains("South", html);
            Assert.Contains("data-title=\"Region\"", html);
            Assert.Contains("data-foreach=\"customers.region\"", html);
            Assert.Equal("Customer\nSouth\nBirch", Csv(xml));

            // a filter on a column the data object lacks: the code's own message
            var mistake = new { FilterGridInfo = "<table>" + FilterRow("customers.nosuch", "x") + "</table>" };
            Assert.Equal("ColumnNotFound", (string)site.Call("Controls.ReportFiltersDialog.OkCallback", AdminSite.Obj("Client.ClientReportFilters", mistake), reportData, null)["messageText"]);
            // an empty row of the grid (no field chosen yet) is left out
            var blank = new { FilterGridInfo = "<table>" + FilterRow("customers.region", "South") + "<tr><td></td><td></td><td></td></tr></table>" };
            V(site, site.Call("Controls.ReportFiltersDialog.OkCallback", AdminSite.Obj("Client.ClientReportFilters", blank), reportData, null));
        }
    }

    /// <summary>A filter and a sort on formulas (the dialogs' formula buttons): the arithmetic one runs in SQL and its dropdown lists the
    /// formula's values, the one with a function orders the rows after the query; as psql: where id*10 > 15 order by length(name) desc, name desc.</summary>
    [Fact]
    public void FormulaFilterAndSortAreSavedAndRun()
    {
        using (var site = new AdminSite())
        {
            string reportData = SavedReport(site, "Sales\\Formulas");
            string row = FilterRow("=[customers.id] * 10", "15").Replace("EqualTo", "GreaterThan");
            var answer = JArray.Parse((string)V(site, site.Call("Controls.ReportFiltersDialog.OkCallback", AdminSite.Obj("Client.ClientReportFilters", new { FilterGridInfo = "<table>" + row + "</table>" }), reportData, null)));
            var sorts = new { Sorts = new[] { new { SortText = "=LEN([customers.name])", SortAscending = false }, new { SortText = "customers.name", SortAscending = false } } };
            reportData = (string)JToken.Parse((string)V(site, site.Call("Controls.ReportSortsDialog.OkCallback", AdminSite.Obj("Client.ClientReportSorts", sorts), (string)answer[0])));
            Assert.Equal("Customer\nDamson\nCedar\nBirch", Csv(Save(site, "Sales\\Formulas", reportData)));
            var values = V(site, site.Call("Controls.ReportFiltersStandardTabCtrl.GetDropdownValuesFromGrid", "=[customers.id] * 10|^|gt|^||^||^|true|^|false|^|0|^|0", "4", 0, "",
                AdminSite.Obj("Client.ClientReportCategories", new { Categories = new[] { new { Name = "customers", Category = "customers" } } }), null, true,
                AdminSite.Obj("Reports.wrReportFilterSearchMode", 0), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0)))["Values"];
            Assert.Equal(new[] { "10", "20", "30", "40" }, values.Select(v => (string)v["Value"]));
        }
    }

    /// <summary>A formula filter the statement can't hold, or-ed with a field's: the rows of psql's where region = 'North' or upper(name) = 'BIRCH'.</summary>
    [Fact]
    public void FormulaFilterOredWithAnotherGivesItsRows()
    {
        using (var site = new AdminSite())
        {
            string rows = FilterRow("customers.region", "North") + FilterRow("=UPPER([customers.name])", "BIRCH").Replace("\"and\"", "\"or\"");
            var answer = JArray.Parse((string)V(site, site.Call("Controls.ReportFiltersDialog.OkCallback", AdminSite.Obj("Client.ClientReportFilters", new { FilterGridInfo = "<table>" + rows + "</table>" }),
                SavedReport(site, "Sales\\Ored"), null)));
            Assert.Equal("Customer\nNorth\nAlder\nCedar\nSouth\nBirch", Csv(Save(site, "Sales\\Ored", (string)answer[0])));
        }
    }

    /// <summary>The categories dialog adds the orders, the joins dialog joins them to the customers, the html and custom options dialogs set theirs; saved, reopened, run.</summary>
    [Fact]
    public void CategoriesJoinsAndOptionsAreSavedReopenedAndRun()
    {
        using (var site = new AdminSite())
        {
            string reportData = SavedReport(site, "Sales\\Joins");
            Assert.Contains("customers", (string)V(site, site.Call("Controls.ReportCategoriesDialog.LoadCallback", reportData))["Html"]);
            var categories = new { Categories = new[] { new { Name = "customers", Category = "customers" }, new { Name = "orders", Category = "orders" } } };
            reportData = (string)V(site, site.Call("Controls.ReportCategoriesDialog.OkCallback", AdminSite.Obj("Client.ClientReportCategories", categories), reportData, Grid(), false))["reportData"];

            // no join of the setup links the two: the report's own, customers to their orders
            var key = new Func<string, string, object>((e, k) => new { entityName = e, keyName = k, fullKeyName = e + "." + k, expressionType = 0 });
            var joins = new[] { new { EntityFromName = "customers", EntityToName = "orders", Type = "LeftOuter", Weight = 0, Category = "",
                JoinColumns = new[] { new { fromColumn = key("customers", "id"), toColumn = key("orders", "customer_id"), conjunction = 0, comparison = 0, level = 0 } } } };
            var loaded = V(site, site.Call("Controls.ReportJoinsCtrl.LoadCallback", reportData));
            Assert.Contains("ReportJoinsLbl", (string)loaded["Html"]);
            reportData = (string)V(site, site.Call("Controls.ReportJoinsCtrl.OkCallback", AdminSite.Obj("Client.ClientReportJoin[]", joins), AdminSite.Obj("Client.ClientReportCartesianJoin[]", new object[0]), reportData, "Default"));

            var options = new { Options = new[] { new { Id = "Audience", Value = "Sales" } } };
            reportData = (string)V(site, site.Call("Controls.ReportOptionsCustomDialog.OkCallback", AdminSite.Obj("Client.ClientReportOptionsCustom", options), reportData));
            // the cache options open on a new daily schedule, in the machine's zone when the setup names none
            Assert.Contains("ScheduleRecurrenceCtrl", (string)V(site, site.Call("Controls.ReportOptionsCacheDialog.LoadCallback", reportData))["Html"]);
            var html = (JObject)V(site, site.Call("Controls.ReportOptionsHtmlDialog.LoadCallback", reportData))["Data"];
            html["ShowGrid"] = true;
            html["ShowHtmlToolbar"] = "Always";
            html["RowRangeLimit"] = 25;
            reportData = (string)V(site, site.Call("Controls.ReportOptionsHtmlDialog.OkCallback", AdminSite.Obj("Client.ClientReportOptionsHtml", html), reportData))["reportData"];
            string xml = Save(site, "Sales\\Joins", reportData, "<td style=\"text-align:left\">orders.amount</td>");
            Assert.Contains("<CustomOption Id=\"Audience\" Value=\"Sales\" />", xml);

            // reopened: the join as saved, left outer on the customer's id
            reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
            var joinsDialog = V(site, site.Call("Controls.ReportJoinsCtrl.LoadCallback", reportData));
            Assert.Contains("customers joined to orders", (string)joinsDialog["Html"]);
            var join = joinsDialog["Data"]["Joins"][0];
            Assert.Equal(new object[] { "orders", 1L, "customer_id" }, new object[] { (string)join["EntityToName"], (long)join["Type"], (string)join["JoinColumns"][0]["toColumn"]["keyName"] });
            var edit = V(site, site.Call("Controls.ReportJoinEditCtrl.LoadCallback", reportData, 0, "customers", "orders")); // the join's edit dialog
            Assert.Contains("_JoinEditFromGrid_GridContainer\"", (string)edit["Html"]);
            Assert.Contains("customer_id", (string)edit["Html"]);
            Assert.Contains("orders", (string)V(site, site.Call("Controls.ReportCategoriesDialog.LoadCallback", reportData))["Html"]);
            html = (JObject)V(site, site.Call("Controls.ReportOptionsHtmlDialog.LoadCallback", reportData))["Data"];
            Assert.Equal(new object[] { true, "Always", 25L }, new object[] { (bool)html["ShowGrid"], (string)html["ShowHtmlToolbar"], (long)html["RowRangeLimit"] });
            // the saved report runs across both data objects on its own join: each customer's orders
            string csv = Csv(xml);
            Assert.Contains("\nAlder,20.00", csv);
            Assert.Contains("\nCedar,40.00", csv);
            // saved with each toolbar choice (Default, Auto, Always, Never), the report opens in the viewer
            foreach (var choice in new[] { "", "Auto", "Always", "Never" })
            {
                html["ShowHtmlToolbar"] = choice;
                reportData = (string)V(site, site.Call("Controls.ReportOptionsHtmlDialog.OkCallback", AdminSite.Obj("Client.ClientReportOptionsHtml", html), reportData))["reportData"];
                Save(site, "Sales\\Joins", reportData, "<td style=\"text-align:left\">orders.amount</td>");
                V(site, site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Joins", "html", false, true, ""));
            }
        }
    }

    /// <summary>The dialogs that only show the session's choices open (user preferences, advanced layout options, report select with the
    /// saved report); the crosstab wizard opens on the report and its layout is kept as a theme; a cell links to a report; a template's field is mapped to a cell.</summary>
    [Fact]
    public void OtherDialogsCrosstabThemeLinkedReportAndTemplate()
    {
        using (var site = new AdminSite())
        {
            string reportData = SavedReport(site, "Sales\\Other");
            string preferences = (string)V(site, site.Call("Controls.UserPreferencesDialog.LoadCallback"))["Html"];
            Assert.Contains("UserPreferencesTabs", preferences);
            Assert.Contains(">Show ExpressView tips</span>", preferences); // the tutorials tab's checkboxes have their labels
            Assert.Contains("MainDiv", (string)V(site, site.Call("Controls.SimpleLayoutAdvancedOptionsDialog.LoadCallback"))["Html"]);
            Assert.Contains("Other", (string)V(site, site.Call("Controls.SelectReportDialog.LoadCallback"))["Html"]);
            var wizard = V(site, site.Call("Controls.CrossTabWizardCtrl.LoadCallback", Grid(), reportData, -1, null));
            Assert.NotEqual(0L, (long)wizard["Data"]["cellId"]);
            site.Call("Controls.CrossTabWizardCtrl.SaveAsThemeCallback", Grid(), reportData, 0, "Regions");
            Assert.Single(Directory.GetFiles(site.Host.Root, "Regions*", SearchOption.AllDirectories));

            // the linked report dialog on the report itself (found and named in its box), the link saved on a cell and run
            var linked = V(site, site.Call("Controls.LinkedReportCtrl.LoadCallback", "Sales\\Other", reportData, null, "customers.region|^|customers.region"));
            Assert.True((bool)linked["Data"]["v"]);
            Assert.Contains("value=\"Sales\\Other\"", (string)linked["Html"]);
            string xml = Save(site, "Sales\\Other", reportData, "<td style=\"text-align:left\" data-u-lnkrep=\"Sales\\Other\" data-u-lnkflds=\"customers.region|^|customers.region\">customers.id</td>");
            Assert.Contains("LinkedReportName=\"Sales\\Other\"", xml);
            Assert.Contains("data-u-lnkrep", V(site, site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Other", false, null, false)).ToString());
            Assert.StartsWith("Customer\nNorth\nAlder,1", Csv(xml));

            // a Word (rtf) template: its merge field listed, mapped to a report cell, kept with the report
            Directory.CreateDirectory(Path.Combine(site.Host.Root, "Templates"));
            File.WriteAllText(Path.Combine(site.Host.Root, "Templates", "Letter.rtf"), @"{\rtf1 Dear {\field{\*\fldinst MERGEFIELD Customer}}}");
            reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
            Assert.Contains("Letter.rtf", (string)V(site, site.Call("Controls.ReportTemplatesCtrl.LoadCallback", Grid(), reportData))["Html"]);
            var fields = V(site, site.Call("Controls.ReportTemplatesCtrl.ReloadCallback", Grid(), reportData, "Letter.rtf"));
            Assert.Equal("Customer", (string)fields["TemplateField"][0]["TemplateField"]);
            var map = new JArray(new JObject { ["TemplateField"] = "Customer", ["ReportField"] = fields["ReportField"][0]["OptionValue"], ["AllowEdit"] = false });
            xml = Save(site, "Sales\\Other", (string)V(site, site.Call("Controls.ReportTemplatesCtrl.OkCallback", Grid(), reportData, map.ToString(), "Letter.rtf")));
            Assert.Contains("<PdfMap FieldName=\"Customer\" CellId=\"" + fields["ReportField"][0]["OptionValue"], xml);
            Assert.Contains("selected=\"selected\" value=\"Letter.rtf\"", (string)V(site, site.Call("Controls.ReportTemplatesCtrl.LoadCallback", Grid(), Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))))["Html"]);
        }
    }

    /// <summary>A report's own SQL data object (where the setup allows them, the excluded sources left out): the editor opens, a name the setup holds is refused, bad SQL fails.</summary>
    [Fact]
    public void ReportLevelCustomSqlObject()
    {
        Action<string> allow = root =>
        {
            string fn = Path.Combine(root, "Config/WebReports.xml");
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("<General>", "<General><IsAllowReportCustomSQLObjects>true</IsAllowReportCustomSQLObjects><ExcludeDataSourcesReportCustomSQL>\"Old, Archive\"</ExcludeDataSourcesReportCustomSQL>"));
        };
        using (var site = new AdminSite(allow))
        {
            Assert.Contains(">Seed</option>", (string)V(site, site.Call("Controls.DataObjectSQLCtrl.LoadReportLevelCallback"))["Html"]);
            Assert.Contains("Duplicate", (string)V(site, site.Call("Controls.DataObjectSQLCtrl.IsValidDataObjectNameAndConnection", "customers", 1, "SELECT * FROM customers")), StringComparison.OrdinalIgnoreCase);
            Assert.Null((string)V(site, site.Call("Controls.DataObjectSQLCtrl.IsValidDataObjectNameAndConnection", "big", 1, "SELECT * FROM orders WHERE amount > 40")));
            Assert.True((bool)site.Call("Controls.DataObjectSQLCtrl.TestReportLevelCustomSQLObjectConnection", "big", 1, "SELECT * FROM nosuchtable")["isError"]);
        }
        using (var site = new AdminSite())
            Assert.True((bool)site.Call("Controls.DataObjectSQLCtrl.LoadReportLevelCallback")["isError"]);
    }

    /// <summary>A stored report on the customers with two prompted filters that have no title: region North, name Alder.</summary>
    static void PromptedReport(string root)
    {
        Directory.CreateDirectory(Path.Combine(root, "Reports/Sales"));
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Prompted.wr"),
            "<Report Name=\"Sales\\Prompted\" Id=\"prompted\" ReportType=\"Advanced\" ExportType=\"Csv\"><Filters>" +
            "<Filter FilterText=\"customers.region\" Operator=\"EqualTo\" Prompt=\"true\"><Value>North</Value></Filter>" +
            "<Filter FilterText=\"customers.name\" Operator=\"EqualTo\" Prompt=\"true\"><Value>Alder</Value></Filter></Filters>" +
            "<Design><Entity Name=\"customers\" /></Design><Rows><Row SectionType=\"Detail\">" +
            "<Cell Type=\"Data\" Text=\"customers.name\" /><Cell Type=\"Data\" Text=\"customers.region\" /></Row></Rows></Report>");
    }

    /// <summary>Both tabs' value dropdowns of the filters dialog list the names of the region chosen before
    /// (psql: Alder and Cedar are North), from a typed value either way, or those starting with or containing it (the mode menu's values).</summary>
    [Fact]
    public void FilterDropdownsListTheValuesUnderTheFiltersBefore()
    {
        using (var site = new AdminSite(PromptedReport))
        {
            V(site, site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Prompted", "html", false, true, ""));
            string filters = "customers.region|^|et|^|North|^|customers.region|^|true|^|false|^|0|^|0|*{*}*|"
                + "customers.name|^|et|^||^|customers.name|^|true|^|false|^|0|^|0";
            var categories = AdminSite.Obj("Client.ClientReportCategories", new { Categories = new[] { new { Name = "customers", Category = "customers" } } });
            Func<string, int, object, string[]> standard = (typed, direction, mode) => V(site,
                site.Call("Controls.ReportFiltersStandardTabCtrl.GetDropdownValuesFromGrid", filters, "0|^|0", 1, typed, categories, null, true, AdminSite.Obj("Reports.wrReportFilterSearchMode", mode),
                AdminSite.Obj("Reports.DropDownValueSearchDirection", direction)))["Values"].Select(v => (string)v["Value"]).ToArray();
            Assert.Equal(new[] { "Alder", "Cedar" }, standard("", 0, 0));
            Assert.Equal(new[] { "Cedar" }, standard("B", 0, 0));
            Assert.Equal(new[] { "Alder" }, standard("C", 1, 0));
            Assert.Equal(new[] { "Cedar" }, standard("C", 1, "\"StartsWith\""));
            Assert.Equal(new[] { "Alder", "Cedar" }, standard("e", 0, "\"Contains\""));
            var group = V(site, site.Call("Controls.ReportFiltersGroupTabCtrl.GetDropdownValuesFromGrid", filters, "0|^|0", 1, "", categories, null, true,
                AdminSite.Obj("Reports.DropDownValueSearchDirection", 1)));
            Assert.Equal(new[] { "Cedar/Cedar", "Alder/Alder" }, group["Values"].Select(v => (string)v["Value"] + "/" + (string)v["Title"]));

            // the viewer's filter values dialog: the name's dropdown lists the customers of the region chosen there (psql: South is Birch's)
            var prompts = V(site, site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Prompted", "html", false, true, ""))["Data"]["Filters"];
            Func<string, string[]> viewer = region =>
            {
                prompts["Values"][0]["Values"] = region == null ? new JArray() : new JArray(region);
                return V(site, site.Call("Controls.ReportFiltersStandardTabCtrl.GetDropdownValues", AdminSite.Obj("Client.ClientFilterValueList", prompts),
                    AdminSite.Obj("Client.ClientFilterValue", prompts["Values"][1]), "", null, AdminSite.Obj("Reports.wrReportFilterSearchMode", 0),
                    AdminSite.Obj("Reports.DropDownValueSearchDirection", 0)))["Values"].Select(v => (string)v["Value"]).ToArray();
            };
            Assert.Equal(new[] { "Birch" }, viewer("South"));
            Assert.Equal(new[] { "Alder", "Birch", "Cedar", "Damson" }, viewer(null)); // the region cleared: no narrowing
        }
    }

    /// <summary>A chained report's prompted filter without a title: its filter values dialog opens (the field names the prompt),
    /// and the value given there runs.</summary>
    [Fact]
    public void ChainedReportsUntitledFilterPromptOpensAndRunsWithItsValue()
    {
        using (var site = new AdminSite(PromptedReport))
        {
            var prompts = (JObject)V(site, site.Call("Controls.CompositeReportFilterPromptsCtrl.LoadReportFilterPrompts", "Sales\\Prompted", 0, ""));
            var item = new JObject { ["ReportName"] = "Sales\\Prompted", ["UdfData"] = "", ["FilterValues"] = new JObject { ["Values"] = new JArray() } };
            var chained = new JObject { ["Id"] = "", ["Name"] = new JObject { ["Name"] = "Sales\\Chained" }, ["Description"] = new JObject { ["Description"] = "" },
                ["FilterPrompts"] = new JObject { ["Values"] = new JArray() }, ["ParameterPrompts"] = new JObject { ["Values"] = new JArray() },
                ["ReportItems"] = new JArray(item), ["Options"] = new JObject { ["ExportType"] = "csv", ["AllowExportCsv"] = true, ["ReportNoDataRenderAction"] = "show" } };
            var dialog = V(site, site.Call("Controls.FilterValuesDialog.LoadChainedCallback", AdminSite.Obj("Client.ClientFilterValueList", prompts), null,
                AdminSite.Obj("Client.ClientChainedReport", chained), null));
            Assert.Equal("customers.region", (string)dialog["Data"]["Values"][0]["Description"]);

            // OK: the values given (South, Birch) become the report's filter values, and the chained run lists that customer
            foreach (JObject filter in dialog["Data"]["Values"])
                ((JArray)item["FilterValues"]["Values"]).Add(new JObject { ["Name"] = filter["Name"], ["Operator"] = filter["Operator"],
                    ["ReportFilterIndex"] = filter["ReportFilterIndex"], ["Values"] = new JArray((string)filter["Name"] == "customers.region" ? "South" : "Birch") });
            var run = AdminSite.Obj("Client.ClientChainedReport", chained);
            string id = (string)V(site, site.Call("Callbacks.Execute.StartExecuteChained", run, "csv", "", null))["ExecutionId"];
            string tempPath = SymmetricCryptography.EncryptData("", false);
            for (int i = 0; i < 60 && (bool)V(site, site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++)
                System.Threading.Thread.Sleep(300);
            Assert.Equal("Birch,South", File.ReadAllText(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), "*.csv").Single()).Trim());
        }
    }
}
