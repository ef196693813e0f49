/*
 * Returns the week's last day for the date, then shifts it by whole weeks from the optional second
 * argument.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LdWeekFunction : ArgumentCheckedFunctionBase
 {
  public LdWeekFunction() : base("LDWEEK", 6, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   FlexibleDateTime date = ValueConverter.ToDateTime(args[0], FlexibleDateTime.Now());
   // Adds 6 - DayOfWeekNumber days. Example: DayOfWeekNumber 2 moves 4 days ahead, to the day
   // numbered 6.
   date.AddDays(7 - (date.DayOfWeekNumber() + 1));
   if (args.Length >= 2)
   {
    date.AddDays(7 * ValueConverter.ToInt(args[1], 0));
   }

   return new FlexibleDateTime(date.Year(), date.Month(), date.Day());
  }
 }
}
