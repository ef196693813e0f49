/*
 * Implements SQUARE: a null argument yields null; otherwise the value is converted to double and
 * multiplied by itself, giving a double result.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SquareFunction : ArgumentCheckedFunctionBase
    {
        public SquareFunction()
            : base("SQUARE", 8, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            double value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 0);
            return (value * value);
        }
    }
}
