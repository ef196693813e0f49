/*
 * Returns the negated number for short, int, long, double, float and decimal inputs. Null gives
 * null, and any other type raises an error.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class NegateFunction : ArgumentCheckedFunctionBase
 {
  public NegateFunction() : base("NEGATE", -99, 1, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (IsNullValue(args[0]))
   {
    return null;
   }

   if (args[0] is short)
   {
    short num = (short)args[0];
    // Unary minus on a short produces an int, so a short argument comes back as an int.
    return -num;
   }

   if (args[0] is int)
   {
    int num2 = (int)args[0];
    return -num2;
   }

   if (args[0] is long)
   {
    long num3 = (long)args[0];
    return -num3;
   }

   if (args[0] is double)
   {
    double num4 = (double)args[0];
    return 0.0 - num4;
   }

   if (args[0] is float)
   {
    float num5 = (float)args[0];
    return 0f - num5;
   }

   if (args[0] is decimal)
   {
    decimal num6 = (decimal)args[0];
    return 0m - num6;
   }

   throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid dataTypes for Function NEGATE."));
  }
 }
}
