/*
 * Evaluates JSON_COUNT in one of two ways. With a JsonParser2 first argument, the second argument
 * (or "$" without one) goes through NormalizePath, and CountPaths tallies the named paths for
 * which Json.i is true, expanding each "[x]". Otherwise all arguments become strings and the
 * non-null items of ArrayHelper2.c's RowValues are counted. NormalizePath is public and static and
 * is also used by JSON_MAX and JSON_MIN.
 */
using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal class JsonCountFunction : SqlFunctionBase
    {
        public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            JsonParser2 parser = null;
            u(passedArgs);
            string[] values = new string[passedArgs.Length];
            for (int i = 0; i < passedArgs.Length; i++)
            {
                object arg = passedArgs[i];
                if (i == 0 && (arg is JsonParser2))
                {
                    parser = (JsonParser2)arg;
                }
                else
                {
                    // Null arguments stay null here so they are not counted.
                    values[i] = SqlFunctionBase.r.GetValueAsString(arg, null);
                }
            }
            
            if (parser != null)
            {
                // Slot 0 held the parser and stays null, so only values[1] can supply a path.
                string path = values.Length > 1 ? values[1] : "$";
                path = NormalizePath(path);
                return CountPaths(parser, path);
            }
            else
            {
                // Without a parser, fewer than two arguments or a null first argument returns null
                // instead of a count.
                if (values.Length < 2)
                {
                    return null;
                }
                if (values[0] == null)
                {
                    return null;
                }

                RowValues rows = ArrayHelper2.c(values);
                int cnt = 0;
                foreach (object elem in rows)
                {
                    if (elem != null)
                    {
                        cnt++;
                    }
                }

                return cnt;
            }
        }

        /// <summary>
        /// Paths starting with "$" or "/json" come back unchanged. Any other path that contains '/'
        /// is built from "/json", a '/' when its first character is not '/', and the path, so "a/b"
        /// gets the pieces "/json", "/" and "a/b". A path without '/' is built from "$", a '.' when
        /// needed, and the path. Such a path must be non-empty, since path[0] is read.
        /// </summary>
        public static string NormalizePath(string path)
        {
            if (!path.StartsWith("$") && !path.StartsWith("/json"))
            {
                TextBuffer sb = null;
                if (path.IndexOf('/') >= 0)
                {
                    sb = new TextBuffer("/json");
                    if (path[0] != '/')
                    {
                        sb.lz('/');
                    }
                }
                else
                {
                    sb = new TextBuffer("$");
                    if (path[0] != '.')
                    {
                        sb.lz(".");
                    }
                }
                sb.lz(path);
                path = sb.ToString();
            }

            return path;
        }

        /// <summary>
        /// Without "[x]" the result is 1 when Json.i(path) is true and 0 otherwise. With it,
        /// NameEquality.p cuts prex and post around the first "[x]", and Json.a(prex) is called.
        /// One recursive call then runs per index below Json.F(). For example, "$.a[x].b" with F()
        /// at 3 tries "$.a[0].b", "$.a[1].b" and "$.a[2].b", and any "[x]" left in post is expanded
        /// by those nested calls.
        /// </summary>
        private static int CountPaths(JsonParser2 Json, string path)
        {
            if (!path.Contains("[x]"))
            {
                if (!Json.i(path))
                {
                    return 0;
                }
                return 1;
            }

            int cnt = 0;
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
                int ins = CountPaths(Json, path1.ToString());
                cnt += ins;
            }

            return cnt;
        }
    }
}
