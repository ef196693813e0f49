namespace WebReports.Api.Reports
{
    // Until the central types land: the setup travels in a job as XML (XmlSerializer), which needs this.
    public partial class KeyColumn
    {
        public KeyColumn() { }
    }
}
