/*
 * Returns today's date rebuilt from year, month and day alone, moved back seven days; it reads no
 * argument values.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LastWeekFunction : ArgumentCheckedFunctionBase
 {
  public LastWeekFunction() : base("LAST_WEEK", 6, 0, 0)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   FlexibleDateTime now = FlexibleDateTime.Now();
   FlexibleDateTime date = new FlexibleDateTime(now.Year(), now.Month(), now.Day());
   date.AddDays(-7);
   return date;
  }
 }
}
