/*
 * Resolves the system variable named by args[2], with args[0] as the FormulaEvaluator; only
 * @@ROWCOUNT, matched by StringSlicer.t, is handled, returning the last row index or null when it
 * is negative.
 */
namespace SqlFunctions {

	internal sealed class SystemVariableFunction : FunctionBase2 {
		public SystemVariableFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
		}
		public override object Evaluate(object[] args) {
			if(args != null && args.Length >= 2) {
				FormulaEvaluator executor = (FormulaEvaluator)args[0];
				IConnectionExt result = null;
				ResultState schema = null;
				if(executor != null && (result = executor.GetProvider()) != null) {
					schema = result.GetSettings();
				}
				string field = (string)args[2];
				if(StringSlicer.t(field, "@@ROWCOUNT")) {
					int var = schema.GetLastRowIndex();
					return var > -1 ? (object)var : null;
				}
			}
			return null;
		}
	}
}
