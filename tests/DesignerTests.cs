using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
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

    static string Error(Func<JObject> call)
    {
        try { return call().ToString(); }
        catch (Exception e) { return e.Message; }
    }
}
