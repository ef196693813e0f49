/*
 * Flags columns and functions used in conditions as pseudo columns by giving their metadata an
 * "IsPseudoColumn" = "true" extra entry. Pseudo names come from two configured string lists. A
 * column can also qualify through the metadata passed to the constructor, when its extra info
 * already carries the flag. The condition visitor checks both sides of each criteria node and
 * creates metadata where a column has none. It also runs Modify on a subquery found on the right
 * side, then hands the node to the default visit.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class PseudoColumnModifier : SqlModifier
    {
        /// <summary>
        /// Configured column references as text; each may be qualified by a table and is parsed on
        /// every lookup.
        /// </summary>
        private string[] pseudoColumns;

        /// <summary>
        /// Configured function names, compared without regard to case.
        /// </summary>
        private string[] pseudoFunctions;

        /// <summary>
        /// Null when the constructor got no columns or an empty array, which skips the metadata
        /// lookup in IsPseudoColumn.
        /// </summary>
        private ColumnInfoCollection columnInfos;

        public PseudoColumnModifier(ColumnInfo[] columns)
        {
            pseudoColumns = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.PseudoColumns, null);
            pseudoFunctions = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.PseudoFunctions, null);
            if (columns != null && columns.Length > 0)
            {
                columnInfos = new ColumnInfoCollection(columns);
            }
            else
            {
                columnInfos = null;
            }
        }

        protected override SqlConditionNode Visit(SqlConditionNode c)
        {
            SqlCriteria criteria;
            // Only criteria nodes are examined; other condition nodes pass straight to the default
            // visit.
            if (c is SqlCriteria)
            {
                criteria = (SqlCriteria)c;
                // Formula columns are checked on both sides.
                if (criteria.GetLeft() is SqlGeneralColumn)
                {
                    MarkGeneralColumn((SqlGeneralColumn)criteria.GetLeft());
                }
                else
                {
                    if (criteria.GetLeft() is SqlFormulaColumn)
                    {
                        MarkFormulaColumn((SqlFormulaColumn)criteria.GetLeft());
                    }
                }

                if (criteria.GetRight() is SqlGeneralColumn)
                {
                    MarkGeneralColumn((SqlGeneralColumn)criteria.GetRight());
                }
                else if (criteria.GetRight() is SqlFormulaColumn)
                {
                    MarkFormulaColumn((SqlFormulaColumn)criteria.GetRight());
                }
                else
                {
                    // A subquery is only looked for on the right side; Modify walks the nested
                    // query with this same modifier.
                    if (criteria.GetRight() is SqlSubQueryExpression)
                    {
                        Modify(((SqlSubQueryExpression)criteria.GetRight()).GetQuery());
                    }
                }
            }

            // The default visit still runs after marking, so child nodes are visited too.
            return base.Visit(c);
        }

        private void MarkFormulaColumn(SqlFormulaColumn c)
        {
            if (IsPseudoFunction(c.GetColumnName()))
            {
                SqlColumnMeta meta = c.GetMetadata();
                if (meta == null)
                {
                    // A placeholder record holding only the formula's name and alias plus fixed
                    // default values, so the flag has metadata to live in.
                    meta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", c.GetColumnName(), c.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
                    c.SetMetadata(meta);
                }

                ColumnInfo info = meta.GetInfo();
                ItemList<string> extra = new ItemList<string>();
                extra.Add("IsPseudoColumn");
                extra.Add("true");
                // Every field is copied unchanged except extra, which is replaced by the single
                // IsPseudoColumn pair.
                meta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extra));
            }
        }

        private void MarkGeneralColumn(SqlGeneralColumn c)
        {
            string tableName = c.GetTableName();
            // An unqualified column is matched against the statement's own table name.
            if (Utilities.IsNullOrEmpty(tableName))
            {
                tableName = _statement.GetTableName();
            }

            if (IsPseudoColumn(tableName, c.GetColumnName()))
            {
                SqlColumnMeta meta = c.GetMetadata();
                if (meta == null)
                {
                    meta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", c.GetColumnName(), c.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
                    c.SetMetadata(meta);
                }

                ColumnInfo info = meta.GetInfo();
                ItemList<string> extra = new ItemList<string>();
                extra.Add("IsPseudoColumn");
                extra.Add("true");
                meta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extra));
            }
        }

        private bool IsPseudoColumn(string tableName, string columnName)
        {
            if (pseudoColumns != null)
            {
                // An empty select statement serves only as parsing context for each configured
                // entry.
                SqlStatement tables = new SqlSelectStatement(null);
                foreach (string s in pseudoColumns)
                {
                    // An entry that fails to parse is skipped, and the remaining entries are still
                    // tried.
                    try
                    {
                        SqlTokenizer tokenizer = new SqlTokenizer(s);
                        SqlExpression exp = TokenSkipper.ParseExpression(tokenizer, tables);
                        // Entries that parse to anything other than a plain column never match.
                        if (exp is SqlGeneralColumn)
                        {
                            SqlGeneralColumn gc = (SqlGeneralColumn)exp;
                            string pseudoTable = gc.GetTableName();
                            // Column names must be equal ignoring case. The tables match if either
                            // side has no table or both names are equal, so an entry "RowId"
                            // matches orders.RowId, while "orders.RowId" does not match
                            // items.RowId.
                            if ((Utilities.IsNullOrEmpty(pseudoTable) || Utilities.IsNullOrEmpty(tableName) || Utilities.EqualsIgnoreCase(tableName, pseudoTable)) && Utilities.EqualsIgnoreCase(columnName, gc.GetColumnName()))
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (columnInfos != null)
            {
                try
                {
                    if (columnInfos.ContainsName(columnName))
                    {
                        // The flag is read with false as the default, and a DetailedException from
                        // the lookup also leaves the column unflagged.
                        if ((Utilities.ParseBoolStrict(columnInfos.GetExtraInfo2(columnName, "IsPseudoColumn"), false)))
                        {
                            return true;
                        }
                    }
                }
                catch (DetailedException)
                {
                }
            }

            return false;
        }

        private bool IsPseudoFunction(string name)
        {
            if (pseudoFunctions != null)
            {
                foreach (string function in pseudoFunctions)
                {
                    if (Utilities.EqualsIgnoreCase(function, name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
