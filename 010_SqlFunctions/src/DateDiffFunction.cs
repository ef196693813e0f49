/*
 * Counts the units of a named date part between two dates. The unit name is lowercased and looked
 * up in a static alias table, and each code selects a DifferenceIn code, called on the third
 * argument's date with the second's as its argument. Null dates give null; a null unit,
 * microsecond, nanosecond or an unknown name throws.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal class DateDiffFunction : ScalarFunctionBase {
		/// <summary>
		/// Lowercase unit names and abbreviations mapped to switch codes, with the same names and
		/// codes as the DATEADD table.
		/// </summary>
		private static ColumnCollection dateParts;
		public DateDiffFunction()
			: base("DATEDIFF", 12, 3, 3) {
		}

		static DateDiffFunction() {
			dateParts = new ColumnCollection();
			dateParts.Put("year", 0);
			dateParts.Put("yy", 0);
			dateParts.Put("yyyy", 0);
			dateParts.Put("quarter", 1);
			dateParts.Put("qq", 1);
			dateParts.Put("q", 1);
			dateParts.Put("month", 2);
			dateParts.Put("mm", 2);
			dateParts.Put("m", 2);
			dateParts.Put("dayofyear", 3);
			dateParts.Put("dy", 3);
			dateParts.Put("y", 3);
			dateParts.Put("day", 4);
			dateParts.Put("dd", 4);
			dateParts.Put("d", 4);
			dateParts.Put("week", 5);
			dateParts.Put("wk", 5);
			dateParts.Put("ww", 5);
			dateParts.Put("weekday", 6);
			dateParts.Put("dw", 6);
			dateParts.Put("hour", 7);
			dateParts.Put("hh", 7);
			dateParts.Put("minute", 8);
			dateParts.Put("mi", 8);
			dateParts.Put("n", 8);
			dateParts.Put("second", 9);
			dateParts.Put("ss", 9);
			dateParts.Put("s", 9);
			dateParts.Put("millisecond", 10);
			dateParts.Put("ms", 10);
			dateParts.Put("microsecond", 11);
			dateParts.Put("mcs", 11);
			dateParts.Put("nanosecond", 12);
			dateParts.Put("ns", 12);
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[1]) || IsNullValue(args[2])) {
				return null;
			}

			// Both dates are converted the same way, each with a FlexibleDateTime of 0 ticks as
			// the conversion's second argument.
			FlexibleDateTime date1 = Converter.GetValueAsMIRORELDateTime(args[1], new FlexibleDateTime(0L));
			FlexibleDateTime date2 = Converter.GetValueAsMIRORELDateTime(args[2], new FlexibleDateTime(0L));

			// Checked only after the dates, so a null date gives null even when the unit is null.
			if (IsNullValue(args[0])) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), GetName());
			}
			String datePart = Converter.GetValueAsString(args[0],"").ToLower();

			int intervalMethod = -1;
			if (dateParts.ContainsKey(datePart)) {
				intervalMethod = (int)dateParts.Get(datePart);
			}
			switch (intervalMethod) {
				case 0 :
					// In every case the third argument's date is the receiver and the second's the
					// argument.
					return date2.DifferenceIn(date1, 8);
				case 1 :
					return date2.DifferenceIn(date1, 7);
				case 2 :
					return date2.DifferenceIn(date1, 6);
				case 3 :
					// Day of year, day and weekday all pass code 0, so the three give the same
					// result.
					return date2.DifferenceIn(date1, 0);
				case 4 :
					return date2.DifferenceIn(date1, 0);
				case 5 :
					return date2.DifferenceIn(date1, 5);
				case 6 :
					return date2.DifferenceIn(date1, 0);
				case 7 :
					return date2.DifferenceIn(date1, 1);
				case 8 :
					return date2.DifferenceIn(date1, 2);
				case 9 :
					return date2.DifferenceIn(date1, 3);
				case 10 :
					return date2.DifferenceIn(date1, 4);
				case 11 :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported."));
				case 12 :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported."));
				default :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", datePart));
			}
		}
	}
}
