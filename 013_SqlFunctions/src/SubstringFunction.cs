/*
 * Implements SUBSTRING with a 1-based start and a length. A null text yields null, and a negative
 * length raises a function error.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class SubstringFunction : ArgumentCheckedFunctionBase
    {
        public SubstringFunction()
            : base("SUBSTRING", 0x10, 3, 3)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            int start;
            start = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0) - 1;
            // A start below 1 moves to the first character without changing the length, and a
            // start past the end returns an empty string.
            if (start < 0)
                start = 0;
            if (start >= text.Length)
                return "";
            int length;
            length = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
            if (length < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length."));
            }
            // The end is clamped to the text length: "hello" with start 4 and length 10 gives
            // index 3 and length 2, which is "lo".
            return text.Substring(start, Math.Min(text.Length, start + length) - start);
        }
    }
}
