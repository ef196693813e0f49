/*
 * Declares a source with an Initialize step and a method that returns pages as IValueTable items.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IPageSource
  {
    void Initialize();

    ItemList<IValueTable> GetPages();
  }
}
