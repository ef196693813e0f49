/*
 * Runs CREATE TABLE in one of two ways, and OnBeginPrepare picks the way. It either passes the
 * statement to the data access layer, or fills the inputs of a CreateUserTable.mirorel script with
 * the table and column definitions and runs that script. OnBeginPrepare must run before
 * OpenResultSet, because it sets generateSchemaOnCreate. While that flag is false the direct path
 * is used.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for creating a table.
    /// </summary>
    internal sealed class CreateTableCommand : QueryExecutor2
    {
        /// <summary>
        /// This stays false until OnBeginPrepare sets it, so a command opened without preparing
        /// always takes the direct execution path.
        /// </summary>
        private bool generateSchemaOnCreate = false;


        /// <summary>
        /// This is created on first use by GetQueryExecutor and reused for the life of the command.
        /// </summary>
        private QueryExecutor queryExecutor;

        protected internal override IResultSet OpenResultSet()
        {
            var query = new SQLQuery(Parser, Variant, null, null);
            IResultSet result;

            // Both paths return a result set. The script path always returns a zero result from
            // CreateSchema, whatever the script did.
            if (!this.generateSchemaOnCreate) {
                this.Statement = GetDataAccess().CreateStatement(query);
                result = GetDataAccess().ExecuteQuery(this.Statement, Parameters, Mode);
            }
            else {
                result = this.CreateSchema();
            }

            return result;
        }

        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            // The same capability check guards plain CREATE. The stricter CREATE SCHEMA check
            // below runs only when script generation is chosen.
            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.n)) {
                throw MessageFormatter.n("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE" });
            }


            var property = Context.GetConnectionProperty("GenerateSchemaFiles");
            var ignoreSchemaFiles = Context.yr("_ignore_generateschemafiles", false);

            // Script generation is switched on only when StringUtil.eX accepts "OnCreate" against
            // the GenerateSchemaFiles connection property and the "_ignore_generateschemafiles"
            // flag, read with a default of false, is not set.
            this.generateSchemaOnCreate = StringUtil.eX("OnCreate", property) && !ignoreSchemaFiles;

            if (this.generateSchemaOnCreate) {
                if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.s)) {
                    throw MessageFormatter.n("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE SCHEMA" });
                }
            }
        }

        /// <summary>
        /// Fills the CreateUserTable.mirorel script inputs with the table and indexed column
        /// definitions, then runs it; returns an empty result even when the script is not found.
        /// </summary>
        private IResultSet CreateSchema()
        {
            SqlCreateTableStatement createTableStatement = Parser.GetCreateTable();
            SqlCollection<SqlColumnDefinition> columnDefinitions = createTableStatement.GetColumnDefinitions();
            QueryExecutor schemaFileCreater = GetQueryExecutor();
            ObjectLocation mirorel = schemaFileCreater.ResolveObject("CreateUserTable.mirorel");
            IResultSet result;
            // When the script cannot be resolved, no inputs are filled and nothing runs. The
            // method still reaches the zero result below.
            if (mirorel != null) {
                ResultSink attributes = new ResultSink();
                ISymbolTable symbols = schemaFileCreater.ExecuteRequest(null, attributes);
                ResultEnvelope sheetRecords = ((ResultRow2)symbols.AV()).m();
                SqlTable table = createTableStatement.GetTable();
                // The bool is written through string concatenation, so the input holds "True" or
                // "False".
                sheetRecords.Ml("CreateNotExist", "" + createTableStatement.GetCreateIfNotExists());
                // An empty catalog or schema on the table falls back to the context's current
                // name. A fully qualified table keeps its own names.
                if (StringUtil.IsEmpty(table.GetCatalog())) {
                    sheetRecords.Ml("CatalogName", this.Context.GetCatalogName());
                }
                else {
                    sheetRecords.Ml("CatalogName", table.GetCatalog());
                }
                if (StringUtil.IsEmpty(table.GetSchema())) {
                    sheetRecords.Ml("SchemaName", this.Context.GetSchemaName());
                }
                else {
                    sheetRecords.Ml("SchemaName", table.GetSchema());
                }
                sheetRecords.Ml("TableName", table.GetName());
                // Each column fills the same slot j in every "#" list, so the lists stay aligned.
                // For example, columns id and name fill slots 0 and 1 of ColumnNames#,
                // ColumnDataTypes# and so on. A missing scale is written as an empty string.
                for (int j = 0; j < columnDefinitions.Size(); j++) {
                    SqlColumnDefinition col = columnDefinitions.Get(j);
                    sheetRecords.WC("ColumnNames#", col.ColumnName, j);
                    sheetRecords.WC("ColumnDataTypes#", col.DataType, j);
                    sheetRecords.WC("ColumnSizes#", col.ColumnSize, j);
                    sheetRecords.WC("ColumnScales#", (col.Scale != null) ? col.Scale : "", j);
                    sheetRecords.WC("ColumnIsKeys#", "" + col.IsKey, j);
                    sheetRecords.WC("ColumnIsNulls#", "" + col.IsNullable, j);
                    sheetRecords.WC("ColumnDefaults#", col.DefaultValue, j);
                    sheetRecords.WC("ColumnAutoIncrements#", col.AutoIncrement, j);
                }
                sheetRecords.Ml("location", this.Context.nR());
                // The script runs only after every input above is filled. Its output rows are
                // collected in the attributes sink that was passed to ExecuteRequest.
                schemaFileCreater.ApplyObjectTarget(symbols, mirorel);
                ItemList<ResultRow> result2 = attributes.F();
                int affected = 0;
                if (result2.MW() > 0) {
                    // The first output row's AffectedTables value is parsed with a default of 0.
                    // No rows, or an unparsable value, leaves affected at 0.
                    affected = StringUtil.eD(result2.sV(0).lC("AffectedTables"), 0);
                }
                if (affected > 0) {
                    // This passes the table's own catalog and schema, which may be empty. It does
                    // not pass the context names used as script inputs above.
                    this.Context.yb(table.GetCatalog(), table.GetSchema(), table.GetName());
                }
            }
            result = new ResultSetBuilder(this.Context, null).T(0).k();
            return result;
        }

        private QueryExecutor GetQueryExecutor()
        {
            if (this.queryExecutor == null) {
                this.queryExecutor = new QueryExecutor(this.Context, GetDataAccess());
            }
            return this.queryExecutor;
        }
    }
}
