/*
 * Presents a PagedResultSet as an IResultSet by passing each call straight to it. The only
 * addition is a GetValue overload that reads the column's declared type itself.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
    /*
     * ResultSet layer covering the majority of methods
     * offloaded to layer beneath.
     */
    internal sealed class ResultSetAdapter : IResultSet {

        /// <summary>
        /// The wrapped result every member delegates to, set once in the constructor.
        /// </summary>
        private PagedResultSet mirorelResult;

        public ResultSetAdapter(PagedResultSet result) {
            this.mirorelResult = result;
        }

        public bool Previous() {
            return mirorelResult.Previous();
        }

        public bool Next() {
            return mirorelResult.Next();
        }

        public bool Absolute(int row) {
            return mirorelResult.Absolute(row);
        }

        public void Close() {
            mirorelResult.Close();
        }

        public ColumnInfo[] GetMetadata() {
            return mirorelResult.GetMetadata();
        }

        /// <summary>
        /// Reads the column's declared data type from the metadata and fetches the value as that
        /// type. col is a zero-based index into the metadata array, so an out-of-range value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public object GetValue(int col) {
            ColumnInfo column = mirorelResult.GetMetadata()[col];
            return GetValue(col, column.GetDataType());
        }

        public object GetValue(int col, int type) {
            return mirorelResult.GetValue(col, type);
        }

        public int GetColumnCount() {
            return mirorelResult.GetColumnCount();
        }

        public int GetRowsAffected() {
            return mirorelResult.GetRowsAffected();
        }

        public void AddNextPageWatcher(INextPageWatcher npw) {
            mirorelResult.AddNextPageWatcher(npw);
        }
    }
}
