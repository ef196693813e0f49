/*
 * Verifies a table with the help of a column meta reader.
 */
namespace SqlFunctions
{
    internal interface ITableJoiner
    {
        void Verify(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table);
    }
}
