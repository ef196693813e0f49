/*
 * Implements EOMONTH, also registered as LAST_DAY, which returns the last day of the start date's
 * month after an optional shift of whole months. It moves forward by the offset plus one month,
 * goes to the first of that month and steps back one day.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class EomonthFunction : ScalarFunctionBase {
		public EomonthFunction() : base("EOMONTH", 5, 1, 2) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]))
				return null;

			string start_date = Converter.GetValueAsString(args[0], null);

			string month_to_add = "";

			// month_to_add is optional
			if(args.Length > 1) {
				month_to_add = Converter.GetValueAsString(args[1], null);
			}

			int toAdd = 0;

			// A null argument has already returned null; an empty start string is an error
			// instead.
			if(start_date == null || !(start_date.Length > 0)) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value for start_date is not a valid date.", new object[0]), new object[0]);
			}

			FlexibleDateTime startDate;
			try {
				startDate = Converter.GetValueAsMIRORELDateTime(start_date, new FlexibleDateTime(0L));
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value for start_date is not a valid date.", new object[0]), new object[0]);
			}

			// An absent or empty offset leaves toAdd at 0.
			if(month_to_add != null && month_to_add.Length > 0) {
				try {
					toAdd = Converter.GetValueAsInt(month_to_add, 0);
				} catch(Exception e) {
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value for month_to_add must be an integer.", new object[0]), new object[0]);
				}
			}

			// For 2024-01-31 with offset 0, this moves into February. Only the year and month are
			// used next, so 2024-02-01 minus one day gives 2024-01-31 whatever day AddMonths lands
			// on.
			startDate.AddMonths(toAdd + 1);

			// Goto beginning of the month and subtract 1 day
			FlexibleDateTime toRet = new FlexibleDateTime(startDate.GetYear(), startDate.GetMonth(), 1);
			toRet.AddDays(-1);

			return toRet;
		}
	}
}
