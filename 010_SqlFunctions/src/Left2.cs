/*
 * Returns the first count characters of a string, for LEFT; null in either argument gives null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class Left2 : ScalarFunctionBase
    {
        public Left2() : base("LEFT", 16, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var str = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            var count = -1;
            count = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
            // A negative count raises an error and a count of 0 gives an empty string. A count
            // above the length is clipped by Math.Min, so LEFT('abc', 5) returns 'abc'.
            if (count < 0)
            {
                throw ErrorMessages.CreateError("Function",
                    ErrorMessages.FormatMessage("The count value requires a positive number."));
            }

            return StringUtil2.SubstringRange(str, 0, Math.Min(str.Length, count));
        }
    }
}
