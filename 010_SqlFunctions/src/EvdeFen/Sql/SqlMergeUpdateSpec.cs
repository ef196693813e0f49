/*
 * Represents a MERGE update operation, fixing its operation type to MERGE_UPDATE and holding the
 * caller's column collection as given.
 */
namespace EvdeFen.Sql
{
    public class SqlMergeUpdateSpec : SqlMergeOpSpec
    {
        private SqlCollection<SqlColumn> _updateColumns;

        public SqlMergeUpdateSpec (SqlCollection<SqlColumn> updateColumns)
            : base(SqlMergeOpType.MERGE_UPDATE)
        {
            _updateColumns = updateColumns;
        }

        public SqlCollection<SqlColumn> GetUpdateColumns ()
        {
            return _updateColumns;
        }
    }
}
