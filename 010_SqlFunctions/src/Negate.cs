/*
 * Returns the arithmetic negation of a numeric argument, for NEGATE, by matching on its runtime
 * type; any other type raises a Function error, and null gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Negate : ScalarFunctionBase
    {
        internal static byte[] ScratchBytes;

        public Negate() : base("NEGATE", -99, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            // Unary minus promotes a short to int, so a short input comes back as an int.
            if (args[0] is short)
            {
                var s = (short)args[0];
                return -s;
            }

            if (args[0] is int)
            {
                var i = (int)args[0];
                return -i;
            }

            if (args[0] is long)
            {
                var l = (long)args[0];
                return -l;
            }

            // Subtracting from zero turns 0.0 into +0.0, where unary minus would give -0.0; the
            // float branch uses the same form.
            if (args[0] is double)
            {
                var d = (double)args[0];
                return 0d - d;
            }

            if (args[0] is float)
            {
                var f = (float)args[0];
                return 0f - f;
            }

            if (args[0] is decimal)
            {
                var d = (decimal)args[0];
                return 0m - d;
            }

            // Types not matched above, such as byte or string, end here.
            throw ErrorMessages.CreateError("Function",
                ErrorMessages.FormatMessage("Invalid dataTypes for Function NEGATE."));
        }
    }
}
