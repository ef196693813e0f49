/*
 * Sets a query suffix, reads a feed file, and returns ColumnInfo2 per request context.
 */
namespace SqlFunctions
{
    internal interface ITokenHandler
    {
        void SetQuerySuffix(string suffix);
        void ReadFeedFile(RequestContext context, bool required);
        ColumnInfo2 GetInfo(RequestContext context);
    }
}
