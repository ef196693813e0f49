/*
 * Returns the array of column info that describes the available columns.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface IColumnProvider
    {
        ColumnInfo[] GetColumns();
    }
}
