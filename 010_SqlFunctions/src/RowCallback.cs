/*
 * Delegate called with a request context that returns nothing.
 */
namespace SqlFunctions
{
    internal delegate void RowCallback(RequestContext context);
}
