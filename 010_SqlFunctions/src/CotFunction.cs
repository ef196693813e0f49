/*
 * Returns the cotangent, computed as cosine over sine of one radian argument, with null for a null
 * input.
 */
using System;

namespace SqlFunctions {
	internal class CotFunction : ScalarFunctionBase {
		public CotFunction():base("COT",8, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}
			double lvalue1 = Converter.GetValueAsDouble(args[0],0);
			
			return ToDoubleOrNull(Math.Cos(lvalue1) / Math.Sin(lvalue1));
		}
	}
}
