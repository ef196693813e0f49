namespace WebReports.Api.Common
{
    // The schedule wizard's share of PageInfo: an old job's setup, read to bring the job up to date.
    public partial class PageInfo
    {
        public void LoadFromXml(string configXml, string tempPath, string exportPath) { LoadFromXml(configXml, tempPath, null, exportPath, null, null); }
    }
}
