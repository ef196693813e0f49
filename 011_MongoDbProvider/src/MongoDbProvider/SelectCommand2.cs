/*
 * Runs a SELECT through the data access layer, with one exception. When PagingRules.D accepts the
 * mode and SupportSchemaOnlyQuery is off, it returns an empty result that carries the table's
 * column metadata.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for creating a select query.
    /// </summary>
    internal sealed class SelectCommand2 : SelectCommandBase
    {
        protected internal override void InitializeStatement()
        {
            base.FormatDates();
        }

        protected internal override IResultSet OpenResultSet()
        {
            // In this branch no query is executed, and the returned list result set always has
            // zero rows.
            if (PagingRules.D(Mode) && !Context.yf(DbOptions.SupportSchemaOnlyQuery, false)) {
                var parser = Parser;

                var sqlTable = ResolveTable();
                var metadata = new TypedHashtable<string, TableMetadata>();
                if (sqlTable != null && sqlTable.GetName() != null) {
                    var options = new ColumnQueryOptions();
                    options.k = false;
                    options.X = false;
                    options.P = false;
                    options.v = false;
                    var columns = Context.P(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), options);

                    var sqlCollection = new SqlCollection<SqlColumn>();
                    // Only key columns are selected. A table without key columns keeps the
                    // original parser and gets no metadata entry.
                    for (int i = 0; i < columns.Length; i++) {
                        if (columns[i].GetIsKey()) {
                            sqlCollection.Add(new SqlGeneralColumn(columns[i].GetColumnName()));
                        }
                    }

                    if (sqlCollection.Size() > 0) {
                        var selectStatement = new SqlSelectStatement((Dialect)null);
                        selectStatement.SetColumns(sqlCollection);
                        selectStatement.SetTable(ResolvedTable);

                        parser = new SqlParser(selectStatement);
                        // Metadata is keyed by the lower-cased table name, the same key form
                        // FilteredSelectCommand looks up.
                        metadata.Replace(sqlTable.GetName().ToLower(), new TableMetadata(columns));
                    }
                }

                var data = new ListResultSet(Context, parser.GetStatement(), new ItemList<ResultRow>());
                data.Initialize(metadata);

                return data;
            }

            return ExecuteUnderlying();
        }

        /// <summary>
        /// This override is empty, so the parser is used exactly as parsed.
        /// </summary>
        public override void NormalizeParser(SqlParser parser)
        {
        }

        protected internal override IResultSet ExecuteUnderlying()
        {
            var dataAccess = GetDataAccess();
            var query = new SQLQuery(this.Parser, this.GetVariant(), null, null);
            // The variant and mode come from GetVariant and GetMode, not from the Variant and Mode
            // properties the other commands use.
            int mode = GetMode();
            this.Statement = dataAccess.CreateStatement(query);

            var result = dataAccess.ExecuteQuery(this.Statement, Parameters, mode);
            return result;
        }
    }
}
