/*
 * Lower-cases the text with string.ToLower, which follows current-culture rules; null stays null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LowerFunction : ArgumentCheckedFunctionBase
 {
  public LowerFunction() : base("LOWER", 16, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   return ValueConverter.ToText(args[0], "").ToLower();
  }
 }
}
