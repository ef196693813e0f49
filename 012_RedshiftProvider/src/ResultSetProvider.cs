/*
 * Declares a provider that runs a parsed query on a RedshiftConnection2 with parameters and
 * integer options, and returns an IResultSet.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface ResultSetProvider
  {
    EvdeFen.Sql.IResultSet RunQuery(EvdeFen.Sql.SqlParser parser, RedshiftConnection2 connection, EvdeFen.Sql.QueryParameterCollection parameters, int options);
  }
}
