/*
 * Declares a resolver that looks up either a Type or an object value by name.
 */
using System;
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IValueResolver
  {
    Type ResolveType(string name);

    object ResolveValue(string name);
  }
}
