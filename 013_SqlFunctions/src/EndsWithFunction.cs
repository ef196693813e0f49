/*
 * Tests, ignoring case, whether the first argument ends with the second, and returns 1 or 0 rather
 * than a boolean.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class EndsWithFunction : ArgumentCheckedFunctionBase
	{
		public EndsWithFunction() : base("ENDSWITH", 11, 2, 2)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return 0;
			}
			if(IsNullValue(args[1]))
            {
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value."));
            }
			// Both sides are upper-cased, so 'Report.PDF' with 'pdf' gives 1; an empty suffix also
			// gives 1.
			var text = ValueConverter.AsString(args[0], "").ToUpper();
			var suffix = ValueConverter.AsString(args[1], "").ToUpper();
			return text.EndsWith(suffix) ? 1 : 0;
		}
	}
}
