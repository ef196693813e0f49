/*
 * Implements STRTODATE by parsing the first argument's string with the second argument as an exact
 * format through FlexibleDateTime.ParseExact. A null input string and any exception from parsing
 * both raise the same conversion-failure function error, so the original exception is not passed
 * on.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class StrToDateFunction : ArgumentCheckedFunctionBase
    {
        public StrToDateFunction()
            : base("STRTODATE", 6, 2, 2)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Convert String to Date fail."));
            string s1 = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], "");
            string s2 = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[1], "");
            try
            {
                FlexibleDateTime result = FlexibleDateTime.ParseExact(s1, s2);
                return result;
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Convert String to Date fail."));
            }
        }
    }
}
