/*
 * Exposes ATAN2 as a second name for ATN2, passing each call, argument checks included, to an
 * Atn2Function it owns.
 */
namespace SqlFunctions {
	internal class Atan2Function : ScalarFunctionBase {
		private Atn2Function	delegatedTo;

		public Atan2Function():base("ATAN2",8, 2, 2) {
		 	delegatedTo = new Atn2Function();
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			return delegatedTo.Evaluate(context, args);
		}
	}
}
