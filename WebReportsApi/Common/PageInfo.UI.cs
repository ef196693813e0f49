namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        public string SessionNum { get; set; }
        public SetupData SetupData { get; set; } = new SetupData();
    }
}
