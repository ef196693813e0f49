/*
 * Declares a function run by the server: its local Evaluate always yields null, and the
 * constructor flag, false by default, decides whether it reports itself as an aggregate.
 */
namespace SqlFunctions {

	internal sealed class DataFunction : FunctionBase2 {

		private bool isAggregateFunction;

		public DataFunction(string name, int returnDataType, int minArgs, int maxArgs) : this(name, returnDataType, minArgs, maxArgs, false) {
		}

		public DataFunction(string name, int returnDataType, int minArgs, int maxArgs, bool isAggregateFunction) : base(name, returnDataType, minArgs, maxArgs) {
			this.isAggregateFunction = isAggregateFunction;
		}

		public override object Evaluate(object[] args) {
			return null;
		}

		public override bool IsServerSideFunction() {
			return true;
		}

		public override bool IsAggregateFunction() {
			return isAggregateFunction;
		}
	}
}
