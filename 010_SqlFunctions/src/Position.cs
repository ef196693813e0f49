/*
 * Returns the one-based position of the first argument inside the second, for POSITION; null in
 * either gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Position : ScalarFunctionBase
    {
        public Position() : base("POSITION", 11, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var searchString = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
            var substring = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);

            // IndexOf gives -1 when the substring is absent, so the result is 0; "b" in "abc"
            // gives 2. This overload compares with the current culture, and an empty substring
            // yields 1.
            return searchString.IndexOf(substring, 0) + 1;
        }
    }
}
