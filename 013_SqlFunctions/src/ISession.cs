/*
 * Stores, fetches and removes IFlushable sessions by name, and resets.
 */
using System;

namespace SqlFunctions {
  internal interface ISession {
    void SetSession(String name, IFlushable c);
    IFlushable GetSession(String name);
    void RemoveSession(String name);
    void Reset();
  }
}
