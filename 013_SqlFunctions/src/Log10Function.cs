/*
 * Returns the base-10 logarithm as a double. Null gives null, and the conversion's 1.0 fallback
 * yields 0.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class Log10Function : ArgumentCheckedFunctionBase
 {
  public Log10Function() : base("LOG10", 8, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   double num = ValueConverter.ToDouble(args[0], 1.0);
   return Math.Log10(num);
  }
 }
}
