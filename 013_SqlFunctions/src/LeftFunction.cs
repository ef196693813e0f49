/*
 * Returns the first n characters of the text, where n is the second argument. A count past the
 * length returns the whole text, and a null text gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class LeftFunction : ArgumentCheckedFunctionBase
 {
  public LeftFunction() : base("LEFT", 16, 2, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   string text = ValueConverter.ToText(args[0], null);
   int num = -1;
   num = ValueConverter.ToInt(args[1], 0);
   // A negative count raises an error, and a count of 0 gives an empty string.
   if (num < 0)
   {
    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The count value requires a positive number."));
   }

   return StringSlicer.Slice(text, 0, Math.Min(text.Length, num));
  }
 }
}
