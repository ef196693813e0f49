/*
 * Returns the first day of the quarter that contains the date, after shifting the date by a whole
 * number of quarters.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FirstDayOfQuarterFunction : ArgumentCheckedFunctionBase
	{
		public FirstDayOfQuarterFunction() : base("FDQUARTER", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			var date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
			if (args.Length >= 2)
			{
				var offset = ValueConverter.ToInt(args[1], 0);
				date.AddMonths(offset * 3);
			}
			// In C#, -1 * (m - 1) % 3 is negative or 0: month 5 gives -4 % 3 = -1, which moves
			// back to April.
			date.AddMonths(-1 * (date.Month() - 1) % 3);
			return new FlexibleDateTime(date.Year(), date.Month(), 1);
		}
	}
}
