/*
 * Returns the largest of its arguments, or null as soon as any argument is flagged by IsNullValue;
 * a single argument is returned unchanged. Prepare predicts a result type code from each
 * argument's bound data type, while Evaluate separately picks a comparison type from the runtime
 * .NET types of the values. Evaluate then folds the values pairwise through Greater, which
 * converts both sides to that type. Numeric values rank decimal, double, float, long, int, short,
 * and the first kind present wins. Values that are all FlexibleDateTime compare by ticks, and any
 * other mix compares as strings.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class GreatestFunction : ArgumentCheckedFunctionBase
	{
		public GreatestFunction() : base("GREATEST", -99, 1, -1)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			object result;
			// A lone argument is returned without conversion, even when it is null.
			if (a.Length == 1)
			{
				result = a[0];
			}
			else
			{
				// The type is resolved from every value before the null scan, so it reflects the
				// whole argument list. For example, int 10 and string "9" resolve to 16, and "9"
				// wins because the comparison is textual.
				int dataType = GreatestFunction.ResolveValueType(a);
				object obj = null;
				for (int i = 0; i < a.Length; i++)
				{
					// A null argument ends the fold at once, even after earlier values were
					// compared.
					if (IsNullValue(a[i]))
					{
						result = null;
						return result;
					}
					if (i == 0)
					{
						obj = a[0];
					}
					else
					{
						// The running maximum is carried forward, and ties keep the earlier value
						// because Greater uses >=. For example, (3, 2.5, 7) resolves to 8 because
						// a double is present: 3.0 beats 2.5, then 7.0 beats 3.0.
						obj = GreatestFunction.Greater(obj, a[i], dataType);
					}
				}
				result = obj;
			}
			return result;
		}

		public override IFunctionArg Prepare(IFunctionArg[] a)
		{
			// Each argument's type prefers the dynamic binding over the static one. An argument
			// with neither binding stays 0, which is neither numeric nor any AllOfType match, so
			// it pushes the result to 16.
			int[] array = new int[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i].GetDynamicBinding() != null)
				{
					array[i] = a[i].GetDynamicBinding().GetDataType();
				}
				else
				{
					if (a[i].GetStaticBinding() != null)
					{
						array[i] = a[i].GetStaticBinding().GetDataType();
					}
				}
			}
			int dataType = GreatestFunction.ResolveResultType(array);
			// The result metadata carries the function name as both labels and the resolved type
			// code.
			MetaInfo metaInfo = new MetaInfo(-1, "", "", "", "", base.GetName(), base.GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return new FunctionArgument(metaInfo, null);
		}

		/// <summary>
		/// Mirrors ResolveValueType over declared type codes. When every code is numeric, the first
		/// of 7, 8, 15, 12, 11 found wins. Otherwise a uniform 6, 5 or 17 list keeps that code, and
		/// every other mix yields 16.
		/// </summary>
		private static int ResolveResultType(int[] types)
		{
			int result = 16;
			if (GreatestFunction.AllNumericTypes(types))
			{
				int[] array = types;
				for (int i = 0; i < array.Length; i++)
				{
					int num = array[i];
					if (num == 7)
					{
						result = 7;
						return result;
					}
				}
				array = types;
				for (int i = 0; i < array.Length; i++)
				{
					int num2 = array[i];
					if (num2 == 8)
					{
						result = 8;
						return result;
					}
				}
				array = types;
				for (int i = 0; i < array.Length; i++)
				{
					int num3 = array[i];
					if (num3 == 15)
					{
						result = 15;
						return result;
					}
				}
				array = types;
				for (int i = 0; i < array.Length; i++)
				{
					int num4 = array[i];
					if (num4 == 12)
					{
						result = 12;
						return result;
					}
				}
				array = types;
				for (int i = 0; i < array.Length; i++)
				{
					int num5 = array[i];
					if (num5 == 11)
					{
						result = 11;
						return result;
					}
				}
			}
			else
			{
				if (GreatestFunction.AllOfType(types, 6))
				{
					result = 6;
				}
				else
				{
					if (GreatestFunction.AllOfType(types, 5))
					{
						result = 5;
					}
					else
					{
						if (GreatestFunction.AllOfType(types, 17))
						{
							result = 17;
						}
						else
						{
							// This scan and the line after it both produce 16, so any non-uniform,
							// non-numeric list ends here.
							int[] array = types;
							for (int i = 0; i < array.Length; i++)
							{
								int num6 = array[i];
								if (num6 == 16)
								{
									result = 16;
									return result;
								}
							}
							result = 16;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Checks run in a fixed priority, so one decimal among ints gives 7 and one double among
		/// longs gives 8. Only the exact boxed types listed count as numeric.
		/// </summary>
		private static int ResolveValueType(object[] values)
		{
			int result = 16;
			if (GreatestFunction.AllNumericValues(values))
			{
				object[] array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj = array[i];
					if (obj is decimal)
					{
						result = 7;
						return result;
					}
				}
				array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj2 = array[i];
					if (obj2 is double)
					{
						result = 8;
						return result;
					}
				}
				array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj3 = array[i];
					if (obj3 is float)
					{
						result = 15;
						return result;
					}
				}
				array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj4 = array[i];
					if (obj4 is long)
					{
						result = 12;
						return result;
					}
				}
				array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj5 = array[i];
					if (obj5 is int)
					{
						result = 11;
						return result;
					}
				}
				array = values;
				for (int i = 0; i < array.Length; i++)
				{
					object obj6 = array[i];
					if (obj6 is short)
					{
						result = 10;
						return result;
					}
				}
			}
			else
			{
				// Any mix that is not all numeric or all FlexibleDateTime falls through to string
				// comparison (16).
				if (GreatestFunction.AllDateTimes(values))
				{
					result = 6;
				}
				else
				{
					object[] array = values;
					for (int i = 0; i < array.Length; i++)
					{
						object obj7 = array[i];
						if (obj7 is string)
						{
							result = 16;
							return result;
						}
					}
					result = 16;
				}
			}
			return result;
		}

		/// <summary>
		/// Codes 12, 7, 15, 8, 11 and 10 count as numeric. An empty array counts as all numeric.
		/// </summary>
		private static bool AllNumericTypes(int[] types)
		{
			int[] array = types;
			int num;
			for (int i = 0; i < array.Length; i++)
			{
				num = array[i];
				if (!(num == 12 || num == 7 || num == 15 || num == 8 || num == 11 || num == 10))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Type tests are exact, so a boxed byte or ulong makes the whole list non-numeric and
		/// forces string comparison.
		/// </summary>
		private static bool AllNumericValues(object[] values)
		{
			foreach (object obj in values)
			{
				if (!(obj is decimal || obj is double || obj is float || obj is long || obj is int || obj is short))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true for an empty array.
		/// </summary>
		private static bool AllOfType(int[] types, int type)
		{
			int[] array = types;
			int num;
			for (int i = 0; i < array.Length; i++)
			{
				num = array[i];
				if (num != type)
				{
					return false;
				}
			}
			return true;
		}

		private static bool AllDateTimes(object[] values)
		{
			object[] array = values;
			for (int i = 0; i < array.Length; i++)
			{
				object obj = array[i];
				if (!(obj is FlexibleDateTime))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Both values are converted to the resolved type before comparing, so the returned object
		/// takes that type. For example, int 3 and double 2.5 yield the double 3.0. Types without a
		/// case, including 5 and 17, return the first value unchanged.
		/// </summary>
		private static object Greater(object first, object second, int dataType)
		{
			switch (dataType)
			{
			case 1:
			{
				byte b = ArgumentCheckedFunctionBase.ValueConverter.N(first, 0);
				byte b2 = ArgumentCheckedFunctionBase.ValueConverter.N(second, 0);
				bool flag = b >= b2;
				object result;
				if (flag)
				{
					result = b;
				}
				else
				{
					result = b2;
				}
				return result;
			}
			case 6:
			{
				FlexibleDateTime dateTime = ArgumentCheckedFunctionBase.ValueConverter.lJ(first, null);
				FlexibleDateTime dateTime2 = ArgumentCheckedFunctionBase.ValueConverter.lJ(second, null);
				// Date values compare by their Ticks.
				bool flag2 = dateTime.Ticks() >= dateTime2.Ticks();
				object result;
				if (flag2)
				{
					result = dateTime;
				}
				else
				{
					result = dateTime2;
				}
				return result;
			}
			case 7:
			{
				decimal num = ArgumentCheckedFunctionBase.ValueConverter.J(first, 0m);
				decimal num2 = ArgumentCheckedFunctionBase.ValueConverter.J(second, 0m);
				// decimal.CompareTo keeps full decimal precision rather than going through double.
				bool flag3 = num.CompareTo(num2) >= 0;
				object result;
				if (flag3)
				{
					result = num;
				}
				else
				{
					result = num2;
				}
				return result;
			}
			case 8:
			{
				double num3 = ArgumentCheckedFunctionBase.ValueConverter.s(first, 0.0);
				double num4 = ArgumentCheckedFunctionBase.ValueConverter.s(second, 0.0);
				bool flag4 = num3 >= num4;
				object result;
				if (flag4)
				{
					result = num3;
				}
				else
				{
					result = num4;
				}
				return result;
			}
			case 10:
			{
				short s = System.Convert.ToInt16(first);
				short s2 = System.Convert.ToInt16(second);
				object result;
				if (s >= s2)
				{
					result = s;
				}
				else
				{
					result = s2;
				}
				return result;
			}
			case 11:
			{
				int num5 = ArgumentCheckedFunctionBase.ValueConverter.K(first, 0);
				int num6 = ArgumentCheckedFunctionBase.ValueConverter.K(second, 0);
				bool flag5 = num5 >= num6;
				object result;
				if (flag5)
				{
					result = num5;
				}
				else
				{
					result = num6;
				}
				return result;
			}
			case 12:
			{
				long num7 = ArgumentCheckedFunctionBase.ValueConverter.U(first, 0L);
				long num8 = ArgumentCheckedFunctionBase.ValueConverter.U(second, 0L);
				bool flag6 = num7 >= num8;
				object result;
				if (flag6)
				{
					result = num7;
				}
				else
				{
					result = num8;
				}
				return result;
			}
			case 15:
			{
				float num9 = ArgumentCheckedFunctionBase.ValueConverter.Q(first, 0f);
				float num10 = ArgumentCheckedFunctionBase.ValueConverter.Q(second, 0f);
				bool flag7 = num9 >= num10;
				object result;
				if (flag7)
				{
					result = num9;
				}
				else
				{
					result = num10;
				}
				return result;
			}
			case 16:
			{
				string a = ArgumentCheckedFunctionBase.ValueConverter.ll(first, null);
				string b3 = ArgumentCheckedFunctionBase.ValueConverter.ll(second, null);
				// string.CompareTo uses a culture-sensitive comparison under the current culture,
				// so the order can differ from ordinal character codes.
				bool flag8 = a.CompareTo(b3) >= 0;
				object result;
				if (flag8)
				{
					result = a;
				}
				else
				{
					result = b3;
				}
				return result;
			}
			}
			return first;
		}
	}
}
