/*
 * Builds lookup tables of formula evaluators and constant values from the columns of a parsed
 * select or cache statement. Build clears both tables, then CollectFormulas walks the column list.
 * It wraps each formula or operation column in a FormulaEvaluator and evaluates each constant
 * column once. It also recurses into nested formula parameters and subqueries. Keys are
 * upper-cased aliases and GetFormula and GetConstant upper-case their argument, so lookups ignore
 * case. SetDefaultFunctions affects only the Build calls made after it.
 */
using EvdeFen.Sql;
using System;


namespace SqlFunctions
{
    internal class FormulaRegistry : FormulaCatalog
    {
        private IConnectionExt connection;
        private string defaultFunctions;
        /// <summary>
        /// Keyed by upper-cased column alias. A later column with the same alias replaces an
        /// earlier one.
        /// </summary>
        private TypedHashtable<string, IFormula> formulas = new TypedHashtable<string, IFormula>();
        /// <summary>
        /// Holds values computed once at build time, not per row.
        /// </summary>
        private TypedHashtable<string, SqlValue> constants = new TypedHashtable<string, SqlValue>();

        public FormulaRegistry(IConnectionExt connection)
        {
            this.connection = connection;
            defaultFunctions = null;
        }

        public EvdeFen.Sql.IFormula GetFormula(string name)
        {
            string key = name.ToUpper();
            if (formulas.ContainsKey(key))
            {
                return formulas.GetItem(key);
            }
            return null;
        }

        public SqlValue GetConstant(string name)
        {
            string key = name.ToUpper();
            if (constants.ContainsKey(key))
            {
                return constants.GetItem(key);
            }
            return null;
        }

        public void SetDefaultFunctions(string functions)
        {
            defaultFunctions = functions;
        }

        public void LoadFrom(SqlParser parser, TypedHashtable<string, ColumnInfoCollection> metadataByTable)
        {
            Build(parser.GetStatement(), metadataByTable);
        }

        /// <summary>
        /// A null metadata map is replaced by an empty one. Both tables are cleared first, so a
        /// rebuild replaces earlier entries instead of merging with them. If an evaluator fails
        /// validation, the exception escapes and leaves the tables partly filled.
        /// </summary>
        public void Build(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> metadataByTable)
        {
            if (metadataByTable == null)
            {
                metadataByTable = new TypedHashtable<string, ColumnInfoCollection>();
            }
            formulas.Clear();
            constants.Clear();
            CollectFormulas(statement, metadataByTable);
        }

        /// <summary>
        /// Statements other than a select, or a cache statement that wraps one, contribute nothing.
        /// </summary>
        private void CollectFormulas(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> metadataByTable)
        {
            SqlCollection<SqlColumn> columns = null;
            SqlTable table = null;
            if (statement is SqlSelectStatement)
            {
                columns = statement.GetColumns();
                table = statement.GetTable();
            }
            else if (statement is SqlCacheStatement && ((SqlCacheStatement)statement).GetCacheStatement() != null) // Needed for numeric type correctness
            {
                columns = ((SqlCacheStatement)statement).GetCacheStatement().GetColumns();
                table = ((SqlCacheStatement)statement).GetCacheStatement().GetTable();
            }

            if (columns != null)
            {
                string tableName = "";
                if (table != null)
                {
                    // Metadata is looked up under the lowercased table name, so keys in the
                    // metadata map must be lowercase. For example, table "Orders" uses key
                    // "orders".
                    tableName = table.GetValidName();
                }
                for (int i = 0; columns != null && i < columns.Size(); i++)
                {
                    SqlColumn column = columns.Get(i);
                    ColumnInfoCollection metadata = null;
                    if (column is SqlFormulaColumn || column is SqlOperationColumn)
                    {
                        if (!Utilities.IsNullOrEmpty(tableName))
                        {
                            string key = tableName.ToLower();
                            if (metadataByTable.ContainsKey(key))
                            {
                                metadata = metadataByTable.GetItem(key);
                            }
                        }

                        SqlFormulaColumn formula;
                        if (column is SqlFormulaColumn)
                        {
                            formula = (SqlFormulaColumn)column;
                            for (int j = 0; j < formula.GetParameters().Size(); j++)
                            {
                                SqlExpression parameter = formula.GetParameters().Get(j);
                                // Each nested formula parameter, except DISTINCT, is wrapped in a
                                // one-column synthetic select on the same table. That select is
                                // collected recursively, so the parameter is also registered under
                                // its own alias. Parameters that are not formulas are skipped
                                // here.
                                if (parameter is SqlFormulaColumn)
                                {
                                    SqlFormulaColumn inner = (SqlFormulaColumn)parameter;
                                    if (Utilities.EqualsIgnoreCase(inner.GetColumnName(), "DISTINCT"))
                                    {
                                        continue;
                                    }

                                    SqlSelectStatement select = new SqlSelectStatement(null);
                                    SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
                                    innerColumns.Add((SqlColumn)parameter);
                                    select.SetColumns(innerColumns);
                                    select.SetTable(table);
                                    CollectFormulas(select, metadataByTable);
                                }
                            }
                        }
                        else if (column is SqlOperationColumn)
                        {
                            // An operation column becomes a formula named EXPR with the expression
                            // as its only parameter, keeping the alias when there is one. Create
                            // then throws if no function named EXPR can be resolved.
                            SqlCollection<SqlExpression> expressions = new SqlCollection<SqlExpression>();
                            expressions.Add(column.GetExpr());
                            string alias = null;
                            if (column.HasAlias())
                            {
                                alias = column.GetAlias();
                            }
                            if (!Utilities.IsNullOrEmpty(alias))
                            {
                                formula = new SqlFormulaColumn("EXPR", alias, expressions);
                            }
                            else
                            {
                                formula = new SqlFormulaColumn("EXPR", expressions);
                            }
                        }
                        else
                        {
                            throw ErrorFactory.O("Invalid column name '{0}'.", column.GetColumnName(), new object[0]);
                        }

                        string functions;
                        // A value set through SetDefaultFunctions overrides the connection's
                        // SourceResolvesFunctions option, which defaults to an empty string.
                        if (defaultFunctions == null)
                        {
                            functions = connection.GetOption(DbOptions.SourceResolvesFunctions, "");
                        }
                        else
                        {
                            functions = defaultFunctions;
                        }
                        // The key is the original column's alias, even when the formula was
                        // synthesized from an operation.
                        formulas.SetItem(column.GetAlias().ToUpper(), FormulaEvaluator.Create(connection, statement, formula, tableName, metadata, functions));
                    }
                    else if (column is SqlConstantColumn) // Constant Column
                    {
                        constants.SetItem(column.GetAlias().ToUpper(), column.Evaluate());
                    }
                    else if (column is SqlSubQueryColumn)
                    {
                        // A subquery's columns are collected into the same tables as the outer
                        // query's columns.
                        SqlSubQueryExpression subQuery = (SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr();
                        if (subQuery != null)
                        {
                            CollectFormulas(subQuery.GetQuery(), metadataByTable);
                        }
                    }
                }
            }
        }
    }
}
