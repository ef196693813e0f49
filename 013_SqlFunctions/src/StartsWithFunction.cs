/*
 * Implements STARTSWITH, returning 1 or 0: a null source gives 0 and a null prefix raises a
 * function error. Both strings are upper-cased first, so the test ignores letter case.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class StartsWithFunction : ArgumentCheckedFunctionBase
    {
        public StartsWithFunction()
            : base("STARTSWITH", 11, 2, 2)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return 0;
            if (IsNullValue(args[1]))
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value."));
            string source = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], "").ToUpper();
            string prefix = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[1], "").ToUpper();
            // string.StartsWith(string) compares using the current culture.
            return source.StartsWith(prefix) ? 1 : 0;
        }
    }
}
