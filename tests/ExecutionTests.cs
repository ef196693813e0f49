using System;
using System.IO;
using System.Linq;
using System.Threading;
using NPOI.XSSF.UserModel;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Execute;
using WebReports.Api.Export;
using WebReports.Api.Reports;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Runs a report on two joined data objects on PostgreSQL and MariaDB (tests/services.sh, seed.sql).</summary>
    public class ExecutionTests
    {
        private static PageInfo Setup(string dbType, string connStr)
        {
            var setup = new SetupData { TempPath = Path.Combine(Path.GetTempPath(), "wrexec-tests") };
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = dbType, DataConnStr = connStr });
            setup.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            var join = new Join { EntityFromName = "Customers", EntityToName = "Orders", Type = JoinType.Inner };
            join.JoinColumns.Add(new JoinColumn { FromColumn = new KeyColumn("Customers", "id", 0), ToColumn = new KeyColumn("Orders", "customer_id", 0) });
            setup.Joins.Add(join);
            return new PageInfo { SetupData = setup };
        }

        public static readonly object[][] Sources =
        {
            new object[] { "postgres", "Host=127.0.0.1;Port=5432;Database=wrtest;Username=wrtest;Password=wrtest" },
            new object[] { "mysql", "Server=127.0.0.1;Port=3306;Database=wrtest;User ID=wrtest;Password=wrtest" },
        };

        /// <summary>Orders over 3.00 by region: a filter, a sort and a group with totals, and a formula cell.</summary>
        private static Report MakeReport(PageInfo pageInfo)
        {
            var report = new Report(pageInfo) { Name = "Sales\\Orders by region", RowsPerPage = 3 };
            var filter = new Filter(pageInfo, "Orders.amount") { Operator = wrFilterOperator.GreaterThan, DataType = (int)wrDataType.Decimal };
            filter.AddValue("3.00");
            report.Filters.Add(filter);
            report.Sorts.Add(new Sort(pageInfo, "Customers.region", true));
            report.Sorts.Add(new Sort(pageInfo, "Orders.id", true));
            Func<string, CellType, string, Cell> cell = (t, type, fmt) => new Cell { Text = t, Type = type, Format = fmt };
            report.Rows.Add(new Row { SectionType = "Page Header", Cells = { cell("Customer", CellType.Text, null), cell("Amount", CellType.Text, null), cell("Double", CellType.Text, null) } });
            report.Rows.Add(new Row { SectionType = "Group Header", GroupBreakName = "Customers.region", Cells = { cell("Customers.region", CellType.Data, null) } });
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { cell("Customers.name", CellType.Data, null), cell("Orders.amount", CellType.Data, "0.00"), cell("[Orders.amount] * 2", CellType.Formula, "0.00") } });
            report.Rows.Add(new Row { SectionType = "Group Footer", GroupBreakName = "Customers.region", Cells = { cell("Total", CellType.Text, null), new Cell { Text = "Orders.amount", Type = CellType.Data, SumFlag = true, Format = "0.00" }, cell("=\"n=\" & COUNT([Orders.id])", CellType.Formula, null) } });
            report.Rows.Add(new Row { SectionType = "Report Footer", Cells = { cell("Grand total", CellType.Text, null), new Cell { Text = "Orders.amount", Type = CellType.Data, SumFlag = true, Format = "0.00" } } });
            // the stored form: the run uses the report as loaded back from its XML
            return (Report)ReportObject.FromClientSideData(pageInfo, report.GetClientSideData());
        }

        [Theory, MemberData(nameof(Sources))]
        public void RunsGroupedReportAndExports(string dbType, string connStr)
        {
            var pageInfo = Setup(dbType, connStr);
            var report = MakeReport(pageInfo);

            // as the UI does: start, poll the status, page through the html viewer
            var id = ExecutionManager.ExecuteAsync(pageInfo, new ExecuteReport(pageInfo, report, wrExportType.Html, null, (string)null, null));
            ExecuteStatusData status;
            while ((status = ExecutionManager.GetExecution(pageInfo, id).GetStatus()).isExecuting) Thread.Sleep(50);
            Assert.True(status.phase == ExecutionPhase.Complete, status.msg);
            var execution = ExecutionManager.GetExecution(pageInfo, id);
            Assert.Equal(5, status.rowCnt);
            var pages = HtmlExporter.GetPageCount(execution);
            Assert.True(pages > 1);
            var html = HtmlExporter.GetHtml(pageInfo, execution, null, 1, pages);
            Assert.Contains(">East</td>", html);
            Assert.Contains("<td>199.98</td>", html);
            Assert.DoesNotContain("<td>2.00</td>", html);   // Cedar's order of 2.00 is filtered out
            Assert.Null(HtmlExporter.GetHtml(pageInfo, execution, null, pages + 1, -1));
            Assert.Same(execution, ExecutionManager.DeleteExecution(id));

            var csv = report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "Customer,Amount,Double", "East", "Damson,99.99,199.98", "Total,99.99,n=1", "North", "Alder,10.50,21.00",
                "Alder,20.00,40.00", "Cedar,40.00,80.00", "Total,70.50,n=3", "South", "Birch,5.25,10.50", "Total,5.25,n=1", "Grand total,175.74" }, csv);
            Assert.Contains("\"values\":[\"Grand total\",175.74", report.GetExecuteJson());

            report.ExportType = wrExportType.Excel;
            var book = new XSSFWorkbook(new MemoryStream(report.GetExecuteData()));
            var sheet = book.GetSheetAt(0);
            Assert.Equal("Grand total", sheet.GetRow(sheet.LastRowNum).GetCell(0).StringCellValue);
            Assert.Equal(175.74, sheet.GetRow(sheet.LastRowNum).GetCell(1).NumericCellValue, 2);

            report.ExportType = wrExportType.Pdf;
            var pdf = report.GetExecuteData();
            Assert.Equal(wrExecuteReturnValue.Success, report.ExecuteReturnValue);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
            Assert.Equal(1, PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(pdf)).PageCount);
        }

        [Fact]
        public void FailedRunsReportTheirError()
        {
            var pageInfo = Setup("postgres", (string)Sources[0][1]);
            // a filter without a value stops the run before it reaches the database
            var report = MakeReport(pageInfo);
            report.Filters[0].Values.Clear();
            Assert.Null(report.GetExecuteData());
            Assert.Equal(wrExecuteReturnValue.ValidationError, report.ExecuteReturnValue);
            Assert.Equal(ReportErrorType.FilterMissingValue, report.ValidationErrors.Single().ReportErrorType);

            // a column the table lacks fails in the database; the status carries its message
            report = MakeReport(pageInfo);
            report.Sorts[1].SortText = "Orders.nosuch";
            var execution = new ExecuteReport(pageInfo, report, wrExportType.Csv, false);
            execution.Execute();
            Assert.Equal(ExecutionPhase.Error, execution.GetStatus().phase);
            Assert.Contains("nosuch", execution.GetStatus().msg);
            Assert.Throws<Exception>(() => execution.TestExecute());

            // a cancelled run stops its query
            pageInfo.SetupData.Entities.Add(new Entity { Name = "Slow", SqlStmt = "SELECT 1 AS x FROM pg_sleep(20)", DataSourceId = 1 });
            report = new Report(pageInfo) { Rows = { new Row { Cells = { new Cell { Type = CellType.Data, Text = "Slow.x" } } } } };
            var slow = new ExecuteReport(pageInfo, report, wrExportType.Html, false);
            ExecutionManager.ExecuteAsync(pageInfo, slow);
            while (slow.GetStatus().phase < ExecutionPhase.Query) Thread.Sleep(20);
            Thread.Sleep(300);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            slow.Cancel();
            while (slow.GetStatus().isExecuting) Thread.Sleep(20);
            Assert.Equal(ExecutionPhase.Cancelled, slow.GetStatus().phase);
            Assert.True(watch.ElapsedMilliseconds < 10000);

            // a data source that does not answer
            pageInfo.SetupData.DataSources[0].DataConnStr = "Host=127.0.0.1;Port=1;Database=wrtest;Username=wrtest;Password=wrtest;Timeout=3";
            report = MakeReport(pageInfo);
            Assert.Null(report.GetExecuteData());
            Assert.Equal(wrExecuteReturnValue.Error, report.ExecuteReturnValue);
        }
    }
}
