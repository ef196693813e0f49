/*
 * Replaces every occurrence of the second argument's text in the first with the third. Null in any
 * argument, or empty source text, gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class ReplaceFunction : ArgumentCheckedFunctionBase
 {
  public ReplaceFunction() : base("REPLACE", 16, 3, 3)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]) || IsNullValue(args[1]) || IsNullValue(args[2]))
   {
    return null;
   }

   string text = ValueConverter.ToText(args[0], null);
   if (Utilities.IsNullOrEmpty(text))
   {
    return null;
   }

   string oldValue = ValueConverter.ToText(args[1], null);
   // An empty search string returns the replacement text alone, so ("abc", "", "x") gives "x".
   if (oldValue == "")
   {
    return ValueConverter.ToText(args[2], null);
   }

   text = Utilities.ReplaceIfNotEmpty(text, oldValue, ValueConverter.ToText(args[2], null));
   return text;
  }
 }
}
