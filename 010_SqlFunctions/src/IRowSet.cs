/*
 * Read-only grid of string cells addressed by row and column, with column names, counts and a way
 * back to a pool.
 */
namespace SqlFunctions
{
    internal interface IRowSet
    {
        string[] GetColumns();
        int GetColumnCount();
        int GetRowCount();
        string GetValue(int row, int column);
        void ReturnToPool();
    }
}
