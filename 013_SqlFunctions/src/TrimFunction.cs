/*
 * Implements TRIM: the argument's string form, with null as the conversion default, is trimmed at
 * both ends by string.Trim, and a null string gives an empty string.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class TrimFunction : ArgumentCheckedFunctionBase
    {
        public TrimFunction()
            : base("TRIM", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            return text == null ? "" : text.Trim();
        }
    }
}
