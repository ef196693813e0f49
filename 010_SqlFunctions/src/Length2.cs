/*
 * Returns the character count of a value's string form, for LEN; null input gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Length2 : ScalarFunctionBase
    {
        public Length2() : base("LEN", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            var str = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            // Returns 0 when StringUtil.HasText finds no text, and otherwise the UTF-16 length, so
            // 'abc' gives 3.
            return !StringUtil.HasText(str) ? 0 : str.Length;
        }
    }
}
