/*
 * Declares a mapper that takes a result set, a SqlTable and AlterColumnOptions and returns an
 * AlterColumnResult.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IRowMapper
  {
    AlterColumnResult MapRow(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, AlterColumnOptions options);
  }
}
