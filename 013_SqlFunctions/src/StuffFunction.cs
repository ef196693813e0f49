/*
 * Implements STUFF: deletes length characters from the text, starting at a 1-based position, and
 * inserts the replacement there. A null text yields null. A start outside the text or a negative
 * length also yields null rather than an error.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class StuffFunction : ArgumentCheckedFunctionBase
    {
        public StuffFunction()
            : base("STUFF", 0x10, 4, 4)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            string replacement = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[3], null);
            int start;
            try
            {
                // The 1-based start is shifted to a 0-based index here.
                start = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0) - 1;
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify an integer for the start position."));
            }
            int length;
            try
            {
                length = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify an integer for the length."));
            }
            if (start < 0 || start >= text.Length || length < 0)
            {
                return null;
            }
            // The deleted span is clamped to the end of the text: "abcdef" with start 2, length 3
            // and "XY" gives "a" + "XY" + "ef", which is "aXYef".
            return text.Substring(0, start) + replacement + text.Substring(Math.Min(text.Length, start + length));
        }
    }
}
