/*
 * Returns the named part of a date as a string. The part name is checked first, then the date is
 * turned into text and parsed back into a FlexibleDateTime, and the lowercased name is looked up
 * in a static alias table whose code selects a number or a formatted name. Null dates give null;
 * tzoffset and unknown names throw.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal class DateNameFunction : ScalarFunctionBase {
		/// <summary>
		/// The DATEADD names and codes plus tzoffset and tz as 13.
		/// </summary>
		private static ColumnCollection dateParts;
		public DateNameFunction() : base("DATENAME", 16, 2, 2) {
		}

		static DateNameFunction() {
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
			dateParts.Put("tzoffset", 13);
			dateParts.Put("tz", 13);
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			// A null or empty part name throws before the date is checked, so a null part with a
			// null date throws rather than returning null.
			if (IsNullValue(args[0]) || (Converter.GetValueAsString(args[0], null).Length <= 0)) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
			}
			if (IsNullValue(args[1])) {
				return null;
			}
			// Every date, even one already a FlexibleDateTime, is round-tripped through its string
			// form here.
			String strDate = Converter.GetValueAsString(args[1], null);
			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(strDate, new FlexibleDateTime());

			int datepartMethod = -1;
			if (dateParts.ContainsKey(Converter.GetValueAsString(args[0], null).ToLower())) {
				datepartMethod = (int)dateParts.Get(Converter.GetValueAsString(args[0], null).ToLower());
			}

			switch (datepartMethod) {
				case 0:
					return "" + date.GetYear();
				case 1:
					// Quarter from month: months 1 to 3 give 1, and May gives (5 - 1) / 3 + 1 = 2.
					return "" + ((date.GetMonth() - 1) / 3 + 1);
				case 2:
					return date.Format("MMMM");
				case 3:
					return "" + date.GetDayOfYear();
				case 4:
					return "" + date.GetDay();
				case 5:
					// With the FirstDay rule and Sunday as first day, week 1 is the week holding
					// January 1, and each Sunday starts a new week.
					return "" + (new System.Globalization.GregorianCalendar()).GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
				case 6:
					return date.Format("dddd");
				case 7:
					return "" + date.GetHour();
				case 8:
					return "" + date.GetMinute();
				case 9:
					return "" + date.GetSecond();
				case 10:
					return "" + date.GetMillisecond();
				case 11:
					return date.Format("");
				case 12:
					return date.Format("");
				case 13:
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported."));
				default:
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
			}
		}
	}
}
