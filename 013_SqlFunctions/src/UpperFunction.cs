/*
 * Implements UPPER: a null argument yields null; otherwise the argument's string form is
 * upper-cased with ToUpper, which follows the current culture's casing rules.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class UpperFunction : ArgumentCheckedFunctionBase
    {
        public UpperFunction()
            : base("UPPER", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], "");
            return text.ToUpper();
        }
    }
}
