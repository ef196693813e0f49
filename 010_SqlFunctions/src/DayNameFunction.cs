/*
 * DAYNAME turns a date's day-of-week number, where 0 is Sunday, into a name from a table that
 * starts with Monday; null or empty-string input gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DayNameFunction : ScalarFunctionBase {
		private static string[] DayNames = new string[] {"Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"};

		public DayNameFunction() : base("DAYNAME", 16, 1, 1) { }

		public override object Evaluate(FunctionEvaluationContext ctx, object[] args) {
			if(IsNullValue(args[0]) || Converter.GetValueAsString(args[0], null).Length == 0)
				return null;

			FlexibleDateTime date;
			if(args[0] is FlexibleDateTime) {
				date = (FlexibleDateTime)args[0];
			} else {
				date = Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
			}

			int DAYNAME_OFFSET = 1;
			int dayOfWeek = date.GetDayOfWeek();

			// Numbers 1 to 6 index at number minus one, and 0 (Sunday) lands on index 6, the last
			// entry.
			if(dayOfWeek >= DAYNAME_OFFSET)
				return DayNames[dayOfWeek - DAYNAME_OFFSET];
			else
				return DayNames[6 - dayOfWeek];
		}
	}
}
