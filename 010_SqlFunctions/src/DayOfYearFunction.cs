/*
 * DAYOFYEAR converts its argument to a FlexibleDateTime and returns its day within the year, where
 * 1 January is 1; a null argument gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DayOfYearFunction : ScalarFunctionBase {
		public DayOfYearFunction() : base("DAYOFYEAR", 11, 1, 1) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]))
				return null;

			FlexibleDateTime dayDate = Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
			return dayDate.GetDayOfYear();
		}
	}
}
