/*
 * Converts a day number to a date counted from 1582-10-15, which is day 578101 (DaysOffset);
 * smaller numbers and NULL raise errors.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FromDaysFunction : ArgumentCheckedFunctionBase
	{
		public FromDaysFunction() : base("FROM_DAYS", 5, 1, 1)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				throw ErrorMessages.CreateException("Function", "The parameters can't be null.");
			}
			int i = ValueConverter.ToInt(args[0], 0);
			FlexibleDateTime dt = new FlexibleDateTime(1582, 10, 15, 0, 0, 0);
			if (i >= FromDaysFunction.DaysOffset)
			{
				// For example, 578111 gives 1582-10-25; SetTag(1) marks the returned value.
				dt.AddDays(i - FromDaysFunction.DaysOffset);
				dt.SetTag(1);
				return dt;
			}
			throw ErrorMessages.CreateException("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
		}
		private static int DaysOffset = 578101;
	}
}
