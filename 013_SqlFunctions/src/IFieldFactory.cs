/*
 * Creates a DataStatementBase from a connection, an integer type and a schema name.
 */
using System;

using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IFieldFactory {
    DataStatementBase CreateField(ConnectionBase newstate, int type, String schemaName);
  }
}
