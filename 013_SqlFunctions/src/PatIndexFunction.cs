/*
 * Returns the 1-based position of the first match of a %-delimited pattern in the second
 * argument's text. No match gives 0, and a null or empty pattern gives null.
 */
using System;
using EvdeFen.Sql;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
 internal class PatIndexFunction : ArgumentCheckedFunctionBase
 {
  public PatIndexFunction() : base("PATINDEX", 11, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);
   if (IsNullValue(args[0]) || ValueConverter.ToText(args[0], null).Length <= 0)
   {
    return null;
   }

   string text = ValueConverter.ToText(args[0], null);
   bool flag = false;
   bool flag2 = false;
   if (text.StartsWith("%"))
   {
    flag = true;
   }

   if (text.EndsWith("%"))
   {
    flag2 = true;
   }

   // Pattern ends decide anchoring. With both %, both are stripped and the search is unanchored. A
   // leading % only anchors the match at the end with "$", and a trailing % only anchors it at the
   // start with "^". A pattern with neither returns 0 without searching.
   if (flag && flag2)
   {
    text = StringSlicer.Slice(text, 1, text.Length - 1);
   }
   else if (flag && !flag2)
   {
    text = text.Substring(1) + "$";
   }
   else if (!flag && flag2)
   {
    text = "^" + text.Substring(0, text.Length - 1);
   }
   else
   {
    return 0;
   }

   TextBuilder textBuilder = new TextBuilder();
   for (int i = 0; i < text.Length; i++)
   {
    char c = text[i];
    if (c == '_')
    {
     // Each '_' becomes ".+", which matches one or more characters. Example: "%ab_" becomes
     // "ab.+$".
     textBuilder.Append(".+");
    }
    else
    {
     textBuilder.Append(c);
    }
   }

   text = textBuilder.ToString();
   // The one-second timeout makes a slow match throw RegexMatchTimeoutException.
   Regex regex = new Regex(text, RegexOptions.Singleline, TimeSpan.FromSeconds(1));
   Match match = regex.Match(ValueConverter.ToText(args[1], null));
   if (match.Success)
   {
    return match.Index + 1;
   }

   return 0;
  }
 }
}
