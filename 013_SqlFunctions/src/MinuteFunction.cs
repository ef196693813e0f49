/*
 * Returns the minute part of a date-time as an int. Null gives null, and a default
 * FlexibleDateTime is the conversion fallback.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class MinuteFunction : ArgumentCheckedFunctionBase
 {
  public MinuteFunction() : base("MINUTE", 11, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   FlexibleDateTime date = ValueConverter.ToDateTime(args[0], new FlexibleDateTime());
   return date.Minute();
  }
 }
}
