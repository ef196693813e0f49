using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The ExpressView designer and the formula editor over AJAX on the UI site, as the client posts them.</summary>
public class ExpressViewTests
{
    /// <summary>The designer's copy of an ExpressView: order ids counted and amounts summed per customer, the biggest first, a column chart of the sums.</summary>
    static object View(string name, string firstColumn) => new
    {
        Id = "", Name = name, Description = "by customer", ExportType = "html", IncludeDetailRows = true, AllowOutputHtml = true, AllowOutputCsv = true,
        GroupByFields = new[] { new { BreakText = "orders.customer_id", IsSortedAscending = true } },
        Columns = new[] { new { ColumnText = firstColumn, Width = 80, AggType = 2 }, new { ColumnText = "orders.amount", Width = 100, AggType = 1 } },
        Sorts = new[] { new { SortText = "orders.amount", IsAscending = false } },
        Chart = new { ChartType = "column", ShowChart = true, Appearance = new { NumberFormat = new { DecimalPlaces = 2 }, Style = new { }, DataColorInfo = new { LinearRangeColors = new[] { "#fff", "#00f" }, CustomColors = new string[0] } },
            LabelsFields = new[] { new { FieldIndex = 0, UseValueOfGroup = "orders.customer_id" } }, ValuesFields = new[] { new { FieldIndex = 1, AggType = 1, UseValueOfGroup = "orders.customer_id" } } },
        AllFilters = new object[0], AnyFilters = new object[0], TopNFilter = new { Direction = "Top", N = 0 },
        Formatting = new { }, DataFormatting = new { }, ExportSettings = new { }
    };

    static JToken Value(JObject response)
    {
        Assert.False(response["isError"] != null && (bool)response["isError"], response.ToString());
        return response["value"];
    }

    [Fact]
    public void ExpressViewIsBuiltSavedReopenedAndRun()
    {
        using (var site = new AdminSite())
        {
            var view = AdminSite.Obj("Client.ClientExpressView", View("Sales\\Orders by customer", "orders.id"));
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.ValidateFieldRelationsCallback", view)));
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.SaveCallback", view))["didSaveOccur"]);
            string xml = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Orders by customer.wr"));
            Assert.Contains("orders.customer_id", xml);
            Assert.Contains("\"ChartType\":\"column\"", xml);

            string id = (string)Value(site.Call("Controls.ExpressViewDesignCtrl.StartExecuteCallback", view, null, null, null, null))["ExecutionId"];
            string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
            for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
            var rows = JObject.Parse((string)Value(site.Call("Controls.ExpressViewDesignCtrl.GetChunks", id, 0, 100)))["rows"];
            var text = rows.Select(r => (string)r["section"] + ":" + string.Join(",", r["values"].Select(v => (string)v))).ToList();
            // the values as they are (the client formats them); customer 1: its orders, the bigger first, then its count and sum; all orders' total at the end
            Assert.Equal(new[] { "Detail:2,20", "Detail:1,10.5", "Group Footer:2,30.5" }, text.SkipWhile(t => !t.StartsWith("Detail")).Take(3));
            Assert.Equal("Report Footer:6,177.74", text.Last());

            // reopened from the store by the viewer and run as the converted report
            var opened = Value(site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Orders by customer", "html", false, true, ""));
            string data = (string)opened["Data"]["ReportData"];
            Assert.Contains("GroupBreakName=\"orders.customer_id\"", data.StartsWith("<") ? data : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)));

            // a view over two data objects that no join links is refused, not run
            var unjoined = AdminSite.Obj("Client.ClientExpressView", View("Sales\\Unjoined", "customers.name"));
            Assert.False((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.ValidateFieldRelationsCallback", unjoined)));
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.StartExecuteCallback", unjoined, null, null, null, null))["IsError"]);
        }
    }

    [Fact]
    public void FormulaEditorListsFunctionsAndValidatesAFormula()
    {
        using (var site = new AdminSite())
        {
            var functions = Value(site.Call("Controls.FormulaEditorCtrl.GetAvailableFunctionsAndParameters"))["FormulaInfos"];
            Assert.Contains("ROUND Math 2", functions.Select(f => (string)f["Name"] + " " + (string)f["Category"] + " " + f["Arguments"].Count()));
            // the editor dialog over the orders data object: its fields and the function tree by category
            string html = (string)Value(site.Call("Controls.FormulaEditorDialog.LoadEntitiesCallback", AdminSite.Obj("string[]", new[] { "orders" }), "FormulaEditor", true))["Html"];
            Assert.Contains("drag-text=\"ROUND\"", html);
            Assert.Contains("FormulaArea", html);
            var infos = Value(site.Call("Controls.ExpressViewDesignCtrl.GetFormulaFilterInfoBatch", AdminSite.Obj("Client.ClientFormulaFilterInfo[]", new[] {
                new { FilterText = "=[orders.amount] * 2", ReportName = "", UdfData = "" }, new { FilterText = "=ROUND([orders.amount] *", ReportName = "", UdfData = "" } })));
            // the good formula is a number the database can compute; the broken one has no type and stays out of SQL
            Assert.Equal("4 True|0 False", string.Join("|", infos.Select(i => (string)i["dataType"] + " " + (string)i["canTranslateToSql"])));
        }
    }
}
