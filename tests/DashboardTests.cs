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
using WebReports.Api.Reports;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Dashboards and chained reports over two stored reports on PostgreSQL (tests/services.sh, seed.sql).</summary>
    public class DashboardTests
    {
        static PageInfo Setup()
        {
            var setup = new SetupData { TempPath = Path.Combine(Path.GetTempPath(), "wrexec-tests") };
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = "Host=127.0.0.1;Port=5432;Database=wrtest;Username=wrtest;Password=wrtest" });
            setup.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            var join = new Join { EntityFromName = "Customers", EntityToName = "Orders", Type = JoinType.Inner };
            join.JoinColumns.Add(new JoinColumn { FromColumn = new KeyColumn("Customers", "id", 0), ToColumn = new KeyColumn("Orders", "customer_id", 0) });
            setup.Joins.Add(join);
            setup.General.ReportPath = Path.Combine(Path.GetTempPath(), "wrdash-" + Guid.NewGuid().ToString("N"));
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
            Assert.True(status.phase == ExecutionPhase.Transmit, status.msg);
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

            var customers = reopened.LoadTileReport(reopened.Layout.AdvancedReportItems[0]);
            Assert.Equal(new[] { "Alder,North", "Cedar,North" }, customers.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            var orders = reopened.LoadTileReport(reopened.Layout.AdvancedReportItems[1]);
            Assert.Equal(6, orders.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);

            var chart = DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions { PageInfo = pageInfo, VisualizationItem = reopened.Layout.VisualizationItems[0] });
            Assert.Equal(new[] { "Customers.region,Total", "East,99.99", "North,72.50", "South,5.25" }, chart.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));

            // the scheduler's form of the dashboard: its report tiles as a chained report
            Assert.Equal(2, reopened.ChainedReport.ReportItems.Count);
        }

        [Fact]
        public void DashboardMistakesAreCaught()
        {
            var pageInfo = Setup();
            var empty = new DashboardVisualizationItem { Id = 1 };
            Assert.Throws<WrUserMessage>(() => DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions { PageInfo = pageInfo, VisualizationItem = empty }));
            var dash = new DashboardReport(pageInfo);
            Assert.ThrowsAny<Exception>(() => dash.LoadTileReport(new DashboardAdvancedReportItem { Report = "Sales\\NoSuchReport" }));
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
    }
}
