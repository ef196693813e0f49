/*
 * Walks the condition nodes of a statement and tags column and function references configured as
 * pseudo columns or pseudo functions. The tag is an extra-info pair IsPseudoColumn=true in each
 * reference's metadata. The pseudo lists are read from session options once, at construction.
 * Column checks also consult the per-table column information passed in. For each criteria both
 * operands are examined, including every item of an expression list. A subquery on the right side
 * is modified recursively before the base visitor continues.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class PseudoColumnModifier : EvdeFen.Sql.SqlModifier
    {
        /// <summary>
        /// Each entry is expression text, optionally qualified with a table, parsed on every
        /// IsPseudoColumn call; the value is null when the option is unset.
        /// </summary>
        string[] pseudoColumns;
        string[] pseudoFunctions;
        /// <summary>
        /// Keyed by table name; supplies the stored IsPseudoColumn extra info that IsPseudoColumn
        /// falls back to.
        /// </summary>
        TypedHashtable<string, ColumnInfoCollection> tableColumns;

        public PseudoColumnModifier(IDataSession session, TypedHashtable<string, ColumnInfoCollection> columns)
        {
            pseudoColumns = session.GetStringArrayOption(EvdeFen.Sql.DbOptions.PseudoColumns, null);
            pseudoFunctions = session.GetStringArrayOption(EvdeFen.Sql.DbOptions.PseudoFunctions, null);
            tableColumns = columns;
        }

        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            // Only SqlCriteria nodes are examined; every other condition node goes straight to the
            // base visitor.
            if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;
                if (criteria.GetLeft() is SqlGeneralColumn) {
                    MarkPseudoColumn((SqlGeneralColumn)criteria.GetLeft());
                }
                else if(criteria.GetLeft() is SqlFormulaColumn){
                    MarkPseudoFunction((SqlFormulaColumn)criteria.GetLeft());
                }
                else if (criteria.GetLeft() is SqlExpressionList) {
                    SqlExpression[] expressions = ((SqlExpressionList)criteria.GetLeft()).GetExprList();
                    for (int i = 0; i < expressions.Length; ++i) {
                        SqlExpression expression = expressions[i];
                        if (expression is SqlGeneralColumn) {
                            MarkPseudoColumn((SqlGeneralColumn)expression);
                        } else if (expression is SqlFormulaColumn) {
                            MarkPseudoFunction((SqlFormulaColumn)expression);
                        }
                    }
                }
                if (criteria.GetRight() is SqlGeneralColumn) {
                    MarkPseudoColumn((SqlGeneralColumn)criteria.GetRight());
                } else if (criteria.GetRight() is SqlFormulaColumn) {
                    MarkPseudoFunction((SqlFormulaColumn)criteria.GetRight());
                } else if (criteria.GetRight() is SqlSubQueryExpression) {
                    // The subquery is modified by this same instance, so pseudo references in its
                    // conditions are tagged too.
                    Modify(((SqlSubQueryExpression)criteria.GetRight()).GetQuery());
                } else if (criteria.GetRight() is SqlExpressionList) {
                    SqlExpression[] expressions = ((SqlExpressionList)criteria.GetRight()).GetExprList();
                    for (int i = 0; i < expressions.Length; ++i) {
                        SqlExpression expression = expressions[i];
                        if (expression is SqlGeneralColumn) {
                            MarkPseudoColumn((SqlGeneralColumn)expression);
                        } else if (expression is SqlFormulaColumn) {
                            MarkPseudoFunction((SqlFormulaColumn)expression);
                        }
                    }
                }
            }
            // Marking happens first, so the base visitor sees the updated metadata.
            SqlConditionNode result = base.Visit(node);
            return result;
        }

        /// <summary>
        /// A column without metadata first gets a placeholder MetaInfo carrying its name and alias,
        /// ordinal -1, empty catalog, schema and table names, and data type -99.
        /// </summary>
        private void MarkPseudoFunction(SqlFormulaColumn column)
        {
            if (!IsPseudoFunction(column.GetColumnName())) {
                return;
            }

            SqlColumnMeta meta = column.GetMetadata();
            if (meta == null) {
                meta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
                column.SetMetadata(meta);
            }
            // The MetaInfo is rebuilt with every field copied except the extra info, which is
            // replaced by a fresh list holding only the IsPseudoColumn and true pair; any earlier
            // extra info is discarded.
            ColumnInfo info = meta.GetInfo();
            RecordList<string> extraInfo = new RecordList<string>();
            extraInfo.Add("IsPseudoColumn");
            extraInfo.Add("true");
            meta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo));
        }

        private void MarkPseudoColumn(SqlGeneralColumn column)
        {
            // An unqualified column is checked against the statement's own table name.
            string tableName = column.GetTableName();
            if (StringUtil.IsNullOrEmpty(tableName)) {
                tableName = _statement.GetTableName();
            }
            if (!IsPseudoColumn(tableName, column.GetColumnName())) {
                return;
            }

            SqlColumnMeta meta = column.GetMetadata();
            if (meta == null) {
                meta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
                column.SetMetadata(meta);
            }
            ColumnInfo info = meta.GetInfo();
            RecordList<string> extraInfo = new RecordList<string>();
            extraInfo.Add("IsPseudoColumn");
            extraInfo.Add("true");
            meta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo));
        }

        /// <summary>
        /// An option entry matches when it parses to a general column with the same name, compared
        /// case-insensitively, and either table name is empty or both are equal. For example,
        /// Orders.RowId matches RowId in table orders or with no table, and a bare RowId matches in
        /// any table. Entries that fail to parse are skipped.
        /// </summary>
        private bool IsPseudoColumn(string tableName, string columnName)
        {
            if (pseudoColumns != null) {
                SqlStatement statement = new SqlSelectStatement(null);
                foreach (string pseudoColumn in pseudoColumns) {
                    try {
                        SqlTokenizer tokenizer = new SqlTokenizer(pseudoColumn);
                        SqlExpression expression = SqlTokenizerHelper.ParseExpression(tokenizer, statement);
                        if (expression is SqlGeneralColumn) {
                            SqlGeneralColumn column = (SqlGeneralColumn)expression;
                            string pseudoTable = column.GetTableName();
                            if ((StringUtil.IsNullOrEmpty(pseudoTable) || StringUtil.IsNullOrEmpty(tableName) || StringUtil.EqualsIgnoreCase(tableName, pseudoTable)) && StringUtil.EqualsIgnoreCase(columnName, column.GetColumnName())) {
                                return true;
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }

            // Next the table's column information is checked: a column whose IsPseudoColumn extra
            // info converts to true counts, and a LogException during the lookup leaves the result
            // false.
            if (tableColumns != null) {
                ColumnInfoCollection columns = tableColumns.GetItem(tableName);
                if (columns != null) {
                    try {
                        if (columns.ContainsName(columnName)) {
                            if (StringUtil.ToBoolean(columns.GetExtraInfo2(columnName, "IsPseudoColumn"), false)) {
                                return true;
                            }
                        }
                    }
                    catch (LogException) {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A name counts only when it exactly matches a configured function name, compared
        /// case-insensitively; a null list always gives false.
        /// </summary>
        private bool IsPseudoFunction(string name)
        {
            if (pseudoFunctions != null) {
                foreach (string pseudoFunction in pseudoFunctions) {
                    if (StringUtil.EqualsIgnoreCase(pseudoFunction, name)) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
