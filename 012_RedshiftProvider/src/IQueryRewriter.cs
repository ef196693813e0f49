/*
 * Declares a rewriter that turns one SQLQuery, for a given DataConnection, into an array of
 * SQLQuery.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IQueryRewriter
  {
    EvdeFen.Sql.SQLQuery[] RewriteQueries(DataConnection connection, EvdeFen.Sql.SQLQuery query);
  }
}
