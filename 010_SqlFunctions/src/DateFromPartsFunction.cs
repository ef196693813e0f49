/*
 * Builds a FlexibleDateTime from year, month and day arguments, each converted to int; if any of
 * the three is null, the result is null instead.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal class DateFromPartsFunction : ScalarFunctionBase {
		public DateFromPartsFunction() : base("DATEFROMPARTS", 5, 3, 3) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0]) || IsNullValue(args[1]) || IsNullValue(args[2])) {
				return null;
			}
			int year = Converter.GetValueAsInt(args[0], 0);
			int month = Converter.GetValueAsInt(args[1], 0);
			int day = Converter.GetValueAsInt(args[2], 0);

			return new FlexibleDateTime(year, month, day);
		}
	}

}
