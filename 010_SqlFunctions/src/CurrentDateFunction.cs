/*
 * Returns today's date: it reads the current FlexibleDateTime and rebuilds it from year, month and
 * day only, dropping the time of day.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CurrentDateFunction : ScalarFunctionBase {
		public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			FlexibleDateTime date = FlexibleDateTime.Now();
			return new FlexibleDateTime(date.GetYear(), date.GetMonth(), date.GetDay());
		}
	}
}
