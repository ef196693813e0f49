using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Removes ORDER BY items that evaluate to a constant string, whether written directly or
    /// reached through a select-list alias. Returning null from Visit drops the item.
    /// </summary>
    internal sealed class OrderByAliasResolver : SqlModifier
    {
        #region Method

        protected override SqlOrderSpec Visit(SqlOrderSpec pParam)
        {
            SqlExpression l_expression = pParam.GetExpr();
            if (l_expression is SqlGeneralColumn)
            {
                string l_alias = ((SqlGeneralColumn)l_expression).GetAlias();
                // Match the columns by the alias.
                AliasComparer<SqlColumn> l_comparer = new AliasComparer<SqlColumn>();
                l_comparer.SetAlias(l_alias);
                // Find the select list columns with the alias.
                SqlCollection<SqlColumn> l_columns = new SqlCollection<SqlColumn>();
                SqlUtilities.FetchElement(_statement.GetColumns(), l_columns, l_comparer);
                // The alias is resolved only when exactly one select column matches and that
                // column is constant. A wildcard also counts as a match, so a SELECT with * never
                // resolves the alias and the item is kept.
                if (l_columns.Size() == 1 && l_columns.Get(0).IsEvaluatable())
                {
                    l_expression = l_columns.Get(0).GetExpr();
                }
                else
                {
                    return pParam;
                }
            }
            // Only string constants are dropped. Numeric constants are kept, since they may be
            // positional ORDER BY references.
            if (l_expression.IsEvaluatable() && l_expression.Evaluate().GetValueType() == SqlValueType.STRING)
            {
                return null;
            }

            return pParam;
        }

        #endregion

        #region Comparer

        private sealed class AliasComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
        {
            private string alias;

            /// <summary>
            /// Set the value.
            /// </summary>
            /// <param name="pValue">The specified value</param>
            public void SetAlias(string pValue)
            {
                alias = pValue;
            }

            /// <summary>
            /// Compares the specified element to this object using the same algorithm as String matching.
            /// </summary>
            /// <param name="pCol">The SqlColumn object</param>
            /// <returns>This object is less than, equal to or greater than the target object</returns>
            public int CompareTo(TColumn pCol)
            {
                if (null == (object)pCol)
                {
                    return -1;
                }
                // An alias match returns 0, meaning equal. A wildcard column also returns 0,
                // because it may hide a column with that alias.
                if (StringUtil.sx(alias, pCol.GetAlias()))
                {
                    return 0;
                }
                if (pCol is SqlWildcardColumn)
                {
                    return 0;
                }
                return -1;
            }
        }

        #endregion
    }
}
