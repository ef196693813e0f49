/*
 * Base for expressions computed from their operands: ResolveValue forwards to ResolveSelf, and
 * position and length report int.MaxValue.
 */
namespace SqlFunctions
{
abstract internal class UnboundExpressionBase: ExpressionBase, IChildNode
{
	protected UnboundExpressionBase(string withColumnName, INode inParent) : base(withColumnName, inParent)
	{
	}

	protected override ColumnDescriptor ResolveValue(IMapper inRow)
	{
		return ResolveSelf(inRow);
	}

	protected abstract ColumnDescriptor ResolveSelf(IMapper inRow);

	public override string GetExpressionText()
	{
		// Null text makes CreateMetaInfo use an empty type name.
		return null;
	}

	public override int GetPosition() { return int.MaxValue; }

	public override int GetLength() { return int.MaxValue; }

	public override INode[] GetChildren()
	{
		return new INode[] { this };
	}



	public bool HasPartition()
	{
		return false;
	}

	public bool HasOrder()
	{
		return false;
	}
}
}
