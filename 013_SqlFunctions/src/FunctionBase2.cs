using EvdeFen.Sql;

namespace SqlFunctions {

	/// <summary>
	/// This class is the base class used for custom functions.
	/// </summary>
	internal abstract class FunctionBase2 : IFunction {

		private readonly string name;
		private readonly int returnDataType;
		private readonly int maxArgs;
		private readonly int minArgs;

		public FunctionBase2(string name, int returnDataType, int minArgs, int maxArgs) {
			this.name = name;
			this.returnDataType = returnDataType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		/// <summary>
		/// Retrieves the function name for the custom function.
		/// </summary>
		public string GetName() {
			return name;
		}

		public int GetReturnDataType() {
			return returnDataType;
		}

		public abstract object Evaluate(object[] parameters);

		public int GetMaxArgs() {
			return maxArgs;
		}

		public int GetMinArgs() {
			return minArgs;
		}

		/// <summary>
		/// Specifies whether the function is server-side function or not. If overridden by returning true, 
		/// this function will be executed at the server side. 
		/// The default value is false, which means the function will be executed at the client side.
		/// </summary>
		public virtual bool IsServerSideFunction() {
			return false;
		}

		/// <summary>
		/// Specifies whether the function is an aggregate function or not.
		/// This function is mainly used to determine where the group by clause 
		/// should be added when it is converted to the server side. 
		/// For example, if an aggregate function is used in a query, 
		/// the "group by" clause should be appended at the end of query.
		/// By default, it is false, which means the function is not an 
		/// aggregate function. 
		/// </summary>
		public virtual bool IsAggregateFunction() {
			return false;
		}


		/// <summary>
		/// Prepares the result to return when the function is executed at the server side while
		/// is executed at the client side.
		/// </summary>
		public virtual IFunctionArg Prepare(IFunctionArg[] args) {
			int dataType = GetReturnDataType();

			// If the aggregation function is used, get the return type of the arguments
			if(dataType == -99 && IsAggregateFunction()) {
				// An aggregate with this return type must have exactly one argument.
				if(args.Length != 1)
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Wrong list of parameters in the aggregate function {0}", new object[] { GetName() }), new object[0]);

				// A constant binding is preferred over a column binding; with neither, dataType
				// stays -99.
				if(args[0].GetStaticBinding() != null) {
					SqlValue staticBinding = args[0].GetStaticBinding();
					dataType = staticBinding.GetDataType();
				} else if(args[0].GetDynamicBinding() != null) {
					ColumnInfo column = args[0].GetDynamicBinding();
					dataType = column.GetDataType();
				}

				// SUM widens its result type (2 becomes 11, and 10 or 11 becomes 12) to make
				// overflow less likely.
				if(Utilities.EqualsIgnoreCase("SUM", GetName())) {
					switch(dataType) {
						case 2:
							dataType = 11;
							break;
						case 10:
						case 11:
							dataType = 12;
							break;
					}
				} else if(Utilities.EqualsIgnoreCase("AVG", GetName()) || Utilities.EqualsIgnoreCase("MEDIAN", GetName())) {
					// AVG and MEDIAN keep types 5, 6, 7 and 17; any other input type becomes 8.
					switch(dataType) {
						case 5:
						case 6:
						case 7:
						case 17:
							break;
						default:
							dataType = 8;
							break;
					}
				} else if(Utilities.EqualsIgnoreCase("COUNT", GetName())) {
					// COUNT always gives type 11, whatever the argument type.
					dataType = 11;
				}

				return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0,
					false, false, false, true, true, false, false, null, null, null), null);
			} else {
				return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0,
					false, false, false, true, true, false, false, null, null, null), null);
			}	
		}
	}
}
