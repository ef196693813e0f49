/*
 * Rewrites each value expression that ParameterChecker.i accepts into a positional placeholder
 * "$n". Each distinct parameter name gets one number, given in order of first appearance and
 * matched case-insensitively. For each name it records that position and a data-type marker.
 * CaptureLimitOffset must run before the visit, so that parameters standing in for the statement's
 * LIMIT or OFFSET expression are marked with type 16. RemapParameters later uses the same map to
 * move caller parameters into placeholder order and to retype the marked ones.
 */
using System;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal class ParameterRewriter : SqlModifier
    {
        /// <summary>
        /// Positions are 1-based to match "$1", "$2", and so on; RemapParameters subtracts 1 to get
        /// a collection index.
        /// </summary>
        private int nextIndex = 1;
        /// <summary>
        /// Each entry is {data type, position}; a data type of -99 means the caller's parameter
        /// keeps its own type.
        /// </summary>
        private AliasDictionary<string, object[]> parameterMap = new AliasDictionary<string, object[]>();
        private SqlExpression limitExpr = null;
        private SqlExpression offsetExpr = null;

        public void CaptureLimitOffset(SqlStatement statement)
        {
            // For anything other than a SELECT both expressions stay null, so no parameter is ever
            // marked.
            if (!(statement is SqlSelectStatement))
            {
                return;
            }
            this.limitExpr = ((SqlSelectStatement)statement).GetLimitExpr();
            this.offsetExpr = ((SqlSelectStatement)statement).GetOffsetExpr();
        }

        protected override SqlExpression Visit(SqlExpression expression)
        {
            SqlExpression result;
            if (!ParameterChecker.i(expression))
            {
                result = base.Visit(expression);
            }
            else
            {
                SqlValueExpression valueExpression = (SqlValueExpression)expression;
                string parameterName = valueExpression.GetParameterName();
                // A name beginning with "@" is passed through StringUtil3.N with 1 before keying;
                // a name for which StringHelper.Ro holds is keyed as it is.
                if (!StringHelper.Ro(parameterName) && parameterName.StartsWith("@"))
                {
                    parameterName = StringUtil3.N(parameterName, 1);
                }
                // Lowercasing makes "Id" and "ID" share one placeholder.
                string key = parameterName.ToLower();
                object[] entry;
                int position;
                // A repeated name reuses its slot, so names a, b, a become $1, $2, $1 and the
                // counter advances only twice.
                if (this.parameterMap.ContainsKey(key))
                {
                    entry = this.parameterMap.R(key);
                    position = (int)entry[1];
                }
                else
                {
                    int next = this.nextIndex++;
                    position = next;
                    entry = new object[]
                    {
                        -99,
                        position
                    };
                    this.parameterMap.R(key, entry);
                }
                // This check runs on every visit, even when the entry already exists, so a name
                // used both in WHERE and in LIMIT is marked 16 for all of its uses.
                if (ReferenceEquals(this.limitExpr, expression) || ReferenceEquals(this.offsetExpr, expression))
                {
                    entry[0] = 16;
                }
                // The original value expression is replaced by the placeholder; position 3 yields
                // "$3".
                SqlValueExpression placeholder = new SqlValueExpression("$" + Convert.ToString(position));
                result = placeholder;
            }
            return result;
        }

        public QueryParameterCollection RemapParameters(QueryParameterCollection parameters)
        {
            // The clone keeps the input's size and order. Parameters not in the map stay in their
            // original slot, and mapped ones overwrite slot position − 1. For example, with a at 1
            // and b at 2, the input [b, a] becomes [a, b].
            QueryParameterCollection newParameters = (QueryParameterCollection)parameters.Clone();
            for (int i = 0; i < parameters.Size(); i++)
            {
                QueryParameter parameter = parameters.Get(i);
                string key = parameter.GetName().ToLower();
                if (!this.parameterMap.ContainsKey(key))
                {
                    continue;
                }
                object[] entry = this.parameterMap.R(key);
                int dataType = (int)entry[0];
                int index = (int)entry[1] - 1;
                // Marked parameters take the recorded type and have their value replaced by its
                // string form; these calls act on the parameter object taken from the input
                // collection.
                if (dataType != -99)
                {
                    parameter.SetDataType(dataType);
                    parameter.SetValue(parameter.GetValueAsString());
                }
                newParameters.Set(index, parameter);
            }
            return newParameters;
        }
    }
}
