/*
 * Returns the last day of the quarter containing the date, after an optional shift of whole
 * quarters (offset × 3 months).
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LdQuarterFunction : ArgumentCheckedFunctionBase
 {
  public LdQuarterFunction() : base("LDQUARTER", 6, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   FlexibleDateTime date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
   if (args.Length >= 2)
   {
    int offset = ValueConverter.ToInt(args[1], 0) * 3;
    date.AddMonths(offset);
   }

   // Moves forward to the quarter's last month. Example: month 5 gives (5 - 1) % 3 = 1, so it
   // moves 1 month to June.
   date.AddMonths(2 - (date.Month() - 1) % 3);
   return new FlexibleDateTime(date.Year(), date.Month(), date.DaysInMonth());
  }
 }
}
