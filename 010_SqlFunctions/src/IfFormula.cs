/*
 * Represents a single WHEN branch. The result formula is evaluated only when the condition holds,
 * and otherwise the shared NoMatch sentinel is returned, so callers can tell no match apart from a
 * null result.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class IfFormula : FormulaBase
	{
		public IfFormula(IFormula condition, IFormula result)
		{
			this.condition = condition;
			this.result = result;
		}

		public IFormula GetCondition()
		{
			return this.condition;
		}

		public IFormula GetResultFormula()
		{
			return this.result;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			object obj = this.condition.Evaluate(context, resultSet);
			// A boxed true takes the fast path. Any other value goes through the converter with
			// false as the default.
			if (obj is bool && (bool)obj)
			{
				return this.result.Evaluate(context, resultSet);
			}
			if (context.GetConverter().GetValueAsBoolean(obj, false))
			{
				return this.result.Evaluate(context, resultSet);
			}
			return IfFormula.NoMatch;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return this.result.GetResultDataType(context);
		}

		/// <summary>
		/// Callers detect no match by comparing with this one instance, so it must be the exact
		/// object that Evaluate returns.
		/// </summary>
		public static object NoMatch = new object();

		private readonly IFormula condition;

		private readonly IFormula result;
	}
}
