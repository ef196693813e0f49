using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using NPOI.XWPF.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>What the report dialogs save (top-N, group filters, crosstabs, templates) in a run of the stored report, on the seed data.</summary>
    public class ReportRunsTests
    {
        static PageInfo Setup()
        {
            var setup = new SetupData { TempPath = Path.Combine(Path.GetTempPath(), "wrruns-tests") };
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
            return Encoding.UTF8.GetString(RunData(pageInfo, set, type)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        static byte[] RunData(PageInfo pageInfo, Action<Report, Cell> set, wrExportType type)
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
            return report.GetExecuteData();
        }

        /// <summary>
        /// The templates under root/Templates: a pdf form, a workbook with a named cell, a Word document and an rtf with merge fields; with
        /// entity, stored reports Templated/Book, Letter and Word under root/Reports, filling the workbook, the rtf and the docx with the first
        /// customer by name (Customer, Total) and the next (Customer[1]).
        /// </summary>
        internal static void WriteTemplates(string root, string entity = null)
        {
            var templates = Directory.CreateDirectory(Path.Combine(root, "Templates")).FullName;
            // a pdf form with the text field Customer
            using (var pdf = new PdfDocument())
            {
                var page = pdf.AddPage();
                var field = new PdfDictionary(pdf);
                field.Elements["/FT"] = new PdfName("/Tx");
                field.Elements["/T"] = new PdfString("Customer");
                field.Elements["/Subtype"] = new PdfName("/Widget");
                field.Elements["/Rect"] = new PdfArray(pdf, new PdfReal(50), new PdfReal(50), new PdfReal(250), new PdfReal(70));
                pdf.Internals.AddObject(field);
                page.Elements["/Annots"] = new PdfArray(pdf, field.Reference);
                var form = new PdfDictionary(pdf);
                form.Elements["/Fields"] = new PdfArray(pdf, field.Reference);
                pdf.Internals.AddObject(form);
                pdf.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
                pdf.Save(Path.Combine(templates, "Form.pdf"));
            }
            // a workbook with the named cell Total; a Word document with a simple and a complex merge field
            var book = new XSSFWorkbook();
            book.CreateSheet("Sheet1");
            var name = book.CreateName();
            name.NameName = "Total";
            name.RefersToFormula = "Sheet1!$B$2";
            using (var s = File.Create(Path.Combine(templates, "Book.xlsx"))) book.Write(s);
            var docx = Path.Combine(templates, "Letter.docx");
            using (var s = File.Create(docx)) { var word = new XWPFDocument(); word.CreateParagraph(); word.Write(s); }
            using (var zip = ZipFile.Open(docx, ZipArchiveMode.Update))
            {
                zip.GetEntry("word/document.xml").Delete();
                using (var w = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                    w.Write(@"<w:document xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""><w:body><w:p><w:r><w:t xml:space=""preserve"">Dear </w:t></w:r>"
                        + @"<w:fldSimple w:instr="" MERGEFIELD Customer ""><w:r><w:t>«Customer»</w:t></w:r></w:fldSimple><w:r><w:t xml:space=""preserve"">: </w:t></w:r><w:r><w:fldChar w:fldCharType=""begin""/></w:r>"
                        + @"<w:r><w:instrText> MERGEFIELD Total </w:instrText></w:r><w:r><w:fldChar w:fldCharType=""separate""/></w:r><w:r><w:t>«Total»</w:t></w:r><w:r><w:fldChar w:fldCharType=""end""/></w:r><w:r><w:t>.</w:t></w:r></w:p></w:body></w:document>");
            }
            File.WriteAllText(Path.Combine(templates, "Letter.rtf"), @"{\rtf1 Dear {\field{\*\fldinst MERGEFIELD Customer}{\fldrslt Customer}}, then {\field{\*\fldinst MERGEFIELD Customer[1]}}: {\field{\*\fldinst MERGEFIELD Total}}.}");
            if (entity == null) return;
            var reports = Directory.CreateDirectory(Path.Combine(root, "Reports", "Templated")).FullName;
            string sort = "<Sorts><Sort SortText=\"" + entity + ".name\" AscendingFlag=\"true\" /></Sorts>";
            string rows = "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"" + entity + ".name\" /></Row></Rows>";
            string maps = string.Concat(new[] { "Customer", "Customer[1]", "Total" }.Select(f => "<PdfMap FieldName=\"" + f + "\" CellId=\"7\" />"));
            foreach (var report in new[] { "Book|Book.xlsx", "Letter|Letter.rtf", "Word|Letter.docx" }.Select(r => r.Split('|')))
                File.WriteAllText(Path.Combine(reports, report[0] + ".wr"), "<Report Name=\"Templated/" + report[0] + "\" ReportType=\"Advanced\">" + sort + rows
                    + "<Design PdfTemplate=\"" + report[1] + "\"><Cell r=\"0\" c=\"0\" Id=\"7\" />" + maps
                    + "<Entity Name=\"" + entity + "\" /></Design></Report>");
        }

        /// <summary>The templated reports' scheduled runs in dir, named by what they hold, filled as the viewer fills them (next: the second customer).</summary>
        internal static void AssertTemplatedOutput(string dir, string next)
        {
            Func<string, string, string> file = (name, ext) => Directory.GetFiles(dir, name + "_*").Single(f => Path.GetExtension(f) == ext);
            using (var s = File.OpenRead(file("Book", ".xlsx")))
                Assert.Equal("Alder", new XSSFWorkbook(s).GetSheet("Sheet1").GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal(@"{\rtf1 Dear Alder, then " + next + ": Alder.}", File.ReadAllText(file("Letter", ".rtf")));
            using (var s = File.OpenRead(file("Word", ".docx")))
                Assert.Equal("Dear Alder: Alder.", new XWPFDocument(s).Paragraphs[0].Text);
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
        public void RtfTemplateGetsTheMergedValues()
        {
            // the templates dialog's maps: the first and second detail rows' customer, the first customer's total
            var pageInfo = Setup();
            var dir = Path.Combine(pageInfo.SetupData.TempPath, "store");
            pageInfo.SetupData.General.ReportPath = Path.Combine(dir, "Reports");
            WriteTemplates(dir);
            var rtf = Run(pageInfo, (r, total) =>
            {
                r.PdfTemplate = "Letter.rtf";
                r.PdfMaps.Add(new PdfMap("Customer") { CellId = r.Rows[0].Cells[0].Id });
                r.PdfMaps.Add(new PdfMap("Customer[1]") { CellId = r.Rows[0].Cells[0].Id });
                r.PdfMaps.Add(new PdfMap("Total") { CellId = total.Id });
            }, wrExportType.Rtf);
            Assert.Equal(@"{\rtf1 Dear Damson, then Alder: 99.99.}", rtf.Single());
        }

        [Fact]
        public void PdfExcelAndDocxTemplatesGetTheMergedValues()
        {
            var pageInfo = Setup();
            var dir = Path.Combine(pageInfo.SetupData.TempPath, "store");
            pageInfo.SetupData.General.ReportPath = Path.Combine(dir, "Reports");
            WriteTemplates(dir);
            // the templates dialog's field lists
            Assert.Equal("Customer", WebReports.Api.Export.PdfMerger.GetFields(pageInfo, "Form.pdf").Single().FieldName);
            Assert.Equal(new[] { "Customer", "Total" }, WebReports.Api.Export.RtfMerger.GetFields(pageInfo, "Letter.docx").Select(m => m.FieldName));
            Assert.Equal("Total", WebReports.Api.Export.ExcelMerger.GetFields(pageInfo, "Book.xlsx").Single().FieldName);
            Func<string, wrExportType, MemoryStream> merge = (template, type) => new MemoryStream(RunData(pageInfo, (r, total) =>
            {
                r.PdfTemplate = template;
                r.PdfMaps.Add(new PdfMap("Customer") { CellId = r.Rows[0].Cells[0].Id });
                r.PdfMaps.Add(new PdfMap("Total") { CellId = total.Id });
            }, type));
            using (var pdf = PdfReader.Open(merge("Form.pdf", wrExportType.Pdf), PdfDocumentOpenMode.Import))
                Assert.Equal("Damson", ((PdfTextField)pdf.AcroForm.Fields["Customer"]).Text);
            Assert.Equal(99.99, new XSSFWorkbook(merge("Book.xlsx", wrExportType.Excel)).GetSheet("Sheet1").GetRow(1).GetCell(1).NumericCellValue);
            Assert.Equal("Dear Damson: 99.99.", new XWPFDocument(merge("Letter.docx", wrExportType.Word)).Paragraphs[0].Text);
        }
    }
}

/// <summary>The crosstab wizard over AJAX on the UI site, as the designer's client posts it; the stored report run.</summary>
public class ReportRunsSiteTests
{
    /// <summary>The answer's value; a fault fails with the site's last logged error.</summary>
    static JToken V(AdminSite site, JObject answer)
    {
        if ((bool?)answer["isError"] == true || (bool?)answer["isMessage"] == true)
        {
            string log = string.Join("\n", Directory.GetFiles(Path.Combine(site.Host.Root, "Config/Logs")).Select(File.ReadAllText));
            Assert.True(false, answer + log.Substring(Math.Max(0, log.LastIndexOf(" ERROR "))));
        }
        return answer["value"];
    }

    [Fact]
    public void CrosstabWizardReportRunsWithItsValues()
    {
        using (var site = new AdminSite())
        {
            string grid0 = "<table><col><col><tr><th data-section=\"Page Header\" data-group=\"\"></th><th>1</th><td style=\"text-align:left\">Customers</td></tr>" +
                "<tr><th data-section=\"Report Footer\" data-group=\"\"></th><th>2</th><td style=\"text-align:left\"></td></tr></table>";
            string xml = "<Report Name=\"Sales\\Cross\" Id=\"\" ReportType=\"Advanced\" ExportType=\"Csv\"><Design><Entity Name=\"customers\" Category=\"customers\" /></Design></Report>";
            string reportData = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.DataSources.Add(new DataSource { Id = 1, Name = "Seed", DbType = "postgres", DataConnStr = AdminSite.Pg });
            pageInfo.SetupData.Entities.Add(new Entity { Id = "customers", Name = "customers", DbName = "customers", DataSourceId = 1 });
            pageInfo.SetupData.Entities.Add(new Entity { Id = "orders", Name = "orders", DbName = "orders", DataSourceId = 1 });
            var join = new Join { EntityFromName = "customers", EntityToName = "orders", Type = JoinType.Inner };
            join.JoinColumns.Add(new JoinColumn { FromColumn = new KeyColumn("customers", "id", 0), ToColumn = new KeyColumn("orders", "customer_id", 0) });
            pageInfo.SetupData.Joins.Add(join);
            JToken done = null;
            Func<string[]> saveAndRun = () =>
            {
                // the grid the designer drew, posted back as drawn
                Assert.True((bool)V(site, site.Call("Callbacks.Design.SaveReport", (string)done["designGrid"], (string)done["reportData"], true, true, new object[0]))["didSaveOccur"]);
                xml = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Cross.wr"));
                var csv = ((Report)ReportObject.FromClientSideData(pageInfo, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)))).GetExecuteCsv();
                return csv.TrimEnd().Split(new[] { "\r\n" }, StringSplitOptions.None);
            };
            Func<object, string[]> run = crossTab =>
            {
                // the wizard opened on an empty cell: a new crosstab's id (-1) gets a fresh cell id, which the client gives the selected cell
                int cellId = (int)V(site, site.Call("Controls.CrossTabWizardCtrl.LoadCallback", grid0, reportData, -1, null))["Data"]["cellId"];
                var grid = grid0.Replace("left\"></td>", "left\" data-u-cellid=\"" + cellId + "\"></td>");
                done = V(site, site.Call("Controls.CrossTabWizardCtrl.FinishCallback", grid, reportData, cellId, AdminSite.Obj("Client.ClientCrossTab", crossTab)));
                return saveAndRun();
            };
            Assert.Equal(new[] { "Customers", "Name,Alder,Birch,Cedar,Damson,Total", "Region,Count,Count,Count,Count,Count", "East,0,0,0,1,1", "North,1,0,1,0,2",
                "South,0,1,0,0,1", "Total,1,1,1,1,4" }, run(new { RowGroups = new[] { new { Source = "customers.region", LabelText = "Region" } }, ColumnGroups = new[] { new { Source = "customers.name", LabelText = "Name" } },
                TabulationGroups = new[] { new { Source = "customers.id", LabelText = "Count", TabMethod = "count", TabValue = "aggregate" } }, RowGrandTotalPlacement = "bottom", ColumnGrandTotalPlacement = "right" }));
            // the html run of the stored report draws the saved looks: a colour on the plain values' look, a background on the grand total line's label look
            var stored = System.Xml.Linq.XElement.Parse(xml);
            Func<string, string, System.Xml.Linq.XElement> look = (kind, r) => stored.Descendants(kind).Select(e => e.Element("Cell")).First(c => (string)c.Attribute("r") == r).Element("Style");
            look("TabStyle", "-1").SetAttributeValue("ForegroundColor", "#00aa00");
            look("LabelStyle", "0").SetAttributeValue("BackgroundColor", "#ffee00");
            var html = ((Report)ReportObject.FromClientSideData(pageInfo, Convert.ToBase64String(Encoding.UTF8.GetBytes(stored.ToString())))).GetExecuteHtml();
            Assert.Equal(12, Regex.Matches(html, "<td style=\"color:#00aa00\">[01]</td>").Count);
            Assert.Contains("<td style=\"background-color:#ffee00\">Total</td>", html);
            // two row headers, hierarchical: each region heads its customers and totals them below (regions by their order total, largest first); shares of the whole column
            Func<string, string, string, object> header = (source, total, sort) => new { Source = source, TotalPlacement = total, TotalText = "Sub", SortMethod = sort, SortDirection = "descending" };
            Assert.Equal(new[] { "Customers", ",Amount,Share", "East,,", "Damson,99.99,56.26", "Sub,99.99,56.26", "North,,", "Alder,30.50,17.16", "Cedar,42.00,23.63", "Sub,72.50,40.79",
                "South,,", "Birch,5.25,2.95", "Sub,5.25,2.95", "Total,177.74,100.00" }, run(new { RowGroups = new[] { header("customers.region", "bottom", "tabulartotal"), header("customers.name", "none", "none") },
                TabulationGroups = new[] { new { Source = "orders.amount", LabelText = "Amount", TabMethod = "sum", TabValue = "aggregate" }, new { Source = "orders.amount", LabelText = "Share", TabMethod = "sum", TabValue = "percofcol" } },
                RowGrandTotalPlacement = "bottom", RowHeaderPlacement = "hierarchical" }));
            // made smaller in place (one row group, one value): no row of the old block stays behind as an empty line
            var anchor = Regex.Match((string)done["designGrid"], "data-u-cellid=\"(-?\\d+)\"[^>]*data-u-crosstabid=\"(\\d+)\"");
            var smaller = new { Id = anchor.Groups[2].Value, RowGroups = new[] { new { Source = "customers.region", LabelText = "" } },
                TabulationGroups = new[] { new { Source = "orders.amount", LabelText = "Amount", TabMethod = "sum", TabValue = "aggregate" } }, RowGrandTotalPlacement = "bottom" };
            done = V(site, site.Call("Controls.CrossTabWizardCtrl.FinishCallback", (string)done["designGrid"], (string)done["reportData"], int.Parse(anchor.Groups[1].Value), AdminSite.Obj("Client.ClientCrossTab", smaller)));
            Assert.Equal(new[] { "Customers", ",Amount", "East,99.99", "North,72.50", "South,5.25", "Total,177.74" }, saveAndRun());
        }
    }
}
