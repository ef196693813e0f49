/*
 * Abstract base recording which merge operation type a derived spec stands for, fixed at
 * construction.
 */
namespace EvdeFen.Sql
{
	public abstract class SqlMergeOpSpec
	{
		private SqlMergeOpType _mergeOpType;

		public SqlMergeOpSpec(SqlMergeOpType type)
		{
			this._mergeOpType = type;
		}

		public SqlMergeOpType GetMergeOpType()
		{
			return this._mergeOpType;
		}
	}
}
