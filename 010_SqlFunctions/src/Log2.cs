/*
 * Returns a logarithm for LOG by dividing Math.Log of the argument by Math.Log of num2; null input
 * gives null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class Log2 : ScalarFunctionBase
    {
        public Log2() : base("LOG", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            var num1 = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 1.0);

            // num2 is e, whose natural log is 1, so the quotient equals the natural logarithm; an
            // argument of 8 gives about 2.079.
            var num2 = 2.718281828459045;

            return ToDoubleOrNull(Math.Log(num1) / Math.Log(num2));
        }
    }
}
