/*
 * Merge operation spec for a delete, carrying only the MERGE_DELETE type.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public class SqlMergeDeleteSpec : SqlMergeOpSpec
    {
        public SqlMergeDeleteSpec() : base(SqlMergeOpType.MERGE_DELETE)
        {
        }
    }
}
