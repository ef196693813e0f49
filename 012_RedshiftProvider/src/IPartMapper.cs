/*
 * Declares a mapper that returns a StatementBase for a DataConnection, an integer index and a
 * name.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IPartMapper
  {
    StatementBase ResolvePart(DataConnection connection, int index, string name);
  }
}
