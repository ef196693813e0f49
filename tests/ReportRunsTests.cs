using System;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>What the report dialogs save (top-N, group filters, crosstabs, templates) in a run of the stored report, on the seed data.</summary>
    public class ReportRunsTests
    {
        static PageInfo Setup()
        {
            var setup = new SetupData { TempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wrruns-tests") };
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = AdminSite.Pg });
            setup.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            var join = new Join { EntityFromName = "Customers", EntityToName = "Orders", Type = JoinType.Inner };
            join.JoinColumns.Add(new JoinColumn { FromColumn = new KeyColumn("Customers", "id", 0), ToColumn = new KeyColumn("Orders", "customer_id", 0) });
            setup.Joins.Add(join);
            return new PageInfo { SetupData = setup };
        }

        static Cell C(string text, CellType type = CellType.Data, bool sum = false) { return new Cell { Text = text, Type = type, SumFlag = sum, Format = sum ? "0.00" : null }; }

        /// <summary>Each customer's orders with the customer's total; the report as stored and loaded back runs to csv lines.</summary>
        static string[] Run(PageInfo pageInfo, Action<Report, Cell> set, wrExportType type = wrExportType.Csv)
        {
            var report = new Report(pageInfo) { Name = "Sales\\Runs", ExportType = type };
            report.Sorts.Add(new Sort(pageInfo, "Customers.region", true));
            report.Sorts.Add(new Sort(pageInfo, "Customers.name", true));
            report.Sorts.Add(new Sort(pageInfo, "Orders.amount", true));
            var total = C("Orders.amount", CellType.Data, true);
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { C("Customers.name"), C("Orders.amount") } });
            report.Rows.Add(new Row { SectionType = "Group Footer", GroupBreakName = "Customers.name", Cells = { C("Customers.name"), total } });
            set(report, total);
            report = (Report)ReportObject.FromClientSideData(pageInfo, report.GetClientSideData());
            return System.Text.Encoding.UTF8.GetString(report.GetExecuteData()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void TopNKeepsTheTopCustomersByOrderTotal()
        {
            var csv = Run(Setup(), (r, total) => r.TopNItems.Add(new TopNItem { CellId = total.Id.ToString(), Number = 2, UseTopNItem = true }));
            Assert.Equal(new[] { "Damson,99.99", "Damson,99.99", "Cedar,2.00", "Cedar,40.00", "Cedar,42.00" }, csv);
            // per region, the bottom one by its single order amount, ordered by it
            csv = Run(Setup(), (r, total) => r.TopNItems.Add(new TopNItem { CellId = r.Rows[0].Cells[1].Id.ToString(), Number = 1, Action = "bottom", Direction = "desc", UseTopNItem = true, ForEachGroup = { "Customers.region" } }));
            Assert.Equal(new[] { "Damson,99.99", "Damson,99.99", "Cedar,2.00", "Cedar,2.00", "Birch,5.25", "Birch,5.25" }, csv);
        }

        [Fact]
        public void GroupFilterKeepsEachGroupsMaximum()
        {
            // the largest order of each region; the last customer by name across the data set
            var csv = Run(Setup(), (r, total) => r.GroupFilters.Add(new GroupFilter(null) { Name = "Orders.amount", GroupName = "Customers.region", OperatorText = "max" }));
            Assert.Equal(new[] { "Damson,99.99", "Damson,99.99", "Cedar,40.00", "Cedar,40.00", "Birch,5.25", "Birch,5.25" }, csv);
            csv = Run(Setup(), (r, total) => r.GroupFilters.Add(new GroupFilter(null) { Name = "Customers.name", GroupName = GroupFilter.ForEntireDataSet, OperatorText = "max" }));
            Assert.Equal(new[] { "Damson,99.99", "Damson,99.99" }, csv);
        }

        [Fact]
        public void CrosstabValuesAppearWithTotals()
        {
            // order totals by region (rows) and customer (columns), laid into the report footer as the crosstab wizard does
            var pageInfo = Setup();
            var ct = new ReportCrossTab();
            ct.RowHeaders.Add(new ReportCrossTabHeader { SourceCell = C("Customers.region"), LabelCell = C("Region", CellType.Text), TotalPlacement = ReportCrossTab.TotalPlacement.Bottom });
            ct.ColumnHeaders.Add(new ReportCrossTabHeader { SourceCell = C("Customers.name"), LabelCell = C("Customer", CellType.Text), TotalPlacement = ReportCrossTab.TotalPlacement.Right, TotalCell = C("All", CellType.Text) });
            ct.Tabulations.Add(new ReportCrossTabTabulation { SourceCell = C("Orders.amount", CellType.Data, true), LabelCell = C("Amount", CellType.Text), Method = ReportCrossTabTabulation.TabulationMethod.Sum });
            var report = new Report(pageInfo) { Name = "Sales\\Crosstab" };
            report.Rows.Add(new Row { SectionType = "Page Header", Cells = { C("Orders by region", CellType.Text) } });
            var block = new WebReports.Api.CrossTab.CrossTabBuild(pageInfo).Build(ct);
            for (int r = 0; r < block.RowCnt; r++)
                report.Rows.Add(new Row { SectionType = "Report Footer", Cells = { } });
            for (int r = 0; r < block.RowCnt; r++)
                for (int c = 0; c < block.ColCnt; c++)
                {
                    var cell = block.GetCell(r, c);
                    cell.CrossTabFlag = true;
                    if (r == 0 && c == 0) cell.CrossTabId = ct.Id;
                    report.Rows[r + 1].Cells.Add(cell);
                }
            report.CrossTabs.Add(ct);
            report = (Report)ReportObject.FromClientSideData(pageInfo, report.GetClientSideData());
            Assert.Equal(new[] { "Orders by region", "Customer,Alder,Birch,Cedar,Damson,All", "Region,Amount,Amount,Amount,Amount,Amount", "East,,,,99.99,99.99",
                "North,30.50,,42.00,,72.50", "South,,5.25,,,5.25", "Total,30.50,5.25,42.00,99.99,177.74" }, report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void RtfTemplateGetsTheMergedValues()
        {
            // the templates dialog's maps: the first and second detail rows' customer, the first customer's total
            var pageInfo = Setup();
            var dir = System.IO.Path.Combine(pageInfo.SetupData.TempPath, "store");
            pageInfo.SetupData.General.ReportPath = System.IO.Path.Combine(dir, "Reports");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "Templates"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Templates", "Letter.rtf"), @"{\rtf1 Dear {\field{\*\fldinst MERGEFIELD Customer}{\fldrslt Customer}}, then {\field{\*\fldinst MERGEFIELD Customer[1]}}: {\field{\*\fldinst MERGEFIELD Total}}.}");
            var rtf = Run(pageInfo, (r, total) =>
            {
                r.PdfTemplate = "Letter.rtf";
                r.PdfMaps.Add(new PdfMap("Customer") { CellId = r.Rows[0].Cells[0].Id });
                r.PdfMaps.Add(new PdfMap("Customer[1]") { CellId = r.Rows[0].Cells[0].Id });
                r.PdfMaps.Add(new PdfMap("Total") { CellId = total.Id });
            }, wrExportType.Rtf);
            Assert.Equal(@"{\rtf1 Dear Damson, then Alder: 99.99.}", rtf.Single());
        }
    }
}
