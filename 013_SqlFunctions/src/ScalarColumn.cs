using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Common base class for scalar expressions. 
	/// </summary>
	abstract class ScalarColumn : ExpressionBase , ISegment {

		/// <summary>
		/// Initialize the expression instance with a
		/// unique <i>arbitrary name</i>.
		/// </summary>
		protected ScalarColumn(string name, ITreeNode parent) : base(name, parent)
		{
		}

		protected abstract IComparableItem BuildCombinedOperand(IRowCollection rows);

		protected override IComparableItem BuildOperand(IRowCollection rows)
		{
			IComparableItem result = this.BuildCombinedOperand(rows);
			return result;
		}

		public override string GetTableAlias()
		{
			// Scalar expressions belong to no table.
			string result = null;
			return result;
		}

		/// <summary>
		/// A scalar function can return unlimited results
		/// </summary>
		public override int GetPosition()
		{
			// Position and output index are int.MaxValue so that scalar columns sort after any
			// real position.
			int result = int.MaxValue;
			return result;
		}

		public override int GetOutputIndex()
		{
			int result = int.MaxValue;
			return result;
		}

		public override ITreeNode[] GetBranches()
		{
			ITreeNode[] branches = new ITreeNode[1];
			branches[0] = this;
			return branches;
		}

		public bool IsPseudo()
		{
			bool result = false;
			return result;
		}

		public bool HasDeferredValue()
		{
			bool result = false;
			return result;
		}
	}
}
