/*
 * Filters one operand's values so each distinct non-null value passes once per aggregation group,
 * and repeats and nulls become the NULL literal. Seen values are kept per group instance id and
 * are emptied whenever the SQL is written.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	class DistinctExpression : NamedExpression {

		private TypedHashtable<int, TypedHashtable<object, object>> seenValuesByGroup = new TypedHashtable<int, TypedHashtable<object, object>>();

		private static ColumnDescriptor NullResult = LiteralValue.NullValue;

		private static IMapper DefaultGroup = new ExpressionList(0);
  
		public DistinctExpression(SqlFormulaColumn column, INode inner) : base("DISTINCT", inner) {
			AddDependent(column);
		}

		/// <summary>
		/// A star operand, as in DISTINCT *, is rejected by comparing the node's second name
		/// case-insensitively before the operand is stored.
		/// </summary>
		public override void ReplaceOperand(IChildNode first, IChildNode second) {
			ISqlQueryNode queryNode = second as ISqlQueryNode;
			if (queryNode != null && TextUtil.EqualsIgnoreCase(queryNode.GetName2(), "*")) {
				throw new Exception("Incorrect syntax near '*': " + this.GetName());
			}
			base.ReplaceOperand(first, second);
		}

		public override void WriteSql(IJoinPlan plan) {
			base.WriteSql(plan);
			foreach (TypedHashtable<object, object> seenValues in seenValuesByGroup.Values) {
				seenValues.Clear();
			}
		}

		/// <summary>
		/// The length is forwarded to the parent; with no parent nothing happens.
		/// </summary>
		public override void SetLength(int length) {
			if (this.GetParent() != null) {
				this.GetParent().SetLength(length);
			}
		}
		
		/// <summary>
		/// The group comes from the parent's mapper when the parent is an aggregate, otherwise from
		/// one shared default group. Example: values 5, 5, 7 in one group return 5, NULL, 7.
		/// </summary>
		protected override ColumnDescriptor TransformResult(ColumnDescriptor inputValue) {
			if (inputValue == null || inputValue.IsNull()) {
				return NullResult;
			}
			IMapper group = this.GetParent() != null && this.GetParent().IsAggregate() ? ((KeyedJoinNode)this.GetParent()).kD() : DefaultGroup;
			if (!seenValuesByGroup.ContainsKey(group.GetInstanceId())) {
				seenValuesByGroup.Put(group.GetInstanceId(), new TypedHashtable<object, object>());
			}
			TypedHashtable<object, object> seenValues = seenValuesByGroup.GetItem(group.GetInstanceId());
			if (seenValues.ContainsKey(inputValue.GetValue())) {
				return NullResult;
			}
			seenValues.Put(inputValue.GetValue(), NullResult);
			return inputValue;
		}

		protected override ColumnDescriptor TransformOutput(ColumnDescriptor inputValue) {
			return inputValue;
		}		
	}
}
