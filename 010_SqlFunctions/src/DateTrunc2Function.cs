/*
 * Implements DATE_TRUNC2(part, date[, first day of week]), which returns the start of the named
 * unit that contains the date. A static table maps lowercase part names to the switch cases, and
 * dayofyear, weekday and day all share the day case. A null or empty part name or an unknown part
 * raises an error, and a null date gives null. The optional third argument picks the day that
 * weeks start on; a missing or unrecognised name leaves Sunday.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DateTrunc2Function : ScalarFunctionBase {
		/// <summary>
		/// Keys are lowercase and the input is lowercased before lookup, so part names match
		/// case-insensitively.
		/// </summary>
		private static ColumnCollection DateParts;

		static DateTrunc2Function() {
			DateParts = new ColumnCollection();
			DateParts.Add("millennium", 0);
			DateParts.Add("century", 1);
			DateParts.Add("decade", 2);
			DateParts.Add("year", 3);
			DateParts.Add("quarter", 4);
			DateParts.Add("month", 5);
			DateParts.Add("week", 6);
			DateParts.Add("dayofyear", 7);
			DateParts.Add("weekday", 7);
			DateParts.Add("day", 7);
			DateParts.Add("hour", 8);
			DateParts.Add("minute", 9);
			DateParts.Add("second", 10);
		}

		public DateTrunc2Function() : base("DATE_TRUNC2", 6, 2, 3) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			// This check comes before the null-date check, so a missing part is an error even when
			// the date is null.
			if(IsNullValue(args[0]) || Converter.GetValueAsString(args[0], null).Length == 0)
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);

			if(IsNullValue(args[1]))
				return null;

			// what day of the week is first day ?
			int firstDayOfWeek = 0; // sunday
			// Day numbers 0 (Sunday) to 6 (Saturday) use the same numbering as GetDayOfWeek, so
			// the two can be subtracted below.
			if(args.Length > 2 && !IsNullValue(args[2])) {
				string fdParam = Converter.GetValueAsString(args[2], null);
				if(StringUtil.EqualsIgnoreCase(fdParam, "sunday"))
					firstDayOfWeek = 0;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "monday"))
					firstDayOfWeek = 1;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "tuesday"))
					firstDayOfWeek = 2;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "wednesday"))
					firstDayOfWeek = 3;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "thursday"))
					firstDayOfWeek = 4;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "friday"))
					firstDayOfWeek = 5;
				else if(StringUtil.EqualsIgnoreCase(fdParam, "saturday"))
					firstDayOfWeek = 6;
			}

			FlexibleDateTime dateTime = Converter.GetValueAsMIRORELDateTime(args[1], new FlexibleDateTime());

			int id = -1;
			string date_part = Converter.GetValueAsString(args[0], null).ToLower();
			if(DateParts.ContainsKey(date_part)) {
				id = (int)DateParts.Get(date_part.ToLower());
			}

			switch(id) {
			case 0:
				// Integer division drops the lower digits, so 2024 becomes 2000 here, 2000 for
				// century and 2020 for decade.
				int year0 = 1000 * (dateTime.GetYear() / 1000);
				return new FlexibleDateTime(year0, 1, 1);
			case 1:
				int year1 = 100 * (dateTime.GetYear() / 100);
				return new FlexibleDateTime(year1, 1, 1);
			case 2:
				int year2 = 10 * (dateTime.GetYear() / 10);
				return new FlexibleDateTime(year2, 1, 1);
			case 3:
				return new FlexibleDateTime(dateTime.GetYear(), 1, 1);
			case 4:
				// Month 8 gives (8-1)/3 = 2, so the quarter starts at month 2*3+1 = 7.
				int beginMonth = (dateTime.GetMonth() - 1) / 3;
				return new FlexibleDateTime(dateTime.GetYear(), beginMonth * 3 + 1, 1);
			case 5:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), 1);
			case 6:
				/* Go to first day of the week (Sunday or Monday) depending on the
				 * first_day_of_week parameter
				 */
				// What's the current date's day number ?
				int curDateDayNum = dateTime.GetDayOfWeek();
				// Days to go back are (current - first) mod 7. A Wednesday (3) with a Monday start
				// (1) goes back 2 days, and a Sunday (0) with a Monday start goes back 0-1+7 = 6.
				int numDaysToSubstract = 0;
				if(curDateDayNum - firstDayOfWeek < 0) {
					numDaysToSubstract = curDateDayNum - firstDayOfWeek + 7;
				} else if(curDateDayNum - firstDayOfWeek > 0) {
					numDaysToSubstract = curDateDayNum - firstDayOfWeek;
				}
				// Sets the date to the first day of the week and removes all times
				FlexibleDateTime toRet = new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
				toRet.AddDays(-numDaysToSubstract);
				return toRet;

			case 7:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
			case 8:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), 0, 0);
			case 9:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), dateTime.GetMinute(), 0);
			case 10:
				// Only the part below one second is dropped.
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), dateTime.GetMinute(), dateTime.GetSecond());
			}

			// Reached when the part name was not in the table and id stayed -1.
			throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
		}
	}
}
