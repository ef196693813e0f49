/*
 * Represents a GROUP BY or ORDER BY clause as an expression node. The constructor copies the order
 * specs and registers them and the group expressions as dependents. The QueryNode holding the
 * operands is created only by the first ReplaceOperand call, so GetOperands, WriteSql,
 * IsResolvable and GetChildren need that call first. WriteSql turns the specs into sort weights,
 * and an operand-to-spec lookup set from outside is kept in step by ReplaceOperand and
 * RemoveOrderSpec.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Represents a sort or group operation
	/// </summary>
	internal sealed class OrderingClause : ExpressionBase, IChildNode, INode, IMatchable, ColumnDescriptor
	{
		private QueryNode node;
		private bool hasGroupBy;
		private SqlCollection<SqlOrderSpec> orderSpecs;

		private TypedHashtable<INode, SqlOrderSpec> orderLookup;

		/// <summary>
		/// The name is GROUP whenever a group list is given, even an empty one, while hasGroupBy
		/// needs at least one expression.
		/// </summary>
		public OrderingClause (SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy) : base(groupBy == null ? "ORDER BY" : "GROUP", null)
		{
			hasGroupBy = groupBy != null && groupBy.Size() > 0;

			if (orderBy != null && orderBy.Size() > 0) {
				orderSpecs = new SqlCollection<SqlOrderSpec>();

				foreach (SqlOrderSpec spec in orderBy) {
					orderSpecs.Add(spec);
				}
			}

			if (IsOrdered()) {
				foreach (SqlOrderSpec spec in orderSpecs) {
					AddDependent(spec);
				}
			}

			if (hasGroupBy) {
				foreach (SqlExpression expr in groupBy) {
					AddDependent(expr);
				}
			}
		}

		public SqlCollection<SqlOrderSpec> GetOrderSpecs()
		{
			SqlCollection<SqlOrderSpec> specs = orderSpecs;

			return specs;
		}

		public override RecordList<IChildNode> GetOperands()
		{
			RecordList<IChildNode> operands = node.ToChildList();

			return operands;
		}

		protected override ColumnInfo CreateColumnInfo(int first, int second)
		{
			ColumnInfo info = node.GetColumnInfo(first, second);

			return info;
		}

		protected override ColumnDescriptor ResolveValue(IMapper mapper)
		{
			ColumnDescriptor value = node.MapChildren(mapper);

			return value;
		}

		public override void ReplaceOperand(IChildNode oldOperand, IChildNode newOperand)
		{
			if (node == null) {
				node = QueryNode.Create(hasGroupBy, GetName(), this, null, null);
			}

			node.ReplaceChild(oldOperand, newOperand);

			// Moves the spec to the new operand so a later RemoveOrderSpec still finds it.
			if (oldOperand != null && orderLookup != null && orderLookup.ContainsKey(oldOperand)) {
				SqlOrderSpec spec = orderLookup.GetItem((INode)oldOperand);

				orderLookup.Remove(oldOperand);
				orderLookup.Put(newOperand, spec);
			}
		}

		public override void WriteSql(IJoinPlan plan)
		{
			if (IsOrdered() && orderSpecs != null) {
				int[] order = new int[orderSpecs.Size()];
				int[] nf = new int[orderSpecs.Size()];
				int i = 0;

				foreach (SqlOrderSpec spec in orderSpecs) {
					// For b DESC NULLS FIRST followed by a plain a whose IsNullsFirst is false,
					// order is -1, 1 and nf is 1, -1.
					order[i] = spec.GetOrder().Equals(SortOrder.Desc) ? -1 : 1;
					nf[i++] = spec.IsNullsFirst() ? 1 : -1;
				}

				node.SetWeights(order, nf);
			}

			node.Prepare(plan);
		}

		public override ColumnDescriptor ResolveAggregate(IMapper mapper)
		{
			ColumnDescriptor value = node.ReduceChildren(mapper);

			return value;
		}

		public override bool IsResolvable()
		{
			bool result = node.AllChildrenPass();

			return result;
		}

		public override bool IsCountable()
		{
			// Like IsOrdered and IsGrouped, true when the parent reports it or this clause's own
			// state does.
			bool result = GetParent() != null && GetParent().IsCountable() || hasGroupBy;

			return result;
		}

		public override bool IsOrdered()
		{
			bool result = GetParent() != null && GetParent().IsOrdered() || orderSpecs != null;

			return result;
		}

		public override bool IsGrouped()
		{
			bool result = GetParent() != null && GetParent().IsGrouped() || node != null && node.IsRangeBased();

			return result;
		}

		public override void Accept(ISqlSourceMap sourceMap)
		{
			if (node != null) {
				node.Accept(sourceMap);
			}
		}

		public override string GetAlias3()
		{
			string alias = null;

			return alias;
		}

		public override string GetExpressionText()
		{
			string text = null;

			return text;
		}

		public override int GetPosition()
		{
			int position = int.MaxValue;

			return position;
		}

		public override int GetLength()
		{
			int length = int.MaxValue;

			return length;
		}

		/// <summary>
		/// Compares each item by reference with target and with each of its ancestors that has a
		/// parent, moving the first match to index 0. The topmost ancestor and a target without a
		/// parent never match.
		/// </summary>
		internal void MoveToFront(IChildNode target)
		{
			if (node == null) {
				return;			
			}

			for (int i = 0; i < node.CountItems(); i++) {
				ColumnDescriptor value = node.GetAt(i);
				INode attr = target;

				while (attr.GetParent() != null) {
					if ((Object) value == (Object) attr) {
						ColumnDescriptor mvalue = node.GetAt(i);

						node.RemoveAt(i);
						node.InsertAt(0, mvalue);
						return;
					}

					attr = attr.GetParent();
				}
			}
		}

		public override INode[] GetChildren()
		{
			INode[] children = node.CollectLeaves();

			return children;
		}

		public void RemoveOrderSpec(IChildNode operand)
		{
			// Does nothing unless the clause is ordered, a lookup is set and the lookup holds the
			// operand.
			if (!(IsOrdered() && orderLookup != null)) {
				return;			
			}

			if (!orderLookup.ContainsKey(operand)) {
				return;			
			}

			SqlOrderSpec spec = orderLookup.GetItem((INode)operand);

			node.Remove(operand);
			orderSpecs.Remove(spec);

			// An empty collection becomes null so IsOrdered falls back to the parent.
			if (orderSpecs.Size() == 0) {
				orderSpecs = null;			
			}

			RemoveDependent(spec);
		}

		public void SetOrderLookup(TypedHashtable<INode, SqlOrderSpec> lookup)
		{
			orderLookup = lookup;
		}

		public bool AllowsDuplicates()
		{
			bool result = false;

			return result;
		}

		public bool IsAggregate2()
		{
			bool result = false;

			return result;
		}
	}
}
