/*
 * Delegate for a callback that takes a RequestContext and returns nothing.
 */
namespace SqlFunctions {
  internal delegate void RowHandler(RequestContext context);
}
