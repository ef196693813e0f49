/*
 * Answers read-only SELECT queries against a fixed set of system tables such as sys_catalogs,
 * sys_tables, sys_tablecolumns, sys_keycolumns, sys_connection_props and sys_sqlinfo, using the
 * wrapped connection's metadata. GetColumns maps a table name to its column schema; each schema is
 * built once per process into a static list under one shared lock and then wrapped in a new
 * collection on every call. ExecuteQuery binds the parsed SELECT against that schema, pulls filter
 * values such as CatalogName, SchemaName and TableName out of the WHERE clause, and passes them to
 * one List*Rows method per table, which queries the connection and turns the returned metadata
 * objects into rows. The wildcard pattern fields are instance state written by ExecuteQuery and
 * read by the list methods it calls, so those methods depend on running inside that call. Extra
 * per-table columns come from configuration options, parsed once into CustomColumn lists that both
 * the schema builders and the row builders read.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    /// <summary>
    /// Implements both the data-access proxy and IQueryEvaluation. All metadata comes through
    /// connection, which is assigned only when the supplied connection is a ConnectionBase, so
    /// nearly every member below expects it to be non-null before it is called.
    /// </summary>
    internal class SnowflakeDataAccess : ProxyIDataAccess, IQueryEvaluation {
        /// <summary>
        /// Column schemas for the system tables, one static list per table. Each stays null until
        /// its GetXxxColumns builder first runs inside lock(syncRoot); because they are static,
        /// every instance shares them and, once built, they are reused for the rest of the process.
        /// </summary>
        private static ItemList<ColumnInfo> catalogsColumns = null;
        private static ItemList<ColumnInfo> schemasColumns = null;
        private static ItemList<ColumnInfo> tablesViewsColumns = null;
        private static ItemList<ColumnInfo> tablesColumns = null;
        private static ItemList<ColumnInfo> viewsColumns = null;
        private static ItemList<ColumnInfo> tableColumnsColumns = null;
        private static ItemList<ColumnInfo> viewColumnsColumns = null;
        private static ItemList<ColumnInfo> proceduresColumns = null;
        private static ItemList<ColumnInfo> procedureParametersColumns = null;
        private static ItemList<ColumnInfo> keyColumnsColumns = null;
        private static ItemList<ColumnInfo> connectionPropsColumns = null;
        private static ItemList<ColumnInfo> sqlInfoColumns = null;
        private static ItemList<ColumnInfo> queryStatsColumns = null;
        private static ItemList<ColumnInfo> syncStatusColumns = null;
        private static ItemList<ColumnInfo> identityColumns = null;
        private static ItemList<ColumnInfo> indexesColumns = null;
        private static ItemList<ColumnInfo> optionsColumns = null;
        private static ItemList<ColumnInfo> informationColumns = null;
        /// <summary>
        /// Custom column lists parsed from configuration options whose entries have the form Name =
        /// Key. The Ensure* methods fill them on first use. They are read both when a schema is
        /// built and when rows are filled, so a row builder only sees them after the matching
        /// schema builder has run; ExecuteQuery arranges that by calling GetColumns for the FROM
        /// table before building rows.
        /// </summary>
        private static ItemList<CustomColumn> customTableColumns = null;
        private static ItemList<CustomColumn> customViewColumns = null;
        private static ItemList<CustomColumn> customTables = null;
        private static ItemList<CustomColumn> customViews = null;
        /// <summary>
        /// Union of the table and view custom columns, assigned only while the sys_tablesviews
        /// schema is built by GetTablesViewsColumns.
        /// </summary>
        private static ItemList<CustomColumn> customTablesViews = null;
        /// <summary>
        /// One lock object for the lazy construction of every schema list above; the custom-column
        /// parses triggered from inside those builders run under it as well.
        /// </summary>
        private static object syncRoot = new object();
        private static string foreignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";
        /// <summary>
        /// Raw patterns read from the WHERE clause by ExecuteQuery with keepPattern set; null when
        /// the column has no criterion. The list helpers use them after fetching to narrow results
        /// with KeepMatching, so they carry state from one ExecuteQuery call into the helpers it
        /// invokes.
        /// </summary>
        private string schemaPattern;
        private string tablePattern;
        private string columnPattern;
        private string procedurePattern;
        /// <summary>
        /// Assigned only for ConnectionBase inputs. dataTypeExtension is taken from it in the
        /// constructor and is not refreshed when SetConnection later swaps the connection.
        /// </summary>
        private ConnectionBase connection;
        private IDataTypeExtension dataTypeExtension;

        /// <summary>
        /// Pairs the column name shown in a system table with the key used to look up that column's
        /// value in a metadata object's extra info. Instances come only from ParseCustomColumns.
        /// </summary>
        private sealed class CustomColumn {
            public string ColumnName;
            public string ExtraInfoKey;

            public CustomColumn(string columnName, string extraInfoKey) {
                ColumnName = columnName;
                ExtraInfoKey = extraInfoKey;
            }

            /// <summary>
            /// Names are compared without regard to case and the extra-info key is ignored, so
            /// entries with the same name but different keys count as duplicates.
            /// MergeCustomTableViewColumns relies on this to keep one column per name.
            /// </summary>
            public bool MatchesName(CustomColumn other) {
                bool matches;
                
                if (Utilities.EqualsIgnoreCase(ColumnName, other.ColumnName)) {
                    matches = true;
                }
                else {
                    matches = false;
                }
                
                return matches;
            }
        }
        
        /// <summary>
        /// The base receives null as its second argument. When dataConnection isn't a
        /// ConnectionBase, connection and dataTypeExtension stay null, and every later member that
        /// reaches connection needs it to be set first.
        /// </summary>
        public SnowflakeDataAccess(IDataConnection dataConnection)
        : base(dataConnection, null) {
            if (dataConnection is ConnectionBase) {
                connection = (ConnectionBase)dataConnection;
                dataTypeExtension = connection.GetDataTypeExtension();
            }
        }
        
        /// <summary>
        /// Only ConnectionBase inputs replace connection; other types leave the current one in
        /// place. dataTypeExtension keeps the value taken from the constructor's connection.
        /// </summary>
        public void SetConnection(IDataConnection dataConnection) {
            if (dataConnection is ConnectionBase) {
                connection = (ConnectionBase)dataConnection;
            }
        }
        
        /// <summary>
        /// A new SqlQueryEvaluator is created for every query; this class adds no decision of its
        /// own to the evaluation.
        /// </summary>
        public IQueryEvaluationResult CanExecute(SQLQuery query) {
            IQueryEvaluationResult result = new SqlQueryEvaluator(query);
            return result;
        }
        
        public IDataConnection GetConnection() {
            IDataConnection result = connection;
            return result;
        }
        
        /// <summary>
        /// Delegates to the connection's option definition, so connection must already be set.
        /// </summary>
        public override DbOption GetDbOption() {
            DbOption result = connection.GetDbOptionDefinition();
            return result;
        }
        
        /// <summary>
        /// Chooses the schema from the table name alone, compared case-insensitively; catalog and
        /// schema are not consulted. sys_connection_props and sys_connection_properties share one
        /// schema. Each builder returns a new ColumnInfoCollection over its cached list, and the
        /// collection's IsEmpty call supplies the returned array. Because ExecuteQuery calls this
        /// before building rows, it also has the side effect of parsing the custom-column
        /// configuration needed by the row builders.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            ColumnInfoCollection columns;
            if (Utilities.EqualsIgnoreCase("sys_catalogs", table)) {
                columns = GetCatalogsColumns();
            }
            else {
                if (Utilities.EqualsIgnoreCase("sys_schemas", table)) {
                    columns = GetSchemasColumns();
                }
                else {
                    if (Utilities.EqualsIgnoreCase("sys_tables", table)) {
                        columns = GetTablesColumns();
                    }
                    else {
                        if (Utilities.EqualsIgnoreCase("sys_views", table)) {
                            columns = GetViewsColumns();
                        }
                        else {
                            if (Utilities.EqualsIgnoreCase("sys_tablesviews", table)) {
                                columns = GetTablesViewsColumns();
                            }
                            else {
                                if (Utilities.EqualsIgnoreCase("sys_tablecolumns", table)) {
                                    columns = GetTableColumnsColumns();
                                }
                                else {
                                    if (Utilities.EqualsIgnoreCase("sys_viewcolumns", table)) {
                                        columns = GetViewColumnsColumns();
                                    }
                                    else {
                                        if (Utilities.EqualsIgnoreCase("sys_procedures", table)) {
                                            columns = GetProceduresColumns();
                                        }
                                        else {
                                            if (Utilities.EqualsIgnoreCase("sys_procedureparameters", table)) {
                                                columns = GetProcedureParametersColumns();
                                            }
                                            else {
                                                if (Utilities.EqualsIgnoreCase("sys_keycolumns", table)) {
                                                    columns = GetKeyColumnsColumns();
                                                }
                                                else {
                                                    if (Utilities.EqualsIgnoreCase("sys_connection_props", table) || Utilities.EqualsIgnoreCase("sys_connection_properties", table)) {
                                                        columns = GetConnectionPropsColumns();
                                                    }
                                                    else {
                                                        if (Utilities.EqualsIgnoreCase("sys_sqlinfo", table)) {
                                                            columns = GetSqlInfoColumns();
                                                        }
                                                        else {
                                                            if (Utilities.EqualsIgnoreCase("sys_querystats", table)) {
                                                                columns = GetQueryStatsColumns();
                                                            }
                                                            else {
                                                                if (Utilities.EqualsIgnoreCase("sys_syncstatus", table)) {
                                                                    columns = GetSyncStatusColumns();
                                                                }
                                                                else {
                                                                    if (Utilities.EqualsIgnoreCase("sys_identity", table)) {
                                                                        columns = GetIdentityColumns();
                                                                    }
                                                                    else {
                                                                        if (Utilities.EqualsIgnoreCase("sys_indexes", table)) {
                                                                            columns = GetIndexesColumns();
                                                                        }
                                                                        else {
                                                                            if (Utilities.EqualsIgnoreCase("sys_options", table)) {
                                                                                columns = GetOptionsColumns();
                                                                            }
                                                                            else {
                                                                                if (Utilities.EqualsIgnoreCase("sys_information", table)) {
                                                                                    columns = GetInformationColumns();
                                                                                }
                                                                                else {
                                                                                    // Every name with no branch above ends here:
                                                                                    // GetColumns(null, null, "sys_foo") throws
                                                                                    // DetailedException built from this format with
                                                                                    // sys_foo as its single argument and an empty
                                                                                    // context.
                                                                                    string context = "";
                                                                                    string format = "The table [{0}] does not exist.";
                                                                                    object[] args = new object[1];
                                                                                    args[0] = table;
                                                                                    throw new DetailedException(context, ErrorFactory.Q(format, args));
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // The result comes from the collection selected above; no unknown name reaches this
            // point, because that case has already thrown.
            ColumnInfo[] result = columns.IsEmpty();
            return result;
        }
        
        /// <summary>
        /// Answers a SELECT over one system table. Any statement without a SELECT part is rejected
        /// with code 400 before anything else runs. When the FROM table is named, its schema is
        /// fetched, throwing for unknown names, and used to bind formulas and columns. When bit two
        /// of options is set an empty result is returned at once. Otherwise filter values are read
        /// from the WHERE clause and the branch for the table name builds the rows, which are then
        /// wrapped in a PagedResultSet with the bound statement.
        /// </summary>
        public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int options) {
            SqlParser parser = query.GetQuery();
            if (parser.GetSelect() == null) {
                throw ErrorMessages3.CreateExceptionWithDetail(400, ErrorFactory.Q("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            
            SqlQueryStatement select = parser.GetSelect();
            SqlTable table = select.GetTable();
            // Maps lower-cased table names to their column sets for FormulaRegistry and
            // SqlQueryBinder; here it holds at most the one FROM table, and stays empty when the
            // select has no table name.
            TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
            if (table != null && !Utilities.IsNullOrEmpty(table.GetName())) {
                // GetColumns throws for a name it doesn't know, so a query on any other table
                // fails here, before binding or row building.
                ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!Utilities.IsNullOrEmpty(select.GetTableName())) {
                    tableColumns.SetItem(select.GetTableName().ToLower(), new ColumnInfoCollection(columns));
                }
                
                // Formulas are loaded from the whole parsed query together with the table map
                // before the binder is created, because the binder receives the loaded registry
                // along with the table's catalog, schema and name.
                FormulaRegistry formulas = new FormulaRegistry(connection);
                formulas.LoadFrom(parser, tableColumns);
                SqlQueryBinder binder = new SqlQueryBinder(connection, formulas, table.GetCatalog(), table.GetSchema(), table.GetName(), tableColumns);
                select.Accept(binder);
            }
            
            // Metadata-only path: it returns before any criteria are read or any connection
            // metadata is fetched, so no List*Rows call and no pattern handling take place.
            if (CacheModeFlags.HasBitTwo(options)) {
                IResultSet emptyResult = new PagedResultSet(new ItemList<ResultRow>(), (SqlStatement)select, (IConnectionExt)connection, (DataStatementBase)null);
                return emptyResult;
            }
            
            string columnName = null;
            string tableName = null;
            string schemaName = null;
            bool pseudoOnly = false;
            // IsPseudoColumn is handed to ParseBoolStrict with false as its default, so a query
            // that doesn't filter on it lists regular columns.
            pseudoOnly = Utilities.ParseBoolStrict(GetCriteriaValue(select, "IsPseudoColumn", parameters), false);
            string catalogName = GetCriteriaValue(select, "CatalogName", parameters);
            // The three pattern reads pass keepPattern true to the criteria lookup; their results
            // go to the instance fields that the list helpers later filter with.
            schemaPattern = GetCriteriaValue(select, "SchemaName", parameters, true);
            tablePattern = GetCriteriaValue(select, "TableName", parameters, true);
            columnPattern = GetCriteriaValue(select, "ColumnName", parameters, true);
            TextBuilder buffer = new TextBuilder();
            // With no pattern found, the name falls back to the plain exact-value read. With a
            // pattern, ProcessWildcardEscapes decides: when it returns true the name becomes null,
            // so the connection is asked for every name and the pattern is applied afterwards
            // through KeepMatching; when it returns false the text it wrote into buffer is used as
            // the exact name passed to the connection.
            if (schemaPattern == null) {
                schemaName = GetCriteriaValue(select, "SchemaName", parameters);
            }
            else {
                schemaName = Utilities.ProcessWildcardEscapes(schemaPattern, buffer) ? null : buffer.ToString();
            }
            
            // Same rule for the table name: a null result from the pattern step makes the fetch
            // cover all tables and leaves the narrowing to tablePattern.
            if (tablePattern == null) {
                tableName = GetCriteriaValue(select, "TableName", parameters);
            }
            else {
                tableName = Utilities.ProcessWildcardEscapes(tablePattern, buffer) ? null : buffer.ToString();
            }
            
            // Same rule for the column name; a null columnName means ListColumnRows skips its
            // exact-name check and relies on columnPattern instead.
            if (columnPattern == null) {
                columnName = GetCriteriaValue(select, "ColumnName", parameters);
            }
            else {
                columnName = Utilities.ProcessWildcardEscapes(columnPattern, buffer) ? null : buffer.ToString();
            }
            
            // The criteria are evaluated once. Rows are built only when there is no WHERE clause
            // or when it evaluates to a non-null value that doesn't equal boxed false; a WHERE
            // that evaluates to false or to null leaves rows null and yields an empty result.
            object criteriaValue = select.GetCriteria() == null ? null : select.GetCriteria().Evaluate();
            ItemList<ResultRow> rows = null;
            if (select.GetCriteria() == null || (criteriaValue != null && !criteriaValue.Equals((object)false))) {
                // Dispatch is on the select's table name, compared case-insensitively. A name
                // without a branch leaves rows null, which becomes an empty result below.
                if (Utilities.EqualsIgnoreCase("sys_catalogs", select.GetTableName())) {
                    rows = ListCatalogRows();
                }
                else {
                    if (Utilities.EqualsIgnoreCase("sys_schemas", select.GetTableName())) {
                        rows = ListSchemaRows(catalogName);
                    }
                    else {
                        if (Utilities.EqualsIgnoreCase("sys_tables", select.GetTableName())) {
                            // TableType may appear more than once in the WHERE clause, so every
                            // value is collected; the array is null when the clause names no
                            // TableType.
                            string[] tableTypes = GetCriteriaValues(select, "TableType", parameters);
                            rows = ListTableRows(catalogName, schemaName, tableName, tableTypes, customTables);
                        }
                        else {
                            if (Utilities.EqualsIgnoreCase("sys_views", select.GetTableName())) {
                                rows = ListViewRows(catalogName, schemaName, tableName, customViews);
                            }
                            else {
                                if (Utilities.EqualsIgnoreCase("sys_tablesviews", select.GetTableName())) {
                                    rows = ListTableAndViewRows(catalogName, schemaName, tableName);
                                }
                                else {
                                    if (Utilities.EqualsIgnoreCase("sys_tablecolumns", select.GetTableName())) {
                                        // IsKey set to true switches the mode from 1, all columns,
                                        // to 3, key columns only. sys_tablecolumns and
                                        // sys_viewcolumns differ only in which custom column list
                                        // is passed.
                                        string isKeyValue = GetCriteriaValue(select, "IsKey", parameters);
                                        bool isKey = Utilities.ParseBoolStrict(isKeyValue, false);
                                        rows = ListColumnRows(catalogName, schemaName, tableName, columnName, isKey ? 3 : 1, pseudoOnly, customTableColumns);
                                    }
                                    else {
                                        if (Utilities.EqualsIgnoreCase("sys_viewcolumns", select.GetTableName())) {
                                            string isKeyValue = GetCriteriaValue(select, "IsKey", parameters);
                                            bool isKey = Utilities.ParseBoolStrict(isKeyValue, false);
                                            rows = ListColumnRows(catalogName, schemaName, tableName, columnName, isKey ? 3 : 1, pseudoOnly, customViewColumns);
                                        }
                                        else {
                                            if (Utilities.EqualsIgnoreCase("sys_indexes", select.GetTableName())) {
                                                rows = ListIndexRows(catalogName, schemaName, tableName);
                                            }
                                            else {
                                                if (Utilities.EqualsIgnoreCase("sys_procedures", select.GetTableName())) {
                                                    // Procedure queries read catalog and schema again
                                                    // without pattern handling, and the exact
                                                    // ProcedureName value is treated as the pattern:
                                                    // ProcessWildcardEscapes either clears the name so
                                                    // every procedure is fetched and later narrowed, or
                                                    // supplies the buffer text as an exact name.
                                                    catalogName = GetCriteriaValue(select, "CatalogName", parameters);
                                                    schemaName = GetCriteriaValue(select, "SchemaName", parameters);
                                                    string procedureName = GetCriteriaValue(select, "ProcedureName", parameters);
                                                    procedurePattern = procedureName;
                                                    procedureName = Utilities.ProcessWildcardEscapes(procedurePattern, buffer) ? null : buffer.ToString();
                                                    rows = ListProcedureRows(catalogName, schemaName, procedureName);
                                                }
                                                else {
                                                    if (Utilities.EqualsIgnoreCase("sys_procedureparameters", select.GetTableName())) {
                                                        // Parameter queries use the same name handling as
                                                        // procedures; the ColumnName pattern read earlier
                                                        // also narrows the parameters by name.
                                                        catalogName = GetCriteriaValue(select, "CatalogName", parameters);
                                                        schemaName = GetCriteriaValue(select, "SchemaName", parameters);
                                                        string procedureName = GetCriteriaValue(select, "ProcedureName", parameters);
                                                        procedurePattern = procedureName;
                                                        procedureName = Utilities.ProcessWildcardEscapes(procedurePattern, buffer) ? null : buffer.ToString();
                                                        rows = ListProcedureParameterRows(catalogName, schemaName, procedureName);
                                                    }
                                                    else {
                                                        if (Utilities.EqualsIgnoreCase("sys_keycolumns", select.GetTableName())) {
                                                            // IsForeignKey set to true selects mode 4, foreign
                                                            // references only; otherwise mode 2, key columns
                                                            // plus their references. No custom columns are added
                                                            // to key rows.
                                                            string isForeignKeyValue = GetCriteriaValue(select, "IsForeignKey", parameters);
                                                            bool isForeignKey = Utilities.ParseBoolStrict(isForeignKeyValue, false);
                                                            rows = ListColumnRows(catalogName, schemaName, tableName, columnName, isForeignKey ? 4 : 2, pseudoOnly, (ItemList<CustomColumn>)null);
                                                        }
                                                        else {
                                                            if (Utilities.EqualsIgnoreCase("sys_connection_props", select.GetTableName()) || Utilities.EqualsIgnoreCase("sys_connection_properties", select.GetTableName())) {
                                                                // Property descriptors are built fresh on each query
                                                                // and then filled with the connection's current
                                                                // values where the connection knows the property.
                                                                PropertyDescriptorCollection2 properties = ProviderMetadata.BuildConnectionProperties();
                                                                ItemList<string> propertyNames = connection.ListConnectionPropertyNames();
                                                                
                                                                for (int index = 0; index < properties.GetCount(); index++) {
                                                                    ResultRow property = properties.GetItem(index);
                                                                    // Names are lower-cased before the tests, so the
                                                                    // connection lookup below uses the lower-cased form.
                                                                    // Descriptors whose name passes StringSlicer.t
                                                                    // against RTK, OAuthClientId or OAuthClientSecret
                                                                    // are skipped before any value is attached.
                                                                    string propertyName = Utilities.ToLowerInvariantCulture(property.uT("PropertyName"));
                                                                    if (StringSlicer.t(propertyName, "RTK") || StringSlicer.t(propertyName, "OAuthClientId") || StringSlicer.t(propertyName, "OAuthClientSecret")) {
                                                                        continue;
                                                                    }
                                                                    
                                                                    // Only names in the connection's property list
                                                                    // receive a value; other descriptors keep whatever
                                                                    // they were built with.
                                                                    if (propertyNames.Contains(propertyName)) {
                                                                        properties.GetItem(index).Tn("Value", connection.GetConnectionProperty(propertyName));
                                                                    }
                                                                }
                                                                
                                                                // Session properties are connection properties whose
                                                                // lower-cased name starts with _persist_. Each one,
                                                                // apart from names containing rtk, oauthclientid or
                                                                // oauthclientsecret, becomes an extra row.
                                                                for (int index = 0; index < propertyNames.CountItems(); index++) {
                                                                    string sessionName = propertyNames.GetItem(index).ToLower();
                                                                    if (sessionName.StartsWith("_persist_")) {
                                                                        if (sessionName.Contains("rtk") || sessionName.Contains("oauthclientid") || sessionName.Contains("oauthclientsecret")) {
                                                                            continue;
                                                                        }
                                                                        
                                                                        // The ten values follow the order of
                                                                        // PropertyDescriptorCollection2.DefaultPropertyNames.
                                                                        // For a property _persist_x they are the name, a
                                                                        // fixed description, String, two empty strings,
                                                                        // Session, false, the stored value, True and the
                                                                        // name again.
                                                                        ItemList<string> values = new ItemList<string>();
                                                                        values.Add(sessionName);
                                                                        values.Add("This is a session property, used to save information about this connection.");
                                                                        values.Add("String");
                                                                        values.Add("");
                                                                        values.Add("");
                                                                        values.Add("Session");
                                                                        values.Add("false");
                                                                        values.Add(connection.GetConnectionProperty(sessionName));
                                                                        values.Add("True");
                                                                        values.Add(sessionName);
                                                                        properties.BuildRows(values.ToArray(), PropertyDescriptorCollection2.DefaultPropertyNames);
                                                                    }
                                                                }
                                                                
                                                                // Sorting happens after the session rows are
                                                                // appended, so they are ordered together with the
                                                                // descriptor rows.
                                                                properties.Sort();
                                                                rows = properties.GetList();
                                                            }
                                                            else {
                                                                if (Utilities.EqualsIgnoreCase("sys_sqlinfo", select.GetTableName())) {
                                                                    // sys_sqlinfo and sys_options receive the raw
                                                                    // criteria so they can apply a single simple
                                                                    // comparison to their own built rows.
                                                                    rows = ListSqlInfoRows(select.GetCriteria(), connection);
                                                                }
                                                                else {
                                                                    if (Utilities.EqualsIgnoreCase("sys_querystats", select.GetTableName())) {
                                                                        // Either value may be null when the WHERE clause
                                                                        // doesn't name it; both are handed to
                                                                        // StatementRegistry.FindEntries as they are.
                                                                        string id = GetCriteriaValue(select, "Id", parameters);
                                                                        string connectionId = GetCriteriaValue(select, "ConnectionId", parameters);
                                                                        rows = ListQueryStatsRows(connectionId, id);
                                                                    }
                                                                    else {
                                                                        if (Utilities.EqualsIgnoreCase("sys_syncstatus", select.GetTableName())) {
                                                                            // A null or empty Query means no REPLICATE statement
                                                                            // is parsed and the status store is loaded with
                                                                            // null.
                                                                            string replicateQuery = GetCriteriaValue(select, "Query", parameters);
                                                                            rows = ListSyncStatusRows(replicateQuery);
                                                                        }
                                                                        else {
                                                                            if (Utilities.EqualsIgnoreCase("sys_identity", select.GetTableName())) {
                                                                                rows = ListIdentityRows();
                                                                            }
                                                                            else {
                                                                                if (Utilities.EqualsIgnoreCase("sys_options", select.GetTableName())) {
                                                                                    rows = ListOptionRows(select.GetCriteria());
                                                                                }
                                                                                else {
                                                                                    if (Utilities.EqualsIgnoreCase("sys_information", select.GetTableName())) {
                                                                                        rows = ListInformationRows();
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // A null rows list, from an unmatched table name or a false WHERE clause, is replaced
            // with an empty list so the result set always receives one.
            PagedResultSet resultSet = new PagedResultSet(rows == null ? new ItemList<ResultRow>() : rows, (SqlStatement)select, (IConnectionExt)connection, (DataStatementBase)null);
            IResultSet result = resultSet;
            return result;
        }
        
        /// <summary>
        /// One row per catalog name, carrying only CatalogName. A null array from the connection
        /// gives no rows. Any connection error is rethrown as DetailedException with the original
        /// as inner exception.
        /// </summary>
        private ItemList<ResultRow> ListCatalogRows() {
            string[] catalogs = null;
            try {
                catalogs = connection.ListCatalogs();
            }
            catch (Exception ex) {
                throw new DetailedException("GetSchemas", Utilities.GetExceptionMessage(ex), ex);
            }
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            
            if (catalogs != null) {
                for (int index = 0; index < catalogs.Length; index++) {
                    ResultRow row = RecordFactory.CreateEmpty();
                    row.Tn("CatalogName", catalogs[index]);
                    rows.Add(row);
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// One row per schema with CatalogName and SchemaName; the catalog filter is handed
        /// straight to the connection. Errors are rethrown as DetailedException with the original
        /// kept as inner exception.
        /// </summary>
        private ItemList<ResultRow> ListSchemaRows(string catalog) {
            SchemaInfo[] schemas = null;
            try {
                schemas = connection.ListSchemas(catalog);
            }
            catch (Exception ex) {
                throw new DetailedException("GetCatalogs", Utilities.GetExceptionMessage(ex), ex);
            }
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            
            if (schemas != null) {
                for (int index = 0; index < schemas.Length; index++) {
                    ResultRow row = RecordFactory.CreateEmpty();
                    row.Tn("CatalogName", schemas[index].GetCatalogName());
                    row.Tn("SchemaName", schemas[index].GetSchemaName());
                    rows.Add(row);
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Fetches table metadata with caching options, narrows it by the schema and table
        /// patterns, and turns each TableInfo into a row of five standard values plus one per
        /// custom table column. tableTypes is passed to the connection unchanged, so a null array
        /// leaves type filtering to the connection.
        /// </summary>
        private ItemList<ResultRow> ListTableRows(string catalog, string schema, string table, string[] tableTypes, ItemList<CustomColumn> customColumns) {
            RowCacheOptions cacheOptions = new RowCacheOptions();
            // EnableRowCache follows the connection's ExpandCatalogSchemas flag, default true;
            // EnableSchemaCheck follows the global SortTables setting, default true; the column
            // cache is turned off.
            cacheOptions.EnableRowCache = connection.GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
            cacheOptions.EnableColumnCache = false;
            cacheOptions.EnableSchemaCheck = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SortTables, true);
            TableInfoCollection tables;
            try {
                // Connection errors are rethrown as DetailedException with an empty context and
                // the original as inner exception.
                tables = new TableInfoCollection(connection.QueryTableInfos(catalog, schema, table, cacheOptions, tableTypes));
            }
            catch (Exception ex) {
                throw new DetailedException("", Utilities.GetExceptionMessage(ex), ex);
            }
            
            // The pattern filter runs only when a pattern was found and ProcessWildcardEscapes
            // returns true for it, the same case in which ExecuteQuery passed a null name and so
            // fetched every schema. When ExecuteQuery used the buffer text as an exact name, this
            // step is skipped.
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                tables.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(tablePattern, null) && (tablePattern != null)) {
                tables.KeepMatching(5, tablePattern, "TableName");
            }
            
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < tables.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                TableInfo info = tables.TableAt(index);
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("TableName", info.GetTableName());
                row.Tn("TableType", info.GetTableType());
                row.Tn("Description", info.GetRemark());
                // Custom values come from each table's extra info under the configured key.
                // customTables is filled when the sys_tables schema is built, which ExecuteQuery
                // triggers first through GetColumns.
                if (customColumns != null) {
                    foreach (CustomColumn custom in customColumns) {
                        row.Tn(custom.ColumnName, info.GetExtraInfo(custom.ExtraInfoKey));
                    }
                }
                
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }

        /// <summary>
        /// Reports the outcome of the connection's last recorded statement: one row per affected
        /// record with its key value, the statement SQL as Batch, and an operation name. Results
        /// come from the stored state when it holds a list, otherwise from the LastResultInfo table
        /// in the connection's query cache. With no stored state the list is empty.
        /// </summary>
        private ItemList<ResultRow> ListIdentityRows() {
            ResultState state = connection.GetSettings();
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            if (state != null) {
                // The key column is the first key column of the state's table. It is empty when
                // there is none or the lookup fails; in-memory rows then use the result's Id value
                // and cache rows leave Id out.
                string keyColumn = GetKeyColumnName(state.GetTable(), connection);
                ItemList<ResultRow> results = state.GetResults();
                string batch = state.GetSql();
                SqlParser parser = state.GetParser();
                // Operation stays UNKNOWN when there is no parser or the statement isn't an
                // INSERT, UPDATE, DELETE or UPSERT.
                string operation = "UNKNOWN";
                if (parser != null) {
                    if (parser.GetStatementType() == StatementType.INSERT) {
                        operation = "INSERTED";
                    }
                    else {
                        if (parser.GetStatementType() == StatementType.UPDATE) {
                            operation = "UPDATED";
                        }
                        else {
                            if (parser.GetStatementType() == StatementType.DELETE) {
                                operation = "DELETED";
                            }
                            else {
                                if (parser.GetStatementType() == StatementType.UPSERT) {
                                    operation = "UPSERTED";
                                }
                            }
                        }
                    }
                }
                
                if (results != null) {
                    foreach (ResultRow result in results) {
                        ResultRow row = RecordFactory.CreateEmpty();
                        // The Id value is the result's value under the key column, or under Id
                        // when no key column was found.
                        row.Tn("Id", result.uT(Utilities.IsNullOrEmpty(keyColumn) ? "Id" : keyColumn));
                        row.Tn("Batch", batch);
                        row.Tn("Operation", operation);
                        // A Message is added only for results whose Success value doesn't parse as
                        // true and whose ErrorMessage is non-empty. With status code 404 and
                        // message "not found" it is "404:not found"; with an empty status code it
                        // is just FAILED, without the message text.
                        if (!Utilities.ParseBoolStrict(result.uT("Success"), false)) {
                            string errorMessage = result.uT("ErrorMessage");
                            string errorStatusCode = result.uT("ErrorStatusCode");
                            if (!Utilities.IsNullOrEmpty(errorMessage)) {
                                string message = Utilities.IsNullOrEmpty(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
                                row.Tn("Message", message);
                            }
                        }
                        
                        rows.Add(row);
                    }
                }
                else {
                    // Without in-memory results the cache table is read instead. If opening the
                    // table or reading its metadata fails, the empty list is returned rather than
                    // an error.
                    BulkRowsTable cache = connection.GetQueryCache();
                    IResultSet lastResults;
                    ColumnInfoCollection resultColumns;
                    try {
                        lastResults = cache.SelectTable("LastResultInfo");
                        resultColumns = new ColumnInfoCollection(lastResults.GetMetadata());
                    }
                    catch (Exception) {
                        return rows;
                    }
                    
                    try {
                        int successIndex = resultColumns.FindOrdinal("Success", (string)null);
                        int statusCodeIndex = resultColumns.FindOrdinal("ErrorStatusCode", (string)null);
                        int messageIndex = resultColumns.FindOrdinal("ErrorMessage", (string)null);
                        // keyIndex stays -1 when there is no key column, and each row then has no
                        // Id; the other three ordinals are looked up by name in the cached table's
                        // metadata.
                        int keyIndex = Utilities.IsNullOrEmpty(keyColumn) ? (-1) : resultColumns.FindOrdinal(keyColumn, (string)null);
                        while (lastResults.Next()) {
                            ResultRow row = RecordFactory.CreateEmpty();
                            if (keyIndex > (-1)) {
                                row.Tn("Id", (string)lastResults.GetValue(keyIndex, 16));
                            }
                            
                            row.Tn("Batch", batch);
                            row.Tn("Operation", operation);
                            // Success is read as a bool; failed rows get Message by the same
                            // status:message rule as the in-memory path.
                            if (!(bool)lastResults.GetValue(successIndex, 3)) {
                                string errorMessage = (string)lastResults.GetValue(messageIndex, 16);
                                string errorStatusCode = (string)lastResults.GetValue(statusCodeIndex, 16);
                                if (!Utilities.IsNullOrEmpty(errorMessage)) {
                                    string message = Utilities.IsNullOrEmpty(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
                                    row.Tn("Message", message);
                                }
                            }
                            
                            rows.Add(row);
                        }
                    }
                    finally {
                        // Errors from closing are swallowed so they don't replace an exception
                        // from the read loop or discard the rows already gathered.
                        try {
                            lastResults.Close();
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
            
            ItemList<ResultRow> list = rows;
            return list;
        }
        
        /// <summary>
        /// Index metadata for the given names, narrowed by schema and table patterns in the same
        /// way as the table list. Each IndexInfo entry gives one row carrying one ColumnName and
        /// its Ordinal_Position; flags and numbers are stored as their string form. Connection
        /// errors propagate without being rewrapped.
        /// </summary>
        private ItemList<ResultRow> ListIndexRows(string catalog, string schema, string table) {
            IndexInfoCollection indexes = null;
            indexes = connection.GetIndexSet(catalog, schema, table);
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                indexes.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(tablePattern, null) && (tablePattern != null)) {
                indexes.KeepMatching(5, tablePattern, "TableName");
            }
            
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < indexes.GetCount(); index++) {
                IndexInfo info = indexes.GetIndexAt(index);
                ResultRow row = RecordFactory.CreateEmpty();
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("TableName", info.GetTableName());
                row.Tn("IndexName", info.GetIndexName());
                row.Tn("ColumnName", info.GetColumnName());
                row.Tn("IsUnique", (((object)info.GetIsUnique()) + ""));
                row.Tn("IsPrimary", (((object)info.GetIsprimary()) + ""));
                row.Tn("Type", (((object)info.GetType()) + ""));
                row.Tn("SortOrder", info.GetSortOrder());
                row.Tn("Ordinal_Position", (((object)info.GetOrdinal()) + ""));
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Views come from the connection's ListTables for the given names and are narrowed by
        /// schema and table patterns. Rows carry the sys_tables values plus IsUpdateable, computed
        /// with the type forced to VIEW so the default is false unless extra info says otherwise,
        /// followed by custom view values.
        /// </summary>
        private ItemList<ResultRow> ListViewRows(string catalog, string schema, string table, ItemList<CustomColumn> customColumns) {
            TableInfoCollection views = connection.ListTables(catalog, schema, table);
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                views.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(tablePattern, null) && (tablePattern != null)) {
                views.KeepMatching(5, tablePattern, "TableName");
            }
            
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < views.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                TableInfo info = views.TableAt(index);
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("TableName", info.GetTableName());
                row.Tn("TableType", info.GetTableType());
                row.Tn("Description", info.GetRemark());
                row.Tn("IsUpdateable", GetIsUpdateable(info, "VIEW"));
                if (customColumns != null) {
                    foreach (CustomColumn custom in customColumns) {
                        row.Tn(custom.ColumnName, info.GetExtraInfo(custom.ExtraInfoKey));
                    }
                }
                
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Tables and views together, narrowed by patterns and sorted when the connection's
        /// SortTables flag, default true, is set. IsUpdateable uses each entry's own type, and
        /// custom values come from the view list for entries typed VIEW and from the table list for
        /// every other type.
        /// </summary>
        private ItemList<ResultRow> ListTableAndViewRows(string catalog, string schema, string table) {
            TableInfoCollection tables = connection.QueryTablesAndViews(catalog, schema, table, false);
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                tables.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(tablePattern, null) && (tablePattern != null)) {
                tables.KeepMatching(5, tablePattern, "TableName");
            }
            
            if (connection.GetOptionFlag(DbOptions.SortTables, true)) {
                tables.Sort();
            }
            
            // seen holds the TableInfo entries already emitted; an entry that the list's Contains
            // finds there is skipped, so a repeated entry from the connection produces one row.
            ItemList<TableInfo> seen = new ItemList<TableInfo>();
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < tables.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                TableInfo info = tables.TableAt(index);
                if (!seen.Contains(info)) {
                    row.Tn("CatalogName", info.GetCatalogName());
                    row.Tn("SchemaName", info.GetSchemaName());
                    row.Tn("TableName", info.GetTableName());
                    row.Tn("TableType", info.GetTableType());
                    row.Tn("Description", info.GetRemark());
                    row.Tn("IsUpdateable", GetIsUpdateable(info, (string)null));
                    if (Utilities.EqualsIgnoreCase("VIEW", info.GetTableType())) {
                        if (customViews != null) {
                            foreach (CustomColumn custom in customViews) {
                                row.Tn(custom.ColumnName, info.GetExtraInfo(custom.ExtraInfoKey));
                            }
                        }
                    }
                    else {
                        if (customTables != null) {
                            foreach (CustomColumn custom in customTables) {
                                row.Tn(custom.ColumnName, info.GetExtraInfo(custom.ExtraInfoKey));
                            }
                        }
                    }
                    
                    rows.Add(row);
                    seen.Add(info);
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Builds column rows in four modes: 1 lists every column, 3 only key columns, 2 key
        /// columns plus one row per foreign reference, and 4 only foreign references. Modes 2 and 4
        /// read foreign-key column metadata, the others read column infos with cache options; a
        /// failure in either fetch is logged and leaves an empty collection, so the query returns
        /// no rows rather than an error. Patterns, pseudo-column rules, the mode test and the exact
        /// column name then filter each column before its row is built.
        /// </summary>
        private ItemList<ResultRow> ListColumnRows(string catalog, string schema, string table, string column, int mode, bool pseudoOnly, ItemList<CustomColumn> customColumns) {
            ColumnInfoCollection columns = new ColumnInfoCollection();
            if (mode == 2 || mode == 4) {
                try {
                    columns = connection.GetForeignKeyColumns(catalog, schema, table);
                }
                catch (Exception ex) {
                    connection.LogMessage(ExceptionFormatter.L(ex), 1);
                }
                
            }
            else {
                // Column fetch options turn caching on for reads and deletes and off for writes;
                // update caching is turned on only when the connection's ShowAPICallColumn flag is
                // set.
                ConnectionOptions2 columnOptions = new ConnectionOptions2();
                columnOptions.CacheOnRead = true;
                columnOptions.CacheOnWrite = false;
                columnOptions.CacheOnDelete = true;
                if (connection.GetFlag("ShowAPICallColumn", false)) {
                    columnOptions.CacheOnUpdate = true;
                }
                
                try {
                    ColumnInfo[] found = connection.QueryColumnInfos(catalog, schema, table, columnOptions);
                    columns = new ColumnInfoCollection(found);
                }
                catch (Exception ex) {
                    connection.LogMessage(ExceptionFormatter.L(ex), 1);
                }
                
            }
            
            // The three pattern filters follow the rule used by the other list methods: each
            // applies only when ExecuteQuery fetched with a null name for that level.
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                columns.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(tablePattern, null) && (tablePattern != null)) {
                columns.KeepMatching(5, tablePattern, "TableName");
            }
            
            if (Utilities.ProcessWildcardEscapes(columnPattern, null) && (columnPattern != null)) {
                columns.KeepMatching(5, columnPattern, "ColumnName");
            }
            
            // The PseudoColumns connection property is reduced to the rules for this table; those
            // rules decide which pseudo columns appear in ordinary listings.
            string pseudoColumns = connection.GetConnectionProperty("PseudoColumns");
            ItemList<PseudoColumnRule> pseudoRules = SqlMetadataHelper.FilterPseudoColumns(pseudoColumns, table);
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < columns.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                ColumnInfo info = columns.GetColumn(index);
                bool isPseudo = Utilities.ParseBoolStrict(info.GetExtraInfo("IsPseudoColumn"), false);
                // With pseudoOnly set, only pseudo columns pass. Without it, a pseudo column
                // passes only when a rule requires it, so a pseudo column not named in
                // PseudoColumns shows up only when the query asks for IsPseudoColumn = true.
                if (pseudoOnly) {
                    if (!isPseudo)
                        continue;
                }
                else {
                    if (isPseudo && !SqlMetadataHelper.ContainsRequiredPseudoColumn(pseudoRules, info.GetColumnName()))
                        continue;
                }
                
                // Mode 3 drops columns that aren't keys and mode 4 drops columns without a
                // reference; the reference test goes through the collection cast to ColumnFilter.
                if (mode == 3) {
                    if (!columns.IsKey(index))
                        continue;
                }
                else {
                    if (mode == 4) {
                        if (!((ColumnFilter)columns).HasReference(index))
                            continue;
                    }
                }
                
                // When an exact column name was given, it is compared case-insensitively with the
                // collection's name for this index; a null column skips the check.
                if (column != null) {
                    if (!Utilities.EqualsIgnoreCase(column, columns.GetColumnName2(index)))
                        continue;
                }
                
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("TableName", info.GetTableName());
                row.Tn("ColumnName", info.GetColumnName());
                int dataType = info.GetDataType();
                row.Tn("DataType", (((object)dataType) + ""));
                // The type name comes from the data type extension when one exists and returns a
                // non-empty name, otherwise from the generic SQL type name for the numeric
                // DataType.
                string dataTypeName = null;
                if (dataTypeExtension != null) {
                    dataTypeName = dataTypeExtension.GetDataTypeName(info);
                }
                
                if (Utilities.IsNullOrEmpty(dataTypeName)) {
                    dataTypeName = SchemaDefinitions.GetSqlTypeName(dataType);
                }
                
                row.Tn("DataTypeName", dataTypeName);
                // Length, NumericScale and NumericPrecision are added only when above -1, so -1
                // leaves the value absent from the row.
                if (info.GetColumnSize() > (-1)) {
                    row.Tn("Length", (((object)info.GetColumnSize()) + ""));
                }
                
                if (info.GetScale() > (-1)) {
                    row.Tn("NumericScale", (((object)info.GetScale()) + ""));
                }
                
                row.Tn("IsNullable", (((object)info.GetIsNullable()) + ""));
                row.Tn("Description", info.GetDescription());
                row.Tn("Ordinal", (((object)info.GetOrdinal()) + ""));
                row.Tn("IsAutoIncrement", (((object)info.GetIsAutoIncrement()) + ""));
                row.Tn("IsGeneratedColumn", (((object)info.GetIsDbGenerated()) + ""));
                row.Tn("IsOwnedByDb", (((object)info.GetIsOwnedByDB()) + ""));
                row.Tn("IsReadOnly", (((object)info.GetIsReadonly()) + ""));
                row.Tn("IsKey", (((object)info.GetIsKey()) + ""));
                // PrimaryKeyName is copied from extra info only for key columns; other rows carry
                // none.
                if (info.GetIsKey()) {
                    row.Tn("PrimaryKeyName", info.GetExtraInfo("PrimaryKeyName"));
                }
                
                // IsArray and IsPseudoColumn are written as lower-case true or false, while the
                // other flags use the string form of the bool.
                bool isArray = Utilities.ParseBoolStrict(info.GetExtraInfo("IsArray"), false);
                row.Tn("IsArray", isArray ? "true" : "false");
                row.Tn("IsPseudoColumn", isPseudo ? "true" : "false");
                if (info.GetPrecision() > (-1)) {
                    row.Tn("NumericPrecision", (((object)info.GetPrecision()) + ""));
                }
                
                // Custom values come from the column's extra info under each configured key; key
                // rows pass no list, so they get none.
                if (customColumns != null) {
                    foreach (CustomColumn custom in customColumns) {
                        row.Tn(custom.ColumnName, info.GetExtraInfo(custom.ExtraInfoKey));
                    }
                }
                
                row.Tn("IsHidden", (((object)info.GetIsHidden()) + ""));
                // Mode 3 forces IsKey to true and IsForeignKey to false.
                if (mode == 3) {
                    row.Tn("IsKey", "true");
                    row.Tn("IsForeignKey", "false");
                }
                
                // Modes 1 and 3 add the row as built. In mode 2 a key column's row is added with
                // IsForeignKey false; then, in modes 2 and 4, each parsed reference adds a copy
                // marked as a foreign key, so in mode 2 a key column that also references another
                // table yields one key row plus one row per reference.
                if (mode != 4 && mode != 2) {
                    rows.Add(row);
                }
                else {
                    if (mode == 2 && info.GetIsKey()) {
                        row.Tn("IsForeignKey", "false");
                        rows.Add(row);
                    }
                    
                    // The reference text is wrapped in parentheses and handed with a fresh select
                    // statement to a tokenizer and TokenSkipper.I. Any exception there becomes
                    // DetailedException with context ParseReference and message "Reference value
                    // is invalid.", keeping the original as inner exception.
                    string reference = info.GetReference();
                    if (!Utilities.IsNullOrEmpty(reference)) {
                        reference = "(" + reference + ")";
                        SqlExpression parsed;
                        try {
                            SqlTokenizer tokenizer = new SqlTokenizer(reference);
                            SqlStatement statement = new SqlSelectStatement((Dialect)null);
                            parsed = TokenSkipper.I(tokenizer, statement);
                        }
                        catch (Exception ex) {
                            throw new DetailedException("ParseReference", ErrorFactory.Q("Reference value is invalid.", new object[0]), ex);
                        }
                        
                        // A parsed SqlExpressionList is used as it is; any other result is wrapped
                        // in a one-element list, so the loop below handles one reference and
                        // several the same way.
                        SqlExpressionList references = null;
                        if (parsed is SqlExpressionList) {
                            references = (SqlExpressionList)parsed;
                        }
                        else {
                            references = new SqlExpressionList(new SqlExpression[1] { parsed });
                        }
                        
                        SqlExpression[] expressions = references.GetExprList();
                        for (int refIndex = 0; refIndex < expressions.Length; refIndex++) {
                            SqlExpression expression = expressions[refIndex];
                            // Each reference gets its own copy, built from the column's row by
                            // RecordFactory.CreateFromBag, so the column values are shared and
                            // only the key values differ.
                            ResultRow keyRow = RecordFactory.CreateFromBag(row);
                            string foreignKeyName = "";
                            string refCatalog = "";
                            string refSchema = "";
                            string refTable = "";
                            string refColumn = "";
                            // Two reference shapes are read: name = Table.Column, where the left
                            // column supplies the foreign key name and the right side gives the
                            // target; or a bare Table.Column with no name. A target without a
                            // table part throws "Reference value is invalid." Any other shape
                            // leaves every reference part empty.
                            if (expression is SqlCriteria) {
                                SqlExpression left = ((SqlCriteria)expression).GetLeft();
                                if (left is SqlGeneralColumn) {
                                    foreignKeyName = ((SqlGeneralColumn)left).GetColumnName();
                                }
                                
                                SqlExpression right = ((SqlCriteria)expression).GetRight();
                                if (right is SqlGeneralColumn) {
                                    SqlGeneralColumn target = (SqlGeneralColumn)right;
                                    SqlTable targetTable = target.GetTable();
                                    if (targetTable == null) {
                                        throw new DetailedException("ParseReference", ErrorFactory.Q("Reference value is invalid.", new object[0]));
                                    }
                                    
                                    refCatalog = targetTable.GetCatalog();
                                    refSchema = targetTable.GetSchema();
                                    refTable = target.GetTableName();
                                    refColumn = target.GetColumnName();
                                }
                            }
                            else {
                                if (expression is SqlGeneralColumn) {
                                    SqlTable targetTable = ((SqlGeneralColumn)expression).GetTable();
                                    if (targetTable == null) {
                                        throw new DetailedException("ParseReference", ErrorFactory.Q("Reference value is invalid.", new object[0]));
                                    }
                                    
                                    refCatalog = targetTable.GetCatalog();
                                    refSchema = targetTable.GetSchema();
                                    refTable = ((SqlGeneralColumn)expression).GetTableName();
                                    refColumn = ((SqlGeneralColumn)expression).GetColumnName();
                                }
                            }
                            
                            // With no explicit name, one is built from the source column and the
                            // target through BuildForeignKeyName, whose catalog and schema parts
                            // depend on configuration.
                            if (Utilities.IsNullOrEmpty(foreignKeyName)) {
                                foreignKeyName = BuildForeignKeyName(info, refCatalog, refSchema, refTable, refColumn);
                            }
                            
                            keyRow.Tn("IsKey", "false");
                            keyRow.Tn("IsForeignKey", "true");
                            // PrimaryKeyName names the referenced column. A null referenced
                            // catalog or schema, as returned by a target table that doesn't give
                            // one, falls back to the connection's current catalog or schema; an
                            // empty string from a shape that set no target stays empty.
                            keyRow.Tn("PrimaryKeyName", BuildPrimaryKeyName(refCatalog, refSchema, refTable, refColumn));
                            keyRow.Tn("ForeignKeyName", foreignKeyName);
                            keyRow.Tn("ReferencedCatalogName", refCatalog != null ? refCatalog : connection.GetCatalogName());
                            keyRow.Tn("ReferencedSchemaName", refSchema != null ? refSchema : connection.GetSchemaName());
                            keyRow.Tn("ReferencedTableName", refTable);
                            keyRow.Tn("ReferencedColumnName", refColumn);
                            rows.Add(keyRow);
                        }
                    }
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Procedures are narrowed by schemaPattern and procedurePattern. procedurePattern is the
        /// exact ProcedureName value read in ExecuteQuery, so it narrows only when
        /// ProcessWildcardEscapes returns true for it, which is the case where the fetch covered
        /// every procedure.
        /// </summary>
        private ItemList<ResultRow> ListProcedureRows(string catalog, string schema, string procedure) {
            ProcedureInfoList procedures = connection.QueryProcedureSet(catalog, schema, procedure, false);
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                procedures.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(procedurePattern, null) && (procedurePattern != null)) {
                procedures.KeepMatching(5, procedurePattern, "ProcedureName");
            }
            
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < procedures.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                SpInfo info = procedures.GetProcedure(index);
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("ProcedureName", info.GetProcedureName());
                row.Tn("Description", info.GetDescription());
                row.Tn("ProcedureType", info.GetProcedureType());
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Parameters are narrowed by schema, procedure and column patterns; columnPattern is the
        /// ColumnName pattern read by ExecuteQuery, matched against each parameter's ColumnName
        /// value.
        /// </summary>
        private ItemList<ResultRow> ListProcedureParameterRows(string catalog, string schema, string procedure) {
            ParameterInfoList procedureParameters = connection.GetParameterSetRaw(catalog, schema, procedure);
            if (Utilities.ProcessWildcardEscapes(schemaPattern, null) && (schemaPattern != null)) {
                procedureParameters.KeepMatching(5, schemaPattern, "SchemaName");
            }
            
            if (Utilities.ProcessWildcardEscapes(procedurePattern, null) && (procedurePattern != null)) {
                procedureParameters.KeepMatching(5, procedurePattern, "ProcedureName");
            }
            
            if (Utilities.ProcessWildcardEscapes(columnPattern, null) && (columnPattern != null)) {
                procedureParameters.KeepMatching(5, columnPattern, "ColumnName");
            }
            
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            for (int index = 0; index < procedureParameters.GetCount(); index++) {
                ResultRow row = RecordFactory.CreateEmpty();
                SpParameterInfo info = procedureParameters.GetParameter(index);
                row.Tn("CatalogName", info.GetCatalogName());
                row.Tn("SchemaName", info.GetSchemaName());
                row.Tn("ProcedureName", info.GetProcedureName());
                row.Tn("ColumnName", info.GetParameterName());
                // Numbers and flags are stored as their string form; the scale goes under
                // NumbericScale, the spelling used by the sys_procedureparameters schema.
                row.Tn("Direction", (((object)info.GetParamType()) + ""));
                row.Tn("DataType", (((object)info.GetDataType()) + ""));
                row.Tn("DataTypeName", info.GetDataTypeName());
                row.Tn("NumericPrecision", (((object)info.GetPrecision()) + ""));
                row.Tn("Length", (((object)info.GetColumnSize()) + ""));
                row.Tn("NumbericScale", (((object)info.GetScale()) + ""));
                row.Tn("IsNullable", (((object)info.GetIsNullable()) + ""));
                row.Tn("IsRequired", (((object)info.GetIsRequired()) + ""));
                bool isArray = Utilities.ParseBoolStrict(info.GetExtraInfo("IsArray"), false);
                row.Tn("IsArray", isArray ? "true" : "false");
                row.Tn("Description", info.GetDescription());
                row.Tn("Ordinal", (((object)info.GetOrdinal()) + ""));
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// One row per registered statement entry that StatementRegistry.FindEntries returns for
        /// the connection id and id.
        /// </summary>
        private ItemList<ResultRow> ListQueryStatsRows(string connectionId, string id) {
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            StatementEntry[] entries = StatementRegistry.FindEntries(connectionId, id);
            foreach (StatementEntry entry in entries) {
                rows.Add(ToQueryStatsRow(entry));
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Loads replicate statuses, for one parsed REPLICATE statement when a query text was
        /// given, and builds one row for each pass of the store's U loop. LastModTime, LastRunTime,
        /// Info and Status are added only when their sources are non-null, so missing values stay
        /// absent rather than empty.
        /// </summary>
        private ItemList<ResultRow> ListSyncStatusRows(string replicateQuery) {
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            SqlReplicateStatement statement = null;
            if (!Utilities.IsNullOrEmpty(replicateQuery)) {
                statement = SqlParser.Parse(replicateQuery).GetReplicate();
            }
            
            ReplicateStatusStore store = ReplicateStatusStore.g(connection, connection.GetConnectionInfo());
            store.LoadStatuses(statement);
            while (store.U()) {
                ResultRow row = RecordFactory.CreateEmpty();
                row.Tn("ReplicateId", store.GetReplicateId());
                row.Tn("Query", store.GetQuery());
                row.Tn("Source", store.GetSource());
                row.Tn("Destination", store.GetDestination());
                row.Tn("Other", store.N());
                if (store.D() != null) {
                    // Both time values go through z with the same pattern string, so they share
                    // one text format.
                    row.Tn("LastModTime", store.D().z("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                
                if (store.GetLastRunTime() != null) {
                    row.Tn("LastRunTime", store.GetLastRunTime().z("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                
                row.Tn("AffectedRows", (((object)store.e()) + ""));
                if (store.GetInfo() != null) {
                    row.Tn("Info", store.GetInfo());
                }
                
                if (store.GetStatus() != null) {
                    row.Tn("Status", store.GetStatus());
                }
                
                rows.Add(row);
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// ConnectionId is taken from the entry's Category and StartTime from its Options, passed
        /// through z with a pattern when present and null otherwise. IsRunning is lower-case true
        /// or false from IsFlagged, and AffectedRows is the string form of Count.
        /// </summary>
        private static ResultRow ToQueryStatsRow(StatementEntry entry) {
            ResultRow row = RecordFactory.CreateEmpty();
            row.Tn("Id", entry.Id);
            row.Tn("ConnectionId", entry.Category);
            row.Tn("Sql", entry.OriginalSql);
            row.Tn("IsRunning", entry.IsFlagged ? "true" : "false");
            row.Tn("StartTime", entry.Options == null ? null : entry.Options.z("yyyy-MM-dd HH:mm:ss"));
            row.Tn("AffectedRows", (((object)entry.Count) + ""));
            ResultRow result = row;
            return result;
        }
        
        /// <summary>
        /// Every schema builder follows one pattern: under syncRoot the static list is filled once
        /// with columns at ordinals 0, 1, 2 and on, and each call returns a new
        /// ColumnInfoCollection over the list's array. sys_catalogs has one column, CatalogName.
        /// </summary>
        private ColumnInfoCollection GetCatalogsColumns() {
            int ordinal;
            lock (syncRoot) {
                if (catalogsColumns == null) {
                    catalogsColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    catalogsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_catalogs", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(catalogsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Two columns, CatalogName then SchemaName, matching the values ListSchemaRows fills.
        /// </summary>
        private ColumnInfoCollection GetSchemasColumns() {
            int ordinal;
            lock (syncRoot) {
                if (schemasColumns == null) {
                    schemasColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    schemasColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_schemas", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    schemasColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_schemas", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(schemasColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Six fixed columns, then the union of the table and view custom columns, each at the next
        /// ordinal. Building this schema is also what fills customTables, customViews and
        /// customTablesViews, which ListTableAndViewRows later reads.
        /// </summary>
        private ColumnInfoCollection GetTablesViewsColumns() {
            lock (syncRoot) {
                if (tablesViewsColumns == null) {
                    tablesViewsColumns = new ItemList<ColumnInfo>();
                    int ordinal = 0;
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "TableType", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "Description", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", "IsUpdateable", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    // MergeCustomTableViewColumns runs inside the lock, so its parses of the table
                    // and view options happen at most once.
                    customTablesViews = MergeCustomTableViewColumns();
                    if (customTablesViews != null) {
                        foreach (CustomColumn custom in customTablesViews) {
                            tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tablesviews", custom.ColumnName, "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                        }
                    }
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(tablesViewsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Five fixed columns, then the custom table columns. EnsureCustomTables runs inside the
        /// lock so the option is parsed once, and the list it fills is the one ListTableRows reads.
        /// </summary>
        private ColumnInfoCollection GetTablesColumns() {
            lock (syncRoot) {
                if (tablesColumns == null) {
                    tablesColumns = new ItemList<ColumnInfo>();
                    int ordinal = 0;
                    tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", "TableType", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, (string)null, false));
                    EnsureCustomTables();
                    if (customTables != null) {
                        foreach (CustomColumn custom in customTables) {
                            tablesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_tables", custom.ColumnName, "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                        }
                    }
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(tablesColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// The sys_tables columns plus IsUpdateable, followed by the custom view columns parsed by
        /// EnsureCustomViews under the same lock.
        /// </summary>
        private ColumnInfoCollection GetViewsColumns() {
            lock (syncRoot) {
                if (viewsColumns == null) {
                    viewsColumns = new ItemList<ColumnInfo>();
                    int ordinal = 0;
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "TableType", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "Description", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", "IsUpdateable", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    EnsureCustomViews();
                    if (customViews != null) {
                        foreach (CustomColumn custom in customViews) {
                            viewsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_views", custom.ColumnName, "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                        }
                    }
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(viewsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Ten fixed columns whose names match the ProviderMetadata properties that
        /// ListInformationRows reads.
        /// </summary>
        private ColumnInfoCollection GetInformationColumns() {
            int ordinal;
            lock (syncRoot) {
                if (informationColumns == null) {
                    informationColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "Product", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "Version", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "Datasource", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "NodeId", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "HelpURL", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "License", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "Location", "4096", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "Environment", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "DataSyncVersion", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    informationColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_information", "DataSyncCategory", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(informationColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Custom table columns are parsed first so AddColumnDefinitions can append them after the
        /// shared column set.
        /// </summary>
        private ColumnInfoCollection GetTableColumnsColumns() {
            lock (syncRoot) {
                if (tableColumnsColumns == null) {
                    tableColumnsColumns = new ItemList<ColumnInfo>();
                    EnsureCustomTableColumns();
                    AddColumnDefinitions(tableColumnsColumns, "EvdeFen", "Snowflake", "sys_tablecolumns", customTableColumns);
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(tableColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Same as the table-column schema but with the custom view-column list, parsed first under
        /// the lock.
        /// </summary>
        private ColumnInfoCollection GetViewColumnsColumns() {
            lock (syncRoot) {
                if (viewColumnsColumns == null) {
                    viewColumnsColumns = new ItemList<ColumnInfo>();
                    EnsureCustomViewColumns();
                    AddColumnDefinitions(viewColumnsColumns, "EvdeFen", "Snowflake", "sys_viewcolumns", customViewColumns);
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(viewColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Appends eighteen fixed columns at ordinals 0 to 17, then IsPseudoColumn at ordinal 18,
        /// built with extra info IsPseudoColumn set to true, then custom columns from ordinal 19
        /// on. Shared by sys_tablecolumns and sys_viewcolumns so both expose the same layout.
        /// </summary>
        private static void AddColumnDefinitions(ItemList<ColumnInfo> columns, string catalog, string schema, string table, ItemList<CustomColumn> customColumns) {
            int ordinal = 0;
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
            columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "IsArray", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
            PropertyMap extraInfo = new PropertyMap();
            extraInfo.ReplaceValue("IsPseudoColumn", "true");
            columns.Add(SqlMetadataHelper.BuildColumnInfo(catalog, schema, table, "IsPseudoColumn", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false, false, (string)null, extraInfo));
            if (customColumns != null) {
                foreach (CustomColumn custom in customColumns) {
                    columns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, custom.ColumnName, "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
        }
        
        /// <summary>
        /// Id, Batch, Operation and Message, the names ListIdentityRows fills.
        /// </summary>
        private ColumnInfoCollection GetIdentityColumns() {
            int ordinal;
            lock (syncRoot) {
                if (identityColumns == null) {
                    identityColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    identityColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_identity", "Id", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    identityColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_identity", "Batch", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    identityColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_identity", "Operation", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    identityColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_identity", "Message", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(identityColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Type and Ordinal_Position are declared short, while ListIndexRows stores the string form
        /// of their values.
        /// </summary>
        private ColumnInfoCollection GetIndexesColumns() {
            int ordinal;
            lock (syncRoot) {
                if (indexesColumns == null) {
                    indexesColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "IndexName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "ColumnName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "IsUnique", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "IsPrimary", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "Type", "12", ordinal++, "short", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "SortOrder", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    indexesColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_indexes", "Ordinal_Position", "12", ordinal++, "short", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(indexesColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Five columns matching the values ListProcedureRows fills for each procedure.
        /// </summary>
        private ColumnInfoCollection GetProceduresColumns() {
            int ordinal;
            lock (syncRoot) {
                if (proceduresColumns == null) {
                    proceduresColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    proceduresColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedures", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    proceduresColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedures", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    proceduresColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedures", "ProcedureName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    proceduresColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedures", "Description", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    proceduresColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedures", "ProcedureType", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(proceduresColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Fifteen columns; the scale column is spelled NumbericScale, matching the name
        /// ListProcedureParameterRows uses.
        /// </summary>
        private ColumnInfoCollection GetProcedureParametersColumns() {
            int ordinal;
            lock (syncRoot) {
                if (procedureParametersColumns == null) {
                    procedureParametersColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "ProcedureName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "ColumnName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "Direction", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "DataType", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "DataTypeName", "32", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "NumericPrecision", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "Length", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "NumbericScale", "5", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "IsNullable", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "IsRequired", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "IsArray", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "Description", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    procedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_procedureparameters", "Ordinal", "12", ordinal++, "int", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(procedureParametersColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Twelve columns covering both key kinds; rows for plain key columns in mode 2 carry no
        /// Referenced* or ForeignKeyName values.
        /// </summary>
        private ColumnInfoCollection GetKeyColumnsColumns() {
            int ordinal;
            lock (syncRoot) {
                if (keyColumnsColumns == null) {
                    keyColumnsColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "CatalogName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "SchemaName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "TableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ColumnName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "IsKey", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "IsForeignKey", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "PrimaryKeyName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ForeignKeyName", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ReferencedCatalogName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ReferencedSchemaName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ReferencedTableName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    keyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_keycolumns", "ReferencedColumnName", "512", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(keyColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// The same schema serves both connection-property table names; its table-name argument is
        /// sys_connection_props in either case.
        /// </summary>
        private ColumnInfoCollection GetConnectionPropsColumns() {
            int ordinal;
            lock (syncRoot) {
                if (connectionPropsColumns == null) {
                    connectionPropsColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Name", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "ShortDescription", "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Type", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Values", "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Default", "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Category", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Required", "3", ordinal++, "boolean", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "Value", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    connectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_connection_props", "IsSessionProperty", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(connectionPropsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// NAME and VALUE are upper case to match the names CreateSqlInfoRow uses.
        /// </summary>
        private ColumnInfoCollection GetSqlInfoColumns() {
            int ordinal;
            lock (syncRoot) {
                if (sqlInfoColumns == null) {
                    sqlInfoColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    sqlInfoColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_sqlinfo", "NAME", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    sqlInfoColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_sqlinfo", "VALUE", "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(sqlInfoColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Columns for the statement rows built by ToQueryStatsRow; StartTime is declared timestamp
        /// while the row holds formatted text.
        /// </summary>
        private ColumnInfoCollection GetQueryStatsColumns() {
            int ordinal;
            lock (syncRoot) {
                if (queryStatsColumns == null) {
                    queryStatsColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    queryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_querystats", "Id", "255", ordinal++, "string", true, true, (string)null, "", "", "", false, (string)null, false));
                    queryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_querystats", "Sql", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    queryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_querystats", "StartTime", "255", ordinal++, "timestamp", false, true, (string)null, "", "", "", false, (string)null, false));
                    queryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_querystats", "IsRunning", "3", ordinal++, "boolean", false, false, (string)null, "", "", "", false, (string)null, false));
                    queryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_querystats", "AffectedRows", "255", ordinal++, "long", false, false, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(queryStatsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Ten columns for the rows built by ListSyncStatusRows; the declaration order here differs
        /// from the order in which that method fills them.
        /// </summary>
        private ColumnInfoCollection GetSyncStatusColumns() {
            int ordinal;
            lock (syncRoot) {
                if (syncStatusColumns == null) {
                    syncStatusColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "ReplicateId", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Source", "4000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Destination", "4000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Query", "4000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "LastModTime", "255", ordinal++, "timestamp", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "LastRunTime", "255", ordinal++, "timestamp", false, true, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Status", "255", ordinal++, "string", false, false, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Info", "255", ordinal++, "string", false, false, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "AffectedRows", "255", ordinal++, "long", false, false, (string)null, "", "", "", false, (string)null, false));
                    syncStatusColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_syncstatus", "Other", "4000", ordinal++, "string", true, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(syncStatusColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Name and Value, matching CreateOptionRow.
        /// </summary>
        private ColumnInfoCollection GetOptionsColumns() {
            int ordinal;
            lock (syncRoot) {
                if (optionsColumns == null) {
                    optionsColumns = new ItemList<ColumnInfo>();
                    ordinal = 0;
                    optionsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_options", "Name", "255", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                    optionsColumns.Add(SqlMetadataHelper.CreateColumnInfo("EvdeFen", "Snowflake", "sys_options", "Value", "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));
                }
            }
            
            ColumnInfoCollection result = new ColumnInfoCollection(optionsColumns.ToArrayOf(typeof(ColumnInfo)));
            return result;
        }
        
        /// <summary>
        /// Returns the name of the first column flagged as key for the table, or an empty string
        /// when the table is null, has no key column, or the column lookup throws. With a composite
        /// key of columns A then B it returns A.
        /// </summary>
        public static string GetKeyColumnName(SqlTable table, IDataConnection dataConnection) {
            string keyColumn = "";
            try {
                if (table != null) {
                    ColumnInfo[] columns = dataConnection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    foreach (ColumnInfo column in columns) {
                        if (column.GetIsKey()) {
                            keyColumn = column.GetColumnName();
                            break;
                        }
                    }
                    
                }
            }
            catch (Exception) {
            }
            
            string result = keyColumn;
            return result;
        }
        
        /// <summary>
        /// Reads a string-array option whose entries have the form Name = Key and turns each into a
        /// CustomColumn. A missing option gives an empty list, so the Ensure methods don't parse it
        /// again. An entry must be exactly a name token, =, and a key token; anything after the key
        /// throws, and that error, like any other in the loop, is caught and rethrown as
        /// DetailedException with the original message. An entry whose name or key token is empty
        /// is dropped.
        /// </summary>
        private static ItemList<CustomColumn> ParseCustomColumns(DbOptions option) {
            string[] values = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(option);
            if (values == null)
            {
                ItemList<CustomColumn> empty = new ItemList<CustomColumn>();
                return empty;
            }

            ItemList<CustomColumn> columns = new ItemList<CustomColumn>();
            string[] entries = values;
            for (int index = 0; index < entries.Length; index++) {
                string entry = entries[index];
                SqlTokenizer tokenizer = new SqlTokenizer(entry);
                try {
                    string columnName = tokenizer.NextToken().Value;
                    tokenizer.EnsureNextToken("=");
                    string extraInfoKey = tokenizer.NextToken().Value;
                    if (!tokenizer.EOF()) {
                        throw new DetailedException("ParseReference", ErrorFactory.Q("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    }

                    // Example: the entry Owner=owner_id gives a column named Owner whose values
                    // are looked up under the extra-info key owner_id.
                    if (!Utilities.IsNullOrEmpty(columnName) && !Utilities.IsNullOrEmpty(extraInfoKey)) {
                        columns.Add(new CustomColumn(columnName, extraInfoKey));
                    }
                }
                catch (Exception ex) {
                    throw new DetailedException("", Utilities.GetExceptionMessage(ex), ex);
                }
            }
            
            ItemList<CustomColumn> result = columns;
            return result;
        }
        
        /// <summary>
        /// Keeps rows whose value under columnName is non-null and matches. For an operator that
        /// passes StringSlicer.t against LIKE, the value is converted from LIKE syntax to a
        /// wildcard and matched ignoring case; for the exact operator =, StringSlicer.t of cell and
        /// value decides. Any other operator keeps no rows.
        /// </summary>
        private static ItemList<ResultRow> FilterRows(string columnName, string op, string value, ItemList<ResultRow> rows) {
            ItemList<ResultRow> filtered = new ItemList<ResultRow>();
            using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator()) {
                while (enumerator.MoveNext()) {
                    ResultRow row = enumerator.Current;
                    string cell = row.uT(columnName);
                    if (cell != null) {
                        bool matches = false;
                        if (StringSlicer.t(op, "LIKE")) {
                            matches = WildcardMatcher.IsMatchIgnoreCase(cell, Utilities.ConvertLikeToWildcard(value));
                        }
                        else {
                            if (op.Equals("=")) {
                                matches = StringSlicer.t(cell, value);
                            }
                        }
                        
                        if (matches) {
                            filtered.Add(row);
                        }
                    }
                }
            }
            
            ItemList<ResultRow> result = filtered;
            return result;
        }
        
        /// <summary>
        /// Builds every capability row, then applies the WHERE clause only when it is an
        /// SqlCriteria with a column on the left, an operator and a right side; any other criteria
        /// shape returns every row. The right side is evaluated to a string and handed to
        /// FilterRows with the resolved left name.
        /// </summary>
        private ItemList<ResultRow> ListSqlInfoRows(SqlConditionNode criteria, ConnectionBase dataConnection) {
            ItemList<ResultRow> rows = BuildSqlInfoRows(dataConnection);
            if (criteria is SqlCriteria) {
                SqlCriteria condition = (SqlCriteria)criteria;
                if (condition.GetLeft() is SqlGeneralColumn && condition.GetOperatorAsString() != null && condition.GetRight() != null) {
                    ItemList<ResultRow> filtered;
                    try {
                        // Errors from evaluating the right side or filtering are rethrown as
                        // DetailedException with the original as inner exception.
                        filtered = FilterRows(condition.GetResolvedLeftName(), condition.GetOperatorAsString(), condition.GetRight().Evaluate().GetValueAsString((string)null), rows);
                    }
                    catch (Exception ex) {
                        throw new DetailedException("", ExceptionFormatter.L(ex), ex);
                    }
                    
                    return filtered;
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Same filtering rule as sys_sqlinfo, applied to the rows built from the configuration
        /// options.
        /// </summary>
        private static ItemList<ResultRow> ListOptionRows(SqlConditionNode criteria) {
            ItemList<ResultRow> rows = BuildOptionRows();
            if (criteria is SqlCriteria) {
                SqlCriteria condition = (SqlCriteria)criteria;
                if (condition.GetLeft() is SqlGeneralColumn && condition.GetOperatorAsString() != null && condition.GetRight() != null) {
                    ItemList<ResultRow> filtered;
                    try {
                        filtered = FilterRows(condition.GetResolvedLeftName(), condition.GetOperatorAsString(), condition.GetRight().Evaluate().GetValueAsString((string)null), rows);
                    }
                    catch (Exception ex) {
                        throw new DetailedException("", ExceptionFormatter.L(ex), ex);
                    }
                    
                    return filtered;
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Exactly one row, each value taken from the ProviderMetadata property of the same name.
        /// </summary>
        private ItemList<ResultRow> ListInformationRows() {
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            ResultRow row = RecordFactory.CreateEmpty();
            row.Tn("Product", ProviderMetadata.GetPropertyValue("Product"));
            row.Tn("Version", ProviderMetadata.GetPropertyValue("Version"));
            row.Tn("Datasource", ProviderMetadata.GetPropertyValue("Datasource"));
            row.Tn("NodeId", ProviderMetadata.GetPropertyValue("NodeId"));
            row.Tn("HelpURL", ProviderMetadata.GetPropertyValue("HelpURL"));
            row.Tn("License", ProviderMetadata.GetPropertyValue("License"));
            row.Tn("Location", ProviderMetadata.GetPropertyValue("Location"));
            row.Tn("Environment", ProviderMetadata.GetPropertyValue("Environment"));
            row.Tn("DataSyncVersion", ProviderMetadata.GetPropertyValue("DataSyncVersion"));
            row.Tn("DataSyncCategory", ProviderMetadata.GetPropertyValue("DataSyncCategory"));
            rows.Add(row);
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Builds the capability rows in a fixed order from connection keywords tested through
        /// IsReservedKeyword, connection options, global configuration and provider metadata.
        /// DIALECT is the only row that can be left out.
        /// </summary>
        private ItemList<ResultRow> BuildSqlInfoRows(ConnectionBase dataConnection) {
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            string aggregates = "";
            // AGGREGATE_FUNCTIONS is an empty string, not NO, when aggs isn't supported.
            if (SupportsCapability("aggs")) {
                aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
            }
            
            rows.Add(CreateSqlInfoRow("AGGREGATE_FUNCTIONS", aggregates));
            rows.Add(CreateSqlInfoRow("COUNT", SupportsCapability("count") ? "YES" : "NO"));
            // Identifier quotes default to [ and ] when the options are unset.
            rows.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetOption(DbOptions.IdentifierOpenQuote, "[")));
            rows.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetOption(DbOptions.IdentifierCloseQuote, "]")));
            TextBuilder operators = new TextBuilder();
            // The operator list is requested twice, once for the null test and once for the
            // values; a separator of comma and space is handed to the builder ahead of each
            // operator once B reports above zero.
            if (GetSupportedOperators() != null) {
                string[] supported = GetSupportedOperators();
                foreach (string op in supported) {
                    if (operators.B() > 0) {
                        operators.uS(", ");
                    }
                    
                    operators.uS(op);
                }
            }
            
            rows.Add(CreateSqlInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
            // GROUP_BY is NO without groupby. With it the value is NO_RELATION when
            // groupbynorelation is present, else EQUALS_SELECT, and ", SQL_GB_COLLATE" is appended
            // for groupbycollate: groupby plus groupbycollate alone gives EQUALS_SELECT,
            // SQL_GB_COLLATE.
            string groupBy = "NO";
            if (SupportsCapability("groupby")) {
                groupBy = "";
                if (SupportsCapability("groupbynorelation")) {
                    groupBy = "NO_RELATION";
                }
                else {
                    groupBy = "EQUALS_SELECT";
                }
                
                if (SupportsCapability("groupbycollate")) {
                    groupBy += ", SQL_GB_COLLATE";
                }
            }
            
            rows.Add(CreateSqlInfoRow("GROUP_BY", groupBy));
            string joins = "";
            // joins takes precedence over joinsfull: with both keywords OJ_CAPABILITIES is LEFT,
            // RIGHT, FULL, INNER; with neither it is NO and OUTER_JOINS is NO.
            if (SupportsCapability("joins")) {
                joins = "LEFT, RIGHT, FULL, INNER";
            }
            else {
                if (SupportsCapability("joinsfull")) {
                    joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                }
            }
            
            rows.Add(CreateSqlInfoRow("OJ_CAPABILITIES", SupportsCapability("joins") || SupportsCapability("joinsfull") ? joins : "NO"));
            rows.Add(CreateSqlInfoRow("OUTER_JOINS", SupportsCapability("joins") || SupportsCapability("joinsfull") ? "YES" : "NO"));
            string subqueries = "";
            // subqueries likewise takes precedence over subqueriesfull, and SUBQUERIES is NO when
            // neither is present.
            if (SupportsCapability("subqueries")) {
                subqueries = "COMPARISON, EXISTS, IN";
            }
            else {
                if (SupportsCapability("subqueriesfull")) {
                    subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
                }
            }
            
            rows.Add(CreateSqlInfoRow("SUBQUERIES", SupportsCapability("subqueries") || SupportsCapability("subqueriesfull") ? subqueries : "NO"));
            // The three function lists are normalized, or replaced by fixed defaults when the
            // option is empty, by the Format* helpers.
            rows.Add(CreateSqlInfoRow("STRING_FUNCTIONS", FormatStringFunctions(connection.GetDbOptionString(DbOptions.StringFunctions))));
            rows.Add(CreateSqlInfoRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.GetDbOptionString(DbOptions.NumericFunctions))));
            rows.Add(CreateSqlInfoRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.GetDbOptionString(DbOptions.TimeDateFunctions))));
            rows.Add(CreateSqlInfoRow("REPLICATION_SKIP_TABLES", connection.GetOption(DbOptions.ReplicationSkipTables, null)));
            rows.Add(CreateSqlInfoRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetOption(DbOptions.ReplicationTimeCheckColumns, null)));
            rows.Add(CreateSqlInfoRow("IDENTIFIER_PATTERN", connection.GetOption(DbOptions.IdentifierPattern, null)));
            rows.Add(CreateSqlInfoRow("SUPPORT_TRANSACTION", connection.GetOptionFlag(DbOptions.SupportTransaction, false) ? "YES" : "NO"));
            // DIALECT appears only when the option holds a non-null object that isn't a Dialect,
            // which is then cast to string; a Dialect instance adds no row.
            object dialect = connection.GetDbOptionObject(DbOptions.Dialect);
            if (dialect != null && !(dialect is Dialect)) {
                rows.Add(CreateSqlInfoRow("DIALECT", (string)dialect));
            }
            
            rows.Add(CreateSqlInfoRow("KEY_PROPERTIES", connection.GetOption(DbOptions.KeyProperties, null)));
            rows.Add(CreateSqlInfoRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetOptionFlag(DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
            rows.Add(CreateSqlInfoRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
            rows.Add(CreateSqlInfoRow("DataSyncVersion".ToUpper(), ProviderMetadata.GetPropertyValue("DataSyncVersion")));
            rows.Add(CreateSqlInfoRow("DataSyncCategory".ToUpper(), ProviderMetadata.GetPropertyValue("DataSyncCategory")));
            rows.Add(CreateSqlInfoRow("SUPPORTSENHANCEDSQL", SupportsEnhancedSql(dataConnection) ? "true" : "false"));
            // Batch support is YES when any of bulkinsert, bulkupdate or bulkdelete is a reserved
            // keyword on the connection.
            rows.Add(CreateSqlInfoRow("SUPPORTS_BATCH_OPERATIONS", connection.IsReservedKeyword("bulkinsert") || connection.IsReservedKeyword("bulkupdate") || connection.IsReservedKeyword("bulkdelete") ? "YES" : "NO"));
            rows.Add(CreateSqlInfoRow("SQL_CAP", GetSqlCapabilities()));
            // The option object is cast to string, so a value of any other type throws
            // InvalidCastException.
            rows.Add(CreateSqlInfoRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(DbOptions.PreferredCacheOptions)));
            rows.Add(CreateSqlInfoRow("ENABLE_EF_ADVANCED_QUERY", ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// One row per DbOptions enum value whose configured value is non-null and a string, bool,
        /// int or string array; arrays are joined with commas, bools appear as True or False
        /// through ToString, and values of other types are skipped. Names come from Enum.GetName,
        /// so enum members sharing a value report the same name for each such value.
        /// </summary>
        private static ItemList<ResultRow> BuildOptionRows() {
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            Array optionValues = Enum.GetValues(typeof(DbOptions));
            if (optionValues != null) {
                for (int index = 0; index < optionValues.Length; index++) {
                    DbOptions option = (DbOptions)optionValues.GetValue(index);
                    object value = ProviderConfiguration.ConfigReader.GetConfigAsObject(option);
                    if (value != null) {
                        if (value is string || value is bool || value is int) {
                            rows.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), (object)option), value.ToString()));
                        }
                        else {
                            if (value is string[]) {
                                TextBuilder joined = new TextBuilder();
                                string[] items = (string[])value;
                                for (int itemIndex = 0; itemIndex < items.Length; itemIndex++) {
                                    if (itemIndex != 0) {
                                        joined.uS(",");
                                    }
                                    
                                    joined.uS(items[itemIndex]);
                                }
                                
                                rows.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), (object)option), joined.ToString()));
                            }
                        }
                    }
                }
            }
            
            ItemList<ResultRow> result = rows;
            return result;
        }
        
        /// <summary>
        /// Walks the data-access chain from the connection's data access through GetNext until it
        /// reaches null or GetNext throws, and reports true if any link is an ExecModel. The walk
        /// continues after a match, so the whole chain is visited.
        /// </summary>
        private static bool SupportsEnhancedSql(ConnectionBase dataConnection) {
            bool supported = false;
            IDataAccess access = dataConnection.GetDataAccess();
            while (access != null) {
                if (access is ExecModel) {
                    supported = true;
                }
                
                try {
                    access = access.GetNext();
                }
                catch (Exception) {
                    access = null;
                }
                
            }
            
            bool result = supported;
            return result;
        }
        
        /// <summary>
        /// Each comma-separated name is trimmed and upper-cased before it is handed to the builder,
        /// with a comma handed in first once B reports above zero. A null or empty option yields
        /// the fixed default list instead.
        /// </summary>
        private static string FormatStringFunctions(string functions) {
            string formatted;
            if (!Utilities.IsNullOrEmpty(functions)) {
                TextBuilder buffer = new TextBuilder();
                string[] names = Utilities.SplitChar(functions, ',');
                foreach (string name in names) {
                    string trimmed = name.Trim();
                    if (buffer.B() > 0) {
                        buffer.uS(",");
                    }
                    
                    buffer.uS(trimmed.ToUpper());
                }
                
                formatted = buffer.ToString();
            }
            else {
                formatted = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
            
            string result = formatted;
            return result;
        }
        
        /// <summary>
        /// Same normalization as the string functions, with its own fixed default list for a null
        /// or empty option.
        /// </summary>
        private static string FormatNumericFunctions(string functions) {
            string formatted;
            if (!Utilities.IsNullOrEmpty(functions)) {
                TextBuilder buffer = new TextBuilder();
                string[] names = Utilities.SplitChar(functions, ',');
                foreach (string name in names) {
                    string trimmed = name.Trim();
                    if (buffer.B() > 0) {
                        buffer.uS(",");
                    }
                    
                    buffer.uS(trimmed.ToUpper());
                }
                
                formatted = buffer.ToString();
            }
            else {
                formatted = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
            
            string result = formatted;
            return result;
        }
        
        /// <summary>
        /// Same normalization again, with a four-name default list for a null or empty option.
        /// </summary>
        private static string FormatTimeDateFunctions(string functions) {
            string formatted;
            if (!Utilities.IsNullOrEmpty(functions)) {
                TextBuilder buffer = new TextBuilder();
                string[] names = Utilities.SplitChar(functions, ',');
                foreach (string name in names) {
                    string trimmed = name.Trim();
                    if (buffer.B() > 0) {
                        buffer.uS(",");
                    }
                    
                    buffer.uS(trimmed.ToUpper());
                }
                
                formatted = buffer.ToString();
            }
            else {
                formatted = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
            
            string result = formatted;
            return result;
        }
        
        /// <summary>
        /// NAME and VALUE are upper case here to match the sys_sqlinfo schema, whereas
        /// CreateOptionRow uses Name and Value for sys_options.
        /// </summary>
        private static ResultRow CreateSqlInfoRow(string name, string value) {
            ResultRow row = RecordFactory.CreateEmpty();
            row.Tn("NAME", name);
            row.Tn("VALUE", value);
            ResultRow result = row;
            return result;
        }
        
        private static ResultRow CreateOptionRow(string name, string value) {
            ResultRow row = RecordFactory.CreateEmpty();
            row.Tn("Name", name);
            row.Tn("Value", value);
            ResultRow result = row;
            return result;
        }
        
        /// <summary>
        /// A capability counts as supported when the connection reports its keyword through
        /// IsReservedKeyword; connection must be set.
        /// </summary>
        private bool SupportsCapability(string capability) {
            bool result = connection.IsReservedKeyword(capability);
            return result;
        }
        
        private static string GetSqlCapabilities() {
            string result = ProviderMetadata.GetFeatures();
            return result;
        }
        
        /// <summary>
        /// With no type given, the entry's own type is used. The default is false for VIEW,
        /// compared case-insensitively, and true for any other type; an IsUpdateable extra-info
        /// value overrides it when ParseBoolStrict accepts it. A TABLE with no extra info gives
        /// true; a VIEW with extra info true gives true.
        /// </summary>
        private static string GetIsUpdateable(TableInfo info, string tableType) {
            if (Utilities.IsNullOrEmpty(tableType)) {
                tableType = info.GetTableType();
            }
            
            bool defaultValue;
            if (Utilities.EqualsIgnoreCase("VIEW", tableType)) {
                defaultValue = false;
            }
            else {
                defaultValue = true;
            }
            
            string result = Utilities.ParseBoolStrict(info.GetExtraInfo("IsUpdateable"), defaultValue) ? "true" : "false";
            return result;
        }
        
        private static string[] GetSupportedOperators() {
            string[] result = ProviderMetadata.GetOperators();
            return result;
        }
        
        /// <summary>
        /// The name is assembled from FK, the source catalog and schema when global configuration
        /// supports several of them and the value is non-empty, the source table and column, _REF,
        /// then the referenced parts under the same rules, each part preceded by an underscore. The
        /// flags come from global configuration, not from the connection's option flags used in
        /// BuildSqlInfoRows.
        /// </summary>
        private static string BuildForeignKeyName(ColumnInfo column, string refCatalog, string refSchema, string refTable, string refColumn) {
            TextBuilder name = new TextBuilder();
            name.uS("FK");
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(column.GetCatalogName())) {
                name.uS("_").uS(column.GetCatalogName());
            }
            
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !Utilities.IsNullOrEmpty(column.GetSchemaName())) {
                name.uS("_").uS(column.GetSchemaName());
            }
            
            name.uS("_").uS(column.GetTableName());
            name.uS("_").uS(column.GetColumnName());
            name.uS("_REF");
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(refCatalog)) {
                name.uS("_").uS(refCatalog);
            }
            
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !Utilities.IsNullOrEmpty(refSchema)) {
                name.uS("_").uS(refSchema);
            }
            
            name.uS("_").uS(refTable);
            name.uS("_").uS(refColumn);
            string result = name.ToString();
            return result;
        }
        
        /// <summary>
        /// Assembled like the foreign-key name: PK, optional catalog and schema under the same
        /// configuration rules, then table and column, each preceded by an underscore.
        /// </summary>
        private static string BuildPrimaryKeyName(string catalog, string schema, string table, string column) {
            TextBuilder name = new TextBuilder();
            name.uS("PK");
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(catalog)) {
                name.uS("_").uS(catalog);
            }
            
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !Utilities.IsNullOrEmpty(schema)) {
                name.uS("_").uS(schema);
            }
            
            name.uS("_").uS(table);
            name.uS("_").uS(column);
            string result = name.ToString();
            return result;
        }
        
        /// <summary>
        /// Starts with every custom table column, then adds each view column whose name isn't
        /// already present, ignoring case. Tables [Owner=a] and views [owner=b, Size=c] give
        /// [Owner=a, Size=c], so for a shared name the table's key is kept.
        /// </summary>
        private static ItemList<CustomColumn> MergeCustomTableViewColumns() {
            EnsureCustomTables();
            EnsureCustomViews();
            ItemList<CustomColumn> merged = new ItemList<CustomColumn>();
            using (SourceEnumerator<CustomColumn> tables = customTables.GetTypedEnumerator()) {
                while (tables.MoveNext()) {
                    CustomColumn custom = tables.Current;
                    merged.Add(custom);
                }
            }
            
            using (SourceEnumerator<CustomColumn> views = customViews.GetTypedEnumerator()) {
                while (views.MoveNext()) {
                    CustomColumn custom = views.Current;
                    bool exists = false;
                    using (SourceEnumerator<CustomColumn> existing = merged.GetTypedEnumerator()) {
                        while (existing.MoveNext()) {
                            CustomColumn known = existing.Current;
                            if (known.MatchesName(custom)) {
                                exists = true;
                                break;
                            }
                        }
                    }
                    
                    if (!exists) {
                        merged.Add(custom);
                    }
                }
            }
            
            ItemList<CustomColumn> result = merged;
            return result;
        }
        
        /// <summary>
        /// Parses only while the list is null; ParseCustomColumns returns an empty list rather than
        /// null, so each option is parsed once per process. The callers shown reach these methods
        /// from inside lock(syncRoot).
        /// </summary>
        private static void EnsureCustomTables() {
            if (customTables == null) {
                customTables = ParseCustomColumns(DbOptions.CustomizedSysTables);
            }
        }
        
        private static void EnsureCustomViews() {
            if (customViews == null) {
                customViews = ParseCustomColumns(DbOptions.CustomizedSysViews);
            }
        }
        
        private static void EnsureCustomTableColumns() {
            if (customTableColumns == null) {
                customTableColumns = ParseCustomColumns(DbOptions.CustomizedSysTableColumns);
            }
        }
        
        private static void EnsureCustomViewColumns() {
            if (customViewColumns == null) {
                customViewColumns = ParseCustomColumns(DbOptions.CustomizedSysViewColumns);
            }
        }
        
        /// <summary>
        /// Collects every value the WHERE clause gives for a column, or null when it gives none.
        /// Expressions for which TokenSkipper.r doesn't hold are evaluated and turned into strings;
        /// the others are treated as parameter references, looked up by name in parameters, and
        /// throw a 400 error naming the parameter when it is missing.
        /// </summary>
        private string[] GetCriteriaValues(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters) {
            SqlExpression[] expressions = DataHelper.FindColumnValues(statement.GetCriteria(), columnName);
            string[] values;
            if (expressions == null || expressions.Length == 0) {
                values = null;
            }
            else {
                values = new string[expressions.Length];
                for (int index = 0; index < expressions.Length; index++) {
                    if (!TokenSkipper.r(expressions[index])) {
                        SqlValue value = expressions[index].Evaluate();
                        if (value.GetValueType() == SqlValueType.NULL) {
                            values[index] = null;
                        }
                        
                        values[index] = value.GetValueAsString((string)null);
                        continue;
                    }
                    
                    QueryParameter parameter = DataHelper.FindParameterByName(parameters, ((SqlValueExpression)expressions[index]).GetParameterName());
                    if (parameter == null) {
                        int code = 400;
                        string format = "Parameter {0} was not found in the parameter collection.";
                        object[] args = new object[1];
                        args[0] = ((SqlValueExpression)expressions[index]).GetParameterName();
                        throw ErrorMessages3.CreateExceptionWithDetail(code, ErrorFactory.Q(format, args));
                    }
                    
                    values[index] = parameter.GetValueAsString();
                }
            }
            
            string[] result = values;
            return result;
        }
        
        /// <summary>
        /// Exact-value form of the lookup, passing keepPattern false.
        /// </summary>
        private string GetCriteriaValue(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters) {
            string result = GetCriteriaValue(statement, columnName, parameters, false);
            return result;
        }
        
        /// <summary>
        /// Resolves name against the select list first: when a column's alias or name passes
        /// StringSlicer.t against it, that column's real name and alias are used, and the first
        /// match ends the search. The lookup tries the column name; when that yields null and the
        /// alias doesn't pass StringSlicer.t against the name, the alias is tried as well.
        /// </summary>
        private string GetCriteriaValue(SqlQueryStatement statement, string name, QueryParameterCollection parameters, bool keepPattern) {
            string columnName = name;
            string alias = name;
            using (var columns = statement.GetColumns().GetEnumerator()) {
                while (columns.MoveNext()) {
                    SqlColumn column = columns.Current;
                    if (StringSlicer.t(name, column.GetAlias()) || StringSlicer.t(name, column.GetColumnName())) {
                        columnName = column.GetColumnName();
                        alias = column.GetAlias();
                        break;
                    }
                }
            }
            
            string value = EvaluateCriteriaValue(statement, columnName, parameters, keepPattern);
            string found;
            if (value == null && !StringSlicer.t(columnName, alias)) {
                found = EvaluateCriteriaValue(statement, alias, parameters, keepPattern);
            }
            else {
                found = value;
            }
            
            string result = found;
            return result;
        }
        
        /// <summary>
        /// Finds a single criteria value for the column through DataHelper.FindColumnValue. A
        /// missing expression or a SQL NULL gives null; a literal gives its string form; a
        /// parameter reference, judged by TokenSkipper.r, is resolved from parameters or throws a
        /// 400 error naming the parameter.
        /// </summary>
        private string EvaluateCriteriaValue(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters, bool keepPattern) {
            SqlExpression expression = DataHelper.FindColumnValue(statement.GetCriteria(), columnName, keepPattern);
            string value;
            if (expression == null) {
                value = null;
            }
            else {
                if (!TokenSkipper.r(expression)) {
                    SqlValue evaluated = expression.Evaluate();
                    if (evaluated.GetValueType() == SqlValueType.NULL) {
                        value = null;
                    }
                    else {
                        value = evaluated.GetValueAsString((string)null);
                    }
                }
                else {
                    QueryParameter parameter = DataHelper.FindParameterByName(parameters, ((SqlValueExpression)expression).GetParameterName());
                    if (parameter == null) {
                        int code = 400;
                        string format = "Parameter {0} was not found in the parameter collection.";
                        object[] args = new object[1];
                        args[0] = ((SqlValueExpression)expression).GetParameterName();
                        throw ErrorMessages3.CreateExceptionWithDetail(code, ErrorFactory.Q(format, args));
                    }
                    
                    value = parameter.GetValueAsString();
                }
            }
            
            string result = value;
            return result;
        }
    }
}
