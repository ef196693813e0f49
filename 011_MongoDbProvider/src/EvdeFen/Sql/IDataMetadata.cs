/*
 * Returns the column descriptions of a table given by catalog, schema and name.
 */
namespace EvdeFen.Sql
{
    public interface IDataMetadata
    {
        ColumnInfo[] GetTableMetadata(string catalog, string schema, string table);
    }
}
