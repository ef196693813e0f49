/*
 * Produces a ColumnMap for a given SqlTable.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ISqlTableMapper
    {
        ColumnMap MapTable(EvdeFen.Sql.SqlTable sqlTable);
    }
}
