/*
 * Returns the single character for a code in the range 0 to 65535. Out-of-range codes, and the -1
 * conversion fallback, give null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class NcharFunction : ArgumentCheckedFunctionBase
 {
  public NcharFunction() : base("NCHAR", 16, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   // Null gives SQL null.
   if (IsNullValue(args[0]))
   {
    return null;
   }

   int num = ValueConverter.ToInt(args[0], -1);
   if (num < 0 || num > 65535)
   {
    return null;
   }

   return ((char)num).ToString();
  }
 }
}
