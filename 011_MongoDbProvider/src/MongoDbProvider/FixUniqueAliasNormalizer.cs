/*
 * Renames select-list column aliases that clash within the same table by appending the number of
 * clashes to the alias. Transform casts the statement and calls FixColumnAliases, which acts only
 * on a SqlSelectStatement. It takes the column list, lets MakeAliasesUnique replace clashing
 * columns with renamed copies, and stores the list back with SetColumns. Union statements and
 * other query types pass through unchanged. Any exception, including a failed cast, goes into the
 * shared list instead of stopping the run.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class FixUniqueAliasNormalizer : NormalizerBase
    {
        private IList<Exception> exceptions;

        public FixUniqueAliasNormalizer(IDataMetadata metadata, IList<Exception> exceptions)
            : base(NormalizationOptions.FixUniqueAlias, metadata)
        {
            this.exceptions = exceptions;
        }

        protected internal override void Transform(SqlStatement statement)
        {
            try
            {
                FixColumnAliases((SqlQueryStatement)statement);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        protected internal override bool ShouldApply(SqlStatement statement)
        {
            // The gate always passes. The type check happens inside FixColumnAliases instead.
            bool isTarget = true;
            return isTarget;
        }

        /// <summary>
        /// Returns the statement it received. Transform ignores that value and relies on SetColumns
        /// having updated the statement.
        /// </summary>
        private static SqlQueryStatement FixColumnAliases(SqlQueryStatement queryStatement)
        {
            SqlSelectStatement selectStatement;
            SqlCollection<SqlColumn> columns;
            SqlQueryStatement resultStatement;
            if (queryStatement is SqlSelectStatement)
            {
                selectStatement = (SqlSelectStatement)queryStatement;
                columns = selectStatement.GetColumns();

                // SetColumns stores the edited collection back on the statement after the
                // renaming.
                MakeAliasesUnique(columns, selectStatement.GetTable());
                selectStatement.SetColumns(columns);
                resultStatement = selectStatement;
            }
            else
            {
                resultStatement = queryStatement;
            }
            return resultStatement;
        }

        /// <summary>
        /// A column counts as a duplicate of another when their aliases are equal (case-sensitive
        /// string Equals) and their tables have equal aliases under NameEquality. A column with no
        /// table stands for the statement's main table. Example with three columns aliased a on one
        /// table: index 2 sees two matches and becomes a2. Index 1 then sees a and a2, one match,
        /// and becomes a1. Index 0 sees a1 and a2 and keeps a.
        /// </summary>
        private static void MakeAliasesUnique(SqlCollection<SqlColumn> columns, SqlTable table)
        {
            if (columns == null)
            {
                return;
            }
            // Counting down means columns already renamed further along no longer match. This is
            // what leaves the first occurrence with its original alias.
            int index = columns.Size() - 1;
            while (true)
            {
                if (index < 0)
                {
                    return;
                }
                SqlColumn column = columns.Get(index);
                // Because && binds tighter than ||, this keeps general columns that are not
                // wildcards, plus formula columns. Every other column is skipped.
                if (!((column is SqlGeneralColumn) && !(column is SqlWildcardColumn) || column is SqlFormulaColumn))
                {
                    index--;
                    continue;
                }
                string alias = column.GetAlias();
                int duplicateCount = 0;
                // A column with a null alias is never renamed. Other columns with a null alias are
                // never counted.
                if (alias != null)
                {
                    for (int otherIndex = 0; otherIndex < columns.Size(); otherIndex++)
                    {
                        SqlColumn otherColumn = columns.Get(otherIndex);
                        if (otherIndex == index)
                        {
                            continue;
                        }
                        if (otherColumn.GetAlias() != null)
                        {
                            bool isDuplicate = false;
                            if (alias.Equals(otherColumn.GetAlias()))
                            {
                                // When both columns name a table, their two table aliases are
                                // compared.
                                if (otherColumn.GetTable() != null && column.GetTable() != null)
                                {
                                    string otherTableAlias = otherColumn.GetTable().GetAlias();
                                    string tableAlias = column.GetTable().GetAlias();
                                    if (NameEquality.AreEqual(otherTableAlias, tableAlias))
                                    {
                                        isDuplicate = true;
                                    }
                                }
                                else if (otherColumn.GetTable() != null)
                                {
                                    // Only the other column names a table, so this column is taken
                                    // to belong to the statement's main table.
                                    string otherTableAlias = otherColumn.GetTable().GetAlias();
                                    string tableAlias = table.GetAlias();
                                    if (NameEquality.AreEqual(otherTableAlias, tableAlias))
                                    {
                                        isDuplicate = true;
                                    }
                                }
                                else if (column.GetTable() != null)
                                {
                                    // Only this column names a table, so the other column is taken
                                    // to belong to the main table.
                                    string otherTableAlias = column.GetTable().GetAlias();
                                    string tableAlias = table.GetAlias();
                                    if (NameEquality.AreEqual(otherTableAlias, tableAlias))
                                    {
                                        isDuplicate = true;
                                    }
                                }
                                else
                                {
                                    // Neither column names a table, so both belong to the main
                                    // table and the equal aliases alone make a duplicate.
                                    isDuplicate = true;
                                }
                            }
                            if (isDuplicate)
                            {
                                duplicateCount++;
                            }
                        }
                    }
                    if (duplicateCount > 0)
                    {
                        // The count is appended directly: alias total with two clashes becomes
                        // total2.
                        string newAlias = alias + duplicateCount;
                        if (column is SqlGeneralColumn)
                        {
                            // The column is replaced by a new object carrying the new alias rather
                            // than edited. Table, name and value expression are kept (parameters
                            // and over clause for formulas).
                            column = new SqlGeneralColumn(
                                column.GetTable(),
                                column.GetColumnName(),
                                newAlias,
                                column.GetValueExpr());
                        }
                        else if (column is SqlFormulaColumn)
                        {
                            column = new SqlFormulaColumn(
                                column.GetColumnName(),
                                newAlias,
                                ((SqlFormulaColumn)column).GetParameters(),
                                ((SqlFormulaColumn)column).GetOverClause());
                        }
                        // Set writes the copy back at the same index, so later iterations compare
                        // against the renamed alias.
                        columns.Set(index, column);
                    }
                }
                index--;
            }
        }
    }
}
