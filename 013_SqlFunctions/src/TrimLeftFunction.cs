/*
 * Returns the argument's text with its leading whitespace removed by
 * Utilities.TrimStartWhitespace.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class TrimLeftFunction : ArgumentCheckedFunctionBase
 {
  public TrimLeftFunction() : base("LTRIM", 16, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   object obj = Utilities.TrimStartWhitespace(ValueConverter.ToText(args[0], null));

   return obj;
  }
 }
}
