namespace ASP
{
    /// <summary>The compiled form of ~/Global.asax: the application class, 014's WebReports.UI.Global.</summary>
    public class global_asax : global::WebReports.UI.Global
    {
    }
}
