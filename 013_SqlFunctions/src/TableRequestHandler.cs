/*
 * Handles table metadata and table DDL requests. Build authenticates, then dispatches on the
 * "@x-http-method" value. "get" runs MetadataQueryCommand with table, schema and catalog
 * parameters. Any other method builds SQL from the parsed query with SnowflakeDialect and sends it
 * through AsyncQueryCommand. isModification, set on the DDL path, stops Visit from writing output.
 * A DetailedException whose context IsRetryableError accepts gets one retry after ClearSession and
 * a fresh Authenticate.
 */
using System;
using System.Data.CData.Snowflake;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class TableRequestHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {

        /// <summary>
        /// Once Dispatch sets it, it stays set for this handler's life, so later Visit calls write
        /// nothing.
        /// </summary>
        private Boolean isModification = false;

        public virtual string GetName() {
            String name = null;
            return name;
        }

        public virtual void Build(ISchemaEditor editor) {
            this.Initialize(editor);

            try {
                Authenticate();
                Dispatch();
                
            } catch (FilterRule rule) {
                // FilterRule is matched first so the generic Exception handler below cannot wrap
                // it.
                throw rule;
            } catch (DetailedException detailed) {
                String context = detailed.GetContext();
                if (this.IsRetryableError(context)) {
                    // Only one retry happens. An exception from this second attempt is thrown
                    // inside the catch block, which the sibling catch clauses do not handle, so it
                    // leaves Build unwrapped.
                    ClearSession();
                    Authenticate();
                    Dispatch();
                } else {
                    throw detailed;
                }
            } catch (Exception ex) {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
            }
        }

        private void Dispatch() {
            String method = Context.GetMetadataValue("@x-http-method");
            // Only "get", in any case, reads metadata, and every other value is treated as DDL.
            if (Utilities.EqualsIgnoreCase(method, "get")) {
                QueryTableMetadata(Context);
            } else {
                isModification = true;

                ExecuteDdl(Context, method);
            }
        }

        private void QueryTableMetadata(ISchemaEditor editor) {
            String catalog = editor.GetMetadataValue("CatalogName");
            // Catalog comes from the request first, then the "database" parameter, then
            // "_sessiondatabase", a key name ParseLoginResponse also writes. Schema follows the
            // same order with "schema" and "_sessionschema".
            if (Utilities.IsNullOrEmpty(catalog)) {
                catalog = Parameters.uT("database");
                if (Utilities.IsNullOrEmpty(catalog)) {
                    catalog = Parameters.uT("_sessiondatabase");
                }
            }

            String schema = editor.GetMetadataValue("SchemaName");
            if (Utilities.IsNullOrEmpty(schema)) {
                schema = Parameters.uT("schema");
                if (Utilities.IsNullOrEmpty(schema)) {
                    schema = Parameters.uT("_sessionschema");
                }
            }

            Parameters.Tn("objecttype", "table");

            // An empty schema or catalog is left out, while TableName is always passed.
            if (!Utilities.IsNullOrEmpty(schema)) {
                Parameters.Tn("SchemaName", schema);
            }

            if (!Utilities.IsNullOrEmpty(catalog)) {
                Parameters.Tn("CatalogName", catalog);
            }

            Parameters.Tn("TableName", editor.GetMetadataValue("TableName"));

            ((OperationCall)editor).CallWithOptions(((IQueryBuilder)new MetadataQueryCommand()), Parameters, ((IRowVisitor)this));
        }

        private void ExecuteDdl(ISchemaEditor editor, String method) {
            EvdeFen.Sql.SqlParser parser = ((EvdeFen.Sql.SqlParser)editor.GetContextObject("query"));
            String sql = this.BuildDdl(method, parser);
            // The SQL is JSON-escaped before it is stored as "sqltext".
            Parameters.Tn("sqltext", Utilities.EscapeJson(sql, false));

            ((OperationCall)editor).CallWithOptions(((IQueryBuilder)new AsyncQueryCommand()), Parameters, ((IRowVisitor)this));
        }

        public virtual void Visit(ResultRow row) {
            if (!isModification) {
                // Row values go onto the context's input item, with uM() passed through Clone
                // before uG gets it. CountRows is then called for each row.
                ResultRow output = ((ResultRow)this.Context.GetInputItem());
                output.uu((Boolean)true);
                output.uP(row.dZ());
                output.uG(((ObjectList)row.uM().Clone()));
                this.Context.CountRows();
            }
        }

        private string BuildDdl(String method, EvdeFen.Sql.SqlParser parser) {
            EvdeFen.Sql.SqlStatement statement = null;

            // The statement comes from GetCreateTable, GetDrop or GetAlterTable, chosen by a
            // case-insensitive match on the method.
            if (Utilities.EqualsIgnoreCase(method, "POST")) {
                statement = parser.GetCreateTable();
            } else if (Utilities.EqualsIgnoreCase(method, "DELETE")) {
                statement = parser.GetDrop();
            } else if (Utilities.EqualsIgnoreCase(method, "MERGE")) {
                statement = parser.GetAlterTable();
            }

            String result = null;
            try {
                // A new dialect per call keeps warnings from earlier builds out of this log.
                SnowflakeDialect dialect = new SnowflakeDialect();
                EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
                builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
                result = builder.Build(statement);

                ItemList<String> warnings = dialect.GetWarnings();
                // Warnings are logged only after Build succeeds, each at level 2 with a "[Warning]
                // " prefix. They are dropped when GetLogger returns null.
                for (int i = 0; i < warnings.CountItems(); i++) {
                    EvdeFen.Sql.ILogger logger = Connection.GetLogger();
                    if (logger != null) {
                        logger.Log(2, "[Warning] ", warnings.GetItem(i));
                    }
                }
            } catch (Exception e) {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(e));
            }
            return result;
        }
    }
}
