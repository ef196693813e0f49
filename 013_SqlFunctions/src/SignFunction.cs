/*
 * Implements SIGN: a null argument yields null; otherwise the value converted to double maps to
 * the int -1, 0 or 1.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SignFunction : ArgumentCheckedFunctionBase
    {
        public SignFunction()
            : base("SIGN", 11, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            double value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 1.0);
            // Only an exact zero returns 0; any small non-zero value still gives 1 or -1.
            if (value == 0)
                return 0;
            else if (value < 0)
                return -1;
            else
                return 1;
        }
    }
}
