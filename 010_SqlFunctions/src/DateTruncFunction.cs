using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DateTruncFunction : ScalarFunctionBase {
		private static ColumnCollection DateParts;

		static DateTruncFunction() {
			DateParts = new ColumnCollection();
			DateParts.Add("CC", 0);
			DateParts.Add("SCC", 0);

			DateParts.Add("SYYYY", 1);
			DateParts.Add("YYYY", 1);
			DateParts.Add("YEAR", 1);
			DateParts.Add("SYEAR", 1);
			DateParts.Add("YYY", 1);
			DateParts.Add("YY", 1);
			DateParts.Add("Y", 1);

			DateParts.Add("Q", 2);

			DateParts.Add("MONTH", 3);
			DateParts.Add("MON", 3);
			DateParts.Add("MM", 3);
			DateParts.Add("RM", 3);

			DateParts.Add("WW", 6);
			DateParts.Add("W", 7);
			DateParts.Add("DDD", 4);
			DateParts.Add("DD", 4);
			DateParts.Add("J", 4);
			DateParts.Add("DAY", 5);
			DateParts.Add("DY", 5);
			DateParts.Add("D", 5);

			DateParts.Add("HH", 8);
			DateParts.Add("HH12", 8);
			DateParts.Add("HH24", 8);
			DateParts.Add("MI", 9);
		}

		public DateTruncFunction() : base("DATE_TRUNC", 6, 1, 2) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);
			if(IsNullValue(args[0]))
				return null;

			FlexibleDateTime dateTime = Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
			String units = null;

			if(args.Length > 1) {
				units = Converter.GetValueAsString(args[1], null);
			} else {
				units = "DD";
			}

			int id = -1;
			if(DateParts.ContainsKey(units)) {
				id = (int)DateParts.Get(units);
			}

			switch(id) {
			case 0:
				// Go to the first year of the century
				int year = dateTime.GetYear();
				if(year > 99) {
					int lastTwoDigits = year / 100;
					year = lastTwoDigits * 100 + 1;
				}
				return new FlexibleDateTime(year, 1, 1, 0, 0, 0);
			case 1:
				// Go to the start of the year
				return new FlexibleDateTime(dateTime.GetYear(), 1, 1, 0, 0, 0);
			case 2:
				// Go to the nearest quarter (Jan, Apr, July, Oct)
				int month = dateTime.GetMonth();
				return new FlexibleDateTime(dateTime.GetYear(), month - ((month - 1) % 3), 1, 0, 0, 0);
			case 3:
				// Go to the nearest month
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), 1, 0, 0, 0);
			case 6:
				// Move back to the day of the week that Jan 1 of the year falls on and remove all times
				FlexibleDateTime tmpDay3 = new FlexibleDateTime(dateTime.GetYear(), 1, 1, 0, 0, 0);
				int daysBetween3 = -((dateTime.GetDayOfWeek() - tmpDay3.GetDayOfWeek() + 7) % 7);
				dateTime.AddDays(daysBetween3);
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
			case 7:
				// Move back to the day of the week that the 1st of the month falls on and remove all times
				FlexibleDateTime tmpDay = new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), 1, 0, 0, 0);
				int daysBetween = -((dateTime.GetDayOfWeek() - tmpDay.GetDayOfWeek() + 7) % 7);
				dateTime.AddDays(daysBetween);
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
			case 4:
				// Start at the beginning of the day
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
			case 5:
				// Sets the date to the first day of the week (Sunday) and removes all times
				dateTime.AddDays(-dateTime.GetDayOfWeek());
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
			case 8:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), 0, 0);
			case 9:
				return new FlexibleDateTime(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), dateTime.GetMinute(), 0);
			}

			throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
		}
	}
}
