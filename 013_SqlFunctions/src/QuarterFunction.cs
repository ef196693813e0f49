/*
 * Maps a date's month to its quarter, 1 to 4. Null gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class QuarterFunction : ArgumentCheckedFunctionBase
 {
  public QuarterFunction() : base("QUARTER", 11, 1, 1)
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
   int month = date.Month();
   if (month <= 0)
   {
    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value."));
   }

   // Months 1–3 give 1, 4–6 give 2 and so on, so month 8 gives 3. A month outside 1 to 12 raises
   // the same error.
   if (month <= 3)
   {
    return 1;
   }

   if (month <= 6)
   {
    return 2;
   }

   if (month <= 9)
   {
    return 3;
   }

   if (month <= 12)
   {
    return 4;
   }

   throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value."));
  }
 }
}
