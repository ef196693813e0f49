namespace WebReports.Api.Common
{
    // Members of the central types that 009 and 016 use, until their owner's versions land.
    public partial class PageInfo
    {
        public PageInfo() { }

        public PageInfo(bool a, bool b, bool c) { SetupData = new SetupData(); }
    }

    public partial class SetupData
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }
        public General General { get; set; } = new General();

        public void SetTempPath(string path) { TempPath = path; }
    }

    public partial class General
    {
        public string TempCloudService { get; set; } = "";
        public string SynchronousRemotingHost { get; set; } = "";
        public string ScheduleRemotingHost { get; set; } = "";
    }
}
