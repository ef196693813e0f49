namespace WebReports.Api.Common
{
    /// <summary>HTTP helpers. 009 names the type in a using alias and calls none of its members yet.</summary>
    public static partial class HttpUtil
    {
    }
}
