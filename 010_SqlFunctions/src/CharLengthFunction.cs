/*
 * Returns the length of a string argument directly; any other value, null included, is handed to a
 * new OctetLength instance built on each call.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CharLengthFunction : ScalarFunctionBase {
		public CharLengthFunction():base("CHAR_LENGTH",11, 1, 1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (args[0] is string) {
				return ((string)args[0]).Length;
			}
			else {
				OctetLength delegatedFunction = new OctetLength();
				return delegatedFunction.Evaluate(context, args);
			}
		}
	}
}
