/*
 * Converts a numeric argument from radians to degrees, passing SQL NULL through as null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	class DegreesFunction : ArgumentCheckedFunctionBase
	{
		public DegreesFunction() : base("DEGREES", 8, 1, 1)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			var radians = ValueConverter.ToDouble(args[0], 0.0);
			// 57.29577951308232 is 180/π, so π radians gives 180.
			return radians * 57.29577951308232;
		}
	}
}
