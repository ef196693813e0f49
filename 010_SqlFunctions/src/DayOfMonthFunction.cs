/*
 * DAYOFMONTH passes every call, with arguments unchanged, to its own DayFunction instance, so it
 * behaves exactly as DAY.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DayOfMonthFunction : ScalarFunctionBase {
		private DayFunction dayImpl;

		public DayOfMonthFunction() : base("DAYOFMONTH", 11, 1, 1) {
			this.dayImpl = new DayFunction();
		}

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			return dayImpl.Evaluate(ctxt, args);
		}
	}
}
