/*
 * Rewrites parsed SQL trees as they pass through the SqlModifier visitor. Scalar function columns
 * named with an "fn " prefix are renamed to their plain names. UCASE, LCASE, TIMESTAMPADD and
 * TIMESTAMPDIFF map to UPPER, LOWER, DATEADD and DATEDIFF, and the last two get a unit string in
 * place of an SQL_TSI_ keyword. Comparison criteria that name a relative-date literal are replaced
 * with comparisons against that literal's start and end expressions, which DateLiteralRegistry
 * supplies. Before that, a connection flag can unwrap certain CAST comparisons into time
 * comparisons. The connection must be set through SetConnection before columns are visited.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    /// <summary>
    /// Each rewrite builds a new node rather than editing the criteria it receives;
    /// ConvertIntervalParameter is the exception, since it edits the parameter collection it is
    /// given.
    /// </summary>
    internal class DateLiteralModifier: SqlModifier
	{
        /// <summary>
        /// Read without a null check in Visit(SqlColumn); Visit(SqlConditionNode) checks it for
        /// null before reading its flag.
        /// </summary>
        protected internal ConnectionBase connection;
        public void SetConnection(ConnectionBase value)
        {
            connection = value;
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            // The option defaults to true, so renaming runs unless AllowScalarFunctions is turned
            // off.
            bool flag = connection.GetOptionFlag(DbOptions.AllowScalarFunctions, true);
            if (flag && column is SqlFormulaColumn && ((SqlFormulaColumn)column).IsScalarFunction())
            {
                string columnName = column.GetColumnName();
                string text = "";
                SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)column).GetParameters();
                // The prefix test is case-sensitive and needs the trailing space; a name without
                // it leaves text empty, so the column is not rebuilt.
                flag = columnName.StartsWith("fn ");
                if (flag)
                {
                    // Any other name after the prefix is kept in stripped form, so "fn CONCAT"
                    // becomes CONCAT even though it is not in the mapping below.
                    text = columnName.Substring("fn ".Length);
                    flag = Utilities.EqualsIgnoreCase("UCASE", text);
                    if (flag)
                    {
                        text = "UPPER";
                    }
                    else { 
                        flag = Utilities.EqualsIgnoreCase("LCASE", text);
                        if (flag)
                        {
                            text = "LOWER";
                        }
                        else {
                            flag = Utilities.EqualsIgnoreCase("TIMESTAMPADD", text);
                            if (flag)
                            {
                                text = "DATEADD";
                                // The unit keyword in the first parameter is replaced by a string,
                                // so TIMESTAMPADD(SQL_TSI_DAY, 1, d) becomes DATEADD('day', 1, d).
                                ConvertIntervalParameter(parameters);
                            }
                            else {
                                flag = Utilities.EqualsIgnoreCase("TIMESTAMPDIFF", text);
                                if (flag)
                                {
                                    text = "DATEDIFF";
                                    ConvertIntervalParameter(parameters);
                                }
                            }
                        }
                    }
                }
                // text is empty only when the name lacked the prefix or was exactly "fn ".
                flag = !Utilities.IsNullOrEmpty(text);
                if (flag)
                {
                    // The rebuilt column keeps the alias, the over clause and the same parameter
                    // collection, including any unit replaced above.
                    column = new SqlFormulaColumn(text, column.GetAlias(), parameters, ((SqlFormulaColumn)column).GetOverClause());
                }
            }
            // Visiting continues on the possibly replaced column, so nested expressions are still
            // processed.
            return base.Visit(column);
        }

        /// <summary>
        /// Only SqlCriteria nodes are rewritten; other condition nodes go straight to the base
        /// visitor.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode con)
        {
            SqlConditionNode result;
            if (con is SqlCriteria)
            {
                // CAST unwrapping is off unless this connection flag is set, and it is skipped
                // when no connection has been set.
                bool flag = connection != null && connection.GetFlag("EnablePowerBICriteriaModifier", false);
                if (flag)
                {
                    con = RewriteTimeCast((SqlCriteria)con);
                }
				// Date rewriting runs on the output of the CAST step and may return an AND
				// condition instead of a criteria; base.Visit then walks whatever comes back.
				con = RewriteDateCriteria((SqlCriteria)con);
            }
			result = base.Visit(con);

			return result;
		}

        /// <summary>
        /// Replaces a relative-date literal in a &lt;, &gt; or = comparison with the bound of its
        /// range that keeps the meaning. x &lt; TODAY becomes x &lt; RangeStart, x &gt; TODAY
        /// becomes x &gt;= RangeEnd, and x = TODAY becomes x &gt;= RangeStart AND x &lt; RangeEnd.
        /// Other operators, and criteria with no literal on either side, come back unchanged.
        /// FindHandler can throw for a literal with a bad parameter.
        /// </summary>
        protected internal virtual SqlConditionNode RewriteDateCriteria(SqlCriteria criteria)
        {
            ComparisonType @operator = criteria.GetOperator();
            SqlExpression left = criteria.GetLeft();
            SqlExpression right = criteria.GetRight();
            SqlExpression sqlExpression = null;
            SqlExpression sqlExpression2 = null;
            bool flag = false;
            bool flag2 = false;
			SqlConditionNode result = null;
			DateLiteral literal;
            SqlCriteria newCriteria;
            SqlCriteria upperCriteria;
            // For <, a literal on the left contributes its end and a literal on the right its
            // start.
            if (@operator == ComparisonType.SMALLER)
            {
                if (left is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)left, connection);
                    if (literal != null)
                    {
						sqlExpression = literal.RangeEnd();
                        flag = true;
                    }
                }
                if (right is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)right, connection);
                    if (literal != null)
                    {
						sqlExpression2 = literal.RangeStart();
                        flag2 = true;
                    }
                }
                if (flag && !flag2)
                {
                    // TODAY < x means x is at or after the next midnight, hence RangeEnd <= x.
                    newCriteria = new SqlCriteria(sqlExpression, ComparisonType.SMALLER_EQUAL, criteria.GetCustomOp(), right, criteria.GetEscape());
                    result = newCriteria;
                    return result;
                }
                if (!flag && flag2)
                {
					newCriteria = new SqlCriteria(left, @operator, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
					result = newCriteria;
                    return result;
                }
                // With literals on both sides, the left range's end is compared with the right
                // range's start: YESTERDAY < TODAY becomes base midnight <= base midnight, which
                // is true.
                if (flag && flag2)
                {
					newCriteria = new SqlCriteria(sqlExpression, ComparisonType.SMALLER_EQUAL, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
					result = newCriteria;
                    return result;
                }
            }
            else if (@operator == ComparisonType.BIGGER)
            {
                // For > the roles swap: a left literal gives its start and a right literal its
                // end.
                if (left is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)left, connection);
                    if (literal != null)
                    {
						sqlExpression = literal.RangeStart();
                        flag = true;
                    }
                }
                if (right is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)right, connection);
                    if (literal != null)
                    {
						sqlExpression2 = literal.RangeEnd();
                        flag2 = true;
                    }
                }
                if (flag && !flag2)
                {
                    // The operator stays > here, so TODAY > x becomes RangeStart > x, meaning x
                    // lies before the range.
                    newCriteria = new SqlCriteria(sqlExpression, @operator, criteria.GetCustomOp(), right, criteria.GetEscape());
                    result = newCriteria;
                    return result;
                }
                if (!flag && flag2)
                {
					// x > TODAY means x is at or after the next midnight, hence x >= RangeEnd.
					newCriteria = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
					result = newCriteria;
                    return result;
                }
                if (flag && flag2)
                {
					newCriteria = new SqlCriteria(sqlExpression, ComparisonType.BIGGER_EQUAL, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
					result = newCriteria;
                    return result;
                }
            }
            else if (@operator == ComparisonType.EQUAL)
            {
                // Either side may hold the literal; both bounds come from it, and the other side
                // becomes the expression being tested.
                if (left is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)left, connection);
                    if (literal != null)
                    {
						sqlExpression = literal.RangeStart();
                        sqlExpression2 = literal.RangeEnd();
                        flag = true;
                    }
                }
                if (right is SqlFormulaColumn)
                {
                    literal = DateLiteralRegistry.FindHandler((SqlFormulaColumn)right, connection);
                    if (literal != null)
                    {
                        sqlExpression = literal.RangeStart();
                        sqlExpression2 = literal.RangeEnd();
                        flag2 = true;
                    }
                }
                if (flag && !flag2)
                {
                    // The literal is on the left, so right is tested against both bounds: TODAY =
                    // x becomes x >= start AND x < end.
                    newCriteria = new SqlCriteria(right, ComparisonType.BIGGER_EQUAL, criteria.GetCustomOp(), sqlExpression, criteria.GetEscape());
                    upperCriteria = new SqlCriteria(right, ComparisonType.SMALLER, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
                    SqlCondition condition = new SqlCondition(newCriteria, SqlLogicalOperator.And, upperCriteria);
                    result = condition;
                    return result;
                }
                if (!flag && flag2)
                {
                    newCriteria = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, criteria.GetCustomOp(), sqlExpression, criteria.GetEscape());
                    upperCriteria = new SqlCriteria(left, ComparisonType.SMALLER, criteria.GetCustomOp(), sqlExpression2, criteria.GetEscape());
                    SqlCondition condition = new SqlCondition(newCriteria, SqlLogicalOperator.And, upperCriteria);
                    result = condition;
                    return result;
                }
                // Two literals compared for equality have no range form, so an exception is raised
                // instead.
                if (flag && flag2)
                {
                    throw new Exception(ErrorThrower.W("Equals is not supported in date literals.", new object[0]));
                }
            }
            if (result != null)
            {
                return result;
            }
            // result is still null here when no branch returned, so the original criteria object
            // is handed back.
            return criteria;
        }
        /// <summary>
        /// Makes a new instance of the modifier's runtime type through its parameterless
        /// constructor. The connection is not copied, so SetConnection must be called on the clone.
        /// A null argument returns null.
        /// </summary>
        public static DateLiteralModifier CreateClone(DateLiteralModifier modifier)
        {
            DateLiteralModifier result;
            if (modifier == null)
            {
                result = null;
            }
            else
            {
                result = (DateLiteralModifier)Activator.CreateInstance(modifier.GetType());
            }
            return result;
        }
        /// <summary>
        /// Unwraps a CAST on the left when its first cast argument equals 6 and the right side is a
        /// value, or a list of values, beginning with "1899-12-30 ". The cast's inner expression is
        /// then compared against CAST('&lt;time part&gt;', 'TIME'). Example: CAST(col, ...) =
        /// '1899-12-30 08:15:00' becomes col = CAST('08:15:00', 'TIME'). Any shape that does not
        /// fit returns the criteria as given.
        /// </summary>
        private static SqlCriteria RewriteTimeCast(SqlCriteria criteria)
        {
            SqlExpression left = criteria.GetLeft();
            SqlExpression right = criteria.GetRight();
            bool flag = left is SqlFormulaColumn && Utilities.EqualsIgnoreCase("CAST", ((SqlFormulaColumn)left).GetColumnName()) && (right is SqlValueExpression || right is SqlExpressionList);
            SqlCriteria result;
            if (flag)
            {
                SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)left;
                // Because of the short-circuit &&, GetCastArguments is consulted only when the
                // CAST has at least two parameters.
                flag = (sqlFormulaColumn.GetParameters().Size() >= 2 && (CastFunction.GetCastArguments(sqlFormulaColumn)[0] == 6));
                if (flag)
                {
                    // left is replaced before the right side is checked, but this local is used
                    // only if the whole rewrite succeeds; the early returns hand back the original
                    // criteria.
                    left = sqlFormulaColumn.GetParameters().Get(0);
                    flag = (right is SqlValueExpression && ((SqlValueExpression)right).GetParameterValueAsString().StartsWith("1899-12-30 "));
                    if (flag)
                    {
                        SqlCollection<SqlExpression> castParameters = new SqlCollection<SqlExpression>();
                        // Substring(11) drops the 11 characters of "1899-12-30 " and keeps only
                        // the time text.
                        castParameters.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)right).GetParameterValueAsString().Substring(11)));
                        castParameters.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
                        right = new SqlFormulaColumn("CAST", castParameters);
                    }
                    else
                    {
                        // A single value without the prefix also lands here and, not being a list,
                        // returns the original criteria.
                        flag = (right is SqlExpressionList);
                        if (flag)
                        {
                            SqlExpressionList sqlExpressionList = (SqlExpressionList)right;
                            SqlExpression[] array = new SqlExpression[sqlExpressionList.GetExprList().Length];
                            for (int i = 0; i < sqlExpressionList.GetExprList().Length; i++)
                            {
                                SqlExpression sqlExpression = sqlExpressionList.GetExprList()[i];
                                // Every list element must carry the prefix; one element that does
                                // not abandons the whole rewrite.
                                flag = (sqlExpression is SqlValueExpression && ((SqlValueExpression)sqlExpression).GetParameterValueAsString().StartsWith("1899-12-30 "));
                                if (flag)
                                {
                                    SqlCollection<SqlExpression> castParameters = new SqlCollection<SqlExpression>();
                                    castParameters.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)sqlExpression).GetParameterValueAsString().Substring(11)));
                                    castParameters.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
                                    array[i] = new SqlFormulaColumn("CAST", castParameters);
                                }
                                else
                                {
                                    result = criteria;
                                    return result;
                                }
                            }
                            // The list is built only after all elements are converted, so a partly
                            // converted list never replaces the original.
                            right = new SqlExpressionList(array);
                        }
                        else
                        {
                            result = criteria;
                            return result;
                        }
                    }
                    // Operator, custom operator and escape are taken from the original criteria;
                    // only the two sides change.
                    criteria = new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape());
                }
            }
            result = criteria;
            return result;
        }

		/// <summary>
		/// Replaces a leading SQL_TSI_ keyword column, matched case-insensitively, with a string
		/// value naming the unit: FRAC_SECOND becomes millisecond, and the others map to their own
		/// lowercase name. The collection is edited in place, which is how the caller's rebuilt
		/// formula sees the change. A null or empty collection, a first parameter that is not a
		/// general column, or an unknown keyword leaves it as is.
		/// </summary>
		private void ConvertIntervalParameter(SqlCollection<SqlExpression> parameters)
        {
            bool flag = parameters != null && parameters.Size() > 0 && parameters.Get(0) is SqlGeneralColumn;
            if (flag)
            {
                string columnName = ((SqlGeneralColumn)parameters.Get(0)).GetColumnName();
                string text = "";
                flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_FRAC_SECOND");
                if (flag)
                {
                    text = "millisecond";
                }
                else
                {
                    flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_SECOND");
                    if (flag)
                    {
                        text = "second";
                    }
                    else
                    {
                        flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_MINUTE");
                        if (flag)
                        {
                            text = "minute";
                        }
                        else
                        {
                            flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_HOUR");
                            if (flag)
                            {
                                text = "hour";
                            }
                            else
                            {
                                flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_DAY");
                                if (flag)
                                {
                                    text = "day";
                                }
                                else
                                {
                                    flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_WEEK");
                                    if (flag)
                                    {
                                        text = "week";
                                    }
                                    else
                                    {
                                        flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_MONTH");
                                        if (flag)
                                        {
                                            text = "month";
                                        }
                                        else
                                        {
                                            flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_QUARTER");
                                            if (flag)
                                            {
                                                text = "quarter";
                                            }
                                            else
                                            {
                                                flag = Utilities.EqualsIgnoreCase(columnName, "SQL_TSI_YEAR");
                                                if (flag)
                                                {
                                                    text = "year";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                flag = !Utilities.IsNullOrEmpty(text);
                if (flag)
                {
                    parameters.Set(0, new SqlValueExpression(SqlValueType.STRING, text));
                }
            }
        }
    }
}
