/*
 * Implements TOSTRING by returning the argument's string form, with "" as the default for a null
 * argument. A null or empty argument array also gives "", a check made after ValidateArgs.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class ToStringFunction : ArgumentCheckedFunctionBase
    {
        public ToStringFunction()
            : base("TOSTRING", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if ((args == null) || (args.Length <= 0))
                return "";
            return ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], "");
        }
    }
}
