/*
 * Returns 1 when the first argument's text contains the second's and 0 otherwise; a null first
 * argument gives 0, while a null second one throws.
 */
using System;

namespace SqlFunctions {
	internal class ContainsFunction : ScalarFunctionBase {
		public ContainsFunction():base("CONTAINS", 11, 1, 3) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return 0;
			}
			if (IsNullValue(args[1])) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The parameter is not a valid value."));
			}
			String str1 = Converter.GetValueAsString(args[0],null);
			String str2 = Converter.GetValueAsString(args[1],null);
			// An empty second string is found at index 0, so it gives 1.
			return (str1.IndexOf(str2) < 0? 0 : 1);
		}
	}
}
