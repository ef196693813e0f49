/*
 * Declares a contract that writes an ItemList of IValueTable under an integer index.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface ICellWriter
  {
    void WriteItems(int index, ItemList<IValueTable> items);
  }
}
