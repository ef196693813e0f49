/*
 * Turns a code from 0 to 255 into a one-character string, e.g. 65 gives "A"; null or out-of-range
 * codes give null.
 */
using System;

namespace SqlFunctions {
	internal class CharFunction : ScalarFunctionBase {
		public CharFunction():base("CHAR",16, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}
			int value1 = Converter.GetValueAsInt(args[0],-1);
			if (value1 < 0 || value1 > 255) {
				return null;
			}
			return ((char)value1).ToString();
		}
	}
}
