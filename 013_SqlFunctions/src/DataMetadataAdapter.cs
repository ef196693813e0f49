/*
 * Exposes a data connection's column lookup through the metadata interface, passing catalog,
 * schema and table straight to the connection's GetColumns.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class DataMetadataAdapter : IDataMetadata {
    private IDataConnection _c;

    public DataMetadataAdapter(IDataConnection c) {
      _c = c;
    }

    public ColumnInfo[] GetTableMetadata(String catalog, String schema, String table) {
      ColumnInfo[] result = _c.GetColumns(catalog, schema, table);
      return result;
    }
  }
}
