/*
 * Indexes a TextBuilder, and processes a TextBuilder together with a string.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IIndexSink {
    void Index(TextBuilder jdbcNode);
    void Process(TextBuilder parent, string jql);
  }
}
