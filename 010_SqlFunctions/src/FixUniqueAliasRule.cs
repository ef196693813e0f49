/*
 * Renames SELECT-list column aliases that repeat within the same table scope by appending a count.
 * It works on plain selects with columns and a table and records any exception in the shared
 * errors list. FixAliases pulls the column collection, MakeAliasesUnique edits it in place slot by
 * slot, and the collection is then set back on the select.
 */
namespace SqlFunctions
{
    internal sealed class FixUniqueAliasRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public FixUniqueAliasRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.FixUniqueAlias,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            try {
                // The returned statement is ignored, because the changes are made to the statement
                // object passed in.
                FixAliases((EvdeFen.Sql.SqlQueryStatement)statement);
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }

        private static EvdeFen.Sql.SqlQueryStatement FixAliases(EvdeFen.Sql.SqlQueryStatement query) {
            // Unions and other non-select queries are returned untouched; only a
            // SqlSelectStatement has its columns rewritten.
            if(!(query is EvdeFen.Sql.SqlSelectStatement)) {
                return query;
            }
            EvdeFen.Sql.SqlSelectStatement select=(EvdeFen.Sql.SqlSelectStatement)query;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns=select.GetColumns();
            // The main table is passed so that columns without their own table can be compared
            // against the statement's table alias.
            MakeAliasesUnique(columns,select.GetTable());
            select.SetColumns(columns);
            return select;
        }

        private static void MakeAliasesUnique(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns,EvdeFen.Sql.SqlTable table) {
            if(columns==null) {
                return;
            }
            // Scans from the last column to the first and writes each rename back at once. An
            // earlier column therefore already sees later duplicates under their new alias.
            // Example: aliases x, x, x on untabled columns become x, x1, x2. Index 2 matches two
            // others and becomes x2, index 1 matches only index 0 and becomes x1, and index 0
            // matches nothing and stays x.
            for(int index=columns.Size()-1;index>=0;index--) {
                EvdeFen.Sql.SqlColumn column=columns.Get(index);
                // Only plain general columns and formula columns are renamed; wildcard columns and
                // other column kinds are skipped.
                bool candidate=(column is EvdeFen.Sql.SqlGeneralColumn&&!(column is EvdeFen.Sql.SqlWildcardColumn))||column is EvdeFen.Sql.SqlFormulaColumn;
                if(!candidate) {
                    continue;
                }
                string alias=column.GetAlias();
                int duplicates=0;
                if(alias!=null) {
                    for(int other=0;other<columns.Size();other++) {
                        EvdeFen.Sql.SqlColumn otherColumn=columns.Get(other);
                        // Self, unaliased columns and columns with a different alias are not
                        // counted; the alias comparison uses String.Equals and is case-sensitive.
                        if(other==index||otherColumn.GetAlias()==null||!alias.Equals(otherColumn.GetAlias())) {
                            continue;
                        }
                        bool sameTable;
                        // Whether two equal aliases count as a clash depends on StringUtil2.J. It
                        // is applied to the two column tables' aliases, or to the one column table
                        // against the main table's alias when only one column has a table.
                        if(otherColumn.GetTable()!=null&&column.GetTable()!=null) {
                            sameTable=StringUtil2.J(otherColumn.GetTable().GetAlias(),column.GetTable().GetAlias());
                        } else if(otherColumn.GetTable()!=null) {
                            sameTable=StringUtil2.J(otherColumn.GetTable().GetAlias(),table.GetAlias());
                        } else if(column.GetTable()!=null) {
                            sameTable=StringUtil2.J(column.GetTable().GetAlias(),table.GetAlias());
                        } else {
                            // When neither column names a table, both are taken to belong to the
                            // same scope and count as duplicates.
                            sameTable=true;
                        }
                        if(sameTable) {
                            duplicates++;
                        }
                    }
                }
                if(duplicates>0) {
                    // The suffix is the number of clashing columns, not a running index. With
                    // alias name and two clashes the result is name2.
                    string newAlias=alias+duplicates;
                    if(column is EvdeFen.Sql.SqlGeneralColumn) {
                        // A replacement column is built because the alias is set only through the
                        // constructor here. Table, column name and value expression are carried
                        // over.
                        column=new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(),column.GetColumnName(),newAlias,column.GetValueExpr());
                    } else if(column is EvdeFen.Sql.SqlFormulaColumn) {
                        EvdeFen.Sql.SqlFormulaColumn formula=(EvdeFen.Sql.SqlFormulaColumn)column;
                        // A formula column keeps its name, parameters and OVER clause under the
                        // new alias.
                        column=new EvdeFen.Sql.SqlFormulaColumn(column.GetColumnName(),newAlias,formula.GetParameters(),formula.GetOverClause());
                    }
                    columns.Set(index,column);
                }
            }
        }
    }
}
