/*
 * Prepares statements against tables held in a local cache, creating the "LastResultInfo" results
 * table on first use. The query is run through the caching data access from the driver
 * configuration. Preparation replaces the source table with its base name, rebuilds the query with
 * a "Sqlite" builder and expands wildcards. For insert, update and upsert it also converts and
 * reformats string literals for columns whose stored type is one of a few codes. Prepare runs
 * validation, the before-validate hook and preparation in that order, then stores the prepared
 * query.
 */
using EvdeFen.Sql;
using Generic = System.Collections.Generic;

namespace SqlFunctions {
	internal sealed class LastResultInfoPlan : DataStatementBase {
        public override IResultSet Prepare() {
            ValidateQuery();
            OnBeforeValidate();
            PrepareStatement();
            // Built after PrepareStatement, so it holds the rewritten query. Prepare itself
            // returns null rather than a result set.
            preparedQuery = new SQLQuery(this.query, 1);
            IResultSet result = null;
            return result;
        }

        protected internal override TypedHashtable<string, ColumnInfoCollection> GetColumnMap() {
            TypedHashtable<string, ColumnInfoCollection> result = new TypedHashtable<string, ColumnInfoCollection>();
            // With no source table the map is empty, not null.
            if (sourceTable != null) {
                CachingDataAccess2 da = connection.GetDriverConfig().A();
                string tablename = sourceTable.GetName();
                // The key is lower-cased, and columns are fetched by table name with null catalog
                // and schema.
                result.SetItem(tablename.ToLower(), new ColumnInfoCollection(da.GetColumns(null, null, sourceTable.GetName())));
            }
            return result;
        }

        protected internal override void PrepareStatement() {
            // correct query statement
            string tableName = this.query.GetStatement().GetTableName();
            // A statement with no table name is left untouched.
            if (tableName != null) {
                tableName = SqlMetadataHelper.GetBaseTableName(tableName);
                if (Utilities.EqualsIgnoreCase("LastResultInfo", tableName)) {
                    BulkRowsTable yz = connection.GetQueryCache();
                    // The results table is created only when it does not exist yet, so repeated
                    // preparations reuse it.
                    if (!yz.HasTable("LastResultInfo")) {
                        yz.CreateResultsTable();
                    }
                }

                // update table name
                SqlTable t = this.sourceTable;
                sourceTable = new SqlTable(tableName);
                SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                builder.SetStatement(this.query.GetStatement());
                builder.SetTable(sourceTable);
                query = SqlParser.Parse(builder.Build());

                // correct metadata table
                if (this.query.GetSelect() != null && sourceTable != null && !Utilities.IsNullOrEmpty(sourceTable.GetName())) {
                    SqlParser parse = SqlWildcardExpander.ExpandParserSimple(query, this);
                    // The query is replaced only when wildcard expansion produced a different
                    // parser.
                    if (!parse.Equals(query))
                        query = parse;
                }

                // update column values by data type
                StatementType stype = query.GetStatementType();
                if (StatementType.INSERT == stype || StatementType.UPDATE == stype || StatementType.UPSERT == stype) {
                    // An empty collection makes UpdateColumnValues load the column info on first
                    // need.
                    ColumnInfoCollection cur = new ColumnInfoCollection();
                    UpdateColumnValues(query.GetStatement(), t, cur, connection);
                }
            }
        }

        protected internal override IResultSet CreateResultSet() {
            // Executes through the driver configuration's caching data access, not the
            // connection's data access.
            CachingDataAccess2 da = connection.GetDriverConfig().A();
            SQLQuery sql = new SQLQuery(query, commandType, null, null);
            IResultSet result = da.ExecuteQuery(sql, this.parameters, this.behavior);
            return result;
        }

        /// <summary>
        /// For each column that is not a parameter and whose value is a non-null string, looks up
        /// the column's stored type. Column info is loaded once, on the first such column. If the
        /// type is one of the codes 5, 6, 7, 8 or 15, the text is converted with the type and scale
        /// and then reformatted. The result replaces the literal, keeping its value type and
        /// culture.
        /// </summary>
        private static void UpdateColumnValues(SqlStatement stmt, SqlTable t, ColumnInfoCollection curs, ConnectionBase m) {
            ColumnInfoCollection cur = null;
            foreach (SqlColumn ncol in stmt.GetColumns()) {
                if (!ncol.IsValueParameter()) {
                    SqlValue nval = ncol.EvaluateValue();
                    object nobj = nval.GetOriginalValue();
                    if (nval.GetValueType() != SqlValueType.NULL && nobj is string) {
                        if (cur == null) {
                            if (curs == null)
                                curs = new ColumnInfoCollection();

                            // Column info is loaded only into an empty collection and only when a
                            // connection is given. Any failure is swallowed, which leaves the
                            // collection empty, so no value is converted.
                            if (0 == curs.GetCount() && m != null) {
                                try {
                                    string table = SqlMetadataHelper.GetBaseTableName(t.GetName());
                                    // The lookup uses the base table name with the statement
                                    // suffix stripped.
                                    table = CachingDataAccess2.StripStatementSuffix(table);
                                    curs.AddAll(m.GetColumnSet(t.GetCatalog(), t.GetSchema(), table));
                                } catch { }
                            }
                            cur = curs;
                        }

                        string cname = ncol.GetColumnName();
                        if (cur.ContainsName(cname)) {
                            // The entry is taken with RemoveItem rather than read in place.
                            ColumnInfo col = cur.RemoveItem(cname);
                            int type = col.GetDataType();
                            int scale = col.GetScale();
                            if (7 == type ||
                                8 == type ||
                                15 == type ||
                                6 == type ||
                                5 == type) {
                                ValueConverter convert = m.GetCache2();
                                ValueConverter format = m.GetCache();
                                object dval = convert.ConvertValue((string)nobj, type, scale);
                                string sval = format.FormatValue(dval);
                                // The value expression is cast to SqlValueExpression and updated
                                // in place.
                                SqlValueExpression sqlValue = (SqlValueExpression)ncol.GetValueExpr();
                                sqlValue.UpdateValue(new SqlValue(nval.GetValueType(), sval, nval.GetCulture()));
                            }
                        }
                    }
                }
            }
        }
    }
}
