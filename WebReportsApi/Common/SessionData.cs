namespace WebReports.Api.Common
{
    /// <summary>What a session keeps beside its PageInfo: the client scripts it has loaded (a JSON list of names).</summary>
    public partial class SessionData
    {
        public string LoadedScripts { get; set; }
    }
}
