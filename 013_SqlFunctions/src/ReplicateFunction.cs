/*
 * Repeats the text count times, so ("ab", 3) gives "ababab". Null text gives "" rather than null,
 * and a count below 1 gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class ReplicateFunction : ArgumentCheckedFunctionBase
 {
  public ReplicateFunction() : base("REPLICATE", 16, 2, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return "";
   }

   int count = 0;
   count = ValueConverter.ToInt(args[1], 0);
   if (count < 1)
   {
    return null;
   }

   TextBuilder textBuilder = new TextBuilder();
   string text = ValueConverter.ToText(args[0], null);
   while (count > 0)
   {
    textBuilder.Append(text);
    count--;
   }

   return textBuilder.ToString();
  }
 }
}
