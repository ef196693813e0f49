/*
 * Implements FDQUARTER: it returns the first day of the quarter of the given date, optionally
 * shifted by a number of whole quarters.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FirstDayOfQuarterFunction : ScalarFunctionBase
	{
		public FirstDayOfQuarterFunction() : base("FDQUARTER", 6, 1, 2)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0],FlexibleDateTime.Now());
			if (args.Length >= 2)
			{
				int offset = Converter.GetValueAsInt(args[1],0);
				// One quarter of offset equals three months.
				date.AddMonths(offset * 3);
			}
			// Steps back (month - 1) % 3 months to reach the first month of the quarter, e.g. May
			// gives (5 - 1) % 3 = 1, so one step back to April.
			date.AddMonths((-1) * ((date.GetMonth() - 1) % 3));
			return new FlexibleDateTime(date.GetYear(), date.GetMonth(), 1);
		}
	}
}
