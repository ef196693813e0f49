/*
 * Renames duplicate column aliases in a query's select list by appending a count, after first
 * running the nested-query visitor over the statement. Unions are handled by normalizing each side
 * in turn, and other statement kinds are left alone. Only general and formula columns are renamed.
 * The column collection is updated in place and then stored back on the statement.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class AliasDisambiguator : StatementProcessorBase
    {
        /// <summary>
        /// Create a new alias disambiguator
        /// </summary>
        /// <param name="op">The child operator</param>
        /// <param name="logger">The logger</param>
        public AliasDisambiguator(StatementProcessorBase op, IList<Exception> logger) : base(op, logger) { }

        /// <summary>
        /// Rescue the column alias from the duplicated ones.
        /// </summary>
        /// <param name="pStatement">The specified sql statement</param>
        /// <param name="pMetadata">The data metadata</param>
        public override void Normalize(SqlStatement pStatement, IDataMetadata pMetadata)
        {
            // Statements that are not queries pass through unchanged.
            if (!(pStatement is SqlQueryStatement))
            {
                return;
            }

            // A union has no select list of its own, so each branch is processed recursively.
            if (pStatement is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement l_union = (SqlSelectUnionStatement)pStatement;
                this.Normalize(l_union.GetLeft(), pMetadata);
                this.Normalize(l_union.GetRight(), pMetadata);
            }
            else
            {
                // The visitor receives this processor, its error list and the metadata, and runs
                // before the outer select list is examined.
                NestedQueryVisitor l_exprVisitor = new NestedQueryVisitor(this, this.L, pMetadata);

                // Resolve table references.
                pStatement.Accept(l_exprVisitor);

                SqlSelectStatement l_select = (SqlSelectStatement)pStatement;
                SqlCollection<SqlColumn> l_columns = l_select.GetColumns();
                // Walking from the last column back lets earlier columns see later renames. With
                // three columns aliased x, index 2 counts two matches and becomes x2. Index 1 then
                // counts only index 0 and becomes x1. Index 0 counts none and keeps x.
                for (int i = l_columns.Size() - 1; i >= 0; i--)
                {
                    SqlColumn l_column = l_columns.Get(i);
                    if (l_column is SqlWildcardColumn)
                    {
                        // Do nothing.
                        continue;
                    }

                    // Other column kinds still count as matches below, but they are never renamed
                    // themselves.
                    bool l_isCandidateColumn = l_column is SqlGeneralColumn || l_column is SqlFormulaColumn;
                    if (!l_isCandidateColumn)
                    {
                        continue;
                    }

                    String l_alias = l_column.GetAlias();
                    int l_dupCount = 0;

                    // A column without an alias keeps a count of zero and is never renamed.
                    // Aliases are compared with case-sensitive string equality.
                    if (null != l_alias)
                    {
                        // Count for the column name that matches the alias.
                        for (int j = 0; j < l_columns.Size(); ++j)
                        {
                            SqlColumn l_matchColumn = l_columns.Get(j);
                            if (j == i) // Skip the index of "i" itself.
                            {
                                continue;
                            }
                            else
                            {
                                if (null != l_matchColumn.GetAlias())
                                {
                                    if (l_alias.Equals(l_matchColumn.GetAlias()))
                                    {
                                        ++l_dupCount;
                                    }
                                }
                            }
                        }
                    }

                    // The suffix is the number of other columns sharing the alias at this moment,
                    // not a running index.
                    if (l_dupCount > 0)
                    {
                        // Rename alias by appending suffix.
                        String l_newAlias = l_alias + l_dupCount;
                        if (l_column is SqlGeneralColumn)
                        {
                            // Columns are rebuilt rather than edited; the copy keeps the table,
                            // name and value expression.
                            l_column = new SqlGeneralColumn(l_column.GetTable(), l_column.GetColumnName(), l_newAlias, l_column.GetValueExpr());
                        }
                        else if (l_column is SqlFormulaColumn)
                        {
                            l_column = new SqlFormulaColumn(l_column.GetColumnName(), l_newAlias, ((SqlFormulaColumn)l_column).GetParameters(), ((SqlFormulaColumn)l_column).GetOverClause());
                        }
                        l_columns.Set(i, l_column);
                    }
                }
                l_select.SetColumns(l_columns);
            }
        }
    }
}
