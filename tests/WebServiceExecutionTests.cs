using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Report execution over the web service site: REST Reports/Execute and the SOAP report methods, on PostgreSQL (tests/services.sh).</summary>
    [Collection("WebService")]
    public class WebServiceExecutionTests
    {
        private const string Ns = "http://www.reportservice.example/";
        private readonly WebServiceSite site;

        public WebServiceExecutionTests(WebServiceSite site)
        {
            this.site = site;
            // Orders over 3.00 (a filter of no data type) with their customers, sorted and grouped by region, with totals; and a dashboard holding it.
            string dir = Path.Combine(site.Host.Root, "Reports", "Sales");
            File.WriteAllText(Path.Combine(dir, "ByRegion.wr"), "<Report Name=\"Sales/ByRegion\" Id=\"r9\" ReportType=\"Advanced\" ExportType=\"Html\">" +
                "<Filters><Filter FilterText=\"Orders.amount\" Operator=\"GreaterThan\"><Value>3</Value></Filter></Filters>" +
                "<Sorts><Sort SortText=\"Customers.region\" AscendingFlag=\"true\" /></Sorts><Rows>" +
                "<Row SectionType=\"Group Header\" GroupBreakName=\"Customers.region\"><Cell Type=\"Data\" Text=\"Customers.region\" /></Row>" +
                "<Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /><Cell Type=\"Data\" Text=\"Orders.amount\" /></Row>" +
                "<Row SectionType=\"Group Footer\" GroupBreakName=\"Customers.region\"><Cell Type=\"Text\" Text=\"Total\" /><Cell Type=\"Data\" Text=\"Orders.amount\" SumFlag=\"true\" AggFunction=\"Sum\" /></Row>" +
                "</Rows></Report>");
            File.WriteAllText(Path.Combine(dir, "Board.wr"), "<Report Name=\"Sales/Board\" Id=\"d9\" ReportType=\"Dashboard\"><Dashboard>{\"Layout\":{\"AdvancedReportItems\":[{\"Id\":1,\"Report\":\"Sales/ByRegion\"}]}}</Dashboard></Report>");
        }

        [Fact]
        public void RestExecutesStoredReportWithFilterAndSort()
        {
            string q = "?sid=" + site.NewSession();
            var body = new
            {
                ReportPath = "Sales/ByRegion", DataType = "Data",
                Filters = new[] { new { EntityName = "Customers", ColumnName = "region", DataType = "String", Operator = 8, Values = new[] { "North", "East" } } },
                Sorts = new[] { new { EntityName = "Orders", ColumnName = "amount", AscendingFlag = false } }
            };
            Assert.Equal("East\r\nDamson,99.99\r\nTotal,99.99\r\nNorth\r\nCedar,40.00\r\nAlder,20.00\r\nAlder,10.50\r\nTotal,70.50\r\n",
                (string)site.Rest("POST", "Reports/Execute/Csv" + q, body, HttpStatusCode.OK)["ExecuteData"]);
            string html = (string)site.Rest("POST", "Reports/Execute/Html" + q, body, HttpStatusCode.OK)["ExecuteData"];
            Assert.Contains("<td>Cedar</td><td>40.00</td>", html);
            Assert.DoesNotContain("Birch", html);
            var pdf = Convert.FromBase64String((string)site.Rest("POST", "Reports/Execute/Pdf" + q, body, HttpStatusCode.OK)["ExecuteData"]);
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            // Without a data type a file output is written under the temp folder and named by a link.
            var url = site.Rest("POST", "Reports/Execute/Excel" + q, new { ReportPath = "Sales/ByRegion" }, HttpStatusCode.OK);
            Assert.Equal("Url", (string)url["DataType"]);
            string eid = ((string)url["ExecuteData"]).Split('=', '&')[1];
            Assert.True(File.Exists(Path.Combine(site.Host.Root, "Temp", eid + ".syncexec")));

            Assert.Contains("missing", (string)site.Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Nope" }, HttpStatusCode.BadRequest)["reason"]);
            var noValue = site.Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/ByRegion", Filters = new[] { new { FilterText = "Customers.name", Operator = 0, Values = new[] { "" } } } }, HttpStatusCode.OK);
            Assert.True((bool)noValue["IsError"]);
            Assert.Equal("FilterMissingValue", (string)noValue["ErrorList"][0]);
            // so is one of the report's own prompted filters left without a value
            string byRegion = Path.Combine(site.Host.Root, "Reports", "Sales", "ByRegion.wr");
            File.WriteAllText(byRegion.Replace("ByRegion", "Ask"), File.ReadAllText(byRegion).Replace("\"><Value>3</Value>", "\" Prompt=\"true\">"));
            Assert.Equal("FilterMissingValue", (string)site.Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Ask" }, HttpStatusCode.OK)["ErrorList"][0]);
        }

        /// <summary>Calls a web method with (name, value) pairs; the result text, or the fault string when expectFault.</summary>
        private string Call(string method, bool expectFault, params object[] args)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            var call = new XElement(XName.Get(method, Ns));
            for (int i = 0; i < args.Length; i += 2)
                call.Add(new XElement(XName.Get((string)args[i], Ns), args[i + 1] is string[] list ? list.Select(v => new XElement(XName.Get("string", Ns), v)) : args[i + 1]));
            string text = site.Host.Send("POST", "Api.asmx", new XElement(soap + "Envelope", new XElement(soap + "Body", call)).ToString(), out HttpStatusCode status,
                "text/xml; charset=utf-8", "SOAPAction: \"" + Ns + method + "\"");
            Assert.True((status == HttpStatusCode.OK) != expectFault, status + ": " + text);
            var result = XElement.Parse(text).Element(soap + "Body").Elements().First();
            return expectFault ? (string)result.Element("faultstring") : (string)result.Element(XName.Get(method + "Result", Ns));
        }

        [Fact]
        public void SoapSortsFiltersAndExecutes()
        {
            string api = Call("InitializeApi", false);
            Func<string, object[], string> report = (method, args) => Call(method, false, new object[] { "apiId", api }.Concat(args).ToArray());
            Call("Parameter_Add", false, "apiId", api, "parameterId", "region", "parameterValue", "North", "dataType", 0, "isHidden", false, "promptText", "Region");
            report("ReportObject_Activate", new object[] { "reportName", "Sales/ByRegion" });
            // Fields may name the data object by its id; amount > 15 AND (region in (@region@, East) OR name = Birch).
            report("Report_AddSort", new object[] { "sortName", "orders.amount", "sortDirection", 1 });
            report("Report_AddFilter", new object[] { "filterName", "customers.region", "filterOperator", 8, "filterValue", "@region@", "andOrWithNext", 1, "groupWithNext", true, "promptForValue", false });
            report("Report_AddFilterValue", new object[] { "index", 1, "value", "East" });
            report("Report_AddFilter", new object[] { "filterName", "Customers.name", "filterOperator", 0, "filterValue", "Birch", "andOrWithNext", 0, "groupWithNext", false, "promptForValue", false });
            report("Report_SetFilterValue", new object[] { "index", 0, "subIndex", 0, "value", "15" });
            string html = report("Report_GetExecuteHtml", new object[0]);
            Assert.Contains("<td>Cedar</td><td>40.00</td>", html);
            Assert.DoesNotContain("Birch", html);
            report("Report_SetParams", new object[] { "exportType", 4, "openNewWindow", false, "showStatus", true });
            Func<string> csv = () => Encoding.UTF8.GetString(Convert.FromBase64String(report("Report_GetExecuteData", new object[0])));
            Assert.Equal("East\r\nDamson,99.99\r\nTotal,99.99\r\nNorth\r\nCedar,40.00\r\nAlder,20.00\r\nTotal,60.00\r\n", csv());
            report("Report_RemoveSort", new object[] { "sortName", "orders.amount" });
            report("Report_SetSorts", new object[] { "sortNames", new[] { "Customers.name", "Orders.amount" }, "sortDirections", new[] { "0" } });
            Assert.Equal("Alder,20.00\r\nCedar,40.00\r\nDamson,99.99\r\n", csv());
            // A filter's values joined by |~| are its values (not one value).
            report("Report_AddFilter", new object[] { "filterName", "Customers.name", "filterOperator", 9, "filterValue", "Alder|~|Damson", "andOrWithNext", 0, "groupWithNext", false, "promptForValue", false });
            Assert.Equal("Cedar,40.00\r\n", csv());
            Assert.Equal("true", report("Report_TestExecute", new object[0]));
            // A between filter with one value stops the run; the data call then gives nothing.
            report("Report_AddFilter", new object[] { "filterName", "Orders.amount", "filterOperator", 6, "filterValue", "1", "andOrWithNext", 0, "groupWithNext", false, "promptForValue", false });
            Assert.Contains("Filter on Orders.amount has no value", Call("Report_TestExecute", true, "apiId", api));
            Assert.Null(report("Report_GetExecuteData", new object[0]));
            Assert.Contains("not a dashboard", Call("Dashboard_SetReportParameterValue", true, "apiId", api, "reportIndex", 0, "parameterName", "region", "parameterValue", "South"));

            // A dashboard's report tile takes filter and parameter values; the saved session holds them.
            report("ReportObject_Activate", new object[] { "reportName", "Sales/Board" });
            report("Dashboard_SetReportFilterValue", new object[] { "reportIndex", 0, "filterName", "Customers.region", "filterOperator", 8, "filterValues", new[] { "South", "East" } });
            report("Dashboard_SetReportParameterValue", new object[] { "reportIndex", 0, "parameterName", "region", "parameterValue", "South" });
            string saved = File.ReadAllText(Path.Combine(site.Host.Root, "Temp", "Api", api + ".xml"));
            Assert.Contains("{\"DisplayName\":\"Customers.region\",\"Operator\":8,\"Values\":[{\"Value\":\"South\"},{\"Value\":\"East\"}]", saved);
            Assert.Contains("Index was out of range", Call("Dashboard_SetReportFilterValue", true, "apiId", api, "reportIndex", 1, "filterName", "x", "filterOperator", 0, "filterValues", new[] { "y" }));
        }
    }
}
