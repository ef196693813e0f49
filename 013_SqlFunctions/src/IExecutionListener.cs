/*
 * Extends IEventListener with start, data and finish callbacks per RequestContext. OnData also
 * gets a DetailedException.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IExecutionListener : IEventListener {
    void OnStart(RequestContext t);
    void OnData(RequestContext t, DetailedException eval);
    void OnFinish(RequestContext t);
  }
}
