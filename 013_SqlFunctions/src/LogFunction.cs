/*
 * Computes Math.Log(x) / Math.Log(e); the divisor is 1, so the result is the natural log, e.g. e²
 * gives 2.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LogFunction : ArgumentCheckedFunctionBase
 {
  public LogFunction() : base("LOG", 8, 1, 1)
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
   double num2 = Math.E;
   return Math.Log(num) / Math.Log(num2);
  }
 }
}
