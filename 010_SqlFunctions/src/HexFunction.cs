/*
 * Implements HEX: integers and doubles become their hexadecimal digits, strings become the hex
 * codes of their characters joined together, and the result is uppercased.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class HexFunction : ScalarFunctionBase
	{
		public HexFunction() : base("HEX", 16, 1, 1)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			string result = "";
			if(IsNullValue(args[0]))
			{
				// A null argument gives the text "null", which the final ToUpper turns into
				// "NULL".
				result = "null";
			}
			else if (args[0] is long || args[0] is int || args[0] is double)
			{
				long val = Converter.GetValueAsLong(args[0],0L);
				// Convert.ToString(long, 16) writes negative numbers in two's complement, e.g. 255
				// gives "ff" and -1 gives sixteen "f" digits, uppercased at the end.
				result = System.Convert.ToString(val, 16);
			}
			else if (args[0] is string)
			{
				string tmp = Converter.GetValueAsString(args[0],null);
				for (int i = 0; i < tmp.Length; i++)
				{
					char hex = (char)tmp[i];
					// Each character code is written without zero padding, e.g. "AB" gives "4142",
					// but a character below 16 gives a single digit.
					result += string.Format("{0:X}", (int)hex);
				}
			}
			else
			{
				// Other types, such as decimal or float, are rejected.
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The parameter is not a valid value."));
			}
			return result.ToUpper();
		}
	}
}
