/*
 * Computed column nodes that combine the values of a logical condition's two operands. The
 * abstract base gives each computed column metadata built from its own name, display name and
 * table alias. LogicalConditionNode starts out holding its SqlCondition as its value. After
 * base.Resolve it replaces that value with a combined result when both operands have values, or
 * with a single known operand that settles AND or OR. Its join table alias and evaluateLocally
 * flag drive IsDerived and IsCorrelated, and QueryPlanner.GetFirstBatch reads IsCorrelated and
 * IsFlattened when it groups roots.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal abstract class ComputedColumnBase : BinaryExpression, ITreeNode, IValueHolder {
		public ComputedColumnBase(string name, ITreeNode parent) : base(name, parent) {  
		}

		/// <summary>
		/// Column metadata uses empty catalog and schema names and the table alias (an empty string
		/// when there is none) as both table name and table alias; GetName2 gives the column name
		/// and the display name gives the column alias.
		/// </summary>
		protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo2(int ordinal, int size) {
			string alias = this.GetTableAlias();
			if (alias == null) {
				alias = "";
			}

			EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(ordinal, "", "", alias, alias, GetName2(), GetDisplayName(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);

			return info;
		}
	}

	internal class LogicalConditionNode : ComputedColumnBase, ITreeNode, IValueHolder {		
		/// <summary>
		/// The condition itself is the starting value, so a node whose operands never resolve keeps
		/// it; with no join, or a join without a table, tableAlias stays null.
		/// </summary>
		public LogicalConditionNode(EvdeFen.Sql.SqlCondition condition, ITreeNode parent, EvdeFen.Sql.SqlJoin join, bool evaluateLocally) : base("LOGICAL", parent) {
			this.condition = condition;
			
			this.SetValue(condition);
			
			EvdeFen.Sql.SqlTable table = (join == null) ? null : join.GetTable();
      this.tableAlias = (table == null) ? null : table.GetAlias();

      this.evaluateLocally = evaluateLocally;
		}

		public EvdeFen.Sql.SqlLogicalOperator GetLogicOperator() {
			return condition.GetLogicOp();
		}

		public override void Resolve(IQueryExecutor executor) {
			base.Resolve(executor);

			IComparableItem left = this.GetLeft().GetBaseValue();
			IComparableItem right = GetRight().GetBaseValue();

			// Neither operand has a value, so the value set earlier (the condition, or whatever
			// base.Resolve stored) stays as it is.
			if (left == null && right == null) {
				return;
			}

			if (left != null && right != null) {
				this.SetValue(CombineOperands(left, right));
				return;
			}

			//A single known operand decides the result when it dominates the operator
			IComparableItem known = left != null ? left : right;
			// Example: AND with a False left operand and a right operand still unknown yields
			// False; AND with True, or OR with False, leaves the value unchanged because the
			// missing side still decides.
			if ((GetLogicOperator() == EvdeFen.Sql.SqlLogicalOperator.And && known.Equals(TriState.False)) || (GetLogicOperator() == EvdeFen.Sql.SqlLogicalOperator.Or && known.Equals(TriState.True))) {
				this.SetValue(known);
			}
		}
	  
		protected override IComparableItem CombineOperands(IComparableItem left, IComparableItem right) {
			IComparableItem result;
			if (GetLogicOperator() == EvdeFen.Sql.SqlLogicalOperator.And) {
				result = TriState.CombineOr(left, right);
			} else if (GetLogicOperator() == EvdeFen.Sql.SqlLogicalOperator.Or) {
				result = TriState.CombineAnd(left, right);
			} else {
				// Only And and Or are handled; any other operator fails the assertion and yields
				// TriState.Unknown if execution continues.
				Assertions.Check(false, "Not expected logical operator " + condition.GetLogicOp());
				result = TriState.Unknown;
			}
	
			return result;
		}

		protected override IComparableItem CombineAggregates(IComparableItem left, IComparableItem right) {
			// Aggregate values are combined exactly like plain operands.
			IComparableItem result = CombineOperands(left, right);
			return result;
		}

		public override bool IsCorrelated() {
			// Being forced to evaluate locally counts as correlated, so QueryPlanner.GetFirstBatch
			// sets such a root aside as its correlated root.
			bool result = base.IsCorrelated() || evaluateLocally;
			return result;
		}

		/// <summary>
		/// Always flattened, so GetFirstBatch leaves roots of this type out of localTreeCount.
		/// </summary>
		public override bool IsFlattened() {
			return true;
		}
		
		public override Boolean IsDerived() {
			// A node tied to a joined table with a non-empty alias is derived whatever the base
			// result is.
			bool result = !StringHelper.IsNullOrEmpty(this.tableAlias) || base.IsDerived();
			return result;
		}

		public override String GetTableAlias() {
			return this.tableAlias;
		}

		
		private EvdeFen.Sql.SqlCondition condition;
		private string tableAlias;

		//Are we required to evaluate locally (outer join remote boundary)?
		private bool evaluateLocally;
	}
}
