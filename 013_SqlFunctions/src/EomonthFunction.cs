/*
 * Returns the last day of the month that lies a given number of months after a start date. Empty
 * or unparseable input is rejected with localized errors.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class EomonthFunction : ArgumentCheckedFunctionBase
	{
		public EomonthFunction() : base("EOMONTH", 5, 1, 2)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			var startDate = ValueConverter.AsString(args[0], null);
			var monthsText = "";
			if (args.Length > 1)
			{
				monthsText = ValueConverter.AsString(args[1], null);
			}
			int months = 0;
			if (startDate == null || startDate.Length <= 0)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for start_date is not a valid date."));
			}
			FlexibleDateTime date;
			try
			{
				date = ValueConverter.ToDateTime(startDate, new FlexibleDateTime(0L));
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for start_date is not a valid date."));
			}
			// A missing or empty second argument leaves the offset at 0.
			if (monthsText != null && monthsText.Length > 0)
			{
				try
				{
					months = ValueConverter.ToInt(monthsText, 0);
				}
				catch (Exception)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for month_to_add must be an integer."));
				}
			}
			// Moving one month past the target, taking its first day and stepping back one day
			// avoids month-length rules: 2024-01-15 with 0 months goes to 2024-02-15, then
			// 2024-02-01, then 2024-01-31.
			date.AddMonths(months + 1);
			var lastDayOfMonth = new FlexibleDateTime(date.Year(), date.Month(), 1);
			lastDayOfMonth.AddDays(-1);
			return lastDayOfMonth;
		}
	}
}
