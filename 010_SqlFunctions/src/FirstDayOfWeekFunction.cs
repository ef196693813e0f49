/*
 * Implements FDWEEK: it moves the given date back to the start of its week, optionally shifts it
 * by whole weeks, and returns that day with the time part dropped.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FirstDayOfWeekFunction : ScalarFunctionBase
	{
		public FirstDayOfWeekFunction() : base("FDWEEK", 6, 1, 2)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0],FlexibleDateTime.Now());
			// Steps back by the number that GetDayOfWeek returns, so the week start is the day for
			// which that number is 0.
			date.AddDays(-date.GetDayOfWeek());
			if (args.Length >= 2)
			{
				int offset = Converter.GetValueAsInt(args[1],0);
				// Each unit of offset is 7 days, so an offset of -1 gives the start of the
				// previous week.
				date.AddDays(7 * offset);
			}
			return new FlexibleDateTime(date.GetYear(), date.GetMonth(), date.GetDay());
		}
	}
}
