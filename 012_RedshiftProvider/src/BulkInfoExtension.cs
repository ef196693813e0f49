/*
 * Declares a contract whose implementers return an array of ColumnInfo.
 */
using RedshiftProvider;
using System.Data.CData.Redshift;
using EvdeFen.Sql;

#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface BulkInfoExtension
  {
    EvdeFen.Sql.ColumnInfo[] GetColumns();
  }
}
