/*
 * EXP returns e raised to the argument; the argument is converted to float and the power is then
 * computed in double with Math.Pow. A null argument gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class ExpFunction : ScalarFunctionBase {
		public ExpFunction() : base("EXP", 8, 1, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]))
				return null;

			float val = Converter.GetValueAsFloat(args[0], 1.0f);
			return System.Math.Pow(2.718281828459045, val);
		}
	}
}
