/*
 * Returns the date of the week's first day, optionally moved by whole weeks, with the time
 * dropped.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    class FirstDayOfWeekFunction : ArgumentCheckedFunctionBase
	{
		public FirstDayOfWeekFunction() : base("FDWEEK", 6, 1, 2)
        {
        }
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			var date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
			// Steps back DayOfWeekNumber() days, so the week starts on whichever day that method
			// numbers 0.
			date.AddDays(-date.DayOfWeekNumber());
			if (args.Length >= 2)
			{
				var offset = ValueConverter.ToInt(args[1], 0);
				date.AddDays(7 * offset);
			}
			return new FlexibleDateTime(date.Year(), date.Month(), date.Day());
		}
	}
}
