/*
 * Rewrites a query string into another string.
 */
namespace SqlFunctions
{
    internal interface IStringTransform
    {
        string RewriteQuery(string query);
    }
}
