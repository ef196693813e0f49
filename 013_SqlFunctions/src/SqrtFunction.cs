/*
 * Implements SQRT: a null argument yields null; otherwise the double value goes to Math.Sqrt, so a
 * negative input gives NaN rather than an error.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class SqrtFunction : ArgumentCheckedFunctionBase
    {
        public SqrtFunction()
            : base("SQRT", 8, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            double value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 0);
            return Math.Sqrt(value);
        }
    }
}
