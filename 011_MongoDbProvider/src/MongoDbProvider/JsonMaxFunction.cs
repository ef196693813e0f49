/*
 * Evaluates JSON_MAX. With a JsonParser2 first argument, the second argument (or "$") goes through
 * JsonCountFunction.NormalizePath, and FindMax returns the largest value at the paths it names,
 * expanding "[x]" as JSON_COUNT does; GetMax turns no value into 0. Otherwise the arguments become
 * strings, ArrayHelper2.c turns them into RowValues, and the largest non-empty item read by
 * GetValueAsDouble is returned, or null when none is usable.
 */
using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class JsonMaxFunction : SqlFunctionBase
    {
        public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            JsonParser2 Json = null;
            u(passedArgs);
            string[] values = new string[passedArgs.Length];
            for (int i = 0; i < passedArgs.Length; i++)
            {
                object arg = passedArgs[i];
                if (i == 0 && (arg is JsonParser2))
                {
                    Json = (JsonParser2)arg;
                }
                else
                {
                    values[i] = SqlFunctionBase.r.GetValueAsString(arg, null);
                }
            }

            if (Json != null)
            {
                string path = values.Length > 1 ? values[1] : "$";
                path = JsonCountFunction.NormalizePath(path);
                return GetMax(Json, path);
            }
            else
            {
                RowValues rows = ArrayHelper2.c(values);
                object maxK = null;
                foreach (object item in rows)
                {
                    string text = (string)item;
                    // Null or empty items are skipped, so "3", "" and "7" read as 3 and 7 give 7.
                    if (StringUtil.IsEmpty(text))
                    {
                        continue;
                    }
                    try
                    {
                        double number = SqlFunctionBase.r.GetValueAsDouble(text, 0);
                        // maxK stays null until the first number, so input with nothing usable
                        // returns null here, unlike the parser path's 0.
                        if (maxK == null)
                        {
                            maxK = number;
                        }
                        else if (number > (double)maxK)
                        {
                            maxK = number;
                        }
                    }
                    catch (Exception)
                    {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", text));
                    }
                }
                return maxK;
            }
        }

        /// <summary>
        /// Unboxes FindMax's result; null, meaning no path gave a value, becomes 0.
        /// </summary>
        private static double GetMax(JsonParser2 Json, string path)
        {
            object resC = FindMax(Json, path);
            if (resC == null)
            {
                return 0;
            }
            return (double)resC;
        }

        /// <summary>
        /// A concrete path gives null when Json.i(path) is false or StringUtil.cy(Json.M()) is
        /// false, otherwise StringUtil.p of Json.M(). A path with "[x]" is cut around its first
        /// "[x]" as in JSON_COUNT, and the recursion over indices 0 to Json.F() - 1 keeps the
        /// largest non-null result. The result is null when every index gives null.
        /// </summary>
        private static object FindMax(JsonParser2 Json, string path)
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

            object maxK = null;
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
                object number = FindMax(Json, path1.ToString());
                if (number != null)
                {
                    if (maxK == null)
                    {
                        maxK = number;
                    }
                    else if ((double)number > (double)maxK)
                    {
                        maxK = number;
                    }
                }
            }

            return maxK;
        }
    }
}
