/*
 * Returns the constant pi as a double, for PI, and takes no arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Pi2 : ScalarFunctionBase
    {
        public Pi2() : base("PI", 8, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            return 3.141592653589793;
        }
    }
}
