/*
 * Returns the last day of the month of the given date, after an optional month offset from the
 * second argument. The current date is the conversion fallback. Example: 2024-01-15 with offset 1
 * gives 2024-02-29.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LdMonthFunction : ArgumentCheckedFunctionBase
 {
  public LdMonthFunction() : base("LDMONTH", 6, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   FlexibleDateTime date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
   if (args.Length >= 2)
   {
    int offset = ValueConverter.ToInt(args[1], 0);
    date.AddMonths(offset);
   }

   return new FlexibleDateTime(date.Year(), date.Month(), date.DaysInMonth());
  }
 }
}
