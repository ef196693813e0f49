/*
 * Declares a contract that returns a version as an int.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IVersionProvider
  {
    int GetVersion();
  }
}
