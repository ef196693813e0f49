/*
 * Returns the absolute value of its one argument as a double, giving null for a null input before
 * any conversion is attempted.
 */
using System;

namespace SqlFunctions {
	internal class AbsFunction : ScalarFunctionBase {
		public AbsFunction():base("ABS", 8, 1, 1) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}

			double o1 = Converter.GetValueAsDouble(args[0], 0);
			double result = Math.Abs(o1);
			return result;
		}
	}
}
