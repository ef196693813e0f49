/*
 * Returns the angle in radians from Math.Atan2, with the first argument as y and the second as x;
 * either argument null gives null.
 */
using System;

namespace SqlFunctions {
	internal class Atn2Function : ScalarFunctionBase {
		public Atn2Function():base("ATN2",8, 2, 2) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]) || IsNullValue(args[1])) {
				return null;
			}
			double value1 = Converter.GetValueAsDouble(args[0],0);
			double value2 = Converter.GetValueAsDouble(args[1],0);
			// Example: (1, 1) gives about 0.785 and (1, -1) about 2.356.
			return ToDoubleOrNull(Math.Atan2(value1,value2));
		}
	}
}
