/*
 * A terminal query node whose items are the target columns of an IN criterion. When all items
 * belong to one table it returns their base expressions, and when it holds more than one item it
 * copies itself as an IndexNode.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class InTargetsCriteria : QueryNode
	{
		public InTargetsCriteria(INode parent) : base("IN(targets)", parent, true)
		{
		}

		/// <summary>
		/// Returns null as soon as an item is not an ISqlQueryNode or its table alias differs from
		/// the table's alias (compared ignoring case); otherwise returns the base expressions in
		/// item order.
		/// </summary>
		public SqlExpression[] GetTargetExpressions(SqlTable table)
		{
			SqlExpression[] expressions = new SqlExpression[this.CountItems()];
			int position = 0;
			using (ItemEnumerator<ColumnDescriptor> items = this.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ColumnDescriptor item = items.Current;
					bool sameTable = item is ISqlQueryNode && TextUtil.EqualsIgnoreCase(((ISqlQueryNode)item).GetTable2().GetAlias(), table.GetAlias());
					if (!sameTable)
					{
						return null;
					}
					expressions[position++] = ((ISqlQueryNode)item).GetBaseExpression();
				}
			}
			return expressions;
		}

		public override bool IsTerminal()
		{
			return true;
		}

		/// <summary>
		/// Takes its optional state from the root node; a node with no parent is never optional
		/// here.
		/// </summary>
		public override bool IsOptional()
		{
			INode node = this;
			while (node.GetParent() != null)
			{
				node = node.GetParent();
			}
			return (object)node != this && node.IsOptional();
		}

		public override bool IsVariadic()
		{
			using (ItemEnumerator<IChildNode> children = this.ToChildList().CreateEnumerator())
			{
				while (children.MoveNext())
				{
					IChildNode child = children.Current;
					if (child.IsVariadic())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// weights is null until InitFlags has run, so InitFlags needs to come before copying a
		/// node with more than one item.
		/// </summary>
		public override INodeBuilder Copy(bool deep)
		{
			INodeBuilder builder = (this.CountItems() > 1) ? new IndexNode(this.weights) : base.Copy(deep);
			return builder;
		}

		public void InitFlags()
		{
			// Every item gets weight 1.
			this.weights = new int[this.CountItems()];
			for (int i = 0; i < this.CountItems(); i++)
			{
				this.weights[i] = 1;
			}
		}

		private int[] weights;
	}
}
