/*
 * Declares a mapper that turns a SqlTable into a tX value.
 */
using RedshiftProvider;
using EvdeFen.Sql;
#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface ITableMapper
  {
    tX MapTable(EvdeFen.Sql.SqlTable table);
  }
}
