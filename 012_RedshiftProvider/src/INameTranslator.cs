/*
 * Declares a contract that maps one string name to another string.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface INameTranslator
  {
    string Translate(string name);
  }
}
