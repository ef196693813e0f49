/*
 * Returns today's date rebuilt from year, month and day alone, moved back one year; it reads no
 * argument values.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LastYearFunction : ArgumentCheckedFunctionBase
 {
  public LastYearFunction() : base("LAST_YEAR", 6, 0, 0)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   FlexibleDateTime now = FlexibleDateTime.Now();
   FlexibleDateTime date = new FlexibleDateTime(now.Year(), now.Month(), now.Day());
   date.AddYears(-1);
   return date;
  }
 }
}
