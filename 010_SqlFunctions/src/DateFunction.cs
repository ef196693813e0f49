/*
 * Strips the time of day from a date argument and tags the result with 1; a value that cannot be
 * turned into a date gives null.
 */
using System;

namespace SqlFunctions {
	internal class DateFunction : ScalarFunctionBase {
		public DateFunction() : base("DATE", 5, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			FlexibleDateTime date = null;
			if (args[0] is FlexibleDateTime) {
				date = (FlexibleDateTime)args[0];
			}
			else {
				// Any exception from the conversion is swallowed, leaving date null.
				try {
					date = Converter.GetValueAsMIRORELDateTime(args[0], null);
				}
				catch (Exception) {
				}
			}

			if (date == null) {
				return null;
			}

			// A new instance is built, so SetTag below never changes the caller's value.
			date = new FlexibleDateTime(date.GetYear(), date.GetMonth(), date.GetDay());
			date.SetTag(1);
			return date;
		}
	}
}
