/*
 * Declares an enumerator that refreshes, reports whether it is ready and what its name is, and
 * returns items, children and a ColumnSet.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IFileEnumerator
  {
    void Refresh();

    bool IsReady();

    string GetName();

    ItemList<IValueTable> GetItems();

    ItemList<IValueTable> GetChildren();

    ColumnSet GetInfo();
  }
}
