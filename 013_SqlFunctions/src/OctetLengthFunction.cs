/*
 * Returns how many bytes the text occupies in UTF-8 as an int; for example, "é" counts 2. Null
 * gives null.
 */
using System;
using EvdeFen.Sql;
using System.Text;

namespace SqlFunctions
{
 internal class OctetLengthFunction : ArgumentCheckedFunctionBase
 {
  public OctetLengthFunction() : base("OCTET_LENGTH", 8, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   string @string = ValueConverter.ToText(args[0], "");
   try
   {
    return Encoding.UTF8.GetByteCount(@string);
   }
   catch (Exception)
   {
    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", args[0].GetType().ToString(), "BINARY"));
   }
  }
 }
}
