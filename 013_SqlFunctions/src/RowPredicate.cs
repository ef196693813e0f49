/*
 * Delegate that returns a bool from a DetailedException and a RequestContext.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal delegate bool RowPredicate(DetailedException error, RequestContext context);
}
