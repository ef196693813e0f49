/*
 * Represents one filter as SQL text, a three-valued truth value where null means unknown, and
 * optional criteria. And and Or fold known truth values, so true AND x and false OR x reduce to x.
 * And may also rewrite two criterion groups that share an owner into one group. Not changes the
 * instance it is called on instead of building a new one.
 */
namespace SqlFunctions
{
    class FilterCondition
    {
        string sqlText;
        bool? logicalValue;
        bool hasSqlText;
        /// <summary>
        /// When either side has this set, Or without force refuses to combine and returns null.
        /// </summary>
        bool keepSeparate;
        CriterionGroup criteria;
        public FilterCondition(bool hasSqlText, string sqlText, bool? logicalValue, bool keepSeparate, CriterionGroup criteria)
        {
            this.hasSqlText = hasSqlText;
            this.sqlText = sqlText;
            if (TextUtil.IsNullOrEmpty(this.sqlText))
            {
                // Null or empty text is replaced by 1=1, a condition every row satisfies.
                this.sqlText = "1=1";
            }

            this.logicalValue = logicalValue;
            this.keepSeparate = keepSeparate;
            this.criteria = criteria;
        }

        /// <summary>
        /// A side whose hasSqlText flag is false contributes 1=1 whatever text it stores. Example:
        /// a left side without SQL and a right side with text a=1 give (1=1 AND a=1).
        /// </summary>
        static string CombineSql(FilterCondition left, FilterCondition right, string op)
        {
            return string.Concat("(", left.HasSqlText() ? left.GetSqlText() : "1=1", op, right.HasSqlText() ? right.GetSqlText() : "1=1", ")");
        }

        public bool? GetLogicalValue()
        {
            return logicalValue;
        }

        public string GetSqlText()
        {
            return sqlText;
        }

        public bool HasSqlText()
        {
            return hasSqlText;
        }

        public bool IsUnknown()
        {
            return !logicalValue.HasValue;
        }

        public bool IsFalse()
        {
            return logicalValue == false;
        }

        public bool IsTrue()
        {
            return logicalValue == true;
        }

        /// <summary>
        /// TRUE on either side yields the other side's value, and when that side is unknown the
        /// other object itself is returned. Examples: true AND false gives false, true AND unknown
        /// returns other, unknown AND false gives false, and unknown AND unknown leaves the result
        /// null.
        /// </summary>
        public FilterCondition And(FilterCondition other, ISqlStatementState state)
        {
            bool? result = null;
            if (IsTrue())
            {
                if (other.IsUnknown())
                {
                    return other;
                }

                result = other.logicalValue;
            }
            else if (other.IsTrue())
            {
                if (IsUnknown())
                {
                    return this;
                }

                result = logicalValue;
            }
            else if (IsFalse() || other.IsFalse())
            {
                result = false;
            }

            bool bothHaveSql = HasSqlText() && other.HasSqlText();
            bool separate = keepSeparate || other.keepSeparate;
            CriterionGroup group = null;
            // Criteria are conjoined only when the value is still unknown, both sides carry SQL
            // and both groups share an owner.
            if (!result.HasValue && bothHaveSql)
            {
                if (criteria != null && other.criteria != null && criteria.HasSameOwner(other.criteria))
                {
                    group = criteria.Conjoin(other.criteria, PlanMode.Optimize, state.GetOptions());
                }
            }

            string text = null;
            if (group != null)
            {
                if (group.IsEmpty())
                {
                    // An empty conjoined group is treated as a filter no row satisfies, so the
                    // value becomes false.
                    result = false;
                    if (ExecutionModel.TracingEnabled)
                    {
                        ExecutionModel.TraceMessage("!!! WHERE optimization got empty filter !!!");
                    }
                }
                else
                {
                    text = "(" + group.ToWhereClause() + ")";
                    if (ExecutionModel.TracingEnabled && text != null)
                    {
                        string left = GetSqlText();
                        string right = other.GetSqlText();
                        // Traces only when the optimized text differs, ignoring case, from the
                        // plain AND of the two texts in either order.
                        bool unchanged = TextUtil.EqualsIgnoreCase(text, "((" + left + ") AND (" + right + "))") || TextUtil.EqualsIgnoreCase(text, "((" + right + ") AND (" + left + "))");
                        if (!unchanged)
                        {
                            ExecutionModel.TraceMessage("!!! WHERE optimization created new filter '" + text + "' !!!");
                        }
                    }
                }
            }

            if (text == null)
            {
                text = CombineSql(this, other, " AND ");
            }

            // The result has SQL only when both inputs do, and it stays separate if either input
            // was.
            return new FilterCondition(bothHaveSql, text, result, separate, group);
        }

        public FilterCondition Or(FilterCondition other, bool force)
        {
            if (!force && (keepSeparate || other.keepSeparate))
            {
                return null;
            }

            bool? result = null;
            // Mirrors And with FALSE as the neutral value: false OR x yields x, and TRUE on either
            // side gives true.
            if (IsFalse())
            {
                if (other.IsUnknown())
                {
                    return other;
                }

                result = other.GetLogicalValue();
            }
            else if (other.IsFalse())
            {
                if (IsUnknown())
                {
                    return this;
                }

                result = GetLogicalValue();
            }
            else if (IsTrue() || other.IsTrue())
            {
                result = true;
            }

            bool bothHaveSql = HasSqlText() && other.HasSqlText();
            string text = CombineSql(this, other, " OR ");
            // An OR result never carries criteria and is never marked separate.
            return new FilterCondition(bothHaveSql, text, result, false, null);
        }

        public FilterCondition Not()
        {
            // The text is wrapped even when hasSqlText is false, but CombineSql ignores it in that
            // case.
            sqlText = (sqlText == null) ? null : ("NOT (" + sqlText + ")");
            if (!HasSqlText())
            {
                logicalValue = true;
                return this;
            }

            // An unknown value stays unknown, since NOT of unknown is unknown.
            if (IsTrue())
            {
                logicalValue = false;
            }
            else if (IsFalse())
            {
                logicalValue = true;
            }

            return this;
        }
    }
}
