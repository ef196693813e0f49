namespace WebReports.Rest.Services
{
    /// <summary>The HTTP method of one batch request item.</summary>
    public enum HttpVerb { GET, POST, PUT, PATCH, DELETE }
}
