/*
 * Rewrites column references in a parsed statement so that names pointing at select-list aliases
 * are replaced by what those aliases stand for. The constructor takes a snapshot of the select
 * list, splitting it into plain (general and constant) columns and formula columns. The base
 * SqlModifier walk, started by Modify, then calls the Visit overrides, and _clause tells them
 * which clause is being visited. In ORDER BY, GROUP BY and HAVING, a name that matches a formula
 * alias becomes that formula column. Other names, and names in the select list itself, go to
 * ColumnRewriter.ResolveColumn only when the options say the source does not resolve aliases
 * itself.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    internal class AliasRewriter : SqlModifier {
        
        /// <summary>
        /// Source options; only the flag read by ShouldResolveAliases is used.
        /// </summary>
        private DbOption options;
        
        /// <summary>
        /// General and constant columns of the select list, the candidates handed to
        /// ColumnRewriter.ResolveColumn.
        /// </summary>
        private SqlCollection<SqlColumn> plainColumns;
        
        /// <summary>
        /// Formula columns of the select list, searched by alias in ORDER BY, GROUP BY and HAVING.
        /// </summary>
        private SqlCollection<SqlFormulaColumn> formulaColumns;
        
        private SqlParser parser;
        
        /// <summary>
        /// Collects the select list during construction, so the rewriter must be built on the same
        /// parser it later modifies, and it reflects that list as it was at that moment.
        /// </summary>
        public AliasRewriter(SqlParser parser, DbOption options) {
            this.options = options;
            this.parser = parser;
            this.CollectColumns();
        }
        
        private void CollectColumns() {
            this.plainColumns = new SqlCollection<SqlColumn>();
            this.formulaColumns = new SqlCollection<SqlFormulaColumn>();
            SqlCollectionEnum<SqlColumn> enumerator = this.parser.GetStatement().GetColumns().GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    SqlColumn column = enumerator.Current;
                    // Columns of any other kind, such as subquery columns, land in neither
                    // collection and so can never be alias targets.
                    if ((column is SqlGeneralColumn)) {
                        this.plainColumns.Add(column);
                    }
                    else {
                        if ((column is SqlFormulaColumn)) {
                            this.formulaColumns.Add(((SqlFormulaColumn)(column)));
                        }
                        else {
                            if ((column is SqlConstantColumn)) {
                                this.plainColumns.Add(column);
                            }
                        }
                    }
                }
            }
            finally {
                if ((enumerator != null)) {
                    enumerator.Dispose();
                }
            }
        }
        
        /// <summary>
        /// True when the source does not resolve aliases itself, so this rewriter has to.
        /// </summary>
        private bool ShouldResolveAliases() {
            return (this.options.GetSourceResolvesAliases() == false);
        }
        
        /// <summary>
        /// Only general columns in the select list, ORDER BY, GROUP BY or HAVING can be replaced;
        /// every other column comes back as the same instance, and callers compare by reference to
        /// detect a change.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column) {
            if ((column is SqlGeneralColumn)) {
                // In the select list only plain columns are candidates; formula aliases are not
                // substituted here.
                if ((this._clause == SqlModifier.CLAUSE_TYPE.COLUMNS)) {
                    if ((this.ShouldResolveAliases() == true)) {
                        column = global::ColumnRewriter.ResolveColumn(column, this.plainColumns);
                    }
                }
                else {
                    if (((this._clause == SqlModifier.CLAUSE_TYPE.ORDERBY) 
                                || ((this._clause == SqlModifier.CLAUSE_TYPE.GROUPBY) 
                                || (this._clause == SqlModifier.CLAUSE_TYPE.HAVING)))) {
                        // The formula lookup runs whether or not the source resolves aliases, and
                        // the first formula whose alias equals the name case-insensitively wins;
                        // with SELECT UPPER(name) AS u ... ORDER BY u, the u reference becomes the
                        // UPPER(name) formula column itself.
                        bool found = false;
                        SqlFormulaColumn match = null;
                        if ((column is SqlGeneralColumn)) {
                            SqlCollectionEnum<SqlFormulaColumn> enumerator = this.formulaColumns.GetEnumerator();
                            try {
                                while (enumerator.MoveNext()) {
                                    SqlFormulaColumn formula = enumerator.Current;
                                    if ((formula.HasAlias() 
                                                && Utilities.EqualsIgnoreCase(formula.GetAlias(), column.GetColumnName()))) {
                                        found = true;
                                        match = formula;
                                        break;
                                    }
                                }
                            }
                            finally {
                                if ((enumerator != null)) {
                                    enumerator.Dispose();
                                }
                            }
                        }
                        if ((found == true)) {
                            column = match;
                        }
                        else {
                            // With no formula match, the name is resolved against plain columns
                            // and any alias the resolved column carries is stripped, so the
                            // reference inside these clauses has no alias of its own.
                            if ((this.ShouldResolveAliases() == true)) {
                                column = global::ColumnRewriter.ResolveColumn(column, this.plainColumns);
                                if ((column.HasAlias() == true)) {
                                    column = RemoveAlias(column);
                                }
                            }
                        }
                    }
                }
            }
            return column;
        }
        
        /// <summary>
        /// Acts only in ORDER BY and only on specs whose expression is a column; when the column
        /// changed, a new spec keeps the direction and both nulls flags, otherwise the same
        /// instance is returned.
        /// </summary>
        protected override SqlOrderSpec Visit(SqlOrderSpec orderSpec) {
            if ((this._clause == SqlModifier.CLAUSE_TYPE.ORDERBY)) {
                if ((orderSpec.GetExpr() is SqlColumn)) {
                    SqlColumn original = ((SqlColumn)(orderSpec.GetExpr()));
                    SqlColumn visited = this.Visit(((SqlColumn)(orderSpec.GetExpr())));
                    if ((original != visited)) {
                        orderSpec = new SqlOrderSpec(visited, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls());
                    }
                }
            }
            return orderSpec;
        }
        
        /// <summary>
        /// Returns a new collection only if at least one column or order spec came back as a
        /// different instance, otherwise the original collection; items that are neither are copied
        /// as they are.
        /// </summary>
        protected override SqlCollection<T> Visit<T>(SqlCollection<T> collection) {
            SqlCollection<T> result = new SqlCollection<T>();
            bool changed = false;
            SqlCollectionEnum<T> enumerator = collection.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    T item = enumerator.Current;
                    if ((item is SqlColumn)) {
                        SqlColumn column = this.Visit(((SqlColumn)((object)(item))));
                        if (((object)(column) != (object)(item))) {
                            changed = true;
                        }
                        result.Add(((T)((object)(column))));
                    }
                    else {
                        if ((item is SqlOrderSpec)) {
                            SqlOrderSpec orderSpec = this.Visit(((SqlOrderSpec)((object)(item))));
                            if (((object)(orderSpec) != (object)(item))) {
                                // A changed order spec that is null is left out but still counts
                                // as a change, so the returned collection is one item shorter.
                                if ((orderSpec != null)) {
                                    result.Add(((T)((object)(orderSpec))));
                                }
                                changed = true;
                            }
                            else {
                                result.Add(item);
                            }
                        }
                        else {
                            result.Add(item);
                        }
                    }
                }
            }
            finally {
                if ((enumerator != null)) {
                    enumerator.Dispose();
                }
            }
            if ((changed == true)) {
                return result;
            }
            return collection;
        }
        
        /// <summary>
        /// Builds an alias-free copy: a general column keeps its table, name and value expression,
        /// a constant column keeps its value expression; columns without an alias, or of other
        /// types, are returned as given.
        /// </summary>
        private static SqlColumn RemoveAlias(SqlColumn column) {
            SqlColumn result = column;
            if ((column.HasAlias() == true)) {
                if ((column is SqlGeneralColumn)) {
                    SqlGeneralColumn general = ((SqlGeneralColumn)(column));
                    result = new SqlGeneralColumn(general.GetTable(), general.GetColumnName(), general.GetValueExpr());
                }
                else {
                    if ((column is SqlConstantColumn)) {
                        SqlConstantColumn constant = ((SqlConstantColumn)(column));
                        result = new SqlConstantColumn(((SqlValueExpression)(constant.GetExpr())));
                    }
                }
            }
            return result;
        }
    }
}
