/*
 * Implements RIGHT, returning the last count characters of the first argument's string form. A
 * null text yields null, and a negative count raises a function error.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class RightFunction : ArgumentCheckedFunctionBase
    {
        public RightFunction()
            : base("RIGHT", 0x10, 2, 2)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            int count;
            count = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
            if (count < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for the characters to count."));
            }
            // The start index is clamped at 0, so a count larger than the text returns the whole
            // text; "abc" with count 5 starts at 0 with length 3.
            return text.Substring(Math.Max(0, text.Length - count), text.Length - Math.Max(0, text.Length - count));
        }
    }
}
