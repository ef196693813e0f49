using System;
using System.Collections;

namespace Infragistics.WebUI.CalcEngine
{
	/// <summary>
	/// Descriptor object containing basic information about the function.  
	/// This object includes the functions name, minimum and maximum arguments, 
	/// category and description. It also contains the function target type, so that the UCFunctionFactory can 
	/// construct the appropriate function.
	/// </summary>
	public class UltraCalcFunctionDescriptor
	{
		private string name;
		private int minArgs;
		private int maxArgs;
		private Type type;
		private string category;
		private string description;
		private string[] argList;
		private string[] argDescriptors;
		private bool userDefinedFunction;
		private bool alwaysDirty;
		private UltraCalcFunction function;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">name of the function/methods</param>
		/// <param name="minArgs">minimum number of arguments that this function/method accepts</param>
		/// <param name="maxArgs">maximum number of arguments that this function accepts</param>
		/// <param name="type">function source type, used to construct new instances of this type</param>
		/// <param name="category">function category, used for GUI presentation</param>
		/// <param name="description">function description, used for GUI presentation</param>
		/// <param name="argList">list of arguments to specify within formula editor</param>
		/// <param name="argDescriptors">list of strings to display in formula editor as a description for argList arguments</param>
		/// <param name="udf">boolean defining whether this is a user defined function</param>
		/// <param name="alwaysDirty">boolean defining whether this function is to recalculated everytime Recalc() is called</param>
		public UltraCalcFunctionDescriptor(string name,int minArgs, int maxArgs, Type type, string category, string description, 
			string[]  argList, string[] argDescriptors, bool udf, bool alwaysDirty) 
		{
			// Names are stored lowercased so lookups can compare them against a lowercased key;
			// ToLower uses the current culture here, while the user-defined table keys use the
			// invariant culture.
			this.name = name.ToLower();
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
			this.type = type;
			this.category = category;
			this.description = description;
			this.argList = argList;
			this.argDescriptors = argDescriptors;
			this.userDefinedFunction = udf;
			this.alwaysDirty = alwaysDirty;
		}

		/// <summary>
		/// Constructor for a built-in function whose category, description and argument texts are read from the resources.
		/// </summary>
		/// <param name="name">name of the function</param>
		/// <param name="minArgs">minimum number of arguments that this function accepts</param>
		/// <param name="maxArgs">maximum number of arguments that this function accepts</param>
		/// <param name="type">function source type, used to construct new instances of this type</param>
		/// <param name="alwaysDirty">boolean defining whether this function is to recalculated everytime Recalc() is called</param>
		public UltraCalcFunctionDescriptor(string name,int minArgs, int maxArgs, Type type, bool alwaysDirty)
		{
			this.userDefinedFunction = false;
			this.name = name.ToLower();
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
			this.type = type;
			this.alwaysDirty = alwaysDirty;
			// Resource keys are built from the lowercased name, e.g. "sum" reads
			// "Func_sum_Category" and "Func_sum_Desc".
			this.category = WebUI.Shared.SR.GetString( "Func_" + this.name + "_Category" );
			this.description = WebUI.Shared.SR.GetString( "Func_" + this.name + "_Desc" );
			// An unbounded function (maxArgs of int.MaxValue) gets one text per required argument,
			// so "sum" with 1..MaxValue reads just "Func_sum_Arg_0"; a range like 3..5 reads five.
			int max = maxArgs == int.MaxValue ? minArgs : maxArgs;
			// Zero-argument functions such as "pi" still get a one-element array holding "", so
			// ArgList and ArgDescriptors are never null or empty for built-ins.
			if (max > 0) 
			{
				this.argList = new string[max];
				for (int i = 0; i < max; ++i) 
				{
					this.argList[i] = WebUI.Shared.SR.GetString( "Func_" + this.name + "_Arg_" + i );
				}
				this.argDescriptors = new string[max];
				for (int i = 0; i < max; ++i) 
				{
					this.argDescriptors[i] = WebUI.Shared.SR.GetString( "Func_" + this.name + "_ArgDesc_" + i);
				}
			} 
			else 
			{
				// Initialize the argList to one element containing an empty string.
				//
				this.argList = new string[1];
				this.argList[0] = "";
				this.argDescriptors = new string[1];
				this.argDescriptors[0] = "";
			}
		}

		/// <summary>
		/// Flag is true if the function was created by the developer as a UDF.
		/// </summary>
		public bool IsUserDefined 
		{
			get 
			{
				return this.userDefinedFunction;
			}
		}

		/// <summary>
		/// Flag is true if the function is always dirty.  Always dirty functions are recalculated on every call to Recalc()
		/// </summary>
		public bool IsAlwaysDirty 
		{
			get 
			{
				return this.alwaysDirty;
			}
		}

		/// <summary>
		/// Category name
		/// </summary>
		public string Category 
		{
			get 
			{
				return this.category;
			}
		}
		
		/// <summary>
		/// Function name
		/// </summary>
		public string Name 
		{
			get 
			{
				return this.name;
			}
		}
		
		/// <summary>
		/// Description (full descriptive text) of the function.
		/// </summary>
		public string Description 
		{
			get 
			{
				return this.description;
			}
		}
		
		/// <summary>
		/// Argument name list.  For example if the function foo takes 2 arguments, then the arg list could be comma delimited string of length 2 specifying "arg1, arg2"
		/// </summary>
		public string[] ArgList 
		{
			get 
			{
				return this.argList;
			}
		}
		
		/// <summary>
		/// Argument descriptions.
		/// </summary>
		public string[] ArgDescriptors 
		{
			get 
			{
				return this.argDescriptors;
			}
		}
		
		/// <summary>
		/// Source type of the function
		/// </summary>
		public Type Type 
		{
			get 
			{
				return this.type;
			}
		}
		
		/// <summary>
		/// Minimum number of arguments the function takes.
		/// </summary>
		public int MinArgs 
		{
			get 
			{
				return this.minArgs;
			}
		}
		
		/// <summary>
		/// Maximum number of arguments the function takes.
		/// </summary>
		public int MaxArgs 
		{
			get 
			{
				return this.maxArgs;
			}
		}
		
		/// <summary>
		/// Returns the function instance if the name and argument count match this descriptor, otherwise null.
		/// </summary>
		/// <param name="name">Function name.</param>
		/// <param name="argCount">Number of arguments.</param>
		/// <returns>The matching function or null.</returns>
		public UltraCalcFunction Match(string name, int argCount) 
		{
			// match name
			if (String.Compare(name, this.name, true) == 0) 
			{
				// match args
				if (argCount >= minArgs && argCount <= maxArgs) 
				
				{
					// The function instance is created once per descriptor and then shared by
					// every later match, so any state it holds is shared across all formulas that
					// use it.
					if (this.function == null) 
					{
						// The type must have a public parameterless constructor and derive from
						// UltraCalcFunction, or this throws.
						function = (UltraCalcFunction)Activator.CreateInstance(type);
					}
					return function;
				}
			}
			return null;
		}

		/// <summary>
		/// User-defined functions pass in their existing instance so Match returns it instead of
		/// creating a new one from the type.
		/// </summary>
		internal void InitializeFunction(UltraCalcFunction function) 
		{
			this.function = function;
		}

	}

	/// <summary>
	/// The UCFunctionFactory implements the factory design pattern for constructing functions.  UltraCalcManager uses this class 
	/// for constructing appropriate functions, as well as for creating function descriptors which are then used for GUI presentation.
	/// </summary>
	public class UCFunctionFactory : IEnumerable, IEnumerator
	{
		private UltraCalcUserDefinedFunctionFactory udfFactory;
		private System.Collections.IEnumerator enumerator;
		private System.Collections.IEnumerator udfEnumerator;

		#region CTOR
		/// <summary>
		/// Create standard function factory.
		/// </summary>
		public UCFunctionFactory()
		{
		}

		/// <summary>
		/// Create factory that performs function lookup based on supplied udf factory.  
		/// </summary>
		/// <param name="udfFactory">User defined function factory.</param>
		public UCFunctionFactory( UltraCalcUserDefinedFunctionFactory udfFactory) 
		{
			this.udfFactory = udfFactory;
		}
		#endregion
		
		// runtime type lookup
		/// <summary>
		/// Returns the descriptor of the function with the specified type.
		/// </summary>
		/// <param name="type">Function source type.</param>
		/// <returns>The matching descriptor or null.</returns>
		public UltraCalcFunctionDescriptor Find(Type type) 
		{
			UltraCalcFunctionDescriptor desc = null;
			// User-defined functions are searched first, so one registered with the same type as a
			// built-in wins.
			if (udfFactory != null) 
			{
				desc = udfFactory.Find(type);
			}
			if (desc == null) 
			{
				foreach(UltraCalcFunctionDescriptor fd in funcTable) 
				{
					Type t = fd.Type;
					if (t == type) 
					{
						return fd;
					}
				}
			}
			return desc;

		}
		
		/// <summary>
		/// Returns the descriptor of the function with the specified name.
		/// </summary>
		public UltraCalcFunctionDescriptor this[string functionName] 
		{
			get 
			{
				// check udf factory if we have one
				UltraCalcFunctionDescriptor desc = null;
				if (udfFactory != null) 
				{
					// A user-defined function with the same name hides the built-in of that name.
					desc = udfFactory[functionName];
				}
				if (desc == null) 
				{
					// synchronize is omitted for performance reasons
					foreach(UltraCalcFunctionDescriptor fd in UCFunctionFactory.funcTable) 
					{
						// The lookup key is lowercased with the current culture; a null name
						// throws here, unlike the user-defined indexer, which accepts null.
						if (fd.Name.CompareTo(functionName.ToLower()) == 0) 
						{
							return fd;
						}
					}
				}
				return desc;
			}
		}

		/// <summary>
		/// Given a token, this method will search the the lookup tables for a function that maches the minimum and maximum arguments accepted by the function.
		/// When rendering an instance of this function, the UltraCalcManager calculation engine asks the factory to construct the needed function based on the token name and type.
		/// </summary>
		/// <param name="name">Function name.</param>
		/// <param name="argCount">Number of arguments the constructed function needs to accept.</param>
		/// <returns>The matching function or null.</returns>
		public UltraCalcFunction Construct(string name, int argCount) 
		{
			// Lowercasing here is needed because the user-defined table is keyed by lowercased
			// names and is indexed directly with this value.
			name = name.ToLower();
			UltraCalcFunction function = null;
			if (this.udfFactory != null) 
			{
				// If a user-defined function has the name but the argument count does not fit, the
				// search falls through to the built-in table, so a built-in of the same name can
				// still match other counts.
				function = udfFactory.Match(name, argCount);
			}
			if (function == null) 
			{
				foreach(UltraCalcFunctionDescriptor desc in funcTable) 
				{
					function = desc.Match(name, argCount);
					if (function != null) 
					{
						// The first match in table order wins, so table order decides between two
						// entries that share a name and an overlapping argument range.
						break;
					}
				}
			}
			return function;
		}

		/// <summary>
		/// Gets/Sets the user defined function factory associated with this lookup factory object.
		/// </summary>
		public UltraCalcUserDefinedFunctionFactory UserDefinedFunctionFactory 
		{
			get 
			{
				return this.udfFactory;				
			}
			set 
			{
				this.udfFactory = value;
			}
		}

		/// <summary>
		/// Returns an enumerator allowing the user to iterate over the function lookup table which in turn contains instances of UltraCalcFunctionDescriptor.
		/// When used within a foreach statement, the enumerator will result in the usable UltraCalcFunctionDescriptor instances.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcFunctionDescriptor">UltraCalcFunctionDescriptor</seealso>
		/// </summary>
		public IEnumerator GetEnumerator() 
		{
			// implement assumes that lookuptable and udffactory stay constant during iteration
			this.enumerator = UCFunctionFactory.funcTable.GetEnumerator();			
			if (this.udfFactory != null) 
			{
				this.udfEnumerator = this.udfFactory.GetEnumerator();
			}
			return this;
		}

		/// <summary>
		/// Resets the enumeration to its start.
		/// </summary>
		public void Reset() 
		{
			// Reset needs GetEnumerator to have been called first, since the enumerator field is
			// null until then.
			this.enumerator.Reset();
			if (this.udfEnumerator != null) 
			{
				this.udfEnumerator.Reset();
			}
		}

		/// <summary>
		/// Advances the enumeration to the next function descriptor.
		/// </summary>
		/// <returns>True if there is a next function descriptor.</returns>
		public bool MoveNext() 
		{
			if (this.enumerator.MoveNext()) 
			{
				UltraCalcFunctionDescriptor fx = this.Current as UltraCalcFunctionDescriptor;
				// Built-ins whose name is also a user-defined function are skipped, so each name
				// is yielded once, from the user-defined table.
				if (this.udfFactory == null || udfFactory[fx.Name] == null) 
				{
					return true;
				} 
				else 
				{
					// case where we have a function with same name, the UDF factory should be used since its method that 
					// performs argi checking to manifest overloading.
					return MoveNext();
				}				
			} 
			else 
			{
				if (this.udfEnumerator != null) 
				{
					// After the built-ins run out, enumeration continues through the user-defined
					// table.
					return this.udfEnumerator.MoveNext();
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the current function descriptor.
		/// </summary>
		public object Current 
		{
			get 
			{
				try 
				{
					// Once the built-in enumerator has passed its end, reading Current throws;
					// that exception switches Current over to the user-defined enumerator.
					return this.enumerator.Current;
				} 
				catch (Exception) 
				{
					if (this.udfEnumerator != null) 
					{
						// The user-defined factory enumerates its descriptors.
						return (UltraCalcFunctionDescriptor)this.udfEnumerator.Current;
					}
					throw;
				}
			}
		}


		#region FunctionTable
		
		// composition of all functions
		//
		private static UltraCalcFunctionDescriptor[] funcTable = new UltraCalcFunctionDescriptor[] 
		{
			// math
			new UltraCalcFunctionDescriptor( "sum", 1,int.MaxValue, typeof(UltraCalcFunctionSum),false),
			new UltraCalcFunctionDescriptor( "average", 1,int.MaxValue, typeof(UltraCalcFunctionAverage),false),
			new UltraCalcFunctionDescriptor( "if", 3,3,typeof(UltraCalcFunctionIf),false),
			new UltraCalcFunctionDescriptor( "abs", 1,1,typeof(UltraCalcFunctionAbs),false),
			new UltraCalcFunctionDescriptor( "mod", 2,2,typeof(UltraCalcFunctionMod),false),
			new UltraCalcFunctionDescriptor( "quotient", 2,2,typeof(UltraCalcFunctionQuotient),false),
			new UltraCalcFunctionDescriptor( "product", 1,int.MaxValue,typeof(UltraCalcFunctionProduct),false),
			new UltraCalcFunctionDescriptor( "power", 2,2,typeof(UltraCalcFunctionPower),false),
			new UltraCalcFunctionDescriptor( "int", 1,1,typeof(UltraCalcFunctionInt),false),
			new UltraCalcFunctionDescriptor( "count", 1,int.MaxValue,typeof(UltraCalcFunctionCount),false),
			new UltraCalcFunctionDescriptor( "true", 0,0,typeof(UltraCalcFunctionTrue),false),
			new UltraCalcFunctionDescriptor( "false", 0,0,typeof(UltraCalcFunctionFalse),false),
			new UltraCalcFunctionDescriptor( "and", 1,int.MaxValue,typeof(UltraCalcFunctionAnd),false),
			new UltraCalcFunctionDescriptor( "or", 1,int.MaxValue,typeof(UltraCalcFunctionOr),false),
			new UltraCalcFunctionDescriptor( "not", 1,1,typeof(UltraCalcFunctionNot),false),
			new UltraCalcFunctionDescriptor( "max", 1,int.MaxValue,typeof(UltraCalcFunctionMax),false),
			new UltraCalcFunctionDescriptor( "min", 1,int.MaxValue,typeof(UltraCalcFunctionMin),false),
			new UltraCalcFunctionDescriptor( "median", 1,int.MaxValue,typeof(UltraCalcFunctionMedian),false),
			new UltraCalcFunctionDescriptor( "var", 1,int.MaxValue,typeof(UltraCalcFunctionVar),false),
			new UltraCalcFunctionDescriptor( "stdev", 1,int.MaxValue,typeof(UltraCalcFunctionStdev),false),
			new UltraCalcFunctionDescriptor( "round", 2,2,typeof(UltraCalcFunctionRound),false),
			new UltraCalcFunctionDescriptor( "exp", 1,1,typeof(UltraCalcFunctionExp),false),
			new UltraCalcFunctionDescriptor( "pi", 0,0,typeof(UltraCalcFunctionPi),false),
			new UltraCalcFunctionDescriptor( "sqrt", 1,1,typeof(UltraCalcFunctionSqrt),false),
			new UltraCalcFunctionDescriptor( "cos", 1,1,typeof(UltraCalcFunctionCos),false),
			new UltraCalcFunctionDescriptor( "cosh", 1,1,typeof(UltraCalcFunctionCosh),false),
			new UltraCalcFunctionDescriptor( "acos", 1,1,typeof(UltraCalcFunctionACos),false),
			new UltraCalcFunctionDescriptor( "sin", 1,1,typeof(UltraCalcFunctionSin),false),
			new UltraCalcFunctionDescriptor( "sinh", 1,1,typeof(UltraCalcFunctionSinh),false),
			new UltraCalcFunctionDescriptor( "asin", 1,1,typeof(UltraCalcFunctionASin),false),
			new UltraCalcFunctionDescriptor( "atan", 1,1,typeof(UltraCalcFunctionATan),false),
			new UltraCalcFunctionDescriptor( "atan2", 2,2,typeof(UltraCalcFunctionATan2),false),
			new UltraCalcFunctionDescriptor( "floor", 1,1,typeof(UltraCalcFunctionFloor),false),
			new UltraCalcFunctionDescriptor( "ceiling", 1,1,typeof(UltraCalcFunctionCeiling),false),
			new UltraCalcFunctionDescriptor( "rand", 0,0,typeof(UltraCalcFunctionRand),true),
			new UltraCalcFunctionDescriptor( "ln", 1,1,typeof(UltraCalcFunctionLn),false),
			new UltraCalcFunctionDescriptor( "log", 2,2,typeof(UltraCalcFunctionLog),false),
			new UltraCalcFunctionDescriptor( "log10", 1,1,typeof(UltraCalcFunctionLog10),false),
			new UltraCalcFunctionDescriptor( "npv", 2,int.MaxValue,typeof(UltraCalcFunctionNPV),false),
			new UltraCalcFunctionDescriptor( "fv", 3,5,typeof(UltraCalcFunctionFV),false),
			new UltraCalcFunctionDescriptor( "pv", 3,5,typeof(UltraCalcFunctionPV),false),
			new UltraCalcFunctionDescriptor( "pmt", 3,5,typeof(UltraCalcFunctionPmt),false),
			new UltraCalcFunctionDescriptor( "nper", 3,5,typeof(UltraCalcFunctionNPer),false),
			new UltraCalcFunctionDescriptor( "trunc", 1,2,typeof(UltraCalcFunctionTrunc),false),
			new UltraCalcFunctionDescriptor( "even", 1,1,typeof(UltraCalcFunctionEven),false),
			new UltraCalcFunctionDescriptor( "odd", 1,1,typeof(UltraCalcFunctionOdd),false),
			new UltraCalcFunctionDescriptor( "ppmt", 4,6,typeof(UltraCalcFunctionPPmt),false),
			new UltraCalcFunctionDescriptor( "ipmt", 4,6,typeof(UltraCalcFunctionIPmt),false),

			// string functions
			new UltraCalcFunctionDescriptor( "concatenate", 1,int.MaxValue,typeof(UltraCalcFunctionConcatenate),false),
			new UltraCalcFunctionDescriptor( "lower", 1,1,typeof(UltraCalcFunctionLower),false),
			new UltraCalcFunctionDescriptor( "upper", 1,1,typeof(UltraCalcFunctionUpper),false),
			new UltraCalcFunctionDescriptor( "left", 1,2,typeof(UltraCalcFunctionLeft),false),
			new UltraCalcFunctionDescriptor( "right", 1,2,typeof(UltraCalcFunctionRight),false),
			new UltraCalcFunctionDescriptor( "mid", 1,3,typeof(UltraCalcFunctionMid),false),
			new UltraCalcFunctionDescriptor( "len", 1,1,typeof(UltraCalcFunctionLen),false),
			new UltraCalcFunctionDescriptor( "trim", 1,1,typeof(UltraCalcFunctionTrim),false),
			new UltraCalcFunctionDescriptor( "value", 1,1,typeof(UltraCalcFunctionValue),false),
			new UltraCalcFunctionDescriptor( "find", 2,3,typeof(UltraCalcFunctionFind),false),
			new UltraCalcFunctionDescriptor( "replace", 4,4,typeof(UltraCalcFunctionReplace),false),


			// financial
			new UltraCalcFunctionDescriptor( "syd", 4,4,typeof(UltraCalcFunctionSYD),false),
			new UltraCalcFunctionDescriptor( "sln", 3,3,typeof(UltraCalcFunctionSLN),false),
			new UltraCalcFunctionDescriptor( "db", 4,5,typeof(UltraCalcFunctionDB),false),
			new UltraCalcFunctionDescriptor( "ddb", 4,5,typeof(UltraCalcFunctionDDB),false),
			new UltraCalcFunctionDescriptor( "intrate", 4,5,typeof(UltraCalcFunctionIntRate),false),

			// date &time
			new UltraCalcFunctionDescriptor( "date", 3,3,typeof(UltraCalcFunctionDate),false),
			new UltraCalcFunctionDescriptor( "datevalue", 1,1,typeof(UltraCalcFunctionDateValue),false),
			new UltraCalcFunctionDescriptor( "days360", 2,3,typeof(UltraCalcFunctionDays360),false),
			new UltraCalcFunctionDescriptor( "day", 1,1,typeof(UltraCalcFunctionDay),false),
			new UltraCalcFunctionDescriptor( "month", 1,1,typeof(UltraCalcFunctionMonth),false),
			new UltraCalcFunctionDescriptor( "year", 1,1,typeof(UltraCalcFunctionYear),false),
			new UltraCalcFunctionDescriptor( "hour", 1,1,typeof(UltraCalcFunctionHour),false),
			new UltraCalcFunctionDescriptor( "minute", 1,1,typeof(UltraCalcFunctionMinute),false),
			new UltraCalcFunctionDescriptor( "second", 1,1,typeof(UltraCalcFunctionSecond),false),
			new UltraCalcFunctionDescriptor( "time", 3,3,typeof(UltraCalcFunctionTime),false),
			new UltraCalcFunctionDescriptor( "now", 0,0,typeof(UltraCalcFunctionNow),true),
			new UltraCalcFunctionDescriptor( "timevalue", 1,1,typeof(UltraCalcFunctionTimeValue),false),

			// info
			new UltraCalcFunctionDescriptor( "na", 0,0,typeof(UltraCalcFunctionNa),false),
			new UltraCalcFunctionDescriptor( "type", 1,1,typeof(UltraCalcFunctionType),false),
			new UltraCalcFunctionDescriptor( "errortype", 1,1,typeof(UltraCalcFunctionErrorType),false),
			new UltraCalcFunctionDescriptor( "isblank", 1,1,typeof(UltraCalcFunctionIsBlank),false),
			new UltraCalcFunctionDescriptor( "iserr", 1,1,typeof(UltraCalcFunctionIsErr),false),
			new UltraCalcFunctionDescriptor( "iserror", 1,1,typeof(UltraCalcFunctionIsError),false),
			new UltraCalcFunctionDescriptor( "islogical", 1,1,typeof(UltraCalcFunctionIsLogical),false),
			new UltraCalcFunctionDescriptor( "isna", 1,1,typeof(UltraCalcFunctionIsNa),false),
			new UltraCalcFunctionDescriptor( "isnontext", 1,1,typeof(UltraCalcFunctionIsNonText),false),
			new UltraCalcFunctionDescriptor( "isnumber", 1,1,typeof(UltraCalcFunctionIsNumber),false),
			new UltraCalcFunctionDescriptor( "isref", 1,1,typeof(UltraCalcFunctionIsRef),false),
			new UltraCalcFunctionDescriptor( "istext", 1,1,typeof(UltraCalcFunctionIsText),false),
			new UltraCalcFunctionDescriptor( "isodd", 1,1,typeof(UltraCalcFunctionIsOdd),false),
			new UltraCalcFunctionDescriptor( "iseven", 1,1,typeof(UltraCalcFunctionIsEven),false),

			// financial cont.
			new UltraCalcFunctionDescriptor( "irr", 1,2,typeof(UltraCalcFunctionIRR),false),

			new UltraCalcFunctionDescriptor( "rate", 3,6,typeof(UltraCalcFunctionRate),false),

			new UltraCalcFunctionDescriptor( "null", 0,0,typeof(UltraCalcFunctionNull),false),
			new UltraCalcFunctionDescriptor( "isnull", 1,1,typeof(UltraCalcFunctionIsNull),false),
			new UltraCalcFunctionDescriptor( "dbnull", 0,0,typeof(UltraCalcFunctionDBNull),false),
			new UltraCalcFunctionDescriptor( "isdbnull", 1,1,typeof(UltraCalcFunctionIsDBNull),false),

			new UltraCalcFunctionDescriptor( "dateadd", 3,3,typeof(UltraCalcFunctionDateAdd),false),
			new UltraCalcFunctionDescriptor( "datediff", 3,3,typeof(UltraCalcFunctionDateDiff),false),

			new UltraCalcFunctionDescriptor( "asinh", 1,1,typeof(UltraCalcFunctionASinh),false),
			new UltraCalcFunctionDescriptor( "acosh", 1,1,typeof(UltraCalcFunctionACosh),false),
			new UltraCalcFunctionDescriptor( "atanh", 1,1,typeof(UltraCalcFunctionATanh),false)
		};

		#endregion
	}
}
