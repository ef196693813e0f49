/*
 * Returns the first day of the date's month, built from year and month only, after applying an
 * optional month offset.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    class FirstDayOfMonthFunction : ArgumentCheckedFunctionBase
	{
		public FirstDayOfMonthFunction() : base("FDMONTH", 6, 1, 2)
        {
        }
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			var date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
			if (args.Length >= 2)
            {
				var offset = ValueConverter.ToInt(args[1], 0);
				// For example, 2024-03-17 with an offset of -1 becomes 2024-02-17, then
				// 2024-02-01.
				date.AddMonths(offset);
			}
			return new FlexibleDateTime(date.Year(), date.Month(), 1);
		}
	}
}
