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
}
