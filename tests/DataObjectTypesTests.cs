using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Tests;
using Xunit;

/// <summary>
/// The UI site with the file tests/shop-data.xml (a DataSet's XML) in its root and a user assembly, beside the stand-in
/// SOAP service (stubs/DataWebService) answering from the same data.
/// </summary>
public sealed class DataObjectTypesSite : IDisposable
{
    static readonly string Data = Path.Combine(SiteHost.Repo, "tests/shop-data.xml");
    public readonly SiteHost Service = new SiteHost("stubs/DataWebService/site", root => File.Copy(Data, Path.Combine(root, "data.xml")));
    public readonly AdminSite Site;
    public readonly string Assembly;

    public DataObjectTypesSite()
    {
        Site = new AdminSite(root => File.Copy(Data, Path.Combine(root, "shop-data.xml")));
        var p = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll" }, Path.Combine(Site.Host.Root, "Stock.dll"));
        var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(p, "using System.Data; public class Stock { public DataTable Items(string store) {" +
            " var t = new DataTable(); t.Columns.Add(\"item\"); t.Columns.Add(\"qty\", typeof(int)); t.Columns.Add(\"store\");" +
            " foreach (var r in new object[][] { new object[] { \"bolt\", 40, \"A\" }, new object[] { \"nut\", 8, \"A\" }," +
            " new object[] { \"washer\", 25, \"A\" }, new object[] { \"screw\", 90, \"B\" } })" +
            " if ((string)r[2] == store) t.Rows.Add(r); return t; }" +
            " public System.Collections.Generic.List<Item> Orders(string store) { return new System.Collections.Generic.List<Item>(); } }" +
            " public class Item { public string Name { get; set; } public int Qty { get; set; } }");
        Assert.False(compiled.Errors.HasErrors);
        Assembly = p.OutputAssembly;
    }

    public void Dispose()
    {
        Site.Dispose();
        Service.Dispose();
    }
}

/// <summary>Data objects of each type the admin offers: discovered from their source, added, and run in a report with filters, sorts and joins.</summary>
public class DataObjectTypesTests : IClassFixture<DataObjectTypesSite>
{
    readonly DataObjectTypesSite fixture;
    readonly AdminSite site;

    public DataObjectTypesTests(DataObjectTypesSite fixture)
    {
        this.fixture = fixture;
        site = fixture.Site;
    }

    JToken Value(string method, params object[] args)
    {
        var answer = site.Call(method, args);
        Assert.False(answer["isError"] != null && (bool)answer["isError"] || answer["isMessage"] != null && (bool)answer["isMessage"], method + ": " + answer);
        return answer["value"];
    }

    /// <summary>Adds a data source through the admin; its id, and the object names the admin's object list shows of it.</summary>
    int AddSource(string name, string type, string conn, out string names)
    {
        var source = new { Name = name, Type = type, Conn = conn, OdbcDelimiter = "", SchemaName = "", OrigName = name };
        string saved = (string)Value("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList", new { parcels = new[] { source } }));
        int id = (int)JArray.Parse(saved)[0]["SourceId"];
        names = (string)Value("Controls.AdminDataObjectNameCtrl.LoadCallback", id.ToString(), false)["Html"];
        Assert.DoesNotContain("data-error", names);
        return id;
    }

    void AddObject(string alias, string name, string type, int sourceId, string parameters = "")
    {
        var parcel = new { Name = name, Alias = alias, Type = type, SourceId = sourceId, IdString = alias, ParameterString = parameters,
            SchemaAccessString = "Default", SchemaName = "", FilterDataSourceId = -1, OrigAlias = "", OrigId = "" };
        Value("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList", new { parcels = new[] { parcel } }));
    }

    void AddParameter(string name, string value)
    {
        var parcel = new { Name = name, Type = "string", Value = value, PromptText = "", FilterDataSourceId = -1, OrigName = "" };
        Value("Controls.AdminParameterMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminParameterParcelList", new { parcels = new[] { parcel } }));
    }

    void AddJoin(string from, string to, string columns)
    {
        var join = new { EntityFromName = from, EntityToName = to, ColumnString = columns, JoinType = 1, RelationType = 1, Weight = 0,
            OrigFromName = "", OrigToName = "" };
        Value("Controls.AdminJoinMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminJoinParcelList", new { parcels = new[] { join } }));
    }

    /// <summary>Stores a report of these detail cells, filter and sort, runs it in the viewer and gives its cells' text.</summary>
    string Run(string name, string[] cells, string filter, string filterValue, string sort)
    {
        Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports/Types"));
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Types/" + name + ".wr"), "<Report Name=\"Types/" + name + "\" ReportType=\"Advanced\"><Filters>" +
            "<Filter FilterText=\"" + filter + "\" Operator=\"GreaterThan\"><Value>" + filterValue + "</Value></Filter></Filters>" +
            "<Sorts><Sort SortText=\"" + sort + "\" AscendingFlag=\"false\" /></Sorts><Rows><Row SectionType=\"Detail\">" +
            string.Concat(cells.Select(c => "<Cell Type=\"Data\" Text=\"" + c + "\" />")) + "</Row></Rows></Report>");
        string data = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Types\\" + name, "html", false, true, "")["Data"]["ReportData"];
        string id = (string)Value("Callbacks.Execute.StartExecute", data, "", "", null, "html", true, null, null, null, null)["ExecutionId"];
        string tempPath = SymmetricCryptography.EncryptData("", false);
        JToken status;
        for (int i = 0; i < 60 && (bool)(status = Value("Callbacks.Execute.GetStatus", tempPath, id, true))["isExecuting"]; i++)
            System.Threading.Thread.Sleep(300);
        string html = (string)Value("Controls.HtmlViewer.GetPage", id, 1)["Html"];
        return string.Join(" ", Regex.Matches(html, "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void FunctionAndProcedureObjectsRunWithTheirParameters()
    {
        AddParameter("MinAmount", "15");
        AddParameter("Customer", "1");
        int pg = AddSource("PgRoutines", "postgres", AdminSite.Pg, out string names);
        Assert.Contains(">orders_over<", names);
        AddObject("BigOrders", "orders_over", "function", pg, "MinAmount");
        AddObject("PgCustomers", "customers", "table", pg);
        AddJoin("BigOrders", "PgCustomers", "BigOrders.customer_id|^|PgCustomers.id");
        // the function's rows (amount over 15) joined to their customers, over 30, by amount down
        Assert.Equal("Damson 99.99 Cedar 40.00", Run("Function", new[] { "PgCustomers.name", "BigOrders.amount" }, "BigOrders.amount", "30", "BigOrders.amount"));

        int my = AddSource("MyRoutines", "mysql", "Server=127.0.0.1;Database=wrtest;User ID=wrtest;Password=wrtest", out names);
        Assert.Contains(">orders_of_customer<", names);
        AddObject("CustomerOrders", "orders_of_customer", "procedure", my, "Customer");
        AddObject("MyCustomers", "customers", "table", my);
        AddJoin("CustomerOrders", "MyCustomers", "CustomerOrders.customer_id|^|MyCustomers.id");
        Assert.Equal("Alder 20.00 Alder 10.50", Run("Procedure", new[] { "MyCustomers.name", "CustomerOrders.amount" }, "CustomerOrders.amount", "5", "CustomerOrders.amount"));
    }

    [Fact]
    public void FileSourceTablesRunJoined()
    {
        int file = AddSource("Shop", "file", "shop-data.xml", out string names);
        Assert.Contains(">Products<", names);
        Assert.Contains(">Categories<", (string)Value("Controls.AdminDataDiscoveryCtrl.LoadCallback", "Shop")["Html"]);
        AddObject("Products", "Products", "xmltable", file);
        AddObject("Categories", "Categories", "xmltable", file);
        AddJoin("Products", "Categories", "Products.category_id|^|Categories.id");
        Assert.Equal("Kettle Kitchen Spade Garden Saw Tools", Run("File", new[] { "Products.name", "Categories.title" }, "Products.price", "20", "Products.price"));
    }

    [Fact]
    public void AssemblyMethodRunsWithItsParameter()
    {
        AddParameter("Store", "A");
        int asm = AddSource("Stock", "assembly", fixture.Assembly, out string names);
        Assert.Contains(">Stock.Items<", names);
        AddObject("Items", "Stock.Items", "assembly", asm, "Store");
        Assert.Equal("bolt 40 washer 25", Run("Assembly", new[] { "Items.item", "Items.qty" }, "Items.qty", "10", "Items.qty"));
        // a list of objects: their properties are the columns, also when it is empty
        AddObject("NoOrders", "Stock.Orders", "assembly", asm, "Store");
        Assert.Equal("", Run("EmptyList", new[] { "NoOrders.Name", "NoOrders.Qty" }, "NoOrders.Qty", "0", "NoOrders.Name"));
    }

    [Fact]
    public void WebServiceMethodRunsWithItsParameter()
    {
        AddParameter("ShopTable", "Products");
        int ws = AddSource("ShopService", "websvc", fixture.Service.BaseUrl + "DataService.asmx", out string names);
        Assert.Contains(">GetTable<", names);
        Assert.Contains(">FindRows<", names);
        AddObject("ServiceProducts", "GetTable", "websvc", ws, "ShopTable");
        string[] cells = { "ServiceProducts.name", "ServiceProducts.price" };
        Assert.Equal("Kettle 45.00 Spade 31.20 Saw 24.00", Run("WebService", cells, "ServiceProducts.price", "20", "ServiceProducts.price"));
    }

    [Fact]
    public void OracleDb2AndInformixSourcesRunThroughTheirStandIns()
    {
        // the Oracle client's stand-in on MariaDB; PostgreSQL's ODBC driver (the DSN wrtest of tests/services.sh) for DB2 and Informix
        var sources = new[] { new[] { "Ora", "oracle", "DATA SOURCE=127.0.0.1/wrtest;USER ID=wrtest;PASSWORD=wrtest", "wrtest.orders" },
            new[] { "Db2", "db2", "DSN=wrtest;UID=wrtest;PWD=wrtest", "orders" }, new[] { "Ifx", "informix", "DSN=wrtest;UID=wrtest;PWD=wrtest", "orders" } };
        foreach (var source in sources)
        {
            int id = AddSource(source[0], source[1], source[2], out string names);
            Assert.Contains(">" + source[3] + "<", names);
            AddObject(source[0] + "Orders", source[3], "table", id);
            Assert.Equal("99.99 40.00", Run(source[0], new[] { source[0] + "Orders.amount" }, source[0] + "Orders.amount", "30", source[0] + "Orders.amount"));
        }
    }
}
