/*
 * Merge operation spec of type MERGE_INSERT that keeps the insert columns exactly as passed in and
 * returns that same collection.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public class SqlMergeInsertSpec : SqlMergeOpSpec
    {
        private SqlCollection<SqlColumn> _insertColumns;

        public SqlMergeInsertSpec(SqlCollection<SqlColumn> insertColumns) : base(SqlMergeOpType.MERGE_INSERT)
        {
            _insertColumns = insertColumns;
        }

        public SqlCollection<SqlColumn> GetInsertColumns()
        {
            SqlCollection<SqlColumn> retVal = _insertColumns;
            return retVal;
        }
    }
}
