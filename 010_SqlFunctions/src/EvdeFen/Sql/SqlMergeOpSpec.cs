/*
 * Abstract base for merge operation specs; it records the operation type given at construction and
 * returns it from GetMergeOpType.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public abstract class SqlMergeOpSpec
    {
        private SqlMergeOpType _mergeOpType;

        public SqlMergeOpSpec(SqlMergeOpType type)
        {
            _mergeOpType = type;
        }

        public SqlMergeOpType GetMergeOpType()
        {
            SqlMergeOpType retVal = _mergeOpType;
            return retVal;
        }
    }

}
