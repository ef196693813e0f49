/*
 * Base for two-operand expressions. Subclasses supply Combine for per-row values and
 * CombineAggregate for aggregate values. This class holds the left and right operands, forwards
 * SQL writing, resolvability and replacement to them, and caches the operand list.
 */
namespace SqlFunctions
{
abstract internal class BinaryExpressionBase: UnboundExpressionBase
{
	
	protected BinaryExpressionBase(string withColumnName, INode inParent)  : base(withColumnName, inParent) { }

	internal void SetLeft(IChildNode inX)
	{
		// Clearing the cached list makes GetOperands rebuild it with the new operand.
		x = inX;
		operand = null;
	}

	internal void SetRight(IChildNode inX)
	{
		y = inX;
		operand = null;
	}

	internal IChildNode GetLeft2() { return x; }

	internal IChildNode GetRight2() { return y; }

	public override void ReplaceOperand(IChildNode inX, IChildNode withObject)
	{
		// Both sides are checked by reference, so a node used as both operands is replaced on both
		// sides.
		if (x == inX)
		{
			SetLeft(withObject);
		}
		if (y == inX)
		{
			SetRight(withObject);
		}
	}

	public override bool IsResolvable()
	{
		// A missing side counts as resolvable, but ResolveSelf and ResolveAggregate still require
		// both sides.
		return (x == null || x.IsResolvable()) && (y == null || y.IsResolvable());
	}

	public override void WriteSql(IJoinPlan inPath)
	{
		if (x != null)
			((INode)x).WriteSql(inPath);
		if (y != null)
			((INode)y).WriteSql(inPath);
	}

	public override RecordList<IChildNode> GetOperands()
	{
		if (operand != null)
			return operand;
		// Null when both sides are unset; otherwise left then right, skipping a missing side.
		if (x != null || y != null)
		{
			operand = new RecordList<IChildNode>();
			if (x != null)
				operand.Add(x);
			if (y != null)
				operand.Add(y);
		}
		return operand;
	}

	protected override ColumnDescriptor ResolveSelf(IMapper inRow)
	{
		Assertions.Assert(x != null && y != null);
		ColumnDescriptor result = Combine(((INode)x).ResolveOrDefault(inRow), ((INode)y).ResolveOrDefault(inRow));
		return result;
	}

	public override ColumnDescriptor ResolveAggregate(IMapper inRow)
	{
		Assertions.Assert(x != null && y != null);
		ColumnDescriptor result = CombineAggregate(((INode)x).ResolveAggregate(inRow), ((INode)y).ResolveAggregate(inRow));
		return result;
	}

	protected abstract ColumnDescriptor Combine(ColumnDescriptor inX, ColumnDescriptor inObject);

	protected abstract ColumnDescriptor CombineAggregate(ColumnDescriptor inX, ColumnDescriptor inObject);

	private IChildNode x, y;
	private RecordList<IChildNode> operand = null;
}
}
