/*
 * Implements RTRIM by passing the argument's string form, with null as the conversion default, to
 * Utilities.TrimEndWhitespace; it has no null-argument check of its own.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class RtrimFunction : ArgumentCheckedFunctionBase
    {
        public RtrimFunction()
            : base("RTRIM", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            object result = Utilities.TrimEndWhitespace(ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null));
            return result;
        }
    }
}
