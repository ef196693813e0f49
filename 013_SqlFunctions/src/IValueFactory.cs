/*
 * Creates a StreamWrapper from a connection, a ColumnInfo and a row.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IValueFactory {
    StreamWrapper CreateValue(ConnectionBase state, ColumnInfo ch, ResultRow si);
  }
}
