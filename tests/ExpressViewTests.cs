using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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

    /// <summary>The detail rows (or the section's) of the view's run, as the designer's GetChunks gives them (a row's values joined by commas).</summary>
    static string[] DetailRows(AdminSite site, JObject view, string section = "Detail")
    {
        var client = AdminSite.Obj("Client.ClientExpressView", view);
        string id = (string)Value(site.Call("Controls.ExpressViewDesignCtrl.StartExecuteCallback", client, null, null, null, null))["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++)
        {
            System.Threading.Thread.Sleep(300);
        }
        var rows = JObject.Parse((string)Value(site.Call("Controls.ExpressViewDesignCtrl.GetChunks", id, 0, 100)))["rows"];
        return rows.Where(r => (string)r["section"] == section).Select(r => string.Join(",", r["values"].Select(v => (string)v))).ToArray();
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

            // the designer draws a new view (its chart tabs among its parts) and reopens the stored one with its group and chart
            Assert.Contains("ExpressViewChartAppearanceTab", (string)Value(site.Call("Controls.ExpressViewDesignCtrl.NewReportCallback"))["Html"]);
            var design = Value(site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Orders by customer", false, null, false));
            Assert.Equal("orders.customer_id", (string)design["Data"]["report"]["GroupByFields"][0]["BreakText"]);
            Assert.Equal("column", (string)design["Data"]["report"]["Chart"]["ChartType"]);
            // its whole-number column (the order id) can be filtered and sorted
            Assert.Equal("True True", design["Data"]["report"]["Columns"][0]["IsFilterable"] + " " + design["Data"]["report"]["Columns"][0]["IsSortable"]);

            // reopened from the store by the viewer and run as the converted report
            var opened = Value(site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Orders by customer", "html", false, true, ""));
            string data = (string)opened["Data"]["ReportData"];
            Assert.Contains("GroupBreakName=\"orders.customer_id\"", data.StartsWith("<") ? data : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)));
            // with the view's description and output choices (html and csv only), kept by the store
            var info = opened["Data"]["ReportInfo"];
            Assert.Equal("by customer True False False", (string)info["Description"] + " " + info["AllowCsv"] + " " + info["AllowPdf"] + " " + info["AllowExcel"]);

            // the report info dialog renames the stored view; a name with a character a file name cannot hold is refused
            Assert.Contains("ExpressViewReportInfoFolders", (string)Value(site.Call("Controls.ExpressViewReportInfoCtrl.LoadCallback", true, null, null))["Html"]);
            var stored = View("Sales\\Orders by customer", "orders.id");
            Assert.False((bool)Value(site.Call("Controls.ExpressViewReportInfoCtrl.UpdateReportInfo", AdminSite.Obj("Client.ClientExpressView", stored), "Sales\\Orders*", "by customer"))["IsValidName"]);
            Assert.True((bool)Value(site.Call("Controls.ExpressViewReportInfoCtrl.UpdateReportInfo", AdminSite.Obj("Client.ClientExpressView", stored), "Sales\\Customer orders", "by customer"))["IsValidName"]);
            Assert.Equal(new[] { true, false }, new[] { "Customer orders", "Orders by customer" }.Select(n => File.Exists(Path.Combine(site.Host.Root, "Reports/Sales", n + ".wr"))));
            // a name a stored report has is refused with the text the dialog shows, as its other checks answer
            var taken = Value(site.Call("Controls.ExpressViewReportInfoCtrl.UpdateReportInfo", AdminSite.Obj("Client.ClientExpressView", stored), "Sales\\Customer orders", ""));
            Assert.Equal("False Exists: Sales\\Customer orders", taken["IsValidName"] + " " + taken["Message"]);

            // a view over two data objects that no join links is refused, not run
            var unjoined = AdminSite.Obj("Client.ClientExpressView", View("Sales\\Unjoined", "customers.name"));
            Assert.False((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.ValidateFieldRelationsCallback", unjoined)));
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.StartExecuteCallback", unjoined, null, null, null, null))["IsError"]);

            // a column the admin makes not filterable and not sortable is neither in the designer's columns nor in its data fields tree
            Func<string> amountFlags = () =>
            {
                var column = Value(site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Customer orders", false, null, false))["Data"]["report"]["Columns"][1];
                var node = Value(site.Call("Controls.NestedDataFieldsCtrl.GetDataFieldNodesCallback", "orders", null, null)).Single(n => (string)n["Html"] == "amount");
                return column["IsFilterable"] + " " + column["IsSortable"] + " " + string.Join(" ", node["Attributes"].Select(a => (string)a["Key"]).Where(k => k.EndsWith("able")));
            };
            Assert.Equal("True True data-isfilterable data-issortable", amountFlags());
            object amount = new { ColumnName = "amount", IsVisibleStr = "", IsFilterableStr = "NotAllowed", IsSortableStr = "false", Source = "Physical" };
            Value(site.Call("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList", new { parcels = new[] { new { Name = "orders",
                Alias = "orders", Type = "table", SourceId = 1, IdString = "orders", SchemaAccessString = "Default", SchemaName = "", FilterDataSourceId = -1, OrigAlias = "orders",
                OrigId = "orders", ColumnMetaDataParcels = new { parcels = new[] { amount } } } } })));
            Assert.Equal("False False ", amountFlags());
        }
    }

    /// <summary>A view's filters as its designer writes them (short operators): the rows that meet its "all" filters (one on a formula column,
    /// evaluated on each row) and any of its "any" ones, as psql finds them.</summary>
    [Fact]
    public void ViewRunsOnItsAllFiltersAndAnyOfItsAnyFilters()
    {
        using (var site = new AdminSite(Join))
        {
            var view = JObject.FromObject(View("Sales\\Filtered", "customers.name"));
            Func<string, string, string, JObject> filter = (field, op, value) => new JObject { ["FilterText"] = field, ["Operator"] = op, ["Values"] = new JArray(value) };
            const string size = "=IF([orders.amount] > 15, \"big\", \"small\")";
            ((JArray)view["Columns"]).Add(new JObject { ["ColumnText"] = size, ["Width"] = 80, ["AggType"] = 0 });
            view["AllFilters"] = new JArray(filter("orders.amount", "gt", "5"), filter(size, "et", "big"));
            view["AnyFilters"] = new JArray(filter("customers.name", "et", "Alder"), filter("customers.name", "et", "Cedar"));
            Assert.Equal(new[] { "Alder,20,big", "Cedar,40,big" }, DetailRows(site, view));
        }
    }

    /// <summary>A view's top-N of a column's values for each of its groups: each customer's biggest order, as psql ranks them (distinct on the customer).</summary>
    [Fact]
    public void ViewTopNOfValuesKeepsTheTopRowsOfEachGroup()
    {
        using (var site = new AdminSite())
        {
            var view = JObject.FromObject(View("Sales\\Top", "orders.id"));
            view["UseTopN"] = true;
            view["TopNFilter"] = JObject.FromObject(new { Direction = "Top", N = 1, AggType = "Values", FilterField = "orders.amount",
                ForEachGroups = new[] { "orders.customer_id" } });
            Assert.Equal(new[] { "2,20", "3,5.25", "4,40", "6,99.99" }, DetailRows(site, view));
        }
    }

    /// <summary>A view's top-N of a sum: the customers with the two biggest sums of their orders, as psql ranks them (order by sum(amount) desc limit 2).</summary>
    [Fact]
    public void ViewTopNOfASumKeepsTheGroupsWithTheBiggestSums()
    {
        using (var site = new AdminSite())
        {
            var view = JObject.FromObject(View("Sales\\Top sums", "orders.id"));
            view["UseTopN"] = true;
            view["TopNFilter"] = JObject.FromObject(new { Direction = "Top", N = 2, AggType = "Sum", FilterField = "orders.amount", ForEachGroups = new string[0] });
            Assert.Equal(new[] { "4,40", "5,2", "6,99.99" }, DetailRows(site, view));
        }
    }

    /// <summary>A distinct count total: the customers of each customer's orders, and of all (psql: count(distinct customer_id), 4 of 6 orders).</summary>
    [Fact]
    public void DistinctCountTotalsCountEachValueOnce()
    {
        using (var site = new AdminSite())
        {
            var view = JObject.FromObject(View("Sales\\Customers counted", "orders.customer_id"));
            view["Columns"][0]["AggType"] = 6;
            Assert.Equal(new[] { "1,30.5", "1,5.25", "1,42", "1,99.99", "4,177.74" }, DetailRows(site, view, "Group Footer").Concat(DetailRows(site, view, "Report Footer")));
        }
    }

    /// <summary>A csv export of the stored view from the viewer: flat rows (the customer in its own column, no group rows) as psql's
    /// order by customer_id, amount desc gives them, and the grouped layout with "Flatten groups in Excel and CSV" off.</summary>
    [Fact]
    public void CsvExportOfAGroupedViewIsFlatWhenTheViewSaysSo()
    {
        using (var site = new AdminSite())
        {
            Func<bool, string[]> csv = flatten =>
            {
                var view = JObject.FromObject(View("Sales\\Flat", "orders.id"));
                view["ExportSettings"] = new JObject { ["FlattenGroupsInExcelAndCsv"] = flatten };
                Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.SaveCallback", AdminSite.Obj("Client.ClientExpressView", view)))["didSaveOccur"]);
                string data = (string)Value(site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Flat", "csv", false, true, ""))["Data"]["ReportData"];
                string id = (string)Value(site.Call("Callbacks.Execute.StartExecute", data, "", "", null, "csv", true, null, null, null, null))["ExecutionId"];
                string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
                for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++)
                {
                    System.Threading.Thread.Sleep(300);
                }
                return System.Text.Encoding.UTF8.GetString(site.Fetch("ExecuteExport.aspx?eid=" + id + "&l=en-us&bt=Chrome")).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            };
            Assert.Equal(new[] { "customer_id,id,amount", "1,2,20.00", "1,1,10.50", "2,3,5.25", "3,4,40.00", "3,5,2.00", "4,6,99.99", ",6,177.74" }, csv(true));
            Assert.Equal(new[] { "id,amount", "1", "2,20.00", "1,10.50", "2,30.50" }, csv(false).Take(5));
        }
    }

    [Fact]
    public void AdvancedCopyOpensInTheDesignerAndRuns()
    {
        using (var site = new AdminSite(root => File.WriteAllText(Path.Combine(root, "Config/WebReports.xml"), File.ReadAllText(Path.Combine(root, "Config/WebReports.xml"))
            .Replace("</General>", "<IsShowAdvancedReports>true</IsShowAdvancedReports></General>"))))
        {
            // the view's copy as an advanced report, opened in the advanced designer (its columns, data objects and totals), saved there as drawn, and run;
            // a column without a header label is titled by its column's name
            var view = JObject.FromObject(View("Sales\\Orders by customer", "orders.id"));
            view["ColumnHeaderLabels"] = new JArray("Order");
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.SaveCopyAsAdvancedReport", "Sales\\Orders copy", AdminSite.Obj("Client.ClientExpressView", view), null))["IsValidName"]);
            var design = Value(site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Orders copy", false, null, false));
            string grid = Regex.Replace(Regex.Match((string)design["Html"], "<table id=\"wrGridTbl\".*?</table>", RegexOptions.Singleline).Value, "<tr class=\"wrGridHeader\">.*?</tr>", "");
            Assert.Contains(">=Count([orders.id])<", grid);
            string saved = (string)Value(site.Call("Callbacks.Design.SaveReport", grid, (string)design["Data"]["reportData"], true, true, new object[0]))["reportData"];
            string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
            string id = (string)Value(site.Call("Callbacks.Execute.StartExecute", saved, "", "", null, "html", true, null, null, null, null))["ExecutionId"];
            for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
            string page = Regex.Replace((string)Value(site.Call("Controls.HtmlViewer.GetPage", id, 1))["Html"], "<td [^>]*>", "<td>");
            // as psql counts and sums the orders per customer and in all
            Assert.Contains("<td>Order</td><td>amount</td>", page);
            Assert.Equal(new[] { "2 30.50", "1 5.25", "2 42.00", "1 99.99", "6 177.74" }, Regex.Matches(page, "class=\"wr(?:Group|Report)Footer\"><td>(.*?)</td><td>(.*?)</td>")
                .Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value));
        }
    }

    [Fact]
    public void NewViewGetsAnIdItsSavesKeepAndItsAdvancedCopyGetsItsOwn()
    {
        using (var site = new AdminSite(root => File.WriteAllText(Path.Combine(root, "Config/WebReports.xml"), File.ReadAllText(Path.Combine(root, "Config/WebReports.xml"))
            .Replace("</General>", "<IsShowAdvancedReports>true</IsShowAdvancedReports></General>"))))
        {
            // a new view (no id) named in the report info dialog, then saved by the designer, still without an id: one id, stored and reopened
            var view = JObject.FromObject(View("", "orders.id"));
            Assert.True((bool)Value(site.Call("Controls.ExpressViewReportInfoCtrl.UpdateReportInfo", AdminSite.Obj("Client.ClientExpressView", view), "Sales\\New", ""))["IsValidName"]);
            view["Name"] = "Sales\\New";
            string id = (string)Value(site.Call("Controls.ExpressViewDesignCtrl.SaveCallback", AdminSite.Obj("Client.ClientExpressView", view)))["reportInfo"]["Id"];
            Assert.True(Guid.TryParse(id, out _));
            var reopened = (JObject)Value(site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\New", false, null, false))["Data"]["report"];
            Assert.Equal(id, (string)reopened["Id"]);
            // a dashboard's viewer names its tile by that id
            var dash = new { Name = "Sales\\Dash", Description = "", PromptAtExecution = "default", ParameterModels = new object[0], CanvasFormat = new { },
                Layout = new { ExpressViewItems = new[] { new { Id = 8, ReportName = "Sales\\New" } } } };
            Assert.Equal(id, (string)Value(site.Call("Controls.DashboardExecuteCtrl.LoadCallback", AdminSite.Obj("Client.ClientDashboardReport", dash), "html", ""))["Data"]["ReportIds"].Single());
            // its copy as an advanced report is a report of its own
            Assert.True((bool)Value(site.Call("Controls.ExpressViewDesignCtrl.SaveCopyAsAdvancedReport", "Sales\\New copy", AdminSite.Obj("Client.ClientExpressView", reopened), null))["IsValidName"]);
            string copyId = (string)Value(site.Call("Controls.ReportsCtrl.GetReportInfo", "Sales\\New copy", ""))["Id"];
            Assert.True(Guid.TryParse(copyId, out _) && copyId != id, copyId);
        }
    }

    [Fact]
    public void FormulaEditorListsFunctionsAndValidatesAFormula()
    {
        using (var site = new AdminSite())
        {
            var functions = Value(site.Call("Controls.FormulaEditorCtrl.GetAvailableFunctionsAndParameters"))["FormulaInfos"];
            Assert.Contains("ROUND Math 2", functions.Select(f => (string)f["Name"] + " " + (string)f["Category"] + " " + f["Arguments"].Count()));
            Assert.StartsWith("ROUND(number, places)", (string)functions.First(f => (string)f["Name"] == "ROUND")["Summary"]);
            // the editor dialog over the orders data object: its fields and the function tree by category
            string html = (string)Value(site.Call("Controls.FormulaEditorDialog.LoadEntitiesCallback", AdminSite.Obj("string[]", new[] { "orders" }), "FormulaEditor", true))["Html"];
            Assert.Contains("drag-text=\"ROUND\"", html);
            Assert.Contains("FormulaArea", html);
            // the functions it leaves out, as JSON in a hidden input (encoded once, so the client parses it)
            Assert.Contains("value=\"{&quot;CategoriesToExclude&quot;:[&quot;Formatting&quot;]", html);
            var infos = Value(site.Call("Controls.ExpressViewDesignCtrl.GetFormulaFilterInfoBatch", AdminSite.Obj("Client.ClientFormulaFilterInfo[]", new[] {
                new { FilterText = "=[orders.amount] * 2", ReportName = "", UdfData = "" }, new { FilterText = "=ROUND([orders.amount] *", ReportName = "", UdfData = "" } })));
            // the good formula is a number the database can compute; the broken one has no type and stays out of SQL
            Assert.Equal("4 True|0 False", string.Join("|", infos.Select(i => (string)i["dataType"] + " " + (string)i["canTranslateToSql"])));
        }
    }

    [Fact]
    public void CustomFunctionOfTheAdminRunsInAFormulaWithItsArguments()
    {
        using (var site = new AdminSite())
        {
            // the admin's function: an amount with tax, the rate an optional argument (10% without it)
            Value(site.Call("Controls.AdminCustomFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFunctionParcel", new
            {
                Name = "AddTax", Description = "amount with tax", Category = "Financial", VariableArguments = false, AvailableIn = 0, FilterReturnType = "Decimal", OrigName = "",
                Arguments = new[] { new { Name = "amount", Description = "", Optional = false }, new { Name = "rate", Description = "", Optional = true } },
                codeParcel = new { Language = 0, ReferenceStr = "", NamespaceStr = "", ProgramCode = "return Convert.ToDecimal(args[0]) * (1 + (args.Length > 1 ? Convert.ToDecimal(args[1]) : 0.1m));" }
            })));
            var functions = Value(site.Call("Controls.FormulaEditorCtrl.GetAvailableFunctionsAndParameters"))["FormulaInfos"];
            Assert.Equal("amount rate", string.Join(" ", functions.Single(f => (string)f["Name"] == "AddTax")["Arguments"].Select(a => (string)a["Name"])));

            var view = JObject.FromObject(View("Sales\\Taxed", "orders.id"));
            view["GroupByFields"] = new JArray();
            view["Chart"] = null;
            view["Columns"] = JArray.FromObject(new[] { new { ColumnText = "=AddTax([orders.amount], 0.2)", Width = 80, AggType = 0 }, new { ColumnText = "=AddTax([orders.amount])", Width = 80, AggType = 0 } });
            string id = (string)Value(site.Call("Controls.ExpressViewDesignCtrl.StartExecuteCallback", AdminSite.Obj("Client.ClientExpressView", view), null, null, null, null))["ExecutionId"];
            string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
            for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
            var rows = JObject.Parse((string)Value(site.Call("Controls.ExpressViewDesignCtrl.GetChunks", id, 0, 100)))["rows"].Where(r => (string)r["section"] == "Detail");
            // the amounts (as psql has them, the biggest first) with 20% and 10%
            Assert.Equal(new[] { 119.988m, 109.989m, 48m, 44m, 24m, 22m }, rows.SelectMany(r => r["values"].Select(v => (decimal)v)).Take(6));
        }
    }

    [Fact]
    public void ConditionalChartAndMapFormulaEditorsListTheirParameters()
    {
        using (var site = new AdminSite())
        {
            // the designer's report and grid as the chart and map wizards post them: a region cell and an amount cell
            string report = "<Report Name=\"Pins\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.region\" />" +
                "<Cell Type=\"Data\" Text=\"orders.amount\" /></Row></Rows></Report>";
            string grid = "<table><col><col><col><col><tr><th data-section=\"Detail\"></th><th>1</th><td style=\"text-align:left\" data-u-cellid=\"11\">customers.region</td>" +
                "<td style=\"text-align:left\" data-u-cellid=\"12\">orders.amount</td></tr></table>";
            Func<string, object, string> parameters = (callback, info) => string.Join(" ", Regex.Matches((string)Value(site.Call("Controls.FormulaEditorDialog." + callback, report,
                JToken.FromObject(info).ToString(), grid))["Html"], "data-dataCellInfo=\"([^\"]*)\" data-title=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[2].Value + "=" + m.Groups[1].Value));
            var chart = new { dataMethod = 2, seriesNames = new[] { "Sales" }, dataLabels = new[] { 11 }, dataValues = new[] { 12 }, bubbleLabels = new int[0], bubbleSizes = new int[0], seriesLegacy = new[] { -1 } };
            Assert.Equal("data_label=customers.region data_value=orders.amount", parameters("LoadDesignerConditionalChartFormatCallback", chart));
            var map = new { regionTypes = new[] { "city" }, regionCellIds = new[] { 11 }, metricValueCellIds = new[] { 12 }, metricAggTypes = new[] { "Sum" }, metricLabels = new[] { "Sales" } };
            Assert.Equal("city_value=customers.region metric_value_1=Sales: Sum: orders.amount", parameters("LoadDesignerConditionalMapDropPinFormatCallback", map));
        }
    }

    /// <summary>A suggestion as the visualization editor posts it: orders' amounts summed per customer (or per the label field; grouped), drawn by the widget.</summary>
    static Tuple<string, object> Suggestion(string widget, bool grouped, string label = "orders.customer_id") => AdminSite.Obj("Client.ClientSuggestion", new
    {
        WidgetName = widget, WidgetParcel = new { Id = 1, Name = widget, data = "{}" }, Filters = new object[0],
        Columns = new[] { new { DataObjectName = label.Split('.')[0], FieldName = label.Split('.')[1], AggregateType = "None", GroupBy = grouped }, new { DataObjectName = "orders", FieldName = "amount", AggregateType = "Sum", GroupBy = false } }
    });

    /// <summary>The setup's join of the orders to their customers.</summary>
    static void Join(string root)
    {
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", "<Joins><Join EntityFromName=\"orders\" EntityToName=\"customers\" Type=\"Inner\" RelationType=\"1\" Weight=\"0\"><JoinColumns><JoinColumn>" +
            "<FromColumn EntityName=\"orders\" KeyName=\"customer_id\" ExpressionType=\"InnerJoin\" /><ToColumn EntityName=\"customers\" KeyName=\"id\" ExpressionType=\"InnerJoin\" /></JoinColumn></JoinColumns></Join></Joins></WebReportsConfig>"));
    }

    [Fact]
    public void VisualizationsGetTheirDataParcelsFromTheReportRun()
    {
        using (var site = new AdminSite(Join))
        {
            string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
            Func<string, JToken> data = widget =>
            {
                var info = Value(site.Call("Callbacks.VisualizationCallbacks.GetWidgetExecutionCallback", Suggestion(widget.Split(' ')[0], true, widget.Contains(" ") ? widget.Split(' ')[1] : "orders.customer_id"), "Sales\\Dash", null, "7"));
                for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, (string)info["ExecutionId"], true))["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
                return Value(site.Call("Callbacks.VisualizationCallbacks.GetWidgetFromExecutionCallback", AdminSite.Obj("Callbacks.WidgetExecutionInfo", info)))["WidgetParcel"]["data"];
            };
            var chart = data("Chart");
            Assert.Equal(new[] { "1", "2", "3", "4" }, chart["categories"].Select(c => (string)c));
            Assert.Equal(new[] { 30.5m, 5.25m, 42m, 99.99m }, chart["series"][0]["data"].Select(v => (decimal)v));
            Assert.Equal(177.74m, (decimal)data("Gauge")["value"]);
            Assert.Equal("4=99.99", string.Join(";", data("Map")["locations"].Where(l => (string)l["name"] == "4").Select(l => (string)l["name"] + "=" + (decimal)l["value"])));
            // over two joined data objects: the orders' amounts per their customers' region
            Assert.Equal(new[] { 99.99m, 72.5m, 5.25m }, data("Chart customers.region")["series"][0]["data"].Select(v => (decimal)v));

            // a visualization over the two saved as a report: the chart with its fields, stored
            Value(site.Call("Callbacks.VisualizationCallbacks.CreateReportCallback", "Sales\\Amounts", AdminSite.Obj("Client.ClientVisualization", new
            {
                WidgetName = "Chart", Filters = new object[0],
                Columns = new[] { new { DataObjectName = "customers", FieldName = "region", AggregateType = "", GroupBy = true }, new { DataObjectName = "orders", FieldName = "amount", AggregateType = "Sum", GroupBy = false } }
            })));
            Assert.Contains("\"LabelField\":\"customers.region\"", File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Amounts.wr")));
            // opened in the advanced designer (a design column per field), saved there as drawn with its widget parcels, and run:
            // the chart is kept (its data from the run)
            var design = Value(site.Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Amounts", false, null, false));
            string grid = Regex.Replace(Regex.Match((string)design["Html"], "<table id=\"wrGridTbl\".*?</table>", RegexOptions.Singleline).Value, "<tr class=\"wrGridHeader\">.*?</tr>", "");
            Assert.Contains(">orders.amount<", grid);
            var parcels = design["Data"]["widgetParcels"].Select(p => p.ToString()).ToArray();
            string saved = (string)Value(site.Call("Callbacks.Design.SaveReport", grid, (string)design["Data"]["reportData"], true, true, parcels))["reportData"];
            string id = (string)Value(site.Call("Callbacks.Execute.StartExecute", saved, "", "", null, "html", true, null, null, null, null))["ExecutionId"];
            for (int i = 0; i < 60 && (bool)Value(site.Call("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
            Assert.Contains("<td>East</td><td>99.99</td>", Regex.Replace((string)Value(site.Call("Controls.HtmlViewer.GetPage", id, 1))["Html"], "<td [^>]*>", "<td>"));
            var run = new { ExecutionId = id, ReportData = saved, WidgetType = "Chart" };
            Assert.Equal(new[] { "East", "North", "South" }, Value(site.Call("Callbacks.VisualizationCallbacks.GetWidgetFromExecutionCallback",
                AdminSite.Obj("Callbacks.WidgetExecutionInfo", run)))["WidgetParcel"]["data"]["categories"].Select(c => (string)c));

            // typed words suggest the chart of the columns they name, drawn with its data (the client names it by its chart type); the best for the fields is that chart too
            var suggested = Value(site.Call("Callbacks.VisualizationCallbacks.SuggestCallback", "amount region", null)).Single();
            Assert.Equal("Column Chart with group by region, amount (sum)", (string)suggested["Html"]);
            Assert.Equal(new[] { "East", "North", "South" }, suggested["WidgetParcel"]["data"]["categories"].Select(c => (string)c));
            Assert.Equal("Chart", (string)Value(site.Call("Callbacks.VisualizationCallbacks.GetBestSuggestionCallback", Suggestion("TabularReport", true, "customers.region"), "Chart"))["WidgetName"]);
            // the same chart with sample data for the editor; a chart without a grouped field is the user's to fix
            Assert.Equal(4, Value(site.Call("Callbacks.VisualizationCallbacks.GetSampleWidgetInfoCallback", Suggestion("Chart", true), true))["WidgetParcel"]["data"]["categories"].Count());
            Assert.Equal("VisualizationChartNeedsGroupAndValueMsg", (string)Value(site.Call("Callbacks.VisualizationCallbacks.GetWidgetExecutionCallback", Suggestion("Chart", false), "", null, ""))["ErrorId"]);
        }
    }
}
