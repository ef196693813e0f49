/*
 * Returns the current date and time from FlexibleDateTime.Now() unchanged, without truncating the
 * time of day.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CurrentTimestampFunction : ScalarFunctionBase {
		public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			return FlexibleDateTime.Now();
		}
	}
}
