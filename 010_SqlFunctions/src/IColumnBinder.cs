/*
 * Adds a column given a meta reader, its table, the column and the column's info.
 */
namespace SqlFunctions
{
    internal interface IColumnBinder
    {
        void AddColumn(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo columnInfo);
    }
}
