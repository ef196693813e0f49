/*
 * Wraps a name in quote characters and doubles any closing-quote character inside it. A null,
 * empty or over-128-character name gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class QuoteNameFunction : ArgumentCheckedFunctionBase
 {
  public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]) || ValueConverter.ToText(args[0], null).Length <= 0 || ValueConverter.ToText(args[0], null).Length > 128)
   {
    return null;
   }

   string text = ValueConverter.ToText(args[0], null);
   char quote;
   // The quote is the first character of the optional second argument; without one it defaults to
   // ']'.
   if (args.Length > 1 && !IsNullValue(args[1]) && ValueConverter.ToText(args[1], null).Length > 0)
   {
    quote = ValueConverter.ToText(args[1], null)[0];
   }
   else
   {
    quote = ']';
   }

   // '[' and ']' both mean bracket style: open with '[', close with ']' and double only ']', so
   // "a]b" gives "[a]]b]". Any other quote character, such as '"', both opens and closes.
   if (quote == '[')
   {
    quote = ']';
   }

   TextBuilder textBuilder = new TextBuilder();
   if (quote == ']')
   {
    textBuilder.Append('[');
   }
   else
   {
    textBuilder.Append(quote);
   }

   for (int i = 0; i < text.Length; i++)
   {
    char c = text[i];
    if (c == quote)
    {
     textBuilder.Append(c).Append(c);
    }
    else
    {
     textBuilder.Append(c);
    }
   }

   textBuilder.Append(quote);
   return textBuilder.ToString();
  }
 }
}
