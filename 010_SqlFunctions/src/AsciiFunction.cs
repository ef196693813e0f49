/*
 * Returns the code of the first character of its argument, e.g. "A" gives 65 and an empty string
 * gives 0; null gives null.
 */
using System;

namespace SqlFunctions {
	internal class AsciiFunction : ScalarFunctionBase {
		public AsciiFunction():base("ASCII", 11, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}

			string str = Converter.GetValueAsString(args[0],"\0");
			return (str.Length>0?str[0]:0);
		}
	}
}
