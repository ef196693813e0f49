/*
 * Implements SECOND: a null argument yields null; otherwise the argument is converted to a
 * FlexibleDateTime, with a new instance as the default, and its seconds component is returned.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SecondFunction : ArgumentCheckedFunctionBase
    {
        public SecondFunction()
            : base("SECOND", 11, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            FlexibleDateTime value = ArgumentCheckedFunctionBase.SharedMarker.ToDateValue(args[0], new FlexibleDateTime());
            return value.Second();
        }
    }
}
