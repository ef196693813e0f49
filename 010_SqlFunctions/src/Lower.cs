/*
 * Lowercases the argument's string form, for LOWER, and returns null for null input.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Lower : ScalarFunctionBase
    {
        public Lower() : base("LOWER", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            // string.ToLower() follows the casing rules of the current culture.
            return ScalarFunctionBase.Converter.GetValueAsString(args[0], "").ToLower();
        }
    }
}
