/*
 * Describes SQL aggregate functions for query preparation: each takes exactly one argument, and
 * Prepare derives the result's column description from that argument. When the argument is bound
 * to a column, CreateTypedArgument builds a metadata record named after the function, and
 * subclasses override it to change the result data type. Otherwise Prepare falls back to the
 * argument's static value or SQL NULL. Evaluate computes nothing and returns null, while the flags
 * report every function here as aggregate and server-side.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	abstract class AggregateFunction : ScalarFunctionBase {
		
    public static String AvgName = "AVG";
    
    public static String StdDevName = "STDEV";

    public static String StdDevPopName = "STDEVP";

    public static String VarName = "VAR";

    public static String VarPopName = "VARP";

    public static String MedianName = "MEDIAN";
    
		public static String SumName = "SUM";
	
		public static String MaxName = "MAX";
	
		public static String MinName = "MIN";
	
		public static String CountName = "COUNT";
	
		public static String CountBigName = "COUNT_BIG";
		
		protected AggregateFunction(String name, int functionType) : base(name, functionType, 1, 1) {
		}
	
		protected AggregateFunction(String name) : base(name, -99, 1, 1) {
		}
		
		/// <summary>
		/// Returns null when the argument has no column binding, which tells Prepare to use the
		/// static fallback. Otherwise the result keeps the argument's data type and column size;
		/// COUNT, COUNT_BIG, MIN and MAX do not override this, so their results keep the argument's
		/// type.
		/// </summary>
		protected virtual IFunctionArg CreateTypedArgument(IFunctionArg[] args) {
			ColumnInfo dynamicBinding = args[0].GetDynamicBinding();
			if (dynamicBinding == null) return null;
			var metaInfo = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dynamicBinding.GetDataType(), 0, dynamicBinding.GetColumnSize(), 0,0, false, false, false, true, true, false, false, null, null, null);
			return new FunctionArgument(metaInfo, null); 
		}
		
		public override bool HandlesNullArguments() {
			return true;
		}
		
		/// <summary>
		/// Always null; these classes compute no aggregate value themselves.
		/// </summary>
		public override Object Evaluate(FunctionEvaluationContext eval, Object[] args) {
			return null; 
		}
		
		public override bool IsServerSideFunction() {
			return true;
		}
		
		public override bool IsAggregateFunction() {
			return true;
		}

		/// <summary>
		/// Any argument count other than one throws before the typed argument is tried.
		/// </summary>
		public override IFunctionArg Prepare(IFunctionArg[] args) {
			if (args.Length != 1) {
				throw new Exception("Wrong list of parameters in the aggregate function " + GetName());
			}
			
			var binder = CreateTypedArgument(args);
			if (binder != null) {
				return binder;
			}
			
			//default implementation returns static value of first arg or NULL 
			var staticBinding = args[0].GetStaticBinding();
			if (staticBinding == null) {
				staticBinding = SqlValue.GetNullValueInstance();
			}
			
			return new FunctionArgument(null, staticBinding);
		}
	}
	
	sealed class CountFunction : AggregateFunction {
	
		public CountFunction() : base(CountName, 11) {
		}
	}
	
	
	sealed class CountBigFunction : AggregateFunction {

		public CountBigFunction() : base(CountBigName, 12) {
		}
	}
	
	sealed class SumFunction : AggregateFunction {
	
		public SumFunction() : base(SumName) {
		}
		
		/// <summary>
		/// Remaps the argument's data type code before building the metadata: 2 becomes 11, and 10
		/// or 11 become 12, while any other code passes through. For example, a column of type 10
		/// yields a SUM result of type 12.
		/// </summary>
		protected override IFunctionArg CreateTypedArgument(IFunctionArg[] args) {
			ColumnInfo dynamicBinding = args[0].GetDynamicBinding();
			if (dynamicBinding == null) return null;
			int dataType = dynamicBinding.GetDataType();
		  switch (dataType)
		  {
		    case 2:
		      dataType = 11;
		      break;
		    case 10:
		    case 11:
		      dataType = 12;
		      break;
		  }
			var metaInfo = new MetaInfo(-1, "", "", "", "", GetName(), GetName(),dataType, 0, dynamicBinding.GetColumnSize(), 0,0, false, false, false, true, true, false, false, null, null, null);
			return new FunctionArgument(metaInfo, null); 
		}
	}
	
	class AverageFunction : AggregateFunction {

		public AverageFunction() : base(AvgName) {
		}
		
		protected AverageFunction(string name) : base(name) {
		}
		
    protected override IFunctionArg CreateTypedArgument(IFunctionArg[] args) {
			ColumnInfo dynamicBinding = args[0].GetDynamicBinding();
			if (dynamicBinding == null) return null;
			int dataType = dynamicBinding.GetDataType();
			// Real is kept and any other type becomes Double; MEDIAN, STDEV, STDEVP, VAR and VARP
			// inherit this rule through the protected constructor.
			if ( dataType == 7 ) { //Real
			} else {
			  dataType = 8; //Double
			}
			
			var metaInfo = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, dynamicBinding.GetColumnSize(), 0,0, false, false, false, true, true, false, false, null, null, null);
			return new FunctionArgument(metaInfo, null); 
      
		}
		
	}
	
	sealed class MedianFunction : AverageFunction {

		public MedianFunction() : base(MedianName) {
		}
	}

	sealed class StdDevFunction : AverageFunction {

		public StdDevFunction() : base(StdDevName) {
		}
	}

	sealed class StdDevPopFunction : AverageFunction {

		public StdDevPopFunction() : base(StdDevPopName) {
		}
	}

	sealed class VarianceFunction : AverageFunction {

		public VarianceFunction() : base(VarName) {
		}
	}

	sealed class VariancePopFunction : AverageFunction {

		public VariancePopFunction() : base(VarPopName) {
		}
	}
	
	sealed class MinFunction : AggregateFunction {
	
		public MinFunction() : base(MinName) {
		}
	}
	
	sealed class MaxFunction : AggregateFunction {

		public MaxFunction() : base(MaxName) {
		}
	}
	
}
