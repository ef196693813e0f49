/*
 * Adds a signed count of a named date unit to a date and returns the shifted value. A static table
 * maps each unit name and its abbreviations to a code; Evaluate lowercases the first argument,
 * looks it up and switches on the code. A null count or date gives null, while a null unit,
 * microsecond, nanosecond or an unknown name throws.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal class DateAddFunction : ScalarFunctionBase {
		public DateAddFunction()
			: base("DATEADD", 6, 3, 3) {
		}

		/// <summary>
		/// Returned by GetParameterTypes; one array is shared by all instances.
		/// </summary>
		private static int[] parameterTypes;
		/// <summary>
		/// Shared lookup from lowercase unit names to switch codes; a name that is absent leaves
		/// the code at -1.
		/// </summary>
		private static ColumnCollection  dateParts;
		
		static DateAddFunction() {
			parameterTypes = new int[] {-99, -99, 6};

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

		public override int[] GetParameterTypes() {
			return parameterTypes;
		}
		
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			// These checks come before the unit check, so a null count or date gives null even
			// when the unit is null.
			if (IsNullValue(args[1]) || IsNullValue(args[2])) {
				return null;
			}

			long value1 = Converter.GetValueAsLong(args[1], 0);

			FlexibleDateTime date;
			if (args[2] is FlexibleDateTime) {
				// A new instance is built from the argument's ticks; the Add calls below discard
				// their return values, so they change this copy rather than args[2].
				date = new FlexibleDateTime(((FlexibleDateTime)args[2]).GetTicks());
			}
			else {
				date = Converter.GetValueAsMIRORELDateTime(args[2], new FlexibleDateTime());
			}

			if (IsNullValue(args[0])) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), GetName());
			}
			// Lowercasing lets "YYYY" and "yyyy" both reach code 0.
			String datePart = Converter.GetValueAsString(args[0],"").ToLower();

			int partMethod = -1;
			if (dateParts.ContainsKey(datePart)) {
				partMethod = (int)dateParts.Get(datePart);
			}
			switch (partMethod) {
				case 0 :
					date.AddYears((int)value1);
					break;
				case 1 :
					// One quarter is three months, so a count of 2 adds 6 months.
					date.AddMonths(((int)value1)*3);
					break;
				case 2 :
					date.AddMonths((int)value1);
					break;
				case 3 :
					// Day of year, day and weekday all add plain days.
					date.AddDays((int)value1);
					break;
				case 4 :
					date.AddDays((int)value1);
					break;
				case 5 :
					date.AddDays(7*(int)value1);
					break;
				case 6 :
					date.AddDays((int)value1);
					break;
				case 7 :
					date.AddHours((int)value1);
					break;
				case 8 :
					date.AddMinutes((int)value1);
					break;
				case 9 :
					// Seconds and milliseconds take the full long count, while the other cases
					// cast it to int.
					date.AddSecondsLong(value1);
					break;
				case 10 :
					date.AddMillisecondsLong(value1);
					break;
				case 11 :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported."));
				case 12 :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported."));
				default :
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", datePart));
			}
			return date;
		}
	}
}
