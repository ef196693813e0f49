using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The UI site with the seed's PostgreSQL source, a prompting parameter Region whose dropdown reads the customers'
/// regions, and a stored report Sales/ByRegion filtering on @Region@ (a prompting filter).
/// </summary>
public sealed class ParamsSite : IDisposable
{
    public readonly AdminSite Site = new AdminSite(root =>
    {
        string fn = Path.Combine(root, "Config/WebReports.xml");
        Func<string, string, string> param = (id, sql) => "<Parameter Id=\"" + id + "\"><PromptText>" + id + "?</PromptText><Value>North</Value><DropdownDataSourceId>1</DropdownDataSourceId>" +
            "<DropdownSqlStmt>" + sql + "</DropdownSqlStmt><DropdownValueField>region</DropdownValueField><DropdownDisplayValueField>region</DropdownDisplayValueField></Parameter>";
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", "<Parameters>" + param("Region", "SELECT region FROM customers") +
            param("Area", "SELECT region FROM customers WHERE '@Quarter@' &lt;&gt; ''") + param("Other", "SELECT region FROM customers WHERE region &lt;&gt; @Region@") +
            param("Kept", "SELECT region FROM customers WHERE region NOT IN ('@Region@','@SkipRegion@')") + "<Parameter Id=\"SkipRegion\"><Value>North</Value></Parameter>" +
            "<Parameter Id=\"Quarter\" /><Parameter Id=\"Customer\"><PromptText>Customer?</PromptText><Value>2</Value>" +
            "<DropdownDataSourceId>1</DropdownDataSourceId><DropdownDbName>customers</DropdownDbName><DropdownObjectType>table</DropdownObjectType>" +
            "<DropdownValueField>id</DropdownValueField><DropdownDisplayValueField>name</DropdownDisplayValueField></Parameter></Parameters></WebReportsConfig>"));
        Directory.CreateDirectory(Path.Combine(root, "Reports/Sales"));
        File.WriteAllText(Path.Combine(root, "Reports/Sales/ByRegion.wr"), "<Report Name=\"Sales/ByRegion\" ReportType=\"Advanced\"><Filters>" +
            "<Filter FilterText=\"customers.region\" Operator=\"EqualTo\" Prompt=\"true\"><Value>@Region@</Value></Filter></Filters>" +
            "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows><Design><Entity Name=\"customers\" /></Design></Report>");
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Orders.wr"), "<Report Name=\"Sales/Orders\" ReportType=\"Advanced\"><Filters>" +
            "<Filter FilterText=\"orders.order_date\" Operator=\"GreaterThan\" Prompt=\"true\"><Value>2024-01-01</Value></Filter></Filters>" +
            "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"orders.id\" /></Row></Rows><Design><Entity Name=\"orders\" /></Design></Report>");
    });

    public void Dispose() { Site.Dispose(); }
}

/// <summary>The parameter values and filter values dialogs over AJAX, as the viewer's client posts them.</summary>
public class ParamsTests : IClassFixture<ParamsSite>
{
    readonly AdminSite site;

    public ParamsTests(ParamsSite fixture) { site = fixture.Site; }

    JToken Value(string method, params object[] args)
    {
        var r = site.Call(method, args);
        Assert.False(r["isError"] != null && (bool)r["isError"], r.ToString());
        return r["value"];
    }

    static string[] Values(JToken dropdown) { return dropdown["Values"].Select(v => (string)v["Value"]).ToArray(); }

    [Fact]
    public void ReportPromptsItsParameterAndRunsWithTheValueChosen()
    {
        var start = Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\ByRegion", "html", false, true, "")["Data"];
        string reportData = (string)start["ReportData"];
        Assert.True((bool)start["ShowParameters"]);
        var region = start["Parameters"]["Values"].Single(v => (string)v["Name"] == "Region");
        Assert.Equal("North", (string)region["MappedValues"][0]["Value"]); // the dropdown's row of the parameter's value
        // the prompts whose dropdown statement names Region: the client lists their dropdowns again when Region's value changes
        Assert.Equal(new[] { "Other", "Kept" }, region["DependentParameters"].Select(d => (string)d));
        // a dropdown of a data object's rows: the parameter's value and the text shown for it, as the run reads them back
        var customer = start["Parameters"]["Values"].Single(v => (string)v["Name"] == "Customer");
        Assert.Equal(new object[] { true, "2", "Birch" },
            new object[] { (bool)customer["ShowDropdown"], (string)customer["Value"], (string)customer["DisplayValue"] });
        Assert.Empty(customer["DependentParameters"]);
        Assert.Contains("ParameterValuesGrid", (string)Value("Controls.ParameterValuesDialog.LoadCallback")["Html"]);

        // the dropdown lists the distinct values of the parameter's statement, in order; a display value looks its title up
        Assert.Equal(new[] { "East", "North", "South" }, Values(Value("Controls.ParameterValuesCtrl.GetDropdownValues", "Region", "", "", false, reportData, null, null,
            AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))));
        Assert.Equal("South", (string)Value("Controls.ParameterValuesCtrl.LookupParameterValue", "Region", "South", false, null, null));
        // a dropdown whose statement names another parameter reads with that one's value
        Assert.Equal(new[] { "East", "South" }, Values(Value("Controls.ParameterValuesCtrl.GetDropdownValues", "Other", "", "", false, null, null, null,
            AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))));

        region["Value"] = region["DisplayValue"] = "South";
        var parameters = new JObject { ["Values"] = new JArray(region) };
        string id = (string)Value("Callbacks.Execute.StartExecute", reportData, "", "", AdminSite.Obj("Client.ClientParameterValueList", parameters), "html", true, null, null, null, null)["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
        string html = (string)Value("Controls.HtmlViewer.GetPage", id, 1)["Html"];
        Assert.Equal("Birch", string.Join(" ", Regex.Matches(html, "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value)));
    }

    [Fact]
    public void LookupFindsWhatTheDropdownListsOfAStatementNamingTwoParameters()
    {
        // SkipRegion's value changed in the session: the dropdown and the lookup read the statement with it
        var skip = new JObject { ["Name"] = "SkipRegion", ["Value"] = "East", ["DisplayValue"] = "East", ["Reports"] = new JArray(new JObject { ["Id"] = 1, ["Name"] = "Sales\\ByRegion" }) };
        var client = AdminSite.Obj("Client.ClientParameterValueList", new JObject { ["Values"] = new JArray(skip) });
        Assert.Equal(new[] { "South" }, Values(Value("Controls.ParameterValuesCtrl.GetDropdownValues", "Kept", "", "", false, null, client, null,
            AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))));
        Assert.Equal("South", (string)Value("Controls.ParameterValuesCtrl.LookupParameterValue", "Kept", "South", false, client, null));
    }

    [Fact]
    public void FilterValuesDialogListsTheColumnsDistinctValues()
    {
        var filters = Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\ByRegion", "html", false, true, "")["Data"]["Filters"];
        var dialog = Value("Controls.FilterValuesDialog.LoadReportCallback", AdminSite.Obj("Client.ClientFilterValueList", filters), null);
        Assert.Contains("FilterValuesGrid", (string)dialog["Html"]);
        Assert.Equal("customers.region", (string)dialog["Data"]["Values"][0]["Name"]);
        Assert.Equal(new[] { "East", "North", "South" }, Values(Value("Controls.ReportFiltersStandardTabCtrl.GetDropdownValues", AdminSite.Obj("Client.ClientFilterValueList", filters),
            AdminSite.Obj("Client.ClientFilterValue", filters["Values"][0]), "", null, AdminSite.Obj("Reports.wrReportFilterSearchMode", 0), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))));
        // a date column's values from the one typed on
        filters = Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Orders", "html", false, true, "")["Data"]["Filters"];
        Assert.Equal(2, Values(Value("Controls.ReportFiltersStandardTabCtrl.GetDropdownValues", AdminSite.Obj("Client.ClientFilterValueList", filters),
            AdminSite.Obj("Client.ClientFilterValue", filters["Values"][0]), "2024-03-04", null, AdminSite.Obj("Reports.wrReportFilterSearchMode", 0), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))).Length);
    }

    [Fact]
    public void DropdownWhoseStatementNamesAParameterWithoutValueListsNothing()
    {
        Assert.Empty(Values(Value("Controls.ParameterValuesCtrl.GetDropdownValues", "Area", "", "", false, null, null, null, AdminSite.Obj("Reports.DropDownValueSearchDirection", 0))));
        Assert.Null((string)Value("Controls.ParameterValuesCtrl.LookupParameterValue", "Area", "North", false, null, null));
    }

    [Fact]
    public void ReportLevelParametersAreSavedWithTheReportAndPrompt()
    {
        string reportData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<Report Name=\"Sales\\Limit\" ReportType=\"Advanced\" />"));
        Assert.Contains("ReportParametersGrid", (string)Value("Controls.ReportLevelParametersCtrl.LoadCallback", reportData, null)["Html"]);
        var limit = new { Id = "Limit", DataType = 2, Value = "3", Prompt = true, PromptText = "How many?", IsHidden = false };
        Value("Callbacks.Design.SaveReport", "", reportData, true, true, new object[0], true, false, AdminSite.Obj("Client.ClientReportLevelParameter[]", new[] { limit }));
        var start = Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Limit", "html", false, false, "")["Data"];
        Assert.Equal("3", (string)start["Parameters"]["Values"].Single(v => (string)v["Name"] == "Limit")["Value"]);
    }

    [Fact]
    public void DataFieldsTreeListsTheDataObjectsAndFindsTheirFields()
    {
        string html = (string)Value("Controls.NestedDataFieldsCtrl.LoadCallback", false, true, null, true, null, null)["Html"];
        Assert.Equal("customers id name region orders amount customer_id id order_date", string.Join(" ", Regex.Matches(html, "<span[^>]*>([^<]+)</span>").Cast<Match>().Select(m => m.Groups[1].Value)));
        var found = Value("Controls.NestedDataFieldsCtrl.SearchCallback", "reg", null)["Nodes"].Single();
        Assert.Equal("customers.region", (string)found["Children"].Single()["Attributes"].Single(a => (string)a["Key"] == "data-fullfieldname")["Value"]);
        Assert.Equal(4, Value("Controls.NestedDataFieldsCtrl.GetDataFieldNodesCallback", "orders", null, null).Count());
    }
}
