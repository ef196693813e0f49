/*
 * Opened, closed and changed callbacks for an IState, plus page job, job done and error callbacks
 * that also receive an IStateItem.
 */
using System;
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface ISessionEvents {
    void OnOpened(IState e);
    void OnClosed(IState e); 
    void OnChanged(IState e);
    void OnPageJob(IState engine, IStateItem callback);
    void OnJobDone(IState engine, IStateItem callback);
    void OnError(IState engine, IStateItem callback, Exception error);
  }
}
