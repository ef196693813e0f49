/*
 * Returns the cosine of one argument taken as radians, as a double, e.g. 0 gives 1; null gives
 * null.
 */
using System;

namespace SqlFunctions {
	internal class CosFunction : ScalarFunctionBase {
		public CosFunction():base("COS",8, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}
			Double angle = Converter.GetValueAsDouble(args[0], 0);
			return Math.Cos(angle);
		}
	}
}
