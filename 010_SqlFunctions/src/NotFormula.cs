using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class NotFormula : FormulaBase
	{
		private readonly IFormula operand;

		public NotFormula(IFormula operand)
		{
			this.operand = operand;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			object obj = this.operand.Evaluate(context, resultSet);
			// NOT of null gives null, so a null operand never makes a row pass.
			if (obj == null)
			{
				return null;
			}
			return !context.GetConverter().GetValueAsBoolean(obj, false);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return ResultDataType.BOOLEAN;
		}
	}
}
