/*
 * Implements GETDATE by handing the call to CurrentTimestampFunction, so both functions return the
 * same current timestamp.
 */
namespace SqlFunctions {	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class GetDateFunction : ScalarFunctionBase
	{
		public GetDateFunction() : base("GETDATE", 6, 0, 0)
		{

		}

		/// <summary>
		/// Function returns current time WITHOUT arguments.
		/// </summary>
		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			// A new CurrentTimestampFunction is created on every call, and the empty argument
			// array is passed on unchanged.
			CurrentTimestampFunction uc = new CurrentTimestampFunction();
			object dateObj = uc.Evaluate(fec, args);

			return dateObj;
		}

	}
}
