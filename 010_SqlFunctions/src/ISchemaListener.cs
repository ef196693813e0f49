/*
 * Receives table and column reads, and loads root info or per-table info.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISchemaListener
    {
        void OnTableRead(TableInfo table);

        void OnColumnsRead(SqlTable table, ColumnInfo[] columns);

        void LoadRootInfo();

        void LoadTableInfo(SqlTable table);
    }
}
