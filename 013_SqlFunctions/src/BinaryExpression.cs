/*
 * Holds a left and a right operand and combines them in two ways: per row through CombineOperands
 * on GetValueFrom results, and after aggregation through CombineAggregates on GetRowValue results.
 * The children list is cached and is dropped whenever either side is set.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Common base class for any two-operand expressions. 
	/// </summary>
    abstract class BinaryExpression : ScalarColumn {
		private ISegment left;

		private ISegment right;

		private ItemList<ISegment> children;

		protected BinaryExpression(string name, ITreeNode parent) : base(name, parent)
		{
		}

		internal void SetLeft(ISegment segment)
		{
			left = segment;
			children = null;
		}

		internal void SetRight(ISegment segment)
		{
			right = segment;
			children = null;
		}

		internal ISegment GetLeft()
		{
			ISegment result = left;
			return result;
		}

		internal ISegment GetRight()
		{
			ISegment result = right;
			return result;
		}

		/// <summary>
		/// Both sides are checked, so when the same node is used on both sides, both are replaced.
		/// </summary>
		public override void ReplaceChild(ISegment oldChild, ISegment newChild)
		{
			if (left == oldChild)
			{
				SetLeft(newChild);
			}
			if (right == oldChild)
			{
				SetRight(newChild);
			}
		}

		public override bool HasExpression()
		{
			// A missing side counts as satisfied, so two null sides give true.
			bool result = (left == null || left.HasExpression()) && (right == null || right.HasExpression());
			return result;
		}

		public override void Resolve(IQueryExecutor executor)
		{
			if (left != null)
			{
				left.Resolve(executor);
			}
			if (right != null)
			{
				right.Resolve(executor);
			}
		}

		public override ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result;
			// The cache stays null while both sides are null, so null is returned and the check
			// repeats on every call until a side is set.
			if (children != null)
			{
				result = children;
			} else {
				if (left != null || right != null)
				{
					children = new ItemList<ISegment>();
					if (left != null)
					{
						children.Add(left);
					}
					if (right != null)
					{
						children.Add(right);
					}
				}

				result = children;
			}
			return result;
		}

		protected override IComparableItem BuildCombinedOperand(IRowCollection rows)
		{
			// Both operands must be present here, although Resolve and GetChildren tolerate a
			// missing side.
			Assertions.Require(left != null && right != null);
			IComparableItem result = CombineOperands(((ITreeNode) left).GetValueFrom(rows), ((ITreeNode) right).GetValueFrom(rows));
			return result;
		}

		public override IComparableItem GetRowValue(IRowCollection rows)
		{
			Assertions.Require(left != null && right != null);
			IComparableItem result = CombineAggregates(((ITreeNode) left).GetRowValue(rows), ((ITreeNode) right).GetRowValue(rows));
			return result;
		}

		protected abstract IComparableItem CombineOperands(IComparableItem first, IComparableItem second);

		protected abstract IComparableItem CombineAggregates(IComparableItem first, IComparableItem second);
	}
}
