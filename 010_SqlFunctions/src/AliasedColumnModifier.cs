/*
 * Assigns generated aliases to select-list columns that lack one, and wraps sub-queries found in
 * the column list as columns. AliasedColumnModifier overrides the column visit. It rebuilds
 * unaliased constant, operation and sub-query columns with the same expression under a new alias.
 * SubQueryColumnModifier overrides the expression visit. Only while _clause is COLUMNS, it turns a
 * sub-query expression into a SqlSubQueryColumn that carries its built SQL text.
 */
namespace SqlFunctions {
    internal sealed class AliasedColumnModifier : EvdeFen.Sql.SqlModifier {
        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
            if (column is EvdeFen.Sql.SqlConstantColumn) {
                ColumnRuleThree rule = new ColumnRuleThree();
                string alias = null;
                if (column.GetAlias() == null) {
                    // When rule.iQ accepts the column, its expression is cast to
                    // SqlValueExpression and the alias comes from StringUtil2.d applied to that
                    // expression's parameter name; otherwise the counter supplies it.
                    if (rule.iQ(column)) {
                        EvdeFen.Sql.SqlValueExpression valueExpr = (EvdeFen.Sql.SqlValueExpression)column.GetExpr();
                        string parameterName = valueExpr.GetParameterName();
                        alias = StringUtil2.d(parameterName, 2);
                    } else {
                        // Post-increment makes a fresh instance name its first such column
                        // Column0, then Column1, and so on. The counter is shared by all three
                        // column kinds and never reset, so reusing one instance keeps counting.
                        alias = "Column" + (_columnCounter++);
                    }
                    EvdeFen.Sql.SqlConstantColumn constantColumn = (EvdeFen.Sql.SqlConstantColumn)column;
                    return new EvdeFen.Sql.SqlConstantColumn(alias, (EvdeFen.Sql.SqlValueExpression)constantColumn.GetExpr());
                }
            } else if (column is EvdeFen.Sql.SqlOperationColumn) {
                if (column.GetAlias() == null) {
                    string alias = "Column" + (_columnCounter++);
                    EvdeFen.Sql.SqlOperationColumn operationColumn = (EvdeFen.Sql.SqlOperationColumn)column;
                    return new EvdeFen.Sql.SqlOperationColumn(alias, (EvdeFen.Sql.SqlOperationExpression)operationColumn.GetExpr());
                }
            } else if (column is EvdeFen.Sql.SqlSubQueryColumn) {
                if (column.GetAlias() == null) {
                    string alias = "Column" + (_columnCounter++);
                    EvdeFen.Sql.SqlSubQueryColumn subQueryColumn = (EvdeFen.Sql.SqlSubQueryColumn)column;
                    return new EvdeFen.Sql.SqlSubQueryColumn(alias, (EvdeFen.Sql.SqlSubQueryExpression)subQueryColumn.GetExpr());
                }
            }
            // Columns that already have an alias, and columns of any other kind, are passed to the
            // base visitor unchanged.
            return base.Visit(column);
        }
        private int _columnCounter = 0;
        public AliasedColumnModifier() {
        }
    }
    internal sealed class SubQueryColumnModifier : EvdeFen.Sql.SqlModifier {
        protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expr) {
            if (expr is EvdeFen.Sql.SqlSubQueryExpression && _clause == EvdeFen.Sql.CLAUSE_TYPE.COLUMNS) {
                EvdeFen.Sql.SqlSubQueryExpression subQuery = (EvdeFen.Sql.SqlSubQueryExpression)expr;
                // The sub-query's statement is turned into text by a new SqlBuilder and stored
                // together with the original expression.
                return new EvdeFen.Sql.SqlSubQueryColumn(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build((EvdeFen.Sql.SqlStatement)subQuery.GetQuery()), false, subQuery);
            }
            return base.Visit(expr);
        }
        public SubQueryColumnModifier() {
        }
    }
}
