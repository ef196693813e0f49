/*
 * Implements FROM_DAYS: it turns a day number into a date by counting days forward from
 * 1582-10-15, and rejects numbers that would fall before that date.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FromDaysFunction : ScalarFunctionBase
	{
		public FromDaysFunction() : base("FROM_DAYS", 5, 1, 1)
		{

		}

		/// <summary>
		/// The day number that maps to 1582-10-15 itself.
		/// </summary>
		private static int OFFSET = 578101;

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			if (IsNullValue(args[0]))
			{
				return null;
			}

			int totalMillis = Converter.GetValueAsInt(args[0],0);
			FlexibleDateTime cal = new FlexibleDateTime(1582, 10, 15, 0, 0, 0);

			if (totalMillis >= OFFSET)
			{
				// Adds the days beyond OFFSET, e.g. 578101 gives 1582-10-15 and 578111 gives
				// 1582-10-25.
				cal.AddDays(totalMillis - OFFSET);
				cal.SetTag(1);
				return cal;
			}
			else
			{
				throw ErrorMessages.CreateError("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
			}
		}

	}
}
