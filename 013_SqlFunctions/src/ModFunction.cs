/*
 * Returns the remainder of the first argument divided by the second.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class ModFunction : ArgumentCheckedFunctionBase
 {
  public ModFunction() : base("MOD", 11, 2, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]) || IsNullValue(args[1]))
   {
    return null;
   }

   // Only a double argument selects floating remainder, e.g. 7.5 and 2 give 1.5. Every other type
   // goes through int conversion, so 7 and 3 give 1.
   if (args[0] is double || args[1] is double)
   {
    double dd = ValueConverter.ToDouble(args[0], 0.0);
    double dd2 = ValueConverter.ToDouble(args[1], 0.0);
    return dd % dd2;
   }

   int dd3 = ValueConverter.ToInt(args[0], 0);
   int dd4 = ValueConverter.ToInt(args[1], 0);
   return dd3 % dd4;
  }
 }
}
