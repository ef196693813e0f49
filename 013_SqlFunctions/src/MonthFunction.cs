/*
 * Returns the month of a date-time as an int. Null gives null, and a default FlexibleDateTime is
 * the conversion fallback.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class MonthFunction : ArgumentCheckedFunctionBase
 {
  public MonthFunction() : base("MONTH", 11, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   FlexibleDateTime dateTime = ValueConverter.ToDateTime(args[0], new FlexibleDateTime());
   return dateTime.Month();
  }
 }
}
