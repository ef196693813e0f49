namespace ASP
{
    /// <summary>Compiled form of ~/ExecuteExport.aspx: 014's page builds nothing itself, so this is a plain subclass.</summary>
    public class executeexport_aspx : WebReports.UI.Controls.ExecuteExport, System.Web.SessionState.IRequiresSessionState
    {
        public executeexport_aspx() { AppRelativeVirtualPath = "~/ExecuteExport.aspx"; }
    }
}
