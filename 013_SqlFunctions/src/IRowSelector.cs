/*
 * A named query that takes an IRowAcceptor, and a named select that returns a ResultRow array.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IRowSelector {
    void Query(String name, ResultRow row, IRowAcceptor arg);
    ResultRow[] Select(String name, ResultRow all);
  }
}
