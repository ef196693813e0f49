/*
 * Implements FLOOR: a non-null argument is read as a double, rounded down and returned as an int,
 * so -2.5 gives -3 and 2.9 gives 2.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FloorFunction : ScalarFunctionBase
	{
		public FloorFunction() : base("FLOOR", 11, 1, 1)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			double number;
			if (IsNullValue(args[0]))
			{
				return null;
			}
			else
			{
				// A value that cannot be read as a number becomes 0.0, so FLOOR then returns 0
				// rather than null.
				number = Converter.GetValueAsDouble(args[0],0.0);
				return Converter.GetValueAsInt(System.Math.Floor(number),0);
			}
		}

	}
}
