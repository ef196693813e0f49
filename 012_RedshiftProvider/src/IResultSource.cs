/*
 * Declares a source with two calls: OpenSource returns a Kd and Acquire returns an
 * ObjectDictionary.
 */
using RedshiftProvider;

using EvdeFen.Sql;

using System.Data.CData.Redshift;
#pragma warning disable 1418

namespace RedshiftProvider
{
  #region Interfaces
  internal interface IResultSource
  {
    Kd OpenSource();
    ObjectDictionary Acquire();
  }
  #endregion Interfaces
}
