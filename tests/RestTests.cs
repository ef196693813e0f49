using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>The web service site (sites/WebServiceApi, built from 018) under the site host, with a stored report Sales/Orders; tests/services.sh has the data.</summary>
    public sealed class WebServiceSite : IDisposable
    {
        public readonly SiteHost Host = new SiteHost("sites/WebServiceApi", root =>
        {
            Directory.CreateDirectory(Path.Combine(root, "Reports", "Sales"));
            File.WriteAllText(Path.Combine(root, "Reports", "Sales", "Orders.wr"), "<Report Name=\"Sales/Orders\" Id=\"r1\" ReportType=\"Advanced\" ExportType=\"Html\" />");
            File.WriteAllText(Path.Combine(root, "Reports", "Sales", "Customers.wr"), "<Report Name=\"Sales/Customers\" Id=\"r2\" ReportType=\"Advanced\" ExportType=\"Csv\">" +
                "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /><Cell Type=\"Data\" Text=\"Customers.region\" /></Row></Rows>" +
                "<Design PdfTemplate=\"Letter.docx\"><PdfMap FieldName=\"Customer\" /></Design></Report>"); // an rtf/Word run of it writes its docx template
            ReportRunsTests.WriteTemplates(root, "Customers");
        });

        public static readonly string Auth = "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("restuser:restkey"));

        /// <summary>A REST call as the client sends it (JSON, the REST key); the body parsed, or null when empty.</summary>
        public JToken Rest(string method, string path, object body, HttpStatusCode expected, string auth = null)
        {
            string text = Host.Send(method, "rest/" + path, body == null ? null : body as string ?? JToken.FromObject(body).ToString(), out HttpStatusCode status,
                "application/json", auth ?? Auth, "Accept: application/json");
            Assert.True(expected == status, status + ": " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        public string NewSession()
        {
            return (string)Rest("POST", "Sessions", new { }, HttpStatusCode.Created)["Id"];
        }

        public void Dispose() { Host.Dispose(); }
    }

    [CollectionDefinition("WebService")]
    public class WebServiceCollection : ICollectionFixture<WebServiceSite> { }

    [Collection("WebService")]
    public class RestTests
    {
        private readonly WebServiceSite site;
        public RestTests(WebServiceSite site) { this.site = site; }

        private JToken Rest(string method, string path, object body, HttpStatusCode expected) { return site.Rest(method, path, body, expected); }

        [Fact]
        public void SessionsCreateGetPatchPutDelete()
        {
            string sid = site.NewSession();
            Assert.Equal(sid, (string)Rest("GET", "Sessions/" + sid, null, HttpStatusCode.OK)["Id"]);
            var patched = Rest("PATCH", "Sessions/" + sid, new { ApiAction = "NewReport", ShowTabs = true, Page = "LanvalinHome" }, HttpStatusCode.OK);
            Assert.Equal("NewReport", (string)patched["ApiAction"]);
            var got = Rest("GET", "Sessions/" + sid, null, HttpStatusCode.OK);
            Assert.True((bool)got["ShowTabs"]);
            // the session keeps its page, which its url names (a name without extension: the site's .aspx page)
            Assert.Equal("LanvalinHome", (string)got["Page"]);
            Assert.Contains("/LanvalinHome.aspx?api=" + sid + "&", (string)got["AppUrl"]);
            var put = Rest("PUT", "Sessions/" + sid, new { ApiAction = "RunReport", ReportSettings = new { ReportPath = "Sales/Orders" } }, HttpStatusCode.OK);
            Assert.Equal("r1", (string)put["ReportSettings"]["Id"]);
            Assert.Equal("Sales/Orders", (string)Rest("GET", "Sessions/" + sid, null, HttpStatusCode.OK)["ReportSettings"]["ReportPath"]);
            // a filter's data type is answered by the name a PATCH takes
            var filter = new { EntityName = "Orders", ColumnName = "order_date", DataType = "Date", Operator = 2, Values = new[] { "2024-01-01" } };
            Rest("PATCH", "Sessions/" + sid, new { ReportSettings = new { ReportPath = "Sales/Orders", FilterItems = new[] { filter } } }, HttpStatusCode.OK);
            Assert.Equal("date", (string)Rest("GET", "Sessions/" + sid, null, HttpStatusCode.OK)["ReportSettings"]["FilterItems"][0]["DataType"]);
            // A report that is not stored, a wrong key and a deleted session are refused.
            Rest("PATCH", "Sessions/" + sid, new { ReportSettings = new { ReportPath = "Sales/None" } }, HttpStatusCode.BadRequest);
            site.Rest("POST", "Sessions", new { }, HttpStatusCode.Unauthorized, "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("restuser:wrong")));
            Rest("DELETE", "Sessions/" + sid, null, HttpStatusCode.NoContent);
            Assert.Contains("does not exist", (string)Rest("GET", "Sessions/" + sid, null, HttpStatusCode.InternalServerError)["reason"]);
        }

        [Fact]
        public void LanvalinKeyAuthorization()
        {
            // HMAC-SHA256 with the REST key over method, path, length, type, MD5, sid (none on create) and date.
            string body = "{}", toHash = "POST\n/rest/Sessions\n" + body.Length + "\napplication/json\n\n\n\n";
            string hash = Convert.ToBase64String(new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes("restkey")).ComputeHash(Encoding.UTF8.GetBytes(toHash)));
            site.Rest("POST", "Sessions", body, HttpStatusCode.Created, "Authorization: LanvalinKey restuser:" + hash);
            site.Rest("POST", "Sessions", body, HttpStatusCode.Unauthorized, "Authorization: LanvalinKey restuser:" + hash.Substring(1));
            site.Rest("POST", "Sessions", body, HttpStatusCode.Unauthorized, "Authorization: LanvalinKey other:" + hash);
        }

        [Fact]
        public void DataSourcesListCreatePatchPutDeleteBulk()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Equal("Sales", (string)Rest("GET", "DataSources" + q, null, HttpStatusCode.OK)[0]["Name"]);
            string id = (string)Rest("POST", "DataSources" + q, new { Name = "Maria", DbType = "MySql", Connection = "Server=127.0.0.1" }, HttpStatusCode.Created)["Id"];
            Rest("PATCH", "DataSources/" + id + q, new { Schema = "wrtest" }, HttpStatusCode.NoContent);
            var ds = Rest("GET", "DataSources/" + id + q, null, HttpStatusCode.OK);
            Assert.Equal("wrtest", (string)ds["Schema"]);
            Assert.Equal("MySql", (string)ds["DbType"]);
            Rest("PUT", "DataSources/" + id + q, new { Name = "Maria2", DbType = "Postgres", Connection = "Host=127.0.0.1" }, HttpStatusCode.NoContent);
            Assert.Null((string)Rest("GET", "DataSources/" + id + q, null, HttpStatusCode.OK)["Schema"]);
            Rest("DELETE", "DataSources/" + id + q, null, HttpStatusCode.NoContent);
            Rest("GET", "DataSources/" + id + q, null, HttpStatusCode.NotFound);
            var bulk = Rest("POST", "Bulk/DataSources" + q, new[] { new { Name = "A", DbType = "MySql", Connection = "x" }, new { Name = "B", DbType = "Nope", Connection = "y" } }, HttpStatusCode.BadRequest);
            Assert.Equal(new[] { 1 }, bulk["FailIndexes"].Select(i => (int)i));
            Assert.Equal(new[] { "Sales", "A" }, Rest("GET", "DataSources" + q, null, HttpStatusCode.OK).Select(d => (string)d["Name"]));
        }

        [Fact]
        public void EntitiesAndFields()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Equal(2, Rest("GET", "Entities" + q, null, HttpStatusCode.OK).Count());
            Rest("POST", "Entities" + q, new { Id = "big", Name = "BigOrders", DataName = "orders", DataSourceId = "1", DataType = "SqlStmt", SqlStatement = "select * from orders where amount > 10", KeyColumns = new[] { "id" } }, HttpStatusCode.Created);
            Rest("POST", "Entities" + q, new { Id = "big2", Name = "BigOrders", DataName = "orders", DataSourceId = "1" }, HttpStatusCode.Conflict);
            Rest("PATCH", "Entities/big" + q, new { CategoryName = "Sales" }, HttpStatusCode.NoContent);
            var entity = Rest("GET", "Entities/big" + q, null, HttpStatusCode.OK);
            Assert.Equal("Sales", (string)entity["CategoryName"]);
            Assert.Equal("SqlStmt", (string)entity["DataType"]);
            // Fields are the columns the data source gives (PostgreSQL from tests/services.sh).
            Assert.Equal(new[] { "id", "customer_id", "amount", "order_date" }, Rest("GET", "Entities/big/Fields" + q, null, HttpStatusCode.OK).Select(f => (string)f["Id"]));
            Rest("PATCH", "Entities/big/Fields/amount" + q, new { Name = "Amount", Type = "Decimal", Filterable = "Yes", IsVisible = false }, HttpStatusCode.NoContent);
            var field = Rest("GET", "Entities/big/Fields/amount" + q, null, HttpStatusCode.OK);
            Assert.Equal("Amount", (string)field["Name"]);
            Assert.False((bool)field["IsVisible"]);
            Rest("PUT", "Entities/big/Fields/amount" + q, new { Name = "Total", Filterable = "Yes", IsVisible = true, ColumnSource = "Physical" }, HttpStatusCode.NoContent);
            Assert.Equal("Total", (string)Rest("GET", "Entities/big/Fields/amount" + q, null, HttpStatusCode.OK)["Name"]);
            Rest("PUT", "Entities/big" + q, new { Name = "Big", DataName = "orders", DataSourceId = "1", SchemaAccessType = "Default" }, HttpStatusCode.NoContent);
            Assert.Equal("Table", (string)Rest("GET", "Entities/big" + q, null, HttpStatusCode.OK)["DataType"]);
            Rest("PUT", "Entities/big" + q, new { Name = "Big" }, HttpStatusCode.Conflict);
            Rest("DELETE", "Entities/big" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "Entities/big" + q, null, HttpStatusCode.NotFound);
            Rest("GET", "Entities/nope/Fields" + q, null, HttpStatusCode.NotFound);
            Assert.Equal(2, (int)Rest("POST", "Bulk/Entities" + q, new[] { new { Id = "c1", Name = "C1", DataName = "customers", DataSourceId = "1" }, new { Id = "c2", Name = "C2", DataName = "customers", DataSourceId = "1" } }, HttpStatusCode.OK)["Successful"]);
        }

        [Fact]
        public void JoinsAndParameters()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Equal("orders.customers", (string)Rest("GET", "Joins" + q, null, HttpStatusCode.OK)[0]["Id"]);
            var join = new { EntityFrom = "Customers", EntityTo = "Orders", JoinType = "LeftOuter", RelationshipType = "OneToMany", JoinColumns = new[] { new { ColumnFrom = "id", ColumnTo = "customer_id" } } };
            Assert.Equal("Customers.Orders", (string)Rest("POST", "Joins" + q, join, HttpStatusCode.Created)["Id"]);
            Rest("POST", "Joins" + q, join, HttpStatusCode.Conflict);
            Rest("PATCH", "Joins/Customers.Orders" + q, new { JoinType = "Inner", Weight = 3 }, HttpStatusCode.NoContent);
            var got = Rest("GET", "Joins/Customers.Orders" + q, null, HttpStatusCode.OK);
            Assert.Equal("Inner", (string)got["JoinType"]);
            Assert.Equal(3, (int)got["Weight"]);
            Rest("DELETE", "Joins/Customers.Orders" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "Joins/Customers.Orders" + q, null, HttpStatusCode.NotFound);

            Rest("POST", "Parameters" + q, new { Id = "region", DataType = "String", Value = "North", PromptText = "Region", IsHidden = false }, HttpStatusCode.Created);
            Rest("POST", "Parameters" + q, new { Id = "region", Value = "x" }, HttpStatusCode.Conflict);
            Rest("PATCH", "Parameters/region" + q, new { Value = "South" }, HttpStatusCode.NoContent);
            Assert.Equal("South", (string)Rest("GET", "Parameters/region" + q, null, HttpStatusCode.OK)["Value"]);
            Rest("PUT", "Parameters/region" + q, new { DataType = "Date", Value = "2024-01-01" }, HttpStatusCode.NoContent);
            Assert.Equal("Date", (string)Rest("GET", "Parameters/region" + q, null, HttpStatusCode.OK)["DataType"]);
            Assert.Equal(2, (int)Rest("POST", "Bulk/Parameters" + q, new[] { new { Id = "p1", Value = "1" }, new { Id = "p2", Value = "2" } }, HttpStatusCode.OK)["Successful"]);
            Rest("DELETE", "Parameters/region" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "Parameters/region" + q, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public void RolesWithSettingsEntitiesFoldersAndRows()
        {
            string q = "?sid=" + site.NewSession();
            Assert.True((bool)Rest("POST", "Roles" + q, new { Id = "sales" }, HttpStatusCode.Created)["IsActive"]);
            Rest("PATCH", "Roles/sales/Settings" + q, new { DateFormat = "dd.MM.yyyy", ShowGrid = true, ServerTimeZoneOffset = -5 }, HttpStatusCode.NoContent);
            var settings = Rest("GET", "Roles/sales/Settings" + q, null, HttpStatusCode.OK);
            Assert.Equal("dd.MM.yyyy", (string)settings["DateFormat"]);
            Assert.Equal(-5m, (decimal)settings["ServerTimeZoneOffset"]); // a JSON integer, as -5.5 would be
            Assert.True((bool)settings["ShowGrid"]);
            Assert.Null((bool?)settings["ShowExpressReports"]);
            Rest("PUT", "Roles/sales/Entities" + q, new { IncludeAll = false, Entities = new[] { new { Id = "orders" } } }, HttpStatusCode.NoContent);
            var entities = Rest("GET", "Roles/sales/Entities" + q, null, HttpStatusCode.OK);
            Assert.False((bool)entities["IncludeAll"]);
            Assert.Equal("orders", (string)entities["Entities"][0]["Id"]);
            Rest("PUT", "Roles/sales/Folders" + q, new { IncludeAll = false, ReadOnly = true, CreateFolders = true, Folders = new[] { new { Name = "Team", ReadOnly = true, Propagate = true } } }, HttpStatusCode.NoContent);
            var folders = Rest("GET", "Roles/sales/Folders" + q, null, HttpStatusCode.OK);
            Assert.True((bool)folders["ReadOnly"]);
            Assert.Equal("Team", (string)folders["Folders"][0]["Name"]);
            Assert.True(Directory.Exists(Path.Combine(site.Host.Root, "Reports", "Team")));
            Rest("PUT", "Roles/sales/DataObjectRows" + q, new { DataObjectRows = new[] { new { Id = "orders", Filter = "amount > 5" } } }, HttpStatusCode.NoContent);
            Assert.Equal("amount > 5", (string)Rest("GET", "Roles/sales/DataObjectRows" + q, null, HttpStatusCode.OK)["DataObjectRows"][0]["Filter"]);
            Rest("GET", "Roles/nope/Settings" + q, null, HttpStatusCode.NotFound);
            Rest("POST", "Roles" + q, new { Id = "other", IsActive = false }, HttpStatusCode.Created);
            Assert.Equal(2, Rest("GET", "Roles" + q, null, HttpStatusCode.OK).Count());
            Rest("DELETE", "Roles/other" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "Roles/other" + q, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public void SettingsAllAndOneProperty()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Equal("yyyy-MM-dd", (string)Rest("GET", "Settings" + q, null, HttpStatusCode.OK)["General"]["DateFormat"]);
            Rest("PATCH", "Settings" + q, new { DateFormat = "MM/dd/yyyy", ShowGrid = true }, HttpStatusCode.NoContent);
            Assert.Equal("MM/dd/yyyy", (string)Rest("GET", "Settings/General/DateFormat" + q, null, HttpStatusCode.OK)["Value"]);
            Assert.True((bool)Rest("GET", "Settings/ShowGrid" + q, null, HttpStatusCode.OK)["Value"]);
            Rest("PATCH", "Settings/General/DbTimeout" + q, new { Value = "45" }, HttpStatusCode.NoContent);
            Assert.Equal(45, (int)Rest("GET", "Settings/General/DbTimeout" + q, null, HttpStatusCode.OK)["Value"]);
            Rest("GET", "Settings/NoSuchSetting" + q, null, HttpStatusCode.BadRequest);
            // the shape GET answers in
            Rest("PATCH", "Settings" + q, new { General = new { DefaultFontSize = 11 }, DateFormat = "yy-MM" }, HttpStatusCode.NoContent);
            Assert.Equal(11, (int)Rest("GET", "Settings" + q, null, HttpStatusCode.OK)["General"]["DefaultFontSize"]);
            Assert.Equal("yy-MM", (string)Rest("GET", "Settings" + q, null, HttpStatusCode.OK)["General"]["DateFormat"]);
            // the whole body GET answers, sent back with one value changed (DateFormat stands in General and by its own name)
            var all = Rest("GET", "Settings" + q, null, HttpStatusCode.OK);
            all["General"]["DbTimeout"] = 60;
            Rest("PATCH", "Settings" + q, all, HttpStatusCode.NoContent);
            Assert.Equal(60, (int)Rest("GET", "Settings/General/DbTimeout" + q, null, HttpStatusCode.OK)["Value"]);
        }

        [Fact]
        public void Functions()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Contains(Rest("GET", "Functions" + q, null, HttpStatusCode.OK), f => (string)f["Id"] == "AggSum");
            var sum = Rest("GET", "Functions/AggSum" + q, null, HttpStatusCode.OK);
            Assert.Equal("Sum of the values in the group.", (string)sum["Description"]);
            Assert.Equal(2, (int)sum["MaxArgs"]);
            Rest("POST", "Functions" + q, new { Id = "Twice", Description = "Doubles", Language = "CSharp", Namespaces = new[] { "System" }, References = new string[0], ProgramCode = "return 2;" }, HttpStatusCode.Created);
            Rest("PATCH", "Functions/Twice" + q, new { Description = "Twice the value" }, HttpStatusCode.NoContent);
            var twice = Rest("GET", "Functions/Twice" + q, null, HttpStatusCode.OK);
            Assert.Equal("Twice the value", (string)twice["Description"]);
            Assert.True((bool)twice["IsCustom"]);
            Rest("PATCH", "Functions/AggSum" + q, new { Description = "x" }, (HttpStatusCode)422);
            Rest("DELETE", "Functions/Twice" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "Functions/Twice" + q, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public void ServerEvents()
        {
            string q = "?sid=" + site.NewSession();
            Assert.Equal("1", (string)Rest("POST", "ServerEvents" + q, new { Name = "OnLoad", Code = "x", Language = "CSharp" }, HttpStatusCode.Created)["Id"]);
            Rest("POST", "ServerEvents" + q, new { Name = "OnRun" }, HttpStatusCode.Created);
            Assert.Equal("OnLoad", (string)Rest("GET", "ServerEvents/1" + q, null, HttpStatusCode.OK)["Name"]);
            Rest("PATCH", "ServerEvents/2" + q, new { Name = "OnExecute" }, HttpStatusCode.NoContent);
            Assert.Equal("OnExecute", (string)Rest("GET", "ServerEvents" + q, null, HttpStatusCode.OK)[1]["Name"]);
            Rest("DELETE", "ServerEvents/1" + q, null, HttpStatusCode.NoContent);
            Rest("GET", "ServerEvents/1" + q, null, HttpStatusCode.NotFound);
            Rest("GET", "ServerEvents/one" + q, null, (HttpStatusCode)422);
        }

        [Fact]
        public void FoldersAndReportList()
        {
            string q = "?sid=" + site.NewSession();
            Rest("POST", "Folders/Year" + q, "", HttpStatusCode.Created);
            Rest("POST", "Folders/Year" + q, "", HttpStatusCode.Conflict);
            Assert.Equal("Created", (string)Rest("POST", "Folders/Year/2024" + q, "", HttpStatusCode.OK)["Status"]);
            Assert.Equal("Exists", (string)Rest("GET", "Folders/Year/2024" + q, null, HttpStatusCode.OK)["Status"]);
            Rest("POST", "Folders/Rename" + q, new { OldName = "Year/2024", NewName = "2025" }, HttpStatusCode.OK);
            Rest("GET", "Folders/Year/2024" + q, null, HttpStatusCode.NotFound);
            var list = Rest("GET", "Reports/List" + q, null, HttpStatusCode.OK)["entity"];
            var orders = list.First(e => (string)e["name"] == "Sales")["entity"].First(e => (string)e["name"] == "Orders");
            Assert.True((bool)orders["leaf_flag"]);
            Assert.Equal("advanced", (string)orders["type"]);
            Assert.Equal("2025", (string)list.First(e => (string)e["name"] == "Year")["entity"][0]["name"]);
            Rest("DELETE", "Folders/Year/2025" + q, null, HttpStatusCode.NoContent);
            Rest("DELETE", "Folders/Year/2025" + q, null, HttpStatusCode.NotFound);
            // a nested path whose first folder is missing makes both
            Assert.Equal("Created", (string)Rest("POST", "Folders/Month/May" + q, "", HttpStatusCode.OK)["Status"]);
            Assert.Equal("Exists", (string)Rest("GET", "Folders/Month/May" + q, null, HttpStatusCode.OK)["Status"]);
            Rest("DELETE", "Folders/Month" + q, null, HttpStatusCode.NoContent);
        }

        [Fact]
        public void ReportsExecute()
        {
            string q = "?sid=" + site.NewSession();
            var result = Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Customers", DataType = "Data" }, HttpStatusCode.OK);
            Assert.Equal("Alder,North\r\nBirch,South\r\nCedar,North\r\nDamson,East\r\n", (string)result["ExecuteData"]);
            Assert.Contains("Invalid export type", (string)Rest("POST", "Reports/Execute/Xyz" + q, new { ReportPath = "Sales/Customers", DataType = "Data" }, HttpStatusCode.BadRequest)["reason"]);
        }

        [Fact]
        public void BatchAndWsdl()
        {
            var items = new object[]
            {
                new { URL = "Sessions", Method = "POST", Payload = new { } },
                new { URL = "Entities", Method = "POST", Payload = new { Id = "c3", Name = "C3", DataName = "customers", DataSourceId = "1" } },
                new { URL = "Entities/c3", Method = "GET" },
                new { URL = "Entities/nope", Method = "GET" }
            };
            var results = Rest("POST", "Batch", items, HttpStatusCode.Created);
            Assert.Equal(new[] { "201", "201", "200", "404" }, results.Select(r => (string)r["ReturnCode"]));
            Assert.Equal("C3", (string)results[2]["ResponseContent"]["Name"]);
            // The batch's session was saved once at its end: the next request sees the data object.
            Rest("GET", "Entities/c3?sid=" + (string)results[0]["ResponseContent"]["Id"], null, HttpStatusCode.OK);
            Assert.Contains(Rest("GET", "wsdl", null, HttpStatusCode.OK), s => (string)s["ServiceName"] == "Sessions");
        }
    }
}
