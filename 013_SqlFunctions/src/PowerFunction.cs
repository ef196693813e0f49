/*
 * Raises the first argument to the power of the second, both as doubles, via Math.Pow. Null in
 * either gives null; e.g. 2 and 0.5 give about 1.414.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class PowerFunction : ArgumentCheckedFunctionBase
 {
  public PowerFunction() : base("POWER", 8, 2, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]) || IsNullValue(args[1]))
   {
    return null;
   }

   double value = ValueConverter.ToDouble(args[0], 0.0);
   double exponent = ValueConverter.ToDouble(args[1], 0.0);
   return Math.Pow(value, exponent);
  }
 }
}
