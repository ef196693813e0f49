/*
 * Declares a sink with six lifecycle callbacks on an IStateHolder, three of which also receive an
 * IRequestInfo and one an Exception. It also declares IRequestInfo, which returns an id and can
 * apply state to a holder.
 */
using System;
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IStateEventSink
  {
    void OnOpening(IStateHolder holder);
    void OnOpened(IStateHolder holder);
    void OnClosing(IStateHolder holder);

    void OnConnecting(IStateHolder holder, IRequestInfo request);
    void OnConnected(IStateHolder holder, IRequestInfo request);
    void OnFailed(IStateHolder holder, IRequestInfo request, System.Exception error);
  }

  internal interface IRequestInfo
  {
    string GetRequestId();

    void ApplyState(IStateHolder holder);
  }
}
