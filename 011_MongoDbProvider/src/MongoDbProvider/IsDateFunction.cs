/*
 * Evaluates ISDATE by calling DateTimeValue.x with the text and the optional second-argument
 * format, or DateTimeValue.a with the text alone, and returning 1 when that call completes and 0
 * when it throws.
 */
using System;
using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class IsDateFunction : SqlFunctionBase
    {
        public IsDateFunction() : base("ISDATE", 11, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            u(passedArgs);

            if (T(passedArgs[0]))
            {
                return 0;
            }

            string value = SqlFunctionBase.r.GetValueAsString(passedArgs[0], null);
            string format = "";
            if (passedArgs.Length > 1)
            {
                format = SqlFunctionBase.r.GetValueAsString(passedArgs[1], null);
            }

            // A null or empty text returns the string "0", whereas the other exits return the int
            // 0 or 1.
            if (value == null || value.Length <= 0)
            {
                return "0";
            }

            int result;

            // Whatever the call returns is discarded; only whether it throws decides the result.
            try
            {
                if (format != null && format.Length > 0)
                {
                    DateTimeValue.x(value, format);
                }
                else
                {
                    DateTimeValue.a(value);
                }

                result = 1;
            }
            catch (Exception)
            {
                result = 0;
            }

            return result;
        }
    }
}
