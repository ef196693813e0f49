/*
 * Stands in for a result with no rows or columns and keeps only an affected-row count. Cursor
 * moves return false, values are null, metadata is an empty array and the column count is 0.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class EmptyResultSet : IResultSet
    {
        private int rowsAffected = -1;

        /// <summary>
        /// GetRowsAffected returns the count given here until Close is called.
        /// </summary>
        public EmptyResultSet(int affectedRows)
        {
            rowsAffected = affectedRows;
        }

        public bool Previous()
        {
            bool result = false;
            return result;
        }

        public bool Next()
        {
            bool result = false;
            return result;
        }

        public bool Absolute(int position)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Closing resets the count, so GetRowsAffected returns -1 afterwards.
        /// </summary>
        public void Close()
        {
            rowsAffected = -1;
        }

        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] result = new ColumnInfo[0];
            return result;
        }

        public object GetValue(int column)
        {
            object result = null;
            return result;
        }

        public object GetValue(int column, int type)
        {
            object result = null;
            return result;
        }

        public int GetColumnCount()
        {
            int result = 0;
            return result;
        }

        public int GetRowsAffected()
        {
            int affected = this.rowsAffected;
            return affected;
        }

        public void AddNextPageWatcher(INextPageWatcher a)
        {
        }
    }
}
