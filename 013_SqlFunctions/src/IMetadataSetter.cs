/*
 * Processes a SqlStatement against an IDataMetadata.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IMetadataSetter {
    void ProcessStatement(SqlStatement stmt, IDataMetadata meta);
  }
}
