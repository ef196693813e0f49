using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Data;
using WebReports.Api.Execute;
using WebReports.Api.Maps;
using WebReports.Api.Widgets;
using WebReports.Api.Charts;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Dashboards, chained reports, ExpressViews, widget data and Google map geocoding over two stored reports on PostgreSQL (tests/services.sh, seed.sql).</summary>
    public class DashboardTests
    {
        static PageInfo Setup()
        {
            var dir = Path.Combine(Path.GetTempPath(), "wrdash-" + Guid.NewGuid().ToString("N"));
            var setup = new SetupData { TempPath = Path.Combine(dir, "Temp") };
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = "Host=127.0.0.1;Port=5432;Database=wrtest;Username=wrtest;Password=wrtest" });
            setup.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            var join = new Join { EntityFromName = "Customers", EntityToName = "Orders", Type = JoinType.Inner };
            join.JoinColumns.Add(new JoinColumn { FromColumn = new KeyColumn("Customers", "id", 0), ToColumn = new KeyColumn("Orders", "customer_id", 0) });
            setup.Joins.Add(join);
            setup.General.ReportPath = dir;
            var pageInfo = new PageInfo { SetupData = setup };
            Directory.CreateDirectory(Path.Combine(pageInfo.SetupData.ReportPath, "Sales"));
            Save(pageInfo, "Sales\\Customers", "Customers.name", "Customers.region");
            Save(pageInfo, "Sales\\Orders", "Orders.id", "Orders.amount");
            return pageInfo;
        }

        static void Save(PageInfo pageInfo, string name, params string[] fields)
        {
            var report = new Report(pageInfo) { Name = name };
            report.Sorts.Add(new Sort(pageInfo, fields[0], true));
            report.Rows.Add(new Row { Cells = fields.Select(f => new Cell { Type = CellType.Data, Text = f }).ToList() });
            pageInfo.ReportObjectFactory.SaveToRepository(report);
        }

        static string Run(PageInfo pageInfo, IExecution execution, Func<byte[]> output)
        {
            var id = ExecutionManager.ExecuteAsync(pageInfo, execution);
            ExecuteStatusData status;
            while ((status = execution.GetStatus()).isExecuting) Thread.Sleep(50);
            Assert.True(status.phase == ExecutionPhase.Complete, status.msg);
            return Encoding.UTF8.GetString(output());
        }

        [Fact]
        public void DashboardSavesReopensAndRunsItsTiles()
        {
            var pageInfo = Setup();
            var dash = new DashboardReport(pageInfo) { Name = "Sales\\Overview", Description = "two reports, a chart, a filter" };
            dash.Layout.AdvancedReportItems.Add(new DashboardAdvancedReportItem { Id = 1, Report = "Sales\\Customers", Bounds = new DashboardTileDimensions { Width = 400, Height = 300 } });
            dash.Layout.AdvancedReportItems.Add(new DashboardAdvancedReportItem { Id = 2, Report = "Sales\\Orders" });
            var viz = new DashboardVisualizationItem { Id = 3, ChartType = "column" };
            viz.DataLabels.Add(new DashboardVisualizationDataObject { FieldText = "Customers.region" });
            viz.DataValues.Add(new DashboardVisualizationDataObject { FieldText = "Orders.amount", AggType = CellAggFunction.AggMethod.Sum, SeriesName = "Total" });
            dash.Layout.VisualizationItems.Add(viz);
            dash.Layout.FilterItems.Add(new DashboardFilterItem { Id = 4, FieldName = "Customers.region", Operator = (int)wrFilterOperator.EqualTo, Values = { "North" }, ReportTiles = { 1 } });
            dash.Layout.FilterItems.Add(new DashboardFilterItem { Id = 5, FieldName = "Orders.amount", ReportTiles = { 2 } }); // no value: filters nothing
            pageInfo.ReportObjectFactory.SaveToRepository(dash);

            var reopened = Assert.IsType<DashboardReport>(pageInfo.ReportObjectFactory.LoadFromRepository("Sales\\Overview"));
            Assert.Equal(dash.Id, reopened.Id);
            Assert.Equal(new[] { "Sales\\Customers", "Sales\\Orders" }, reopened.Layout.AdvancedReportItems.Select(i => i.Report));
            Assert.Equal(400, reopened.Layout.AdvancedReportItems[0].Bounds.Width);
            Assert.Equal("North", reopened.Layout.FilterItems[0].Values.Single());

            // the tile run as the viewer starts it, with a value the web service set on the tile (a filter the report lacks)
            reopened.Layout.AdvancedReportItems[1].SetFilterValue("Orders.amount", wrFilterOperator.GreaterThan, new System.Collections.Generic.List<string> { "10" }, pageInfo);
            var tile = new ExecuteReportAsDashboard(pageInfo, (Report)pageInfo.ReportObjectFactory.LoadFromRepository("Sales\\Orders"));
            tile.CreateExecFilters(reopened.Layout.AdvancedReportItems[1].FilterValues);
            string html = tile.GetExecuteHtml();
            Assert.Contains(">99.99<", html);
            Assert.DoesNotContain(">5.25<", html);

            var chart = DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions { PageInfo = pageInfo, VisualizationItem = reopened.Layout.VisualizationItems[0] });
            Assert.Equal(new[] { "Customers.region,Total", "East,99.99", "North,72.50", "South,5.25" }, chart.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));

            // the scheduler's form of the dashboard: its report tiles as a chained report
            Assert.Equal(2, reopened.ChainedReport.ReportItems.Count);
        }

        [Fact]
        public void ChainedReportRunsItsReportsInOrder()
        {
            var pageInfo = Setup();
            var chained = new ChainedReport(pageInfo) { Name = "Sales\\Both" };
            chained.ReportItems.Add(new ReportItem(pageInfo) { Report = "Sales\\Customers", FilterValues = { new FilterValue(pageInfo) { DisplayName = "Customers.region", Operator = wrFilterOperator.EqualTo, AddFilterWhenMissing = true, Values = { new FilterValueItem { Value = "South" } } } } });
            chained.ReportItems.Add(new ReportItem(pageInfo) { Report = "Sales\\Orders", FilterValues = { new FilterValue(pageInfo) { DisplayName = "Orders.amount", Operator = wrFilterOperator.GreaterThan, Values = { new FilterValueItem { Value = "1" } } } } });
            chained.EmbedChildReports();
            pageInfo.ReportObjectFactory.SaveToRepository(chained);
            File.Delete(Path.Combine(pageInfo.SetupData.ReportPath, "Sales", "Orders.wr")); // the embedded copy runs

            var reopened = Assert.IsType<ChainedReport>(pageInfo.ReportObjectFactory.LoadFromRepository("Sales\\Both"));
            var run = new ExecuteChained(pageInfo, reopened, wrExportType.Csv, null, reopened.Id);
            var lines = Run(pageInfo, run, run.GetOutputBytes).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // the filter value for a field the Orders report does not filter on is not added (AddFilterWhenMissing unset)
            Assert.Equal(new[] { "Birch,South", "1,10.50", "2,20.00", "3,5.25", "4,40.00", "5,2.00", "6,99.99" }, lines);

            var none = new ExecuteChained(pageInfo, new ChainedReport(pageInfo), wrExportType.Csv, null, null);
            none.Execute();
            Assert.Equal(ExecutionPhase.Error, none.GetStatus().phase);
        }
    
        [Fact]
        public void ExpressViewWithGroupSortAndChartSavesReopensAndRuns()
        {
            var pageInfo = Setup();
            var ev = new ExpressView(pageInfo) { Name = "Sales\\By region", IncludeDetailRows = true };
            ev.Columns.Add(new ExpressViewColumn { ColumnText = "Customers.name" });
            ev.Columns.Add(new ExpressViewColumn { ColumnText = "Orders.amount", AggType = CellAggFunction.AggMethod.Sum });
            ev.GroupByFields.Add(new ExpressViewGroupByField { BreakText = "Customers.region" });
            ev.Sorts.Add(new ExpressViewSort { SortText = "Orders.amount", IsAscending = false });
            ev.Chart = new ExpressViewChart { ChartType = "pie", LabelsFields = { new ExpressViewChartFieldObject { FieldIndex = 0 } }, ValuesFields = { new ExpressViewChartFieldObject { FieldIndex = 1, AggType = CellAggFunction.AggMethod.Sum } } };
            ev.AllFilters.Add(new ExpressViewFilter { FilterText = "Customers.region", Operator = "NotEqualTo", Values = new[] { "East" } });
            pageInfo.ReportObjectFactory.SaveToRepository(ev);

            var reopened = Assert.IsType<ExpressView>(pageInfo.ReportObjectFactory.LoadFromRepository("Sales\\By region"));
            Assert.Equal("pie", reopened.Chart.ChartType);
            Assert.Equal(1, reopened.Chart.ValuesFields.Single().FieldIndex);
            var report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, reopened, new ExpressViewConverterOptions(), true);
            Assert.Equal(new[] { "name,amount", "North", "Cedar,40.00", "Alder,20.00", "Alder,10.50", "Cedar,2.00", ",72.50",
                "South", "Birch,5.25", ",5.25", ",77.75" }, report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.None).Where(l => l.Length > 0));

            reopened.Columns.Clear();   // an ExpressView without columns cannot run
            Assert.Throws<WrUserMessage>(() => ExpressViewConverter.ConvertToAdvancedReport(pageInfo, reopened, new ExpressViewConverterOptions(), true));
        }
    
        [Fact]
        public void GoogleMapLocationsAreGeocodedAndCached()
        {
            var pageInfo = Setup();
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            new Thread(() => Stubs.Geocoder.Main(new[] { port.ToString(), System.IO.Path.Combine(WebReports.Tests.SiteHost.Repo, "tests/geocoder-places.tsv") })) { IsBackground = true }.Start();
            Thread.Sleep(300);
            pageInfo.SetupData.General.GoogleMapGeocodeUrl = "http://127.0.0.1:" + port + "/maps/api/geocode/json";

            var found = GoogleMap.GoogleGeocodeRequest(pageInfo, "Chicago", "key");
            Assert.Equal("OK", found.SearchStatus);
            var parsed = GoogleMap.GetFullParsedGoogleGeocodeResult(pageInfo, found, "key", false, false);
            Assert.Equal(new[] { "41.8781", "-87.6298", "Chicago", "Cook County", "Illinois", "United States" }, new[] { parsed.lat, parsed.lng, parsed.city, parsed.admin2, parsed.admin1, parsed.country });
            Assert.Null(GoogleMap.GetFullParsedGoogleGeocodeResult(pageInfo, found, "key", true, false)); // a city is no street address
            Assert.Equal("ZERO_RESULTS", GoogleMap.GoogleGeocodeRequest(pageInfo, "Atlantis", "key").SearchStatus);
            Assert.Equal("REQUEST_DENIED", GoogleMap.GoogleGeocodeRequest(pageInfo, "Chicago", "").SearchStatus);

            // the cache: names and results go in and come back by name, values as parameters
            string conn = GoogleMap.SetUpSQLiteLocationDatabase(pageInfo.SetupData.MapCachePath);
            using (var c = new System.Data.SQLite.SQLiteConnection(conn))
            {
                c.Open();
                var cmd = new System.Data.SQLite.SQLiteCommand { Connection = c };
                cmd.CommandText = "insert into mapLocations (name, placeID, lat, lng, city, zipCode, admin2, admin1, country, timeStamp) select "
                    + GoogleMap.BuildBatchInsertString(new System.Collections.Generic.List<string> { "Chicago", "O'Hare" }, new System.Collections.Generic.List<ParsedGeocodeValues> { parsed, parsed }, ref cmd);
                cmd.ExecuteNonQuery();
                cmd = new System.Data.SQLite.SQLiteCommand { Connection = c };
                cmd.CommandText = "select count(*) from mapLocations where name in (" + GoogleMap.BuildPlaceHolderString(new System.Collections.Generic.List<string> { "O'Hare", "Boston" }, ref cmd) + ")";
                Assert.Equal(1L, cmd.ExecuteScalar());
            }
            Assert.Equal(new[] { "Ohio" }, GoogleMap.GetPolygons(new System.Collections.Generic.List<string> { "Ohio" }, pageInfo.SetupData.MapCachePath).Missing);
        }
    
        [Fact]
        public void ChartGaugeAndMapGetTheirDataFromTheReport()
        {
            var pageInfo = Setup();
            var report = (Report)pageInfo.ReportObjectFactory.LoadFromRepository("Sales\\Orders");
            report.Filters.Add(new Filter(pageInfo, "Orders.amount") { Operator = wrFilterOperator.GreaterThan, DataType = (int)wrDataType.Decimal, Values = { "3" } });
            var chart = new FusionChart { Id = 1, Name = "Chart", Type = ChartType.PIE_2D, LabelField = "Customers.region", DataSortType = ChartDataSortType.DataValues, DataSortDirection = ChartDataSortDirection.Descending,
                ValueFields = { new WidgetValueField { Field = "Orders.amount", SeriesName = "Sales" }, new WidgetValueField { Field = "Orders.id", Agg = CellAggFunction.AggMethod.Count } } };
            report.Widgets.Add(chart);
            var data = (ChartWidgetDataParcel)report.Widgets.GetById(1).GetWidgetParcel(false, report).data;
            Assert.Equal(new[] { "East", "North", "South" }, data.categories);
            Assert.Equal(new decimal?[] { 99.99m, 70.50m, 5.25m }, data.series[0].data);
            Assert.Equal(new decimal?[] { 1, 3, 1 }, data.series[1].data);

            var gauge = (GaugeWidgetDataParcel)new GaugeWidget { Value = { Field = "Orders.amount", Agg = CellAggFunction.AggMethod.Maximum }, Max = 200 }.GetData(pageInfo, report);
            Assert.Equal(new decimal?[] { 99.99m }, new[] { gauge.value });
            var map = (MapWidgetDataParcel)new MapWidget { LocationField = "Customers.region", Value = { Field = "Orders.amount", Agg = CellAggFunction.AggMethod.Average } }.GetData(pageInfo, report);
            Assert.Equal("North=23.5", string.Join(";", map.locations.Where(l => l.name == "North").Select(l => l.name + "=" + l.value.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))));
            // a field that is not DataObject.Column is the report mistake the run reports
            Assert.Throws<WrUserMessage>(() => new GaugeWidget { Value = { Field = "amount" } }.GetData(pageInfo, report));
        }
    
    }

    public class DashboardSiteTests : IClassFixture<DashboardSite>
    {
        readonly DashboardSite site;
        public DashboardSiteTests(DashboardSite site) { this.site = site; }

        static JObject Locations(params string[] names)
        {
            return new JObject { ["className"] = "Maps.GoogleMapDataToGeocode", ["value"] = new JObject { ["Locations"] = new JArray(names.Select(n => new JObject { ["LocationName"] = n, ["Values"] = new JArray("1") })) } };
        }

        [Fact]
        public void GoogleMapDesignerGeocodesLocationsThroughTheService()
        {
            var r = site.Call("Controls.GoogleMapCtrl.GeocodeData", Locations("Chicago", "Boston", "chicago", "Atlantis", ""), false);
            Assert.False((bool)r["isError"], r.ToString());
            var v = r["value"];
            // "chicago" repeats "Chicago" and gets its own point with its own values
            Assert.Equal(new[] { "Boston 42.3601", "Chicago 41.8781", "chicago 41.8781" }, v["geocodedPoints"]
                .Select(p => (string)p["Name"] + " " + ((double)p["Lat"]).ToString(System.Globalization.CultureInfo.InvariantCulture)).OrderBy(x => x, StringComparer.Ordinal));
            // a place the service does not know, and an empty name, are counted, not failed
            Assert.True((bool)v["zeroResults"]);
            Assert.Equal(2, (int)v["emptyLocations"]);
            Assert.Empty(v["failedLocations"]);

            var again = site.Call("Controls.GoogleMapCtrl.GeocodeData", Locations("Boston"), false);
            Assert.Equal("Illinois", (string)r["value"]["geocodedPoints"].First(p => (string)p["Name"] == "Chicago")["Admin1"]);
            Assert.Equal(42.3601, (double)again["value"]["geocodedPoints"].Single()["Lat"]);
        }
    
        [Fact]
        public void ChartWizardAddsTheChartToTheReport()
        {
            var pi = new PageInfo();
            var report = new Report(pi) { Name = "Sales\\Orders" };
            report.Rows.Add(new Row { Cells = { new Cell { Type = CellType.Data, Text = "Orders.amount" } } });
            string parcel = new JObject { ["Id"] = 7, ["Name"] = "Chart", ["JavascriptClassName"] = "wrFusionChartWidgetClass",
                ["Settings"] = new JObject { ["Type"] = "PIE_2D", ["LabelField"] = "Customers.region", ["ValueFields"] = new JArray(new JObject { ["Field"] = "Orders.amount" }) }.ToString() }.ToString();
            var r = site.Call("Controls.ChartCtrl.UpdateReportCallback", parcel, report.GetClientSideData());
            Assert.False((bool)r["isError"], r.ToString());
            var saved = (Report)ReportObject.FromClientSideData(pi, (string)r["value"]);
            var chart = Assert.IsType<FusionChart>(saved.Widgets.GetById(7));
            Assert.Equal(ChartType.PIE_2D, chart.Type);
            Assert.Equal("Orders.amount", chart.ValueFields.Single().Field);
            // posted again, the report already holds chart 7 and keeps it once
            Assert.Single(((Report)ReportObject.FromClientSideData(pi, (string)site.Call("Controls.ChartCtrl.UpdateReportCallback", parcel, (string)r["value"])["value"])).Widgets);
        }
    }
}
