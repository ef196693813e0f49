/*
 * Implements SQL NOT as an expression node over an inner expression, mapping its value to
 * three-valued logic: null gives Unknown, a value equal to True gives False and any other value
 * gives True. The node registers the originating SqlConditionNot as a dependent and may carry a
 * join. When a join is present the node reports itself numeric and uses the join table's alias as
 * its text.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The logical negation of a condition.
	/// </summary>
	internal class NotCondition : NamedExpression, IConditionNode
	{
		private bool forceBoolean;
		private SqlConditionNot condition;
		private SqlJoin join;

		public NotCondition(SqlConditionNot notCondition, INode inner, SqlJoin sqlJoin, bool isBoolean)  : base("NOT", inner)
		{
			forceBoolean = isBoolean;
			AddDependent(notCondition);
			condition = notCondition;

			join = sqlJoin;
		}

		public SqlJoin GetJoin()
		{
			SqlJoin su = join;

			return su;
		}

		public SqlConditionNode GetCondition()
		{
			SqlConditionNode c = condition;

			return c;
		}

		public override void WriteSql(IJoinPlan plan)
		{
			base.WriteSql(plan);

			INode attr = GetInnerExpression();

			if (attr != null) {
				// Copies the inner expression's override after the base has written the SQL.
				this.SetOverride(attr.GetOverride());
			}
		}

		protected override ColumnDescriptor TransformResult(ColumnDescriptor value)
		{
			ColumnDescriptor r;

			if (value.IsNull()) {
				r = BooleanValue.Unknown;
			} else {
				r = ((value.Compare(BooleanValue.True) == 0) ? BooleanValue.False : BooleanValue.True);
			}

			return r;
		}

		public override bool IsDeterministic()
		{
			bool result = true;

			return result;
		}

		public override bool IsBoolean()
		{
			bool result = base.IsBoolean() || forceBoolean;

			return result;
		}

		public override bool IsNumeric()
		{
			bool result = (join != null) || base.IsNumeric();			

			return result;
		}

		public override string GetExpressionText()
		{
			// Null when there is no join or the join has no table.
			string alias = join == null ? null : (join.GetTable() == null ? null : join.GetTable().GetAlias());

			return alias;
		}

		protected override ColumnDescriptor TransformOutput(ColumnDescriptor value)
		{
			ColumnDescriptor result = TransformResult(value);

			return result;
		}
	}
}
