/*
 * Extends IDataAccess with a TableInfo lookup by catalog, schema, table and types.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IMetadataAccess : IDataAccess {
    TableInfo[] GetTableInfos(string catalog, string schema, string table, string[] types);
  }
}
