/*
 * Represents an ORDER BY or GROUP BY clause as a single node whose columns live in a ColumnSet.
 * The constructor records the order specs and group expressions through the base SetValue. The
 * ColumnSet itself is created only by the first ReplaceChild, so the members that use it without a
 * check need that call to have happened. Resolve turns each order spec into a sort weight and a
 * null factor for the set. An order map, supplied through SetOrderMap, links each column to its
 * spec so that ReplaceChild and RemoveChild keep the specs in step with the columns.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections.Generic;

	using EvdeFen.Sql;

	//Used for ORDER BY and GROUP BY clauses
	sealed class OrderGroupNode : ExpressionBase, ISegment, ITreeNode, IValueHolder, IComparableItem
	{
		/// <summary>
		/// True only for a non-empty GROUP BY list.
		/// </summary>
		private Boolean grouped;
		private SqlCollection<SqlOrderSpec> orderSpecs;
		/// <summary>
		/// Links each column to its order spec; ReplaceChild rekeys it and RemoveChild reads it.
		/// </summary>
		private TypedHashtable<ITreeNode, SqlOrderSpec> orderMap;

		private ColumnSet columns;

		//Constructor
		public OrderGroupNode(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy) : base(groupBy == null ? "ORDER BY" : "GROUP", null)
		{
			// A null groupBy names the node "ORDER BY"; an empty but non-null list still names it
			// "GROUP" while grouped stays false.
			this.grouped = groupBy != null && groupBy.Size() > 0;
			Boolean noOrder = orderBy == null || !(orderBy.Size() > 0);

			if (!noOrder)
			{
				// An empty ORDER BY list leaves orderSpecs null, which IsOrdered reads as no
				// ordering of its own.
				this.orderSpecs = new SqlCollection<SqlOrderSpec>();

				foreach (var spec in orderBy) {
					this.orderSpecs.Add(spec);
				}
			}

			Boolean notOrdered = !this.IsOrdered();

			if (!notOrdered)
			{
				foreach (var spec in this.orderSpecs) {
					// Order specs are registered before group expressions.
					base.SetValue(spec);
				}
			}

			Boolean notGrouped = !this.grouped;

			if (!notGrouped)
			{
				foreach (var expression in groupBy) {
					base.SetValue(expression);
				}
			}
		}

		public SqlCollection<SqlOrderSpec> GetOrderSpecs()
		{
			SqlCollection<SqlOrderSpec> result = this.orderSpecs;
			return result;
		}

		public override ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result = columns.GetChildren();
			return result;
		}

		protected override ColumnInfo CreateColumnInfo2(int columnOrdinal, int offset)
		{
			ColumnInfo result = columns.CreateColumnInfo(columnOrdinal, offset);
			return result;
		}

		protected override IComparableItem BuildOperand(IRowCollection rows)
		{
			IComparableItem result = columns.GetValueFrom(rows);
			return result;
		}

		public override void ReplaceChild(ISegment oldColumn, ISegment newColumn)
		{
			SqlOrderSpec spec;
			Boolean hasColumns = !(columns == null);

			if (!hasColumns)
			{
				// The first use creates the grouped or plain column set.
				columns = ColumnSet.CreateGrouped(this.grouped, GetName2(), this, null, null);
			}

			columns.ReplaceChild(oldColumn, newColumn);
			// The flag is reused here: it is false only when oldColumn has an order-map entry,
			// which then moves to newColumn.
			hasColumns = oldColumn == null || orderMap == null || !orderMap.ContainsKey((System.Object)oldColumn);

			if (!hasColumns)
			{
				spec = orderMap.GetItem((ITreeNode)oldColumn);
				orderMap.RemoveItem((ITreeNode)oldColumn);
				orderMap.SetItem((ITreeNode)newColumn, spec);
			}
		}

		public override void Resolve(IQueryExecutor executor)
		{
			// IsOrdered may be true through the parent alone, so orderSpecs is checked as well.
			Boolean notOrdered = !this.IsOrdered() || this.orderSpecs == null;

			if (!notOrdered)
			{
				int[] weights = new int[this.orderSpecs.Size()];
				int[] nullFactors = new int[this.orderSpecs.Size()];
				int index = 0;

				foreach (var spec in this.orderSpecs) {
					// Descending gives weight -1 and anything else 1; NULLS FIRST gives factor 1,
					// otherwise -1. For ORDER BY a DESC, b NULLS FIRST, the arrays are [-1, 1] and
					// [-1, 1].
					weights[index] = ((System.Object)spec.GetOrder()).Equals((System.Object)EvdeFen.Sql.SortOrder.Desc) ? -1 : 1;
					nullFactors[index++] = spec.IsNullsFirst() ? 1 : -1;
				}

				columns.SetWeightsAndFactors(weights, nullFactors);
			}

			columns.Resolve(executor);
		}

		public override IComparableItem GetRowValue(IRowCollection rows)
		{
			IComparableItem result = columns.ResolveChildren(rows);
			return result;
		}

		public override Boolean HasExpression()
		{
			Boolean result = columns.HasExpression();
			return result;
		}

		public override Boolean IsGrouped()
		{
			// Grouped either through the parent or by its own non-empty list.
			Boolean result = this.GetParent() != null && this.GetParent().IsGrouped() || this.grouped;
			return result;
		}

		public override Boolean IsOrdered()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsOrdered() || orderSpecs != null;
			return result;
		}

		public override Boolean IsAggregate()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsAggregate() || (columns != null && columns.IsAggregate());
			return result;
		}

		public override void ApplyOptions(IApplyOptions options)
		{
			Boolean noColumns = columns == null;

			if (!noColumns)
			{
				columns.ApplyGroupingSource(options);
			}
		}

		public override String GetDisplayName()
		{
			String result = null;
			return result;
		}

		public override String GetTableAlias()
		{
			String result = null;
			return result;
		}

		public override int GetPosition()
		{
			// Position and output index are both Int32.MaxValue for this node.
			int result = Int32.MaxValue;
			return result;
		}

		public override int GetOutputIndex()
		{
			int result = Int32.MaxValue;
			return result;
		}

		//Move the item that owns the given column to the front
		internal void ReorderChildren(ISegment column)
		{
			int index;
			IComparableItem item;
			ITreeNode node;
			IComparableItem moved;
			Boolean hasColumns = !(columns == null);

			if (!hasColumns)
			{
			}
			else {
				for (index = 0; index < columns.CountItems(); index++)
				{
					item = columns.GetItem(index);
					node = (ITreeNode)column;

					// The loop compares the item with the column and then with each ancestor, but
					// stops when the current node has no parent, so a parentless node is never
					// compared.
					while (node.GetParent() != null)
					{
						Boolean same = (System.Object)item == (System.Object)node;

						if (same)
						{
							moved = columns.GetItem(index);
							columns.RemoveAt(index);
							// The first matching item moves to index 0 and the method returns;
							// with no match the order stays unchanged.
							columns.InsertAt(0, moved);
							return;
						}

						node = node.GetParent();
					}
				}
			}
		}

		public override ITreeNode[] GetBranches()
		{
			ITreeNode[] result = columns.GetBranches();
			return result;
		}

		//Remove by column
		public void RemoveChild(ISegment column)
		{
			SqlOrderSpec spec;
			Boolean ordered = this.IsOrdered() && this.orderMap != null;

			if (!ordered)
			{
			}
			else {
				Boolean known = orderMap.ContainsKey((System.Object)column);

				if (known)
				{
					spec = orderMap.GetItem((ITreeNode)column);
					columns.Remove(column);
					orderSpecs.Remove(spec);
					Boolean notEmpty = !(orderSpecs.Size() == 0);

					if (!notEmpty)
					{
						// Dropping the last spec sets orderSpecs to null, so this node no longer
						// counts as ordered on its own.
						orderSpecs = null;
					}

					base.Detach(spec);
				}
			}
		}

		public void SetOrderMap(TypedHashtable<ITreeNode, SqlOrderSpec> map)
		{
			this.orderMap = map;
		}

		//Determine whether value is a pseudocolumn
		public Boolean IsPseudo()
		{
			Boolean result = false;
			return result;
		}

		public Boolean HasDeferredValue()
		{
			Boolean result = false;
			return result;
		}
	}
}
