/*
 * Returns the current time of day as a FlexibleDateTime whose ticks are the time since midnight
 * plus SqlSchemaHelper.UnixEpochTicks.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CurrentTimeFunction : ScalarFunctionBase {
		public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			FlexibleDateTime date = FlexibleDateTime.Now();
			int hour = date.GetHour() % 24;
			// At 10,000,000 ticks per second, 13:05:30.250 gives 471,302,500,000 before the epoch
			// is added; the long literals keep every product 64-bit.
			long milli = hour * 10000000L * 3600 + date.GetMinute() * 10000000L * 60 + date.GetSecond() * 10000000L + date.GetMillisecond()*10000L + SqlSchemaHelper.UnixEpochTicks;
			FlexibleDateTime result = new FlexibleDateTime(milli, false);
			result.SetTag(2);
			return result;
		}
	}
}
