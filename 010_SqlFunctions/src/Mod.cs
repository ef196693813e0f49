/*
 * Returns the remainder of two arguments, for MOD, choosing double, float or int arithmetic from
 * their runtime types; null in either gives null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class Mod : ScalarFunctionBase
    {
        public Mod() : base("MOD", -99, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            // A double on either side takes precedence over float, and every other pair, including
            // long or decimal, is converted to int.
            if (args[0] is double || args[1] is double)
            {
                var d1 = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0.0);
                var d2 = ScalarFunctionBase.Converter.GetValueAsDouble(args[1], 0.0);
                return d1 % d2;
            }

            if (args[0] is float || args[1] is float)
            {
                var f1 = ScalarFunctionBase.Converter.GetValueAsFloat(args[0], 0.0f);
                var f2 = ScalarFunctionBase.Converter.GetValueAsFloat(args[1], 0.0f);
                return f1 % f2;
            }

            var value1 = ScalarFunctionBase.Converter.GetValueAsInt(args[0], 0);
            var value2 = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);

            // C# % keeps the sign of the dividend, so -7 mod 3 is -1. A zero int divisor raises
            // DivideByZeroException, while the double and float branches return NaN.
            return value1 % value2;
        }
    }
}
