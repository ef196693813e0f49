/*
 * Rewrites column references that point into a subquery so they use the subquery's selected
 * columns, and filters table parts by type and alias. ColumnQualifierRule swaps a matching column
 * for the select-list column, first normalized with a JoinQualifierRule for the same subquery.
 * JoinQualifierRule qualifies columns with the subquery alias and sends formula columns back
 * through a ColumnQualifierRule it creates once and keeps, so the two rules call each other
 * through NormalizationHelpers.NormalizeExpression. TablePartFilter rebuilds tables by part type
 * and gives opposite Accept and Unwind answers for the same input.
 */
namespace SqlFunctions
{
    #region ColumnRebinderBase

    internal sealed class ColumnQualifierRule : ColumnRebinderBase
    {

        /// <summary>
        /// The subquery
        /// </summary>
        private readonly EvdeFen.Sql.SqlTable subQuery = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="subQuery"> SubQuery.</param>
        public ColumnQualifierRule(EvdeFen.Sql.SqlTable subQuery)
        {
            this.subQuery = subQuery;
        }

        /// <summary>
        /// Modify the left expression if true and modify the right expression if false.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>
        /// true modify the left expression, otherwise, modify the right expression.
        /// </returns>
        public bool Matches(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right)
        {
            // Only general columns can be rebound, so any other left expression is a non-match.
            if (!(left is EvdeFen.Sql.SqlGeneralColumn))
            {
                return false;
            }

            EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)left;

            // A column with no table may belong to the subquery; a qualified column matches only
            // if StringUtil.sx holds for its table alias and the subquery alias.
            if (column.GetTable() != null && !StringUtil.sx(column.GetTable().GetAlias(), this.subQuery.GetAlias()))
            {
                return false;
            }

            // True on the first select column whose alias passes StringUtil.sx against the column
            // name; an empty select list gives false.
            foreach (EvdeFen.Sql.SqlColumn c in this.subQuery.GetQuery().GetColumns())
            {
                if (StringUtil.sx(column.GetColumnName(), c.GetAlias()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recasting an expression if need.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>A recasting expression.</returns>
        public EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right)
        {
            if (!(left is EvdeFen.Sql.SqlGeneralColumn))
            {
                return left;
            }

            EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)left;
            EvdeFen.Sql.SqlColumn origin = null;

            // Repeats the select-list search from Matches but skips the table-alias check, so a
            // direct call can rebind a column qualified with another alias.
            foreach (EvdeFen.Sql.SqlColumn c in this.subQuery.GetQuery().GetColumns())
            {
                if (StringUtil.sx(column.GetColumnName(), c.GetAlias()))
                {
                    origin = c;
                    break;
                }
            }

            // With no matching select column, the same left object is returned unchanged.
            if (null == origin)
            {
                return left;
            }

            // The select column is itself normalized against the subquery with a
            // JoinQualifierRule, and the cast assumes that result is still a SqlColumn.
            EvdeFen.Sql.SqlColumn copy = (EvdeFen.Sql.SqlColumn)NormalizationHelpers.NormalizeExpression(origin, null, new JoinQualifierRule(this.subQuery));
            EvdeFen.Sql.SqlGeneralColumn general = (EvdeFen.Sql.SqlGeneralColumn)left;
            // With at least one join in the subquery, the table comes from the select column; with
            // zero joins, the outer column keeps its own table.
            EvdeFen.Sql.SqlTable table = this.subQuery.GetQuery().GetJoins().Size() > 0 ? origin.GetTable() : general.GetTable();
            // The outer column's alias is passed on only when there is no right expression;
            // otherwise null is passed.
            string alias = right != null ? null : column.GetAlias();
            return new ColumnBuilder().e(copy).C(table).h(alias).d();
        }
    }

    internal sealed class JoinQualifierRule : ColumnRebinderBase
    {
        /// <summary>
        /// The main table
        /// </summary>
        private readonly EvdeFen.Sql.SqlTable table = null;

        /// <summary>
        /// Created on the first formula column found in Rewrite and reused for every later one.
        /// </summary>
        private ColumnQualifierRule columnRule;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="table"> Main table.</param>
        public JoinQualifierRule(EvdeFen.Sql.SqlTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Modify the left expression if true and modify the right expression if false.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>
        /// true modify the left expression, otherwise, modify the right expression.
        /// </returns>
        public bool Matches(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right)
        {
            // A wildcard column with a COUNT formula as right, as in COUNT(*), is reported as a
            // non-match.
            if (left is EvdeFen.Sql.SqlWildcardColumn && right is EvdeFen.Sql.SqlFormulaColumn && StringUtil.sx("COUNT", ((EvdeFen.Sql.SqlFormulaColumn)right).GetColumnName()))
            {
                return false;
            }

            return left is EvdeFen.Sql.SqlGeneralColumn;
        }

        /// <summary>
        /// Recasting an expression if need.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>A recasting expression.</returns>
        public EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right)
        {
            // Any join in the subquery leaves every column unchanged.
            if (this.table.GetQuery().GetJoins().Size() > 0)
            {
                return left;
            }

            // The cast relies on callers having checked Matches, which only accepts general
            // columns.
            EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)left;

            // When a right expression is present, no select-list lookup is done; left is qualified
            // with a new table that carries only the subquery alias.
            if (null != right)
            {
                return new ColumnBuilder().e(left).C(new EvdeFen.Sql.SqlTable(this.table.GetAlias())).d();
            }

            foreach (EvdeFen.Sql.SqlColumn c in this.table.GetQuery().GetColumns())
            {
                if (StringUtil.sx(column.GetColumnName(), c.GetAlias()))
                {
                    // A formula column is not placed directly; the outer column goes back through
                    // normalization with the ColumnQualifierRule, which replaces it with the
                    // normalized formula.
                    if (c is EvdeFen.Sql.SqlFormulaColumn)
                    {
                        if (this.columnRule == null)
                        {
                            this.columnRule = new ColumnQualifierRule(this.table);
                        }

                        return NormalizationHelpers.NormalizeExpression(left, right, this.columnRule);
                    }

                    // A non-formula select column replaces the outer column, qualified with the
                    // subquery alias.
                    return new ColumnBuilder().e(c).C(new EvdeFen.Sql.SqlTable(this.table.GetAlias())).d();
                }
            }

            // With no matching select column, the outer column itself is qualified with the
            // subquery alias.
            return new ColumnBuilder().e(left).C(new EvdeFen.Sql.SqlTable(this.table.GetAlias())).d();
        }
    }

    #endregion

    #region TablePartFilter

    internal sealed class TablePartFilter : EvdeFen.Sql.ITableMatch
    {
        /// <summary>
        /// Set only by the constructor; when false, Accept always returns true and Unwind always
        /// returns false.
        /// </summary>
        private bool enabled = false;

        public TablePartFilter(bool s)
        {
            enabled = s;
        }

        /// <summary>
        /// Builds a new SqlTable from the parts that the given part type uses; SimpleTable and
        /// JoinPart keep catalog, schema, name and alias.
        /// </summary>
        public EvdeFen.Sql.SqlTable Create(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType type)
        {
            if (EvdeFen.Sql.TablePartType.SimpleTable == type)
            {
                return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
            }
            else if (EvdeFen.Sql.TablePartType.NestedJoin == type)
            {
                return new EvdeFen.Sql.SqlTable(table.GetAlias(), table.GetNestedJoin());
            }
            else if (EvdeFen.Sql.TablePartType.NestedQuery == type)
            {
                return new EvdeFen.Sql.SqlTable(table.GetQuery(), table.GetAlias());
            }
            else if (EvdeFen.Sql.TablePartType.JoinPart == type)
            {
                return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
            }
            // Any other part type keeps only the name and alias.
            return new EvdeFen.Sql.SqlTable(table.GetName(), table.GetAlias());
        }

        public bool Accept(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType type)
        {
            // The negated condition is true only when type is SimpleTable, the filter is enabled
            // and IsRegularAlias holds; Accept rejects just that case.
            if (!(EvdeFen.Sql.TablePartType.SimpleTable != type || !enabled || !IsRegularAlias(table.GetAlias())))
            {
                return false;
            }
            return true;
        }

        public bool Unwind(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType type)
        {
            // Same condition as Accept with the results flipped, so for any input Unwind returns
            // the opposite of Accept.
            if (!(EvdeFen.Sql.TablePartType.SimpleTable != type || !enabled || !IsRegularAlias(table.GetAlias())))
            {
                return true;
            }
            return false;
        }

        static bool IsRegularAlias(string alias)
        {
            // Returns the negation of SqlTokenizerHelper.e for the alias.
            return !SqlTokenizerHelper.e(alias);
        }
    }

    #endregion
}
