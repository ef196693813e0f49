/*
 * Returns the number of characters in the argument's text; null or empty text gives 0, not SQL
 * null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LengthFunction : ArgumentCheckedFunctionBase
 {
  public LengthFunction() : base("LEN", 11, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   string text = ValueConverter.ToText(args[0], null);
   if (Utilities.IsNullOrEmpty(text))
   {
    return 0;
   }

   return text.Length;
  }
 }
}
