/*
 * Declares a pool of ICallbackTarget sessions keyed by string, with store, find, remove and clear
 * operations. It also declares ICallbackTarget, whose Invoke takes no arguments.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface ResourcePool
  {
    void StoreSession(string key, ICallbackTarget session);

    ICallbackTarget FindSession(string key);

    void RemoveSession(string key);

    void ClearSessions();
  }

  internal interface ICallbackTarget
  {
    void Invoke();
  }
}
