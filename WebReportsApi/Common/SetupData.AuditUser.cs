namespace WebReports.Api.Common
{
    // Members 016 and the audit use: the user an audit row names (014's remote execution check reads them too)
    // and the temp folder that the image handler sets from its request.
    public partial class SetupData
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }

        public void SetTempPath(string path) { TempPath = path; }
    }
}
