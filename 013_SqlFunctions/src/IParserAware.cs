/*
 * Prepares with a SqlParser, and resets.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IParserAware {
    void Prepare(SqlParser parser);
    void Reset();
  }
}
