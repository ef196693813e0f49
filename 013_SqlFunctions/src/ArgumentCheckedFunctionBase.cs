/*
 * Provides a base for custom SQL functions that holds the name, return type and argument count
 * limits, folds calls whose arguments are all constants into one value at prepare time, and gives
 * subclasses an argument count check and a null test. Prepare calls the subclass's Evaluate only
 * when every argument has a static binding; otherwise it returns column metadata so the value is
 * computed later. Subclasses call ValidateArgs and IsNullValue from their own Evaluate.
 */
using EvdeFen.Sql;

namespace SqlFunctions {

	/// <summary>
	/// Base function that can be used to implement statistic function.
	/// </summary>
	internal abstract class ArgumentCheckedFunctionBase : IFunction {

		private readonly string name;
		private readonly int returnDataType;
		/// <summary>
		/// minArgs and maxArgs bound the argument count that ValidateArgs enforces; when the two
		/// differ, a negative value turns that bound off.
		/// </summary>
		private readonly int minArgs;
		private readonly int maxArgs;

		public ArgumentCheckedFunctionBase(string name, int returnDataType, int minArgs, int maxArgs) {
			this.name = name;
			this.returnDataType = returnDataType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}
		
		/// <summary>
		/// Retrieves the function name for the custom function.
		/// </summary>
		public string GetName(){
			return name;
		}

		public int GetReturnDataType(){
			return returnDataType;
		}

		public virtual bool IsStatelessFunction() {
			return false;
		}

		public virtual bool IsServerSideFunction() {
			return false;
		}
	    
		public virtual bool IsAggregateFunction() {
			return false;
		}

		public int GetMaxArgs() {
			return maxArgs;
		}
		
		public int GetMinArgs() {
			return minArgs;
		}

		public abstract object Evaluate(object[] parameters);

		/// <summary>
		/// The loop stops at the first argument that is null or has no static binding, so argIndex
		/// reaches args.Length only when all arguments are constants; an empty array also passes,
		/// and a zero-argument call is evaluated here with an empty object array.
		/// </summary>
		public virtual IFunctionArg Prepare( IFunctionArg[] args ) {
			// Check if all arguments are constants.
			int argIndex = 0;

			for (; argIndex < args.Length; argIndex++) {
				if (args[argIndex] == null || args[argIndex].GetStaticBinding() == null){
					break;
				}
			}

			if (args.Length == argIndex) {

				object[] newArgs = new object[args.Length];

				for (int i = 0; i < args.Length; i++) {
					newArgs[i] = SqlUtilities.GetObjectFromSqlValue(args[i].GetStaticBinding());
				}

				// Evaluate runs once at prepare time, and its result is wrapped as a constant
				// SqlValue of the declared return type with no column metadata.
				object retValue = Evaluate(newArgs);

				return new FunctionArgument(null, new SqlValue(GetReturnDataType(), retValue, (string)null));

			} else {

				// With any non-constant argument nothing is computed; the argument carries only
				// metadata, using the function name as column name and label and the declared
				// return type.
				return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(),
					GetReturnDataType(), 0, 0, 0, 0,
					false, false, false, true, true, false, false, null, null, null), null);

			}
		}

		// This method checks the number of parameters against the accepted range.
		protected void ValidateArgs(object[] parameters) {
			// A null parameter array counts as zero arguments.
			int len = parameters == null ? 0 : parameters.Length;
			// Equal bounds demand exactly that many arguments, and each count has its own message.
			if(this.minArgs == this.maxArgs) {
				if(this.minArgs == 0 && len != 0) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("No parameters are accepted.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 1 && len != 1) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set one parameter.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 2 && len != 2) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Two parameters are required.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 3 && len != 3) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set three parameters.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 4 && len != 4) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set four parameters.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 5 && len != 5) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set five parameters.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 7 && len != 7) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set seven parameters.", new object[0]), new object[0]);
				}
				else if(this.minArgs == 8 && len != 8) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Eight parameters are required.", new object[0]), new object[0]);
				}
			}
			else {
				// With different bounds, each side is checked only when it is non-negative; for
				// example minArgs 1 and maxArgs 3 with no parameters throws "You must set 1 to 3
				// parameters.", while maxArgs -1 leaves the upper end open.
				if(this.minArgs > -1 && len < this.minArgs) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set {0} to {1} parameters.", new object[] { this.minArgs, this.maxArgs }), new object[0]);
				}
				else if(this.maxArgs > -1 && len > this.maxArgs) {
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set {0} to {1} parameters.", new object[] { this.minArgs, this.maxArgs }), new object[0]);
				}
			}
		}


		/// <summary>
		/// True for a C# null or for a SqlValue whose value type is NULL; any other object counts
		/// as a value.
		/// </summary>
		protected bool IsNullValue(object param) {
			bool ret;
			if(param == null) {
				ret = true;
			}
			else {
				ret = param is SqlValue && ((SqlValue)param).GetValueType() == SqlValueType.NULL;
			}

			return ret;
		}

		/// <summary>
		/// One converter instance is shared by every subclass through this static field.
		/// </summary>
		protected static ValueConverter2 SharedMarker = new ValueConverter2();
	}
}
