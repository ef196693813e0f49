using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class Log10 : ScalarFunctionBase
    {
        public Log10() : base("LOG10", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            // 1.0 is the fallback handed to GetValueAsDouble; Math.Log10 gives -Infinity for 0 and
            // NaN for negative numbers.
            var num = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 1.0);
            return ToDoubleOrNull(Math.Log10(num));
        }
    }
}
