using System.Linq;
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

    /// <summary>The PostgreSQL source "Pg" (saved again if there); returns its id.</summary>
    int PgSource()
    {
        JObject saved = site.Call("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList",
            new { parcels = new[] { Source("Pg", "postgres", Pg) } }));
        return (int)JArray.Parse((string)saved["value"])[0]["SourceId"];
    }

    static object DataObject(string name, int sourceId, string keys, string origAlias = "")
    {
        return new { Name = name, Alias = name, Type = "table", SourceId = sourceId, KeyString = keys, CategoryString = "Sales",
            IdString = name, ParameterString = "", TenantString = "", SchemaAccessString = "Default", SchemaName = "", SQLText = "",
            FilterDataSourceId = -1, OrigAlias = origAlias, OrigId = origAlias, OrigName = origAlias == "" ? null : name };
    }

    void SaveObjects(int sourceId)
    {
        JObject saved = site.Call("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList",
            new { parcels = new[] { DataObject("customers", sourceId, "id"), DataObject("orders", sourceId, "id") } }));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
    }

    [Fact]
    public void DataObjectsSaveKeysAndDelete()
    {
        int pg = PgSource();
        SaveObjects(pg);
        Assert.Contains("<DbName>orders</DbName>", site.Config);
        // the key screen lists the object's columns read from the source, the key selected
        JObject keys = site.Call("Controls.AdminDataObjectKeyCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", DataObject("orders", pg, "id", "orders")));
        string html = (string)keys["value"]["Html"];
        Assert.Contains("<option value=\"customer_id\">customer_id</option>", html);
        Assert.Contains("<option value=\"id\" selected=\"selected\">", html);
        Assert.False((bool)site.Call("Controls.AdminDataObjectSQLCtrl.TestConnection", "q", pg, "SELECT * FROM orders")["isError"]);
        Assert.True((bool)site.Call("Controls.AdminDataObjectKeyCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", DataObject("nosuchtable", pg, "", "")))["isMessage"]);

        site.Call("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList",
            new { parcels = new[] { DataObject("clients", pg, "id", "customers") } }));
        Assert.DoesNotContain("Name=\"customers\"", site.Config);
        site.Call("Controls.AdminDataObjectMasterCtrl.DeleteCallback", "clients", false);
        Assert.DoesNotContain("Name=\"clients\"", site.Config);
    }

    [Fact]
    public void ParametersSaveCheckFieldsAndReload()
    {
        int pg = PgSource();
        object plain = new { Name = "Region", Type = "string", Value = "North", PromptText = "Region?", FilterDataSourceId = -1, OrigName = "" };
        object listed = new { Name = "Customer", Type = "integer", Value = "1", PromptText = "Customer?", FilterDataSourceId = pg, FilterDbName = "customers",
            FilterObjectType = "table", ValueField = "id", DisplayValueField = "name", OrigName = "" };
        JObject saved = site.Call("Controls.AdminParameterMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminParameterParcelList", new { parcels = new[] { plain, listed } }));
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Contains("<DropdownValueField>id</DropdownValueField>", site.Config);
        JObject reload = site.Call("Controls.AdminParameterMasterCtrl.LoadCallback", "Region");
        Assert.True(reload["value"] is JObject, reload.ToString());
        Assert.Contains("North", (string)reload["value"]["Html"]);

        object wrongField = new { Name = "Customer", Type = "integer", FilterDataSourceId = pg, FilterDbName = "customers", FilterObjectType = "table",
            ValueField = "nosuchcolumn", DisplayValueField = "name", OrigName = "Customer" };
        Assert.True((bool)site.Call("Controls.AdminParameterMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminParameterParcelList", new { parcels = new[] { wrongField } }))["isMessage"]);
        Assert.DoesNotContain("nosuchcolumn", site.Config);
        site.Call("Controls.AdminParameterMasterCtrl.DeleteCallback", "Region");
        Assert.DoesNotContain("Id=\"Region\"", site.Config);
    }

    [Fact]
    public void JoinsSaveLoadAndDelete()
    {
        SaveObjects(PgSource());
        object join = new { EntityFromName = "orders", EntityToName = "customers", ColumnString = "orders.customer_id|^|customers.id", JoinType = 1, RelationType = 1, Weight = 0, OrigFromName = "", OrigToName = "" };
        site.Call("Controls.AdminJoinMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminJoinParcelList", new { parcels = new[] { join } }));
        Assert.Contains("<KeyName>customer_id</KeyName>", site.Config.Replace("KeyName=\"customer_id\"", "<KeyName>customer_id</KeyName>"));
        JObject columns = site.Call("Controls.AdminJoinColumnsCtrl.LoadCallback", "orders", "customers", "orders.customer_id|^|customers.id");
        Assert.Contains("<option value=\"customer_id\" selected=\"selected\">", (string)columns["value"]["Html"]);
        site.Call("Controls.AdminJoinMasterCtrl.DeleteCallback", "orders", "customers");
        Assert.DoesNotContain("customer_id", site.Config);
        Assert.True((bool)site.Call("Controls.AdminJoinMasterCtrl.DeleteCallback", "orders", "customers")["isMessage"]);
    }
}
