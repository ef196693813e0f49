/*
 * Sums numeric values picked out of JSON by a path, for the JSON_SUM SQL function. Evaluate takes
 * one of two routes. When the first argument is already a LineTextSession, it normalizes the path
 * and hands the node to the recursive SumPath, which expands each "[x]" marker into every index.
 * Otherwise the first argument is treated as JSON text: ExpandPaths loads it into a PathQuery,
 * selects the children of the requested array and returns their values as strings for Evaluate to
 * add up. Errors on the node route are logged and yield null, while on the text route they are
 * thrown as Function errors.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class JsonSum : ScalarFunctionBase
    {
        public JsonSum() : base("JSON_SUM", 8, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            LineTextSession jsonNode = null;
            ValidateArgumentCount(args);

            var jsonArgs = new string[args.Length];
            // Only the first argument is checked for being a node. Every other argument, and the
            // first one when it is not a node, is stored as a string in jsonArgs at the same
            // index, so jsonArgs[0] stays null on the node route.
            for (var i = 0; i < args.Length; ++i)
            {
                var v = args[i];

                if (i == 0 && v is LineTextSession)
                {
                    jsonNode = (LineTextSession) v;
                }
                else
                {
                    jsonArgs[i] = ScalarFunctionBase.Converter.GetValueAsString(v, null);
                }
            }

            if (jsonNode != null)
            {
                // With a single argument, jsonArgs has length 1, so the whole document ("$") is
                // used, as the empty path does in ExpandPaths.
                var dataPath = jsonArgs.Length > 1 ? jsonArgs[1] : "$";
                dataPath = JsonCountFunction.NormalizePath(dataPath);
                try
                {
                    return SumPath(jsonNode, dataPath);
                }
                catch (Exception ex)
                {
                    // Any failure in SumPath is swallowed here. The message goes to the
                    // connection's logger when both the connection and the logger exist, and the
                    // function returns null instead of failing the query.
                    var conn = cntx.GetConnection();
                    if (conn != null)
                    {
                        var logger = conn.GetLogger();
                        if (logger != null)
                        {
                            logger.Log(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}",
                                new string[] {"JSON_SUM", ExceptionFormatter.GetMessage(ex)});
                        }
                    }

                    return null;
                }
            }

            // On the text route each selected value arrives as a string, or as null where the
            // indexed element had no node.
            var arrayObject = ExpandPaths(jsonArgs);
            object result = null;
            double sum = 0;
            // Null entries are skipped, and result is set only once a value has been added, so an
            // empty or all-null selection returns null rather than 0. For example, "2", null and
            // "3.5" give 5.5.
            foreach (var i in arrayObject)
            {
                if (i == null)
                {
                    continue;
                }

                var temp = (string) i;
                try
                {
                    sum += StringUtil.ToDouble(temp, 0.0);
                }
                catch (Exception)
                {
                    throw ErrorMessages.CreateError("Function",
                        ErrorMessages.FormatMessage("The value {0} is not a numeric.", temp));
                }

                result = sum;
            }

            return result;
        }

       /// <summary>
       /// Turns paramArray[0] (JSON text) and the optional paramArray[1] (a path) into a base path
       /// under "/json/", an index filter taken from the first "[...]" and a suffix after "]". It
       /// then returns the value at base[index]suffix for each child index that passes the filter.
       /// For example, "items[1..2].price" gives base "/json/items/", filter 1..2 and suffix
       /// "/price", so children with index 1 or 2 are read. Empty text yields an empty list.
       /// </summary>
       public static ValueList ExpandPaths(string[] paramArray)
        {
            try {
                var text = paramArray[0];
                if (!StringUtil.HasText(text))
                {
                    return new ValueList();
                }

                var path = string.Empty;
                if (2 <= paramArray.Length)
                {
                    path = paramArray[1];
                }

                // A path that does not start with "/" uses zero-based child indexes and turns on
                // SetSkipRoot. A path starting with "/" uses one-based indexes (index = j + 1
                // below). An empty path counts as not starting with "/".
                var withoutHandling = false;
                if (!path.StartsWith("/"))
                {
                    withoutHandling = true;
                }

                if (path.StartsWith("$"))
                {
                    path = StringUtil2.SubstringFrom(path, 1);
                }

                var pathBuffer = new SqlTextBuilder();
                var pathBuffer2 = new SqlTextBuilder();
                var arrayFilter = string.Empty;
                pathBuffer.Append("/json/");

                // 获取json_path中要筛选的index
                var index1 = path.IndexOf("[");
                var index2 = path.IndexOf("]");
                // Only the first "[" and the first "]" are used, and dots on both sides become
                // "/". Without a bracket pair only "/json/" is kept as the base, the rest of the
                // path is not appended, and the filter stays empty, so every child of that node is
                // read.
                if(-1 != index1 && -1 != index2)
                {
                    var value1 = StringUtil2.SubstringRange(path, 0, index1).Replace('.', '/');
                    pathBuffer.Append(value1);
                    if(!value1.EndsWith("/") &&  0 < value1.Length)
                    {
                        pathBuffer.Append("/");
                    }

                    var value2 = StringUtil2.SubstringFrom(path, index2 + 1).Replace('.', '/');
                    if(!value2.StartsWith("/") &&  0 < value2.Length)
                    {
                        pathBuffer2.Append("/");
                    }
                    pathBuffer2.Append(value2);

                    // 获取[]中要筛选的index
                    arrayFilter = StringUtil2.SubstringRange(path, index1 + 1, index2);
                }

                var isXNode = false;
                var isXY = false;
                var x = -1;
                var y = -1;
                try
                {
                    // The filter takes four forms. Empty or "x" (in any case) selects all
                    // children. "a..b" selects a to b inclusive; an unreadable b becomes -1 and
                    // drops the upper bound, and an unreadable a becomes -1 and drops the lower
                    // bound. A single number selects that index only, and an unreadable one gives
                    // -1, which no index matches.
                    if (0 < arrayFilter.Length)
                    {
                        var pointIndex = arrayFilter.IndexOf("..");
                        if(-1 < pointIndex)
                        {
                            isXY = true;
                            var start = StringUtil2.SubstringRange(arrayFilter, 0, pointIndex);
                            x = StringUtil.ToInt(start, -1);
                            var end = StringUtil2.SubstringFrom(arrayFilter, pointIndex + 2);
                            y = StringUtil.ToInt(end, -1);
                        }
                        else
                        {
                            if (StringUtil2.EqualsIgnoreCase(arrayFilter, "x"))
                            {
                                isXNode = true;
                            }
                            else
                            {
                                x = StringUtil.ToInt(arrayFilter, -1);
                            }
                        }
                    }
                    else
                    {
                        isXNode = true;
                    }
                }
                catch (LogException e)
                {
                    throw ErrorMessages.CreateError("Function",
                        ErrorMessages.FormatMessage("Invalid path :{0}, {1}.", path, ExceptionFormatter.GetMessage(e)));
                }

                // The text is parsed leniently, and root skipping is set from withoutHandling
                // before any Select call.
                var jsonNode = new PathQuery(null, new object());
                jsonNode.SetLenient(true);
                jsonNode.Load(text);
                jsonNode.SetSkipRoot(withoutHandling);

                var result = new ValueList();
                var pickNode = jsonNode.Select(pathBuffer.ToString());
                if(null != pickNode)
                {
                    // The child count of the node at the base path bounds the indexes tried, and
                    // each accepted index is selected again with the suffix appended. A missing
                    // node adds null to the list, which Evaluate then skips.
                    var i = pickNode.GetChildCount();
                    for(var j = 0; j < i; j++)
                    {
                        var index = withoutHandling ? j : j + 1;
                        var meetCondition = false;
                        if (isXY)
                        {
                            if(x <= index)
                            {
                                if (index <= y || -1 == y)
                                {
                                    meetCondition = true;
                                }
                            }
                        }
                        else
                        {
                            if (isXNode)
                            {
                                meetCondition = true;
                            }
                            else
                            {
                                if (index == x)
                                {
                                    meetCondition = true;
                                }
                            }
                        }

                        if (meetCondition)
                        {
                            string pathResult = null;
                            var resultNode = jsonNode.Select(pathBuffer + "[" + index + "]" +
                                pathBuffer2);
                            if (null != resultNode)
                            {
                                pathResult = resultNode.GetValue();
                            }

                            result.Add(pathResult);
                        }
                    }
                }

                return result;

            }
            catch(Exception e)
            {
                throw ErrorMessages.CreateError("Function", ExceptionFormatter.GetMessage(e));
            }
        }

        /**
         * <p>从node开始匹配指定的path.</p>
         * <para>
         * 如果path中存在[x]则判定为是一个数据，需要按照给定的Json结构读取数据，然后将读取的数据累加求和</para>
         *
         * @param node 原始Json树
         * @param path 数据路径
         * @return 返回路径指向的数据
         */
        private static double SumPath(LineTextSession node, string path)
        {
            double sum;

            // A path with no "[x]" is read directly: an absent key contributes 0, and otherwise
            // the raw value is converted with 0.0 as the fallback.
            if (!path.Contains("[x]"))
            {
                if (!node.Contains(path))
                {
                    return 0;
                }
                ((TextSession) node).SetKey(path);
                return StringUtil.ToDouble(node.GetRaw(), 0.0);
            }

            sum = 0.0;
            var length = path.Length;
            // Only the first "[x]" is replaced here; the suffix may hold more markers, which the
            // recursive call expands. For "$.a[x].b" where a has 3 elements, the result is the sum
            // of "$.a[0].b", "$.a[1].b" and "$.a[2].b".
            var markerIndex = path.IndexOf("[x]");
            var prefix = StringUtil2.SubstringRange(path, 0, markerIndex);
            var suffix = StringUtil2.SubstringRange(path, markerIndex + "[x]".Length, length);

            ((TextSession) node).SetKey(prefix);
            // The count is read right after SetKey(prefix), so it refers to the prefix position;
            // each recursive call sets the key again for its own path.
            var count = node.GetCount();
            for (var i = 0; i < count; i++)
            {
                var buffer = new SqlTextBuilder();
                buffer.Append(prefix);
                buffer.Append("[");
                buffer.Append((object) i);
                buffer.Append("]");
                buffer.Append(suffix);
                sum += SumPath(node, buffer.ToString());
            }

            return sum;
        }
    }
}
