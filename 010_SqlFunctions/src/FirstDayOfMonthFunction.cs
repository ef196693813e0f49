/*
 * Implements FDMONTH: it returns the first day of the month of the given date, optionally shifted
 * by a number of months, with the time part dropped.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FirstDayOfMonthFunction : ScalarFunctionBase
	{
		public FirstDayOfMonthFunction() : base("FDMONTH", 6, 1, 2)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			// A value that cannot be read as a date falls back to the current time.
			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0],FlexibleDateTime.Now());
			if (args.Length >= 2)
			{
				int offset = Converter.GetValueAsInt(args[1],0);
				// The offset is applied before the year and month are read, e.g. 2023-05-17 with
				// offset 2 gives 2023-07-01.
				date.AddMonths(offset);
			}
			return new FlexibleDateTime(date.GetYear(), date.GetMonth(), 1);
		}
	}
}
