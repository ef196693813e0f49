/*
 * Pairs an optional inner result set with a fixed rows-affected count. Each member checks whether
 * the inner set is present and delegates to it. When it is null, the wrapper acts as an empty
 * result: navigation returns false, metadata is an empty array, values are null and the column
 * count is 0, while Close and AddNextPageWatcher do nothing. The rows-affected count always comes
 * from the constructor, never from the inner set.
 */
namespace SqlFunctions {
	using System.Data;
	using EvdeFen.Sql;
	using SqlFunctions;

	internal class ResultSetWrapper : IResultSet
    {
        /// <summary>
        /// May be null; every member tests it before delegating, so a wrapper built without an
        /// inner set answers each call with an empty-result value.
        /// </summary>
        private EvdeFen.Sql.IResultSet inner = null;
        /// <summary>
        /// The -1 initializer is always overwritten by the constructor, so the stored value is
        /// whatever the caller passed.
        /// </summary>
        private int rowsAffected = (-1);
        public ResultSetWrapper(int affected, EvdeFen.Sql.IResultSet resultSet)
        {
            rowsAffected = affected;
            this.inner = resultSet;
        }
        public bool Previous()
        {
            bool result;
            if (this.inner == null)
            {
                result = false;
            }
            else
            {
                result = this.inner.Previous();
            }
            return result;
        }
        public bool Next()
        {
            bool result;
            if (this.inner == null)
            {
                result = false;
            }
            else
            {
                result = this.inner.Next();
            }
            return result;
        }
        public bool Absolute(int row)
        {
            bool result;
            if (this.inner == null)
            {
                result = false;
            }
            else
            {
                result = this.inner.Absolute(row);
            }
            return result;
        }
        public void Close()
        {
            if (this.inner != null)
            {
                this.inner.Close();
            }
        }
        /// <summary>
        /// A new zero-length array is returned each time there is no inner set, so callers can
        /// iterate the result without a null check.
        /// </summary>
        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] result;
            if (this.inner == null)
            {
                result = new ColumnInfo[0];
            }
            else
            {
                result = this.inner.GetMetadata();
            }
            return result;
        }
        public object GetValue(int columnIndex)
        {
            object result;
            if (this.inner == null)
            {
                result = null;
            }
            else
            {
                result = this.inner.GetValue(columnIndex);
            }
            return result;
        }
        public object GetValue(int columnIndex, int dataType)
        {
            object result;
            if (this.inner == null)
            {
                result = null;
            }
            else
            {
                result = this.inner.GetValue(columnIndex, dataType);
            }
            return result;
        }
        public int GetColumnCount()
        {
            int result;
            if (this.inner == null)
            {
                result = 0;
            }
            else
            {
                result = this.inner.GetColumnCount();
            }
            return result;
        }
        /// <summary>
        /// Returns the constructor's count even when an inner set exists, so the inner set's own
        /// GetRowsAffected is not consulted.
        /// </summary>
        public int GetRowsAffected()
        {
            int result = rowsAffected;
            return result;
        }
        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            if (this.inner != null)
            {
                this.inner.AddNextPageWatcher(watcher);
            }
        }
    }
}
