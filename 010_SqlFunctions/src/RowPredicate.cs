/*
 * Delegate that returns a bool decision from a LogException and a request context.
 */
namespace SqlFunctions
{
    internal delegate bool RowPredicate(LogException error, RequestContext context);
}
