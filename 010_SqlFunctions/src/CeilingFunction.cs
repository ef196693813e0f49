/*
 * Rounds its first argument up to the next whole number and returns it as an int, e.g. 2.1 gives 3
 * and -2.9 gives -2.
 */
using System;

namespace SqlFunctions {
	internal class CeilingFunction : ScalarFunctionBase {

		public CeilingFunction():base("CEILING",11, 1, 255) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0])) {
				return null;
			}

			return Converter.GetValueAsInt((Math.Ceiling(Converter.GetValueAsDouble(args[0],0)))
				,0);
		}

	}
}
