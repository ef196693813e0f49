/*
 * Reads a value by index and a name from a result set, and reports value presence and column info.
 */
using SqlFunctions;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlValueReader
    {
        bool HasValue();

        object ReadValue(IResultSet resultSet, int index);

        string ReadName(IResultSet resultSet);

        ColumnInfo GetColumnInfo();
    }
}
