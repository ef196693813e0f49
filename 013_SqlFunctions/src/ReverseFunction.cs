/*
 * Implements REVERSE: a null argument yields null; otherwise the argument's string form goes into
 * a TextBuilder, is reversed, and is returned as a string.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class ReverseFunction : ArgumentCheckedFunctionBase
    {
        public ReverseFunction()
            : base("REVERSE", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            TextBuilder builder = new TextBuilder(ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null));
            return builder.Reverse().ToString();
        }
    }
}
