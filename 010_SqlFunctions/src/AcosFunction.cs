/*
 * Returns the arc cosine, in radians, of one argument, and null for a null input.
 */
using System;

namespace SqlFunctions {
	internal class AcosFunction : ScalarFunctionBase {
		public AcosFunction():base("ACOS", 8, 1, 1) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}

			float lvalue1 = Converter.GetValueAsFloat(args[0], -2);
			// Values outside [-1, 1] return null instead of reaching Math.Acos, so a -2 from the
			// conversion above also gives null.
			if (lvalue1 < -1 || lvalue1 > 1) {
				return null;
			}

			return ToDoubleOrNull(Math.Acos(lvalue1));
		}
	}
}
