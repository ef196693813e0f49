/*
 * Declares a holder that exposes one untyped state object through a getter and a setter.
 */
using RedshiftProvider;
using System.Data.CData.Redshift;
using EvdeFen.Sql;

#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface IStateHolder
  {
    object GetState();

    void SetState(object state);
    }
}
