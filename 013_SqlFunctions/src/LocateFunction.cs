/*
 * Returns the 1-based position at which the first argument's text is found in the second, using
 * one StringSearcher shared by all instances. Null in either argument gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LocateFunction : ArgumentCheckedFunctionBase
 {
  private static StringSearcher searcher = new StringSearcher();

  public LocateFunction() : base("LOCATE", 11, 2, 3)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]) || IsNullValue(args[1]))
   {
       return null;
   }

   string text = ValueConverter.ToText(args[0], null);
   string text2 = ValueConverter.ToText(args[1], null);
   string text3;
   if (args.Length == 2)
   {
       StringSearcher searcher1 = searcher;
       string input = text2;
       text3 = searcher1.Search(input, text);
   }
   else
   {
       // The optional third argument is a 1-based start position; subtracting 1 makes 3 into the
       // 0-based "2", which is passed as text.
       int num = ValueConverter.ToInt(args[2], 0) - 1;
       StringSearcher searcher2 = searcher;
       string input2 = text2;
       text3 = searcher2.Search(input2, text, string.Concat(num));
   }

   // The text result is parsed with a -1 fallback and then 1 is added, so -1 or unparsable text
   // becomes 0 and index 4 becomes 5.
   return ValueConverter.ToInt(text3, -1) + 1;
  }
 }
}
