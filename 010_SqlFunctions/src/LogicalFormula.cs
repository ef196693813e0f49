/*
 * Combines two operands with AND or OR into a bool. Both operands are always evaluated before the
 * operator is applied. Each one is converted with false as the default, so a null operand acts as
 * false and the result is never null.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class LogicalFormula : FormulaBase
	{
		private readonly IFormula left;

		private readonly IFormula right;

		private readonly SqlLogicalOperator logicalOperator;

		public LogicalFormula(IFormula left, SqlLogicalOperator sqlLogicalOperator, IFormula right)
		{
			this.left = left;
			this.logicalOperator = sqlLogicalOperator;
			this.right = right;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			object obj = this.left.Evaluate(context, resultSet);
			object obj2 = this.right.Evaluate(context, resultSet);
			if (this.logicalOperator == SqlLogicalOperator.And)
			{
				return context.GetConverter().GetValueAsBoolean(obj, false) && context.GetConverter().GetValueAsBoolean(obj2, false);
			}
			// Any operator other than And is treated as OR.
			return context.GetConverter().GetValueAsBoolean(obj, false) || context.GetConverter().GetValueAsBoolean(obj2, false);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return ResultDataType.BOOLEAN;
		}
	}
}
