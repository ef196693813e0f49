namespace WebReports.Api.Common
{
    // Plug-in's share of SetupData.
    public partial class SetupData
    {
        /// <summary>The id of the user the session runs for, as the host application gives it.</summary>
        public string UserId { get; set; }
    }
}
