/*
 * Answers table metadata requests by asking the wrapped data connection for that table's columns
 * and returning its array as is.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class DataMetadataAdapter:IDataMetadata{private IDataConnection connection;public DataMetadataAdapter(IDataConnection connection){this.connection=connection;}
public ColumnInfo[] GetTableMetadata(string catalog,string schema,string table){ColumnInfo[] columns=connection.GetColumns(catalog,schema,table);return columns;}}
}
