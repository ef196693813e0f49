/*
 * Error categories; OtherError is zero, so it is the default kind.
 */
namespace System.Data.CData.MongoDB
{
    public enum ExceptionKind
    {
        OtherError,
        ConfigurationError,
        AuthenticationError,
        SqlSyntaxError,
        NetworkError,
        PermissionsError,
        ApiLimitError
    }
}
