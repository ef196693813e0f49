/*
 * Removes leading characters with StringUtil.TrimLeft from the first argument converted to a
 * string, for LTRIM.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LeftTrim : ScalarFunctionBase
    {
        public LeftTrim() : base("LTRIM", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            return StringUtil.TrimLeft(ScalarFunctionBase.Converter.GetValueAsString(args[0], null));
        }
    }
}
