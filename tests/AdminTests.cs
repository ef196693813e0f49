using System;
using System.IO;
using System.Linq;
using System.Net;
using WebReports.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

public class AdminTests : IClassFixture<AdminSite>
{
    const string Pg = "Host=127.0.0.1;Database=wrtest;Username=wrtest;Password=wrtest";
    const string My = "Server=127.0.0.1;Database=wrtest;User ID=wrtest;Password=wrtest";
    readonly AdminSite site;

    public AdminTests(AdminSite site) { this.site = site; }

    static object Source(string name, string type, string conn, string origName = null)
    {
        return new { Name = name, Type = type, Conn = conn, OdbcDelimiter = "", SchemaName = "", OrigName = origName ?? name };
    }

    [Fact]
    public void DataSourcesSaveTestAndDelete()
    {
        JObject form = site.Call("Controls.AdminDataSourceMasterCtrl.LoadCallback", "", "", "", "", "");
        Assert.Contains("value=\"postgres\"", (string)form["value"]["Html"]);

        JObject saved = site.Call("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList",
            new { parcels = new[] { Source("Pg", "postgres", Pg), Source("Maria", "mysql", My) } }));
        Assert.Equal(2, JArray.Parse((string)saved["value"]).Count);
        Assert.Contains("Name=\"Maria\"", site.Config);

        Assert.False((bool)site.Call("Controls.AdminDataSourceCtrl.TestConnection", "postgres", Pg)["isError"]);
        Assert.False((bool)site.Call("Core.AjaxCallbacks.TestConnection", site.SessionNum, "mysql", My, "SELECT name FROM customers")["isError"]);
        Assert.True((bool)site.Call("Controls.AdminDataSourceCtrl.TestConnection", "postgres", Pg.Replace("Password=wrtest", "Password=wrong"))["isError"]);
        Assert.True((bool)site.Call("Core.AjaxCallbacks.TestScheduler", site.SessionNum, "127.0.0.1:1")["isError"]); // no scheduler there

        // a rename keeps the source (matched by its original name)
        site.Call("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList",
            new { parcels = new[] { Source("MariaDB", "mysql", My, "Maria") } }));
        JObject reload = site.Call("Controls.AdminDataSourceMasterCtrl.LoadCallback", "MariaDB", "mysql", My, "", "");
        Assert.Contains("MariaDB", (string)reload["value"]["Html"]);
        Assert.DoesNotContain("\"Maria\"", site.Config);

        Assert.Equal("MariaDB", (string)site.Call("Controls.AdminDataSourceMasterCtrl.DeleteCallback", "MariaDB")["value"]["DataSourceName"]);
        Assert.True((bool)site.Call("Controls.AdminDataSourceMasterCtrl.DeleteCallback", "NoSuchSource")["isMessage"]);
        Assert.DoesNotContain("MariaDB", site.Config);
    }

    [Fact]
    public void RestSeesWhatTheAdminSaves()
    {
        site.Call("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList",
            new { parcels = new[] { Source("SharedPg", "postgres", Pg) } }));
        // the web service site on the UI site's engine folder, with a REST user
        string fn = Path.Combine(site.Host.Root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("<General>", "<General><UserId>restuser</UserId><RESTKey>restkey</RESTKey>"));
        using (var rest = new SiteHost("sites/WebServiceApi", root => File.WriteAllText(Path.Combine(root, "Config/WebReportsApi.xml"),
            File.ReadAllText(Path.Combine(root, "Config/WebReportsApi.xml")).Replace("<apppath>.</apppath>", "<apppath>" + site.Host.Root + "</apppath>"))))
        {
            string[] headers = { WebServiceSite.Auth, "Accept: application/json" };
            string sid = (string)JObject.Parse(rest.Send("POST", "rest/Sessions", "{}", out HttpStatusCode status, "application/json", headers))["Id"];
            Assert.Contains("SharedPg", rest.Send("GET", "rest/DataSources?sid=" + sid, null, out status, "application/json", headers));
        }
    }

    [Fact]
    public void DataObjectScreensReadTheSource()
    {
        // the object list of the source, and the columns of an object for its tenant grid
        JObject names = site.Call("Controls.AdminDataObjectNameCtrl.LoadCallback", "1", false);
        Assert.Contains(">customers<", (string)names["value"]["Html"]);
        Assert.Contains(">orders<", (string)names["value"]["Html"]);
        object orders = new { Name = "orders", Alias = "orders", Type = "table", SourceId = 1, IdString = "orders", OrigAlias = "orders", OrigId = "orders",
            TenantString = "customer_id-Region", SchemaAccessString = "Default", FilterDataSourceId = -1 };
        string html = (string)site.Call("Controls.AdminDataObjectTenantCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", orders))["value"]["Html"];
        Assert.Contains("<option value=\"customer_id\" selected=\"selected\">", html);
        object missing = new { Name = "nosuchtable", Alias = "nosuchtable", Type = "table", SourceId = 1, IdString = "", OrigAlias = "", SchemaAccessString = "Default", FilterDataSourceId = -1 };
        Assert.True((bool)site.Call("Controls.AdminDataObjectTenantCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", missing))["isMessage"]);
        // opening the key, tenant and column metadata screens (of an object and of a new one) leaves the setup as it was
        object fresh = new { Name = "customers", Alias = "NewClients", Type = "table", SourceId = 1, IdString = "", OrigAlias = "", SchemaAccessString = "Default", FilterDataSourceId = -1 };
        foreach (string screen in new[] { "Key", "Tenant", "ColumnMetadata" })
            foreach (object parcel in new[] { orders, fresh })
                Assert.Null(site.Call("Controls.AdminDataObject" + screen + "Ctrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", parcel))["isMessage"]);
        site.Call("Controls.AdminCustomOptionMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomOptionParcelList", new { parcels = new[] { new { Id = "Saved", Type = "Boolean", ItemString = "", OrigId = "" } } }));
        Assert.Contains("<Entity Id=\"orders\"", site.Config);
        Assert.DoesNotContain("NewClients", site.Config);
        Assert.DoesNotContain("wrLanvalinInternalDummyObjectId", site.Config);
        site.Call("Controls.AdminCustomOptionMasterCtrl.DeleteCallback", "Saved");
        Assert.False((bool)site.Call("Core.AjaxCallbacks.TestConnection", site.SessionNum, "postgres", AdminSite.Pg, "SELECT * FROM orders")["isError"]);
        // discovery lists the source's tables with their primary keys
        string discovery = (string)site.Call("Controls.AdminDataDiscoveryCtrl.LoadCallback", "Seed")["value"]["Html"];
        Assert.Contains(">orders<", discovery);
        Assert.Contains("data-pk=\"id\"", discovery);
    }

    [Fact]
    public void ReadSchemaListsTheColumnsAndLeavesTheSetupAsItWas()
    {
        // the column metadata screen reads the schema of a new, unsaved object and of an object with unsaved edits in its form
        object draft = new { Name = "customers", Alias = "DraftBuyers", Type = "table", SourceId = 1, IdString = "draft_buyers", OrigAlias = "",
            SchemaAccessString = "Default", FilterDataSourceId = -1 };
        object edited = new { Name = "orders", Alias = "orders", Type = "table", SourceId = 1, IdString = "orders", OrigAlias = "orders", OrigId = "orders",
            CategoryString = "Unsaved", KeyString = "customer_id", TenantString = "customer_id-DraftTenant", SchemaAccessString = "Default", FilterDataSourceId = -1 };
        var none = AdminSite.Obj("Controls.AdminColumnMetadataParcelList", new { parcels = new object[0] });
        JToken read = site.Call("Controls.AdminDataObjectColumnMetadataCtrl.ReadSchemaCallback", none, AdminSite.Obj("Callbacks.Data.AdminObjectParcel", draft))["value"];
        Assert.Contains(read["Data"], c => (string)c["Name"] == "region");
        read = site.Call("Controls.AdminDataObjectColumnMetadataCtrl.ReadSchemaCallback", none, AdminSite.Obj("Callbacks.Data.AdminObjectParcel", edited))["value"];
        Assert.Contains(read["Data"], c => (string)c["Name"] == "order_date");
        // the next, unrelated save writes neither
        site.Call("Controls.AdminCustomOptionMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomOptionParcelList", new { parcels = new[] { new { Id = "AfterSchema", Type = "Boolean", ItemString = "", OrigId = "" } } }));
        Assert.Contains("AfterSchema", site.Config);
        Assert.DoesNotContain("DraftBuyers", site.Config);
        Assert.DoesNotContain("Unsaved", site.Config);
        Assert.DoesNotContain("DraftTenant", site.Config);
        site.Call("Controls.AdminCustomOptionMasterCtrl.DeleteCallback", "AfterSchema");
    }

    [Fact]
    public void ParametersSaveCheckFieldsAndReload()
    {
        object plain = new { Name = "Region", Type = "string", Value = "North", PromptText = "Region?", FilterDataSourceId = -1, OrigName = "" };
        object listed = new { Name = "Customer", Type = "integer", Value = "1", PromptText = "Customer?", FilterDataSourceId = 1, FilterDbName = "customers",
            FilterObjectType = "table", ValueField = "id", DisplayValueField = "name", OrigName = "" };
        JObject saved = site.Call("Controls.AdminParameterMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminParameterParcelList", new { parcels = new[] { plain, listed } }));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Contains("<Parameter Id=\"Region\"", site.Config);
        Assert.Contains("<DropdownValueField>id</DropdownValueField>", site.Config);
        Assert.Contains("North", (string)site.Call("Controls.AdminParameterMasterCtrl.LoadCallback", "Region")["value"]["Html"]);

        object wrongField = new { Name = "Customer", Type = "integer", FilterDataSourceId = 1, FilterDbName = "customers", FilterObjectType = "table",
            ValueField = "nosuchcolumn", DisplayValueField = "name", OrigName = "Customer" };
        Assert.True((bool)site.Call("Controls.AdminParameterMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminParameterParcelList", new { parcels = new[] { wrongField } }))["isMessage"]);
        Assert.DoesNotContain("nosuchcolumn", site.Config);
        site.Call("Controls.AdminParameterMasterCtrl.DeleteCallback", "Region");
        Assert.DoesNotContain("<Parameter Id=\"Region\"", site.Config);
    }

    [Fact]
    public void JoinsSaveLoadAndDelete()
    {
        object join = new { EntityFromName = "orders", EntityToName = "customers", ColumnString = "orders.customer_id|^|customers.id", JoinType = 1, RelationType = 1, Weight = 0, OrigFromName = "", OrigToName = "" };
        site.Call("Controls.AdminJoinMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminJoinParcelList", new { parcels = new[] { join } }));
        Assert.Contains("KeyName=\"customer_id\"", site.Config);
        JObject columns = site.Call("Controls.AdminJoinColumnsCtrl.LoadCallback", "orders", "customers", "orders.customer_id|^|customers.id");
        Assert.Contains("<option value=\"customer_id\" selected=\"selected\">", (string)columns["value"]["Html"]);
        site.Call("Controls.AdminJoinMasterCtrl.DeleteCallback", "orders", "customers");
        Assert.DoesNotContain("customer_id", site.Config);
        Assert.True((bool)site.Call("Controls.AdminJoinMasterCtrl.DeleteCallback", "orders", "customers")["isMessage"]);
    }

    [Fact]
    public void RoleObjectsAndRowsLoad()
    {
        string objects = (string)site.Call("Controls.AdminRoleObjectsCtrl.LoadCallback", "Sales")["value"]["Html"];
        Assert.Contains("<option value=\"orders\" selected=\"selected\">orders</option>", objects);
        Assert.Contains("<option value=\"customers\">customers</option>", objects);
        Assert.Contains("value=\"amount > 5\"", (string)site.Call("Controls.AdminRoleRowsCtrl.LoadCallback", "Sales")["value"]["Html"]);
        Assert.True((bool)site.Call("Controls.AdminRoleObjectsCtrl.LoadCallback", "NoSuchRole")["isError"]);
    }

    [Fact]
    public void CustomOptionsSaveLoadAndDelete()
    {
        object flag = new { Id = "ShowLogo", Type = "Boolean", ItemString = "", OrigId = "" };
        object colors = new { Id = "Colors", Type = "List", ItemString = "Red,Blue", OrigId = "" };
        site.Call("Controls.AdminCustomOptionMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomOptionParcelList", new { parcels = new[] { flag, colors } }));
        Assert.Contains("<ListItemStr>Red,Blue</ListItemStr>", site.Config);
        string editor = (string)site.Call("Controls.AdminCustomOptionMasterCtrl.LoadCallback", "Colors")["value"]["Html"];
        Assert.Contains("Colors", editor);
        Assert.Contains("_CustomOptionCtrl_CustomOptionTypeDD\"", editor); // the editor's ids under its markup ID
        site.Call("Controls.AdminCustomOptionMasterCtrl.DeleteCallback", "ShowLogo");
        Assert.DoesNotContain("ShowLogo", site.Config);
        Assert.True((bool)site.Call("Controls.AdminCustomOptionMasterCtrl.DeleteCallback", "ShowLogo")["isMessage"]);
    }

    [Fact]
    public void AdminPageOpensWithTheTree()
    {
        Assert.Contains("data-key=\"sources\"", site.AdminPage);
        Assert.Contains("data-key=\"general\"", site.AdminPage);
        Assert.Contains(">Seed<", site.AdminPage);
        Assert.DoesNotContain("unable to write to the current temp directory", site.AdminPage); // the build makes Temp/
    }

    [Fact]
    public void AdminPageShowsItsWarningsUnderARedHeading()
    {
        using (var warned = new AdminSite(root =>
        {
            string fn = Path.Combine(root, "Config/WebReports.xml");
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", "<ServerEvents><ServerEvent Id=\"1\" Name=\"Audit\">"
                + "<GlobalEventType>OnReportExecuteStart</GlobalEventType><DataSourceId>9</DataSourceId>"
                + "<FunctionName>Hooks.Audit</FunctionName></ServerEvent></ServerEvents></WebReportsConfig>"));
        }))
        {
            Assert.Contains("<span style=\"color:red\">", warned.AdminPage);
            Assert.Contains("<br>Server Event &#39;Audit&#39; has invalid datasource id 9", warned.AdminPage);
        }
    }

    [Fact]
    public void GeneralSettingsSaveAndReload()
    {
        object main = new { ReportPath = "Reports", TempPath = "Temp", AllowHtmlOutput = true, AllowPdfOutput = true, AllowCsvOutput = true,
            ReportTreeShortcutRun = true, DefaultOutputType = "csv", ActiveRoleId = "" };
        object culture = new { DateFormat = "yyyy-MM-dd", TimeFormat = "HH:mm", DateTimeFormat = "yyyy-MM-dd HH:mm", DateTimeTreatedAs = "AsDateTime",
            SeparatorSymbol = ".", CurrencySymbol = "EUR", DecimalSymbol = ",", DecimalPlaces = 2, CurrencyDecimalPlaces = 2, ServerTimeZoneOffset = 1.5 };
        JObject saved = site.Call("Controls.AdminGeneralMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminGeneralWrapperOkParcel", new { MainParcel = main, CultureParcel = culture }));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Null((string)saved["value"]["RegistrationName"]); // no licence key is valid here
        Assert.Contains("<CurrencySymbol>EUR</CurrencySymbol>", site.Config);
        Assert.Contains("<ReportTreeShortcutRun>true</ReportTreeShortcutRun>", site.Config);
        Assert.Contains("value=\"yyyy-MM-dd\"", (string)site.Call("Controls.AdminGeneralCultureCtrl.LoadCallback")["value"]["Html"]);
    }

    [Fact]
    public void DataObjectsSaveRenameAndDelete()
    {
        // a column's visibility left unset (empty) is shown unset again, a hidden, not filterable one so
        object region = new { ColumnName = "region", Alias = "Area", DataType = "string", IsVisibleStr = "", IsFilterableStr = "", IsSortableStr = "false", Source = "Physical" };
        object name = new { ColumnName = "name", Alias = "Name", DataType = "string", IsVisibleStr = "false", IsFilterableStr = "NotAllowed", IsSortableStr = "", Source = "Physical" };
        object customers = new { Name = "customers", Alias = "Clients", Type = "table", SourceId = 1, KeyString = "id", CategoryString = "Sales", IdString = "customers",
            SchemaAccessString = "Datasource", SchemaName = "", FilterDataSourceId = -1, OrigAlias = "customers", OrigId = "customers",
            ColumnMetaDataParcels = new { parcels = new[] { region, name } } };
        object view = new { Name = "big_orders", Alias = "Big orders", Type = "sql", SourceId = 1, SQLText = "SELECT * FROM orders WHERE amount > 20", IdString = "big_orders",
            SchemaAccessString = "Default", SchemaName = "", FilterDataSourceId = -1, OrigAlias = "", OrigId = "" };
        JObject saved = site.Call("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList", new { parcels = new[] { customers, view } }));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Contains("Name=\"Clients\"", site.Config);
        Assert.Contains("<SqlStmt>SELECT * FROM orders WHERE amount &gt; 20</SqlStmt>", site.Config);
        Assert.Contains("Big orders", (string)site.Call("Controls.AdminDataObjectMasterCtrl.LoadCallback", "Big orders", false)["value"]["Html"]);
        Assert.Contains("selected=\"selected\" value=\"Datasource\"", (string)site.Call("Controls.AdminDataObjectMasterCtrl.LoadCallback", "Clients", false)["value"]["Html"]);
        Func<string> grid = () => (string)site.Call("Controls.AdminDataObjectColumnMetadataCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel",
            new { Name = "customers", Alias = "Clients", Type = "table", SourceId = 1, IdString = "customers", SchemaAccessString = "Datasource", FilterDataSourceId = -1,
            OrigAlias = "Clients", OrigId = "customers" }))["value"]["Html"];
        Assert.Contains("data-alias=\"Area\" data-type=\"string\" data-source=\"physical\" data-visible=\"\" data-filterable=\"AllowAll\" data-sortable=\"false\"", grid());
        Assert.Contains("data-alias=\"Name\" data-type=\"string\" data-source=\"physical\" data-visible=\"false\" data-filterable=\"NotAllowed\" data-sortable=\"\"", grid());
        Assert.Contains("amount &gt; 20", (string)site.Call("Controls.AdminDataObjectSQLCtrl.LoadCallback", "big_orders", 1)["value"]["Html"]);
        string metadata = (string)site.Call("Controls.AdminDataObjectColumnMetadataCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", new { Name = "big_orders", Alias = "Big orders", Type = "sql", SourceId = 1,
            SQLText = "SELECT * FROM orders WHERE amount > 20", IdString = "big_orders", SchemaAccessString = "Default", FilterDataSourceId = -1, OrigAlias = "Big orders", OrigId = "big_orders" }))["value"]["Html"];
        Assert.Contains("order_date", metadata);
        site.Call("Controls.AdminDataObjectMasterCtrl.DeleteCallback", "Big orders", false);
        Assert.DoesNotContain("big_orders", site.Config);
        Assert.True((bool)site.Call("Controls.AdminDataObjectMasterCtrl.DeleteCallback", "Big orders", false)["isMessage"]);
    }

    [Fact]
    public void MetadataSchemaAccessOffersTheMetadataColumns()
    {
        // a data object under schema access Metadata has the columns of its metadata (two of the table's three, their types) in the designers' data fields
        object name = new { ColumnName = "name", DataType = "string", IsVisibleStr = "", IsFilterableStr = "", IsSortableStr = "", Source = "Physical" };
        object id = new { ColumnName = "id", DataType = "int", IsVisibleStr = "", IsFilterableStr = "", IsSortableStr = "", Source = "Physical" };
        object meta = new { Name = "customers", Alias = "MetaClients", Type = "table", SourceId = 1, IdString = "meta_clients", SchemaAccessString = "Metadata", SchemaName = "",
            FilterDataSourceId = -1, OrigAlias = "", OrigId = "", ColumnMetaDataParcels = new { parcels = new[] { name, id } } };
        site.Call("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList", new { parcels = new[] { meta } }));
        JToken nodes = site.Call("Controls.NestedDataFieldsCtrl.GetDataFieldNodesCallback", "MetaClients", null, null)["value"];
        site.Call("Controls.AdminDataObjectMasterCtrl.DeleteCallback", "MetaClients", false);
        Assert.Equal("name string id number", string.Join(" ", nodes.Select(n => n["Html"] + " " + n["Attributes"].Single(a => (string)a["Key"] == "data-datatype")["Value"])));
    }

    [Fact]
    public void RolesSaveAndDelete()
    {
        object role = new { ClientName = "Buyers", MainParcel = new { Name = "Buyers", AllFolders = true, AllObjects = false }, ObjectStr = "orders|~|customers",
            RowStr = "", FolderStr = "" };
        JObject saved = site.Call("Controls.AdminRoleMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminRoleWrapperOkParcel", role));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Contains("<Role Id=\"Buyers\"", site.Config);
        string objects = (string)site.Call("Controls.AdminRoleObjectsCtrl.LoadCallback", "Buyers")["value"]["Html"];
        Assert.Contains("<option value=\"customers\" selected=\"selected\">", objects);
        site.Call("Controls.AdminRoleMasterCtrl.DeleteCallback", "Buyers");
        Assert.DoesNotContain("Buyers", site.Config);
        Assert.True((bool)site.Call("Controls.AdminRoleMasterCtrl.DeleteCallback", "Buyers")["isMessage"]);
    }

    [Fact]
    public void RoleFoldersTreeLoadsAndFoldersSave()
    {
        object role = new { ClientName = "Readers", MainParcel = new { Name = "Readers", AllFolders = false, AllObjects = true }, FolderStr = "Sales|^|true|~|Archive|^|false" };
        site.Call("Controls.AdminRoleMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminRoleWrapperOkParcel", role));
        Assert.Contains("<Folder Name=\"Sales\" ReadOnly=\"true\"", site.Config);
        Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Archive"));
        Assert.Contains("<span>Archive</span>", (string)site.Call("Controls.AdminRoleFoldersFoldersCtrl.LoadCallback", "Readers")["value"]["Html"]);
        Assert.Contains(">Archive</div>", (string)site.Call("Controls.AdminRoleFoldersCtrl.LoadCallback", "Readers")["value"]["Html"]);
        Assert.True((bool)site.Call("Controls.AdminRoleFoldersFoldersCtrl.LoadCallback", "NoSuchRole")["isMessage"]); // an unsaved role
        site.Call("Controls.AdminRoleMasterCtrl.DeleteCallback", "Readers");
    }

    [Fact]
    public void FieldPanelItemsSaveLoadAndDelete()
    {
        object text = new { Id = "Note", Type = "Text", Value = "Figures in EUR", OrigId = "" };
        object formula = new { Id = "Margin", Type = "Formula", Value = "=10*2", OrigId = "" };
        site.Call("Controls.AdminFieldPanelItemMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminFieldPanelItemParcelList", new { parcels = new[] { text, formula } }));
        Assert.Contains("<Value>=10*2</Value>", site.Config);
        Assert.Contains("Figures in EUR", (string)site.Call("Controls.AdminFieldPanelItemMasterCtrl.LoadCallback", "Note")["value"]["Html"]);
        // an image uploaded to the temp folder (its url names it encrypted) is kept embedded
        File.WriteAllBytes(Path.Combine(site.Host.Root, "Temp", "img_logo.png"), new byte[] { 137, 80, 78, 71 });
        object logo = new { Id = "Logo", Type = "Image", Value = "<img src=\"WrImageResource.axd?t=x&f=" + WebReports.Api.Common.SymmetricCryptography.EncryptData("img_logo.png") + "\" />", OrigId = "" };
        site.Call("Controls.AdminFieldPanelItemMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminFieldPanelItemParcelList", new { parcels = new[] { logo } }));
        Assert.Contains("<Value>data:image/png;base64,iVBORw==</Value>", site.Config);
        site.Call("Controls.AdminFieldPanelItemMasterCtrl.DeleteCallback", "Margin");
        Assert.DoesNotContain("Margin", site.Config);
        Assert.True((bool)site.Call("Controls.AdminFieldPanelItemMasterCtrl.DeleteCallback", "Margin")["isMessage"]);
    }

    static object Function(string name, string code, string origName = "")
    {
        return new { Name = name, Description = "The answer", Category = "Math", Arguments = new object[0], VariableArguments = false, AvailableIn = 0,
            codeParcel = new { Language = 0, ReferenceStr = "", NamespaceStr = "", ProgramCode = code }, OrigName = origName };
    }

    [Fact]
    public void CustomFunctionsSaveCompileAndDelete()
    {
        site.Call("Controls.AdminCustomFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFunctionParcel", Function("Answer", "return 42;")));
        site.Call("Controls.AdminCustomFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFunctionParcel", Function("Twice", "return 2 * (int)args[0];")));
        Assert.Contains("<ProgramCode>return 42;</ProgramCode>", site.Config);
        Assert.Contains("return 42;", (string)site.Call("Controls.AdminCustomFunctionCtrl.LoadCallback", "Answer", false)["value"]["Html"]);
        Assert.False((bool)site.Call("Controls.AdminCustomFunctionCtrl.TestConnection", AdminSite.Obj("Controls.AdminCustomFunctionParcel", Function("Twice", "return 2 * (int)args[0];")))["isError"]);
        JObject broken = site.Call("Controls.AdminCustomFunctionCtrl.TestConnection", AdminSite.Obj("Controls.AdminCustomFunctionParcel", Function("Bad", "return 42")));
        Assert.Contains("Line", (string)broken["messageText"]);
        site.Call("Controls.AdminCustomFunctionCtrl.DeleteCallback", "Twice");
        Assert.DoesNotContain("Twice", site.Config);
    }

    [Fact]
    public void ServerEventsSaveLoadAndDelete()
    {
        object code = new { Language = 0, ReferenceStr = "", NamespaceStr = "System.IO", ProgramCode = "return null;" };
        object start = new { Name = "LogStart", FuncName = "", DataSourceId = -1, CodeParcel = code, EventType = 12, Id = 0 };
        object error = new { Name = "LogError", FuncName = "", DataSourceId = -1, CodeParcel = code, EventType = 0, Id = 0 };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminServerEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminServerEventParcelList", new { parcels = new[] { start, error } }))["value"]);
        Assert.Equal(2, saved.Count);
        Assert.Contains("<Code>return null;</Code>", site.Config);
        Assert.Contains("<GlobalEventType>OnReportExecuteStart</GlobalEventType>", site.Config);
        int id = (int)saved[0]["Id"];
        Assert.Contains("LogStart", (string)site.Call("Controls.AdminServerEventMasterCtrl.LoadCallback", id)["value"]["Html"]);
        JObject broken = site.Call("Controls.CodeEditorCtrl.TestConnection", AdminSite.Obj("Core.CodeEditorParcel", new { Language = 0, ReferenceStr = "", NamespaceStr = "", ProgramCode = "return null" }));
        Assert.Contains("Line", (string)broken["messageText"]);
        site.Call("Controls.AdminServerEventMasterCtrl.DeleteCallback", id);
        Assert.DoesNotContain("LogStart", site.Config);
    }

    [Fact]
    public void ActionEventsSaveLoadAndDelete()
    {
        object code = new { Language = 2, ReferenceStr = "", NamespaceStr = "", ProgramCode = "alert('saved');" };
        object saveHook = new { Name = "OnSave", FuncName = "", DataSourceId = -1, CodeParcel = code, UserActionType = 0, ActionEventType = 0, ActionItemString = "SaveBtn,SaveAsBtn", Id = 0 };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminActionEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminActionEventParcelList", new { parcels = new[] { saveHook } }))["value"]);
        int id = (int)saved[0]["Id"];
        Assert.Contains("<EventType>FileChooserSave</EventType>", site.Config);
        Assert.Contains("<string>SaveAsBtn</string>", site.Config);
        string html = (string)site.Call("Controls.AdminActionEventMasterCtrl.LoadCallback", id)["value"]["Html"];
        Assert.Contains("OnSave", html);
        Assert.Contains("SaveBtn,SaveAsBtn", html);
        site.Call("Controls.AdminActionEventMasterCtrl.DeleteCallback", id);
        Assert.DoesNotContain("OnSave", site.Config);
    }
}
