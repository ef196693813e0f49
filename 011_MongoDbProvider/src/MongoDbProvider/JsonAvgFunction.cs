/*
 * Evaluates JSON_AVG: each argument becomes a string, ArrayHelper2.c turns the strings into
 * RowValues, and the non-null items are summed through StringUtil.p and divided by their count.
 */
using System;
using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class JsonAvgFunction : SqlFunctionBase
    {
        public JsonAvgFunction() : base("JSON_AVG", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            u(passedArgs);

            string[] values = new string[passedArgs.Length];
            for (int i = 0; i < passedArgs.Length; i++)
            {
                object arg = passedArgs[i];
                values[i] = SqlFunctionBase.r.GetValueAsString(arg, null);
            }

            RowValues rows = ArrayHelper2.c(values);

            double sumC = 0;
            int countT = 0;
            foreach (object item in rows)
            {
                // Null items are neither summed nor counted, so items "2", null and "4" that p
                // turns into 2 and 4 give 6 / 2 = 3.
                if (item != null)
                {
                    countT++;
                    string text = (string)item;
                    try
                    {
                        sumC += StringUtil.p(text, 0);
                    }
                    catch (Exception)
                    {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", text));
                    }
                }
            }

            // With no non-null item the result is null, so the division never runs with a zero
            // count.
            if (countT == 0)
            {
                return null;
            }
            return sumC / countT;
        }
    }
}
