/*
 * Returns the named part of a date as a number, with an optional third argument giving the first
 * day of the week from 1 to 7. After checking the part name and the date, it validates that
 * argument, maps it onto a 1-based day number, looks up the lowercased part name in a static alias
 * table and switches on the code. Null or empty dates give null; bad part names, bad week-start
 * values and tzoffset throw.
 */
using EvdeFen.Sql;
using System;
using System.Linq;

namespace SqlFunctions {
	internal class DatePartFunction : ScalarFunctionBase {
		/// <summary>
		/// The DATENAME names and codes plus ISO week, ISO weekday and ISO year as codes 14 to 16.
		/// </summary>
		private static ColumnCollection dateParts;
		public DatePartFunction() : base("DATEPART", 11, 2, 3) {
		}

		static DatePartFunction() {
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
			dateParts.Put("iso_week", 14);
			dateParts.Put("isowk", 14);
			dateParts.Put("isoww", 14);
			dateParts.Put("isoweek", 14);
			dateParts.Put("isodow", 15);
			dateParts.Put("isoyear", 16);
		}
		
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0]) || (Converter.GetValueAsString(args[0],null).Length <= 0)) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
			}

			string datePart = Converter.GetValueAsString(args[0],null).ToLower();
			if (IsNullValue(args[1])) {
				return null;
			}
			FlexibleDateTime date;
			// A FlexibleDateTime is used as is; anything else goes through its string form, and an
			// empty string gives null.
			if (args[1] is FlexibleDateTime) {
				date = (FlexibleDateTime)args[1];
			}
			else {
				string strDate = Converter.GetValueAsString(args[1],null);
				if (StringUtil.IsNullOrEmpty(strDate)) {
					return null;
				}
				date = Converter.GetValueAsMIRORELDateTime(strDate, new FlexibleDateTime());
			}

			string strfirst = "";
			if (args.Length > 2) {
				strfirst = Converter.GetValueAsString(args[2],null);
			}
			// Without a third argument, or with a null or empty one, first stays 7.
			int first = 7;
			bool isfirst = false;
			// A non-numeric value makes Int32.Parse throw, and the catch turns that into the same
			// error as a value outside 1 to 7.
			try {
				if (strfirst != null && strfirst.Length > 0) {
					first = Int32.Parse(strfirst);
				}
				if (first >= 1 && first <= 7) {
					isfirst = true;
				}
			}
			catch (Exception) {
				isfirst = false;
			}
			if (!isfirst) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The datefirst parameter must be an integer from 1 to 7."));
			}
			// Worked: 7 becomes 1 and 1 becomes 2, so first - 1 cast to DayOfWeek gives Sunday for
			// 7 and Monday for 1.
			first = (first % 7) + 1;  //Get the DayOfWeek corresponding to first

			int datepartMethod = -1;
			if (dateParts.ContainsKey(datePart)) {
				datepartMethod = (int)dateParts.Get(datePart);
			}
			switch (datepartMethod) {
				case 0:
					return date.GetYear();
				case 1:
					return (date.GetMonth() - 1) / 3 + 1;
				case 2:
					return date.GetMonth();
				case 3:
					return date.GetDayOfYear();
				case 4:
					return date.GetDay();
				case 5:
					// This case returns the week number as a string, counted from the week holding
					// January 1, with first - 1 as the week's starting day.
					return "" + (System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, (DayOfWeek)(first - 1)));
				case 6:
					int week = date.GetDayOfWeek() + 1;  //Get the DayOfWeek corresponding to week
					// For week and first both in 1 to 7 the result stays in 1 to 7: with first 2,
					// a week of 2 gives 1 and a week of 1 gives 1 - 2 + 8 = 7.
					if(week >= first) {
						return week - first + 1;
					}
					else {
						return week - first + 8;
					}
				case 7:
					return date.GetHour();
				case 8:
					return date.GetMinute();
				case 9:
					return date.GetSecond();
				case 10:
					return date.GetMillisecond();
				case 11:
					return StringUtil.ToInt(date.Format(""), 0);
				case 12:
					return StringUtil.ToInt(date.Format(""), 0);
				case 13:
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported."));
				case 14:
					return date.GetIsoWeek();
				case 15:
					return date.GetIsoDayOfWeek();
				case 16:
					return date.GetIsoYear();
				default:
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
			}
		}
	}
}
