/*
 * Returns the arc sine, in radians, of one argument, with null for a null input.
 */
using System;

namespace SqlFunctions {
	internal class AsinFunction : ScalarFunctionBase {
		public AsinFunction():base("ASIN", 8, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}
			double value1 = Converter.GetValueAsDouble(args[0],0);
			return ToDoubleOrNull(Math.Asin(value1));
		}
	}
}
