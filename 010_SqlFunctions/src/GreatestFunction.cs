/*
 * Implements GREATEST, which returns the largest of its arguments according to the comparer from
 * the evaluation context, or null if any argument is null. Prepare reads each argument's type code
 * and passes them to argumentType, which picks one result type code using the helpers FindType and
 * FindTypeInt.
 */
namespace SqlFunctions {	using IFunctionArg = EvdeFen.Sql.IFunctionArg;
	using MetaInfo = EvdeFen.Sql.MetaInfo;
	using ComparisonType = EvdeFen.Sql.ComparisonType;
	using IValueComparer = EvdeFen.Sql.IValueComparer;
	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class GreatestFunction : ScalarFunctionBase
	{
		public GreatestFunction() : base("GREATEST", -99, 1, -1)
		{
		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			if (args.Length == 1)
			{
				// A single argument is returned as it is, even when it is null.
				return args[0];
			}
			else
			{
				object temp = args[0];
				if (IsNullValue(temp))
				{
					return null;
				}
				// The comparer comes from the evaluation context, so ordering rules such as string
				// comparison depend on the caller.
				IValueComparer comparer = fec.GetComparer();

				for (int i = 1; i < args.Length; i++)
				{
					object other = args[i];
					if (IsNullValue(other))
					{
						return null;
					}
					// Only a strictly bigger value replaces the current one, so with equal values
					// the earlier argument is kept.
					if (comparer.Compare(other, temp, ComparisonType.BIGGER))
					{
						temp = other;
					}
				}
				return temp;
			}
		}

		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			int[] argsType = new int[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				// The dynamic binding wins over the static one; an argument with neither binding
				// stays at type code 0.
				if (args[i].GetDynamicBinding() != null)
				{
					argsType[i] = args[i].GetDynamicBinding().GetDataType();
				}
				else if (args[i].GetStaticBinding() != null)
				{
					argsType[i] = args[i].GetStaticBinding().GetDataType();
				}
			}
			int resultType = argumentType(argsType);

			MetaInfo mdi = new MetaInfo(- 1, "", "", "", "", GetName(), GetName(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
			IFunctionArg rowFuncArg = new FunctionArgument(mdi, null);

			return rowFuncArg;
		}

		private static int argumentType(int[] arg_types)
		{
			// 16 is the result when no rule below matches.
			int resultType = 16;

			// When every code is one of 7, 8, 11, 10, 12 or 15, the first code present in the
			// order 7, 8, 15, 12, 11 wins, e.g. {11, 8} gives 8. If every code is 10, none of
			// these loops matches and 16 is returned.
			if (FindType(arg_types))
			{
				foreach (int type in arg_types)
				{
					if (type == 7)
					{
						return 7;
					}
				}
				foreach (int type in arg_types)
				{
					if (type == 8)
					{
						return 8;
					}
				}
				foreach (int type in arg_types)
				{
					if (type == 15)
					{
						return 15;
					}
				}
				foreach (int type in arg_types)
				{
					if (type == 12)
					{
						return 12;
					}
				}
				foreach (int type in arg_types)
				{
					if (type == 11)
					{
						return 11;
					}
				}
			}
			else
			{
				// Otherwise 6, 5 or 17 is returned only when every argument has that same code,
				// e.g. {6, 6} gives 6, while {6, 5} falls through to 16.
				if (FindTypeInt(arg_types, 6))
				{
					return 6;
				}
				if (FindTypeInt(arg_types, 5))
				{
					return 5;
				}
				if (FindTypeInt(arg_types, 17))
				{
					return 17;
				}
				// This loop can only return 16, the same value as the default.
				foreach (int type in arg_types)
				{
					if (type == 16)
					{
						return 16;
					}
				}
			}
			return resultType;
		}

		/// <summary>
		/// Returns true when every code belongs to the listed set, and also for an empty array.
		/// </summary>
		private static bool FindType(int[] args_type)
		{
			foreach (int type in args_type)
			{
				if (!(type == 12 || type == 7 || type == 15 || type == 8 || type == 11 || type == 10))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true when every code equals the given type, and also for an empty array.
		/// </summary>
		private static bool FindTypeInt(int[] args_type, int type)
		{
			foreach (int t in args_type)
			{
				if (t != type)
				{
					return false;
				}
			}
			return true;
		}
	}
}
