/*
 * Raises the first argument to the power of the second with Math.Pow, for POWER; null in either
 * gives null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class Power : ScalarFunctionBase
    {
        public Power() : base("POWER", 8, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var num1 = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0.0);
            var num2 = ScalarFunctionBase.Converter.GetValueAsDouble(args[1], 0.0);
            // Math.Pow(2, 10) gives 1024, and a negative base with a fractional exponent gives
            // NaN.
            return Math.Pow(num1, num2);
        }
    }
}
