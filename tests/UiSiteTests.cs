using Newtonsoft.Json.Linq;
using Xunit;

public class UiSiteTests : IClassFixture<UiSiteHost>
{
    const string Settings = "{\"className\":\"Settings\",\"value\":\"{\\\"Language\\\":\\\"en-us\\\"}\"}";
    readonly UiSiteHost site;

    public UiSiteTests(UiSiteHost site) { this.site = site; }

    [Fact]
    public void StatusPageShowsTheEngineStatus()
    {
        string html = site.Get("ApiStatus.aspx");
        Assert.Contains("id=\"WebReportsStatus_wrWebReportsStatus\"", html);
        Assert.Contains("<td>Version</td>", html);
        Assert.Contains("WrCssResource.axd?type=WebReports&amp;themeFolder=Basic", html);
    }

    [Fact]
    public void AjaxCallRunsTheAjaxMethodAndReturnsItsValue()
    {
        JObject response = JObject.Parse(site.Ajax("Controls.JavascriptRequireCtrl.LoadCallback",
            "[{\"className\":\"string\",\"isArray\":true,\"value\":\"[\\\"ReportsCtrl\\\",\\\"TreeCtrl\\\"]\"}," + Settings + "]"));
        Assert.False((bool)response["isError"]);
        Assert.Equal(new[] { "ReportsCtrl", "TreeCtrl" }, response["value"]["SrcScripts"].ToObject<string[]>());
    }

    [Theory]
    [InlineData("Controls.JavascriptRequireCtrl.NoSuchMethod")]
    [InlineData("NoSuchClass.LoadCallback")]
    public void UnknownClassOrMethodGivesTheErrorBody(string call)
    {
        Assert.Equal("{\"value\":\"Error\",\"isError\":true}", site.Ajax(call, "[" + Settings + "]"));
    }
}
