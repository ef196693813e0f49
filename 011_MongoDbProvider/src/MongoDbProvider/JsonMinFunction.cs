/*
 * Evaluates JSON_MIN, the mirror of JSON_MAX with the smallest value kept. With a JsonParser2
 * first argument, the path (or "$") goes through JsonCountFunction.NormalizePath, FindMin searches
 * the paths it names, and GetMin turns no value into 0. Otherwise the arguments become strings,
 * ArrayHelper2.c turns them into RowValues, and the smallest non-empty item read by
 * GetValueAsDouble is returned, or null when none is usable.
 */
using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class JsonMinFunction : SqlFunctionBase
    {
        public JsonMinFunction() : base("JSON_MIN", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            JsonParser2 Json = null;
            u(passedArgs);
            string[] num = new string[passedArgs.Length];
            for (int i = 0; i < passedArgs.Length; i++)
            {
                object arg = passedArgs[i];
                if (i == 0 && (arg is JsonParser2))
                {
                    Json = (JsonParser2)arg;
                }
                else
                {
                    num[i] = SqlFunctionBase.r.GetValueAsString(arg, null);
                }
            }
            
            if (Json != null)
            {
                string path = num.Length > 1 ? num[1] : "$";
                path = JsonCountFunction.NormalizePath(path);
                return GetMin(Json, path);
            }
            else
            {
                RowValues rows = ArrayHelper2.c(num);
                object minValue = null;
                foreach (object item in rows)
                {
                    string text = (string)item;
                    // Null or empty items are skipped, so "5", "" and "2" read as 5 and 2 give 2.
                    if (StringUtil.IsEmpty(text))
                    {
                        continue;
                    }
                    try
                    {
                        double number = SqlFunctionBase.r.GetValueAsDouble(text, 0);
                        // minValue stays null until the first number; any exception while reading
                        // an item becomes a Function error naming it.
                        if (minValue == null)
                        {
                            minValue = number;
                        }
                        else if (number < (double)minValue)
                        {
                            minValue = number;
                        }
                    }
                    catch (Exception)
                    {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", text));
                    }
                }
                return minValue;
            }
        }

        /// <summary>
        /// Unboxes FindMin's result; null, meaning no path gave a value, becomes 0, so the parser
        /// path cannot tell an empty match from a minimum of 0.
        /// </summary>
        private static double GetMin(JsonParser2 Json, string path)
        {
            object res = FindMin(Json, path);
            if (res == null)
            {
                return 0;
            }
            return (double)res;
        }

        /// <summary>
        /// A concrete path gives null when Json.i(path) is false or StringUtil.cy(Json.M()) is
        /// false, otherwise StringUtil.p of Json.M(). For "[x]", prex and post are cut around the
        /// first marker, and each index below Json.F() after Json.a(prex) is tried recursively.
        /// Null results are ignored and the smallest of the rest is kept, so "$.a[x]" over values
        /// 4, missing, 1 gives 1.
        /// </summary>
        private static object FindMin(JsonParser2 Json, string path)
        {
            if (!path.Contains("[x]"))
            {
                if (!Json.i(path))
                {
                    return null;
                }

                Json.a(path);
                string value = Json.M();
                if (StringUtil.cy(value))
                {
                    return StringUtil.p(Json.M(), 0);
                }

                return null;
            }

            object minValue = null;
            int len = path.Length;
            int indexX = path.IndexOf("[x]");
            string prex = NameEquality.p(path, 0, indexX);
            string post = NameEquality.p(path, indexX + "[x]".Length, len);
            Json.a(prex);
            int size = Json.F();
            for (int i = 0; i < size; i++)
            {
                TextBuffer path1 = new TextBuffer();
                path1.lz(prex);
                path1.lz("[");
                path1.lz(i);
                path1.lz("]");
                path1.lz(post);
                object res1 = FindMin(Json, path1.ToString());
                if (res1 != null)
                {
                    if (minValue == null)
                    {
                        minValue = res1;
                    }
                    else if ((double)res1 < (double)minValue)
                    {
                        minValue = res1;
                    }
                }
            }

            return minValue;
        }
    }
}
