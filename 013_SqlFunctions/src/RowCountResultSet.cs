/*
 * A result set that carries only a rows-affected count, plus an optional row list exposed through
 * GetRows. Every cursor move returns false, and CurrentRow is always 0.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class RowCountResultSet : ResultSetBase2
    {
        private int rowsAffected;
        private ItemList<ResultRow> rows;
        /// <summary>
        /// Leaves rows null, so GetRows then returns null.
        /// </summary>
        public RowCountResultSet(int rowsAffected) : this(null, rowsAffected)
        {
        }
        public RowCountResultSet(ItemList<ResultRow> rows, int rowsAffected)
        {
            this.rows = rows;
            this.rowsAffected = rowsAffected;
        }
        public override void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
        public override bool Previous()
        {
            bool result = false;
            return result;
        }
        public override bool Next()
        {
            bool result = false;
            return result;
        }
        public override bool Absolute(int row)
        {
            bool result = false;
            return result;
        }
        public override void Close()
        {
            this.rowsAffected = -1;
            base.Close();
        }
        public override int CurrentRow()
        {
            int result = 0;
            return result;
        }
        public override int GetRowsAffected()
        {
            int result = this.rowsAffected;
            return result;
        }
        /// <summary>
        /// The copy gets only the count, so its GetRows is null; base.CopyStateTo is then called
        /// with the copy.
        /// </summary>
        public override ResultSetBase2 GetInnerResult()
        {
            RowCountResultSet copy = new RowCountResultSet(this.rowsAffected);
            base.CopyStateTo(copy);
            ResultSetBase2 result = copy;
            return result;
        }
        internal ItemList<ResultRow> GetRows()
        {
            ItemList<ResultRow> result = this.rows;
            return result;
        }
    }
}
