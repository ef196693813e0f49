/*
 * Implements HOUR: it returns the hour of a date or date string, or null for a null argument.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class HourFunction : ScalarFunctionBase
	{
		public HourFunction() : base("HOUR", 11, 1, 1)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			if (IsNullValue(args[0]))
			{
				return null;
			}

			// A value that cannot be read as a date falls back to a new FlexibleDateTime, and
			// GetHour is read from that instead.
			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0],new FlexibleDateTime());
			return date.GetHour();
		}
	}
}
