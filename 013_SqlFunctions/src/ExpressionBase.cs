/*
 * Supplies shared tree-node behaviour for expression operands: a parent link, a name, a cached
 * column description, a list of held references and an optional fixed value. GetValueFrom returns
 * the fixed value when one is set and otherwise asks the subclass's BuildOperand. CreateColumnInfo
 * builds the subclass's column info once and hands out a copy for each index. The flag queries
 * defer to the parent chain, and equivalence compares names first and then children recursively.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions {
	/// <summary>
	/// Base class for all operands that can be contained within an expression.
	/// </summary>
	abstract class ExpressionBase : LiteralValue, ITreeNode, IValueHolder {
		private ITreeNode parent;

		private string name;

		private EvdeFen.Sql.ColumnInfo columnInfo;

		/// <summary>
		/// Objects registered through SetValue(object), matched by identity in
		/// ReferencesExpression.
		/// </summary>
		private ItemList<object> references = new ItemList<object>();

		/// <summary>
		/// When non-null, GetValueFrom returns it instead of computing an operand.
		/// </summary>
		private IComparableItem value = null;

		/// <summary>
		/// Initialize the expression instance with a
		/// unique <i>arbitrary name</i>.
		/// </summary>
		protected ExpressionBase(string name, ITreeNode parent) : base(null)
		{
			this.parent = parent;
			this.name = name;
		}

		/// <summary>
		/// Compares the children of two nodes for equivalence.
		/// </summary>
		/// <returns> True if the structures are equal </returns>
		public static bool AreEquivalent(ITreeNode first, ITreeNode second)
		{
			ItemList<ISegment> firstChildren = first.GetChildren();
			ItemList<ISegment> secondChildren = second.GetChildren();
			bool result;
			// If exactly one side has no children, the nodes are not equivalent. Otherwise
			// children are compared pairwise in order, so the same children in a different order
			// are not equivalent.
			if ((firstChildren == null) ^ (secondChildren == null))
			{
				result = false;
			} else {
				if ((firstChildren == null) && (secondChildren == null))
				{
					result = true;
				} else {
					if (firstChildren.CountItems() != secondChildren.CountItems())
					{
						result = false;
					} else {
						result = true;
						for (int j = 0; j < firstChildren.CountItems(); j++)
						{
							ISegment left = firstChildren.GetItem(j);
							ISegment right = secondChildren.GetItem(j);
							// Each child must be an ITreeNode for this cast to succeed.
							if (! ((ITreeNode)left).IsEquivalentTo(right))
							{
								result = false;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		protected EvdeFen.Sql.ColumnInfo BuildColumnInfo(int index)
		{
			string alias = this.GetTableAlias();
			if (alias == null)
			{
				alias = "";
			}
			EvdeFen.Sql.ColumnInfo info = new MetaInfo(index,"","",alias,alias,GetName2(),this.GetDisplayName(),-99,0,0,0,0,false,false,false,true,true,false,false,null,null,null);
			return info;
		}

		public void SetValue(IComparableItem item)
		{
			value = item;
		}

		public IComparableItem GetBaseValue()
		{
			IComparableItem result = value;
			return result;
		}

		public EvdeFen.Sql.ColumnInfo CreateColumnInfo(int index, int mode)
		{
			// The first call's index and mode decide the cached info, and later calls only swap
			// the index. Example: CreateColumnInfo(3, 0) and then CreateColumnInfo(5, 1) build
			// once with 3 and 0, and the second call copies that info with index 5 while mode 1
			// goes unused.
			if (columnInfo == null)
			{
				columnInfo = CreateColumnInfo2(index, mode);
			}
			EvdeFen.Sql.ColumnInfo result = EvdeFen.Sql.MetaInfo.CreateFrom(index, columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo);
			return result;
		}

		public string GetName2()
		{
			string result = name;
			return result;
		}

		public ITreeNode GetParent()
		{
			ITreeNode result = parent;
			return result;
		}

		/// <summary>
		/// Unlike SetValue(IComparableItem), this overload leaves the fixed value alone; C# picks
		/// the overload from the argument's static type.
		/// </summary>
		public void SetValue(object reference)
		{
			references.Add(reference);
		}

		public void Detach(object reference)
		{
			// Removes only the first matching entry, as List<T>.Remove does.
			references.Remove(reference);
		}

		/// <summary>
		/// Returns true if <var>candidate</var> is one of the objects held by this
		/// instance, false otherwise.
		/// </summary>
		public bool ReferencesExpression(object candidate)
		{
			bool result;
			if (candidate == null)
			{
				result = false;
			} else {
				result = false;
				foreach (object reference in references)
				{
					// Compares by reference identity, not Equals, and a null candidate is rejected
					// above.
					if (candidate == reference)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true if any of the objects in <var>candidates</var> is held by
		/// this instance, false otherwise.
		/// </summary>
		public bool ReferencesAny(ItemList<object> candidates)
		{
			bool result;
			if (candidates == null)
			{
				result = false;
			} else {
				result = false;
				foreach (object candidate in candidates)
				{
					if (this.ReferencesExpression(candidate))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Two expressions are equivalent when their names match and their
		/// children are equivalent.
		/// </summary>
		public bool IsEquivalentTo(ITreeNode other)
		{
			bool result;
			// Names compare case-insensitively, so sum and SUM match, before the children are
			// checked.
			if (!Utilities.EqualsIgnoreCase(GetName2(), other.GetName2()))
			{
				result = false;
			} else {
				result = AreEquivalent(this, other);
			}
			return result;
		}

		public IComparableItem GetValueFrom(IRowCollection rows)
		{
			IComparableItem result;
			if (value != null)
			{
				result = value;
			} else {
				result = BuildOperand(rows);
			}
			return result;
		}

		public virtual void SetPosition(int position)
		{
		}

		public virtual void SetOutputIndex(int index)
		{
		}

		public virtual string GetDisplayName()
		{
			string result = GetName2();
			return result;
		}

		public virtual bool IsFlattened()
		{
			// This flag and the ones below defer to the parent, so the answer comes from the
			// nearest ancestor that does not itself defer; a node with no parent reports false.
			bool result = GetParent() != null && GetParent().IsFlattened();
			return result;
		}

		public virtual bool IsCorrelated()
		{
			bool result = GetParent() != null && GetParent().IsCorrelated();
			return result;
		}

		public virtual bool IsDerived()
		{
			bool result = GetParent() != null && GetParent().IsDerived();
			return result;
		}

		public virtual bool IsLiteral()
		{
			bool result = GetParent() != null && GetParent().IsLiteral();
			return result;
		}

		public virtual bool IsGrouped()
		{
			bool result = GetParent() != null && GetParent().IsGrouped();
			return result;
		}

		public virtual bool IsOrdered()
		{
			bool result = GetParent() != null && GetParent().IsOrdered();
			return result;
		}

		public virtual bool IsAggregate()
		{
			bool result = GetParent() != null && GetParent().IsAggregate();
			return result;
		}

		public virtual void ApplyOptions(IApplyOptions options)
		{
			// no-op
		}

		protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo2(int index, int mode);

		protected abstract IComparableItem BuildOperand(IRowCollection rows);

		public abstract void ReplaceChild(ISegment oldChild, ISegment newChild);

		public abstract ItemList<ISegment> GetChildren();

		public abstract bool HasExpression();

		public abstract string GetTableAlias();

		public abstract void Resolve(IQueryExecutor executor);

		public abstract IComparableItem GetRowValue(IRowCollection rows);

		public abstract ITreeNode[] GetBranches();

		public abstract int GetPosition();

		public abstract int GetOutputIndex();
	}
}
