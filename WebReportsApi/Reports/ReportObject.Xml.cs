namespace WebReports.Api.Reports
{
    // What server events (user code) call on the session's report object.
    public partial class ReportObject
    {
        public string GetXml()
        {
            return GetOuterXml();
        }
    }
}
