/*
 * Converts degrees to radians by multiplying by π/180, so 180 gives π. Null gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class RadiansFunction : ArgumentCheckedFunctionBase
 {
  public RadiansFunction() : base("RADIANS", 8, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   double dd = ValueConverter.ToDouble(args[0], 0);
   return dd * (Math.PI / 180);
  }
 }
}
