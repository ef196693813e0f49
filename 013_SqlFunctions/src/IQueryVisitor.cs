/*
 * A single Visit method that takes a ScriptNode.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IQueryVisitor {
    void Visit(ScriptNode aliasstack);
  }
}
