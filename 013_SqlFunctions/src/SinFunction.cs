/*
 * Implements SIN: a null argument yields null; otherwise the value converted to double is passed
 * to Math.Sin, which reads it as radians.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class SinFunction : ArgumentCheckedFunctionBase
    {
        public SinFunction()
            : base("SIN", 8, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            double value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 0);
            return Math.Sin(value);
        }
    }
}
