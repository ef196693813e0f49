/*
 * Returns the smallest of its arguments, or null as soon as any argument is null. GetValueType
 * picks one type code for the runtime values, with the widest numeric type first. Least converts
 * each pair to that type and keeps the smaller one, folding from left to right. Prepare applies
 * the same precedence to the declared binding types through GetPreparedType and builds the result
 * column's metadata.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LeastFunction : ArgumentCheckedFunctionBase
 {
  public LeastFunction()
			: base("LEAST", -99, 1, -1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   // A single argument is returned as is, even when null, with no conversion.
   if (args.Length == 1)
   {
    return args[0];
   }

   // Example: for (3, 2.5) an int and a double are present, so 8 is chosen and both are compared
   // as doubles, giving 2.5.
   int num = GetValueType(args);
   object obj = null;
   for (int i = 0; i < args.Length; i++)
   {
    if (IsNullValue(args[i]))
    {
     return null;
    }

    if (i == 0)
    {
     obj = args[0];
     continue;
    }

    // Ties keep the earlier value, because each case returns the second operand only when the
    // first is strictly greater.
    obj = Least(obj, args[i], num);
   }

   return obj;
  }

  public override IFunctionArg Prepare(IFunctionArg[] args)
  {
   // An argument with neither binding leaves 0 in its slot, which is not a numeric code, so that
   // list falls into the non-numeric branch.
   int[] array = new int[args.Length];
   for (int i = 0; i < args.Length; i++)
   {
    if (args[i].GetDynamicBinding() != null)
    {
     array[i] = args[i].GetDynamicBinding().GetDataType();
    }
    else if (args[i].GetStaticBinding() != null)
    {
     array[i] = args[i].GetStaticBinding().GetDataType();
    }
   }

   int dataType = GetPreparedType(array);
   // The result metadata carries the function's name as its label, together with the type derived
   // from the argument types.
   MetaInfo metaInfo = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, caseSensitive: false, readOnly: false, writable: false, searchable: true, unsigned: true, autoIncrement: false, nullable: false, null, null, null);

   return new FunctionArgument(metaInfo, null);
  }

  private static int GetPreparedType(int[] args)
  {
   // 16 is the fallback when no rule matches, for example when 6 and 5 codes are mixed.
   int num = 16;
   // Numeric codes are tried in a fixed precedence of 7, 8, 15, 12, 11. Any 7 wins, so {11, 7}
   // gives 7.
   if (AreNumericTypes(args))
   {
    foreach (int num2 in args)
    {
     if (num2 == 7)
     {
      return 7;
     }
    }

    foreach (int num3 in args)
    {
     if (num3 == 8)
     {
      return 8;
     }
    }

    foreach (int num4 in args)
    {
     if (num4 == 15)
     {
      return 15;
     }
    }

    foreach (int num5 in args)
    {
     if (num5 == 12)
     {
      return 12;
     }
    }

    foreach (int num6 in args)
    {
     if (num6 == 11)
     {
      return 11;
     }
    }
   }
   else
   {
    // Codes 6, 5 and 17 win only when every argument shares them; otherwise any 16, or the
    // fallback, gives 16.
    if (AreAllOfType(args, 6))
    {
     return 6;
    }

    if (AreAllOfType(args, 5))
    {
     return 5;
    }

    if (AreAllOfType(args, 17))
    {
     return 17;
    }

    foreach (int num7 in args)
    {
     if (num7 == 16)
     {
      return 16;
     }
    }
   }

   return num;
  }

  private static int GetValueType(object[] args)
  {
   int num = 16;
   // Runtime values follow the same precedence: decimal, double, float, long, int and short map to
   // 7, 8, 15, 12, 11 and 10.
   if (AreNumericValues(args))
   {
    foreach (object obj in args)
    {
     if (obj is decimal)
     {
      return 7;
     }
    }

    foreach (object obj2 in args)
    {
     if (obj2 is double)
     {
      return 8;
     }
    }

    foreach (object obj3 in args)
    {
     if (obj3 is float)
     {
      return 15;
     }
    }

    foreach (object obj4 in args)
    {
     if (obj4 is long)
     {
      return 12;
     }
    }

    foreach (object obj5 in args)
    {
     if (obj5 is int)
     {
      return 11;
     }
    }

    foreach (object obj6 in args)
    {
     if (obj6 is short)
     {
      return 10;
     }
    }
   }
   else
   {
    // Only an all-FlexibleDateTime list gives 6. Any other non-numeric mix, such as a date with a
    // number, is compared as text.
    if (AreAllDates(args))
    {
     return 6;
    }

    foreach (object obj7 in args)
    {
     if (obj7 is string)
     {
      return 16;
     }
    }
   }

   return num;
  }

  /// <summary>
  /// An empty array counts as all-numeric here, and as all-of-type in AreAllOfType.
  /// </summary>
  private static bool AreNumericTypes(int[] args)
  {
   foreach (int num in args)
   {
    if (num != 12 && num != 7 && num != 15 && num != 8 && num != 11 && num != 10)
    {
     return false;
    }
   }

   return true;
  }

  private static bool AreNumericValues(object[] args)
  {
   foreach (object obj in args)
   {
    if (!(obj is decimal) && !(obj is double) && !(obj is float) && !(obj is long) && !(obj is int) && !(obj is short))
    {
     return false;
    }
   }

   return true;
  }

  private static bool AreAllOfType(int[] args, int coercion)
  {
   foreach (int num in args)
   {
    if (num != coercion)
    {
     return false;
    }
   }

   return true;
  }

  private static bool AreAllDates(object[] args)
  {
   foreach (object obj in args)
   {
    if (!(obj is FlexibleDateTime))
    {
     return false;
    }
   }

   return true;
  }

  private static object Least(object o1, object o2, int type)
  {
   // Both operands are converted to the chosen type first, so the result has that type: an int 3
   // set against a double 2.5 would come back as 3.0 if it were smaller.
   switch (type)
   {
    case 6:
    {
     FlexibleDateTime time = ValueConverter.ToDateTime(o1, null);
     FlexibleDateTime time2 = ValueConverter.ToDateTime(o2, null);
     if (time.Ticks() > time2.Ticks())
     {
      return time2;
     }

     return time;
    }
    // string.CompareTo uses culture-sensitive ordering, not ordinal comparison.
    case 16:
    {
     string text = ValueConverter.ToText(o1, null);
     string text2 = ValueConverter.ToText(o2, null);
     if (text.CompareTo(text2) > 0)
     {
      return text2;
     }

     return text;
    }
    case 7:
    {
     decimal num = ValueConverter.ToDecimal(o1, 0m);
     decimal num2 = ValueConverter.ToDecimal(o2, 0m);
     if (num.CompareTo(num2) > 0)
     {
      return num2;
     }

     return num;
    }
    case 8:
    {
     double num3 = ValueConverter.ToDouble(o1, 0.0);
     double num4 = ValueConverter.ToDouble(o2, 0.0);
     if (!(num3 <= num4))
     {
      return num4;
     }

     return num3;
    }
    case 15:
    {
     float num5 = ValueConverter.ToFloat(o1, 0f);
     float num6 = ValueConverter.ToFloat(o2, 0f);
     if (!(num5 <= num6))
     {
      return num6;
     }

     return num5;
    }
    case 12:
    {
     long num7 = ValueConverter.ToLong(o1, 0L);
     long num8 = ValueConverter.ToLong(o2, 0L);
     if (num7 > num8)
     {
      return num8;
     }

     return num7;
    }
    case 11:
    {
     int num9 = ValueConverter.ToInt(o1, 0);
     int num10 = ValueConverter.ToInt(o2, 0);
     if (num9 > num10)
     {
      return num10;
     }

     return num9;
    }
    case 10:
    {
     // Convert.ToInt16 throws on out-of-range values instead of taking a fallback.
     short s = Convert.ToInt16(o1);
     short s2 = Convert.ToInt16(o2);
     if (s > s2)
     {
      return s2;
     }

     return s;
    }
    case 1:
    {
     byte b = ValueConverter.ToByte(o1, 0);
     byte b2 = ValueConverter.ToByte(o2, 0);
     if (b > b2)
     {
      return b2;
     }

     return b;
    }
    // An unhandled type code keeps the first operand, so the fold returns the first argument.
    default:
     return o1;
   }
  }
 }
}
