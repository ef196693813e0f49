/*
 * DEGREES converts radians to degrees by multiplying by 180/π, so π gives 180.0; a null argument
 * gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DegreesFunction : ScalarFunctionBase {
		public DegreesFunction() : base("DEGREES", 8, 1, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]))
				return null;

			double rads = Converter.GetValueAsDouble(args[0], 0.0);
			return (rads * (180.0 / System.Math.PI));
		}
	}
}
