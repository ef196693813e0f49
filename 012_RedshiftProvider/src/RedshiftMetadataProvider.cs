/*
 * Serves a fixed set of virtual sys_ metadata tables over a data connection. GetColumns supplies
 * each table's column layout from static lists that are built once under syncRoot. ExecuteQuery
 * parses a SELECT, pulls filter values out of its WHERE clause, sends control to a per-table row
 * builder and wraps the rows in a PagedResultSet. ExecuteQuery stores the schema, table and column
 * filters in instance fields, and the row builders read them from there, so each builder relies on
 * ExecuteQuery having set them earlier in the same call. Extra custom columns come from configured
 * name=key mappings, which are parsed lazily into static lists that both the layouts and the rows
 * use.
 */
namespace RedshiftProvider {
    using System;
    using EvdeFen.Sql;

    internal class RedshiftMetadataProvider : ProxyIDataAccess, IQueryEvaluation {
        /// <summary>
        /// Schema filter text for the current query. ExecuteQuery sets it from the SchemaName
        /// criterion through ResolveCriteriaValue with its last argument true. The row builders
        /// pass it to L on their lists whenever it is non-null and their StringHelper.DL test on it
        /// holds. Because it is instance state, each new ExecuteQuery on the same object replaces
        /// the value the previous query left.
        /// </summary>
        private string schemaFilter;

        /// <summary>
        /// Table filter text, set the same way from the TableName criterion. GetTableRows,
        /// GetViewRows, GetTablesAndViewsRows, GetIndexRows and GetColumnRows all read it from this
        /// field rather than from a parameter.
        /// </summary>
        private string tableFilter;

        /// <summary>
        /// Column filter text, set from the ColumnName criterion. GetColumnRows applies it to
        /// column names, and GetProcedureParameterRows applies it to parameter names, since that
        /// table reports parameters under ColumnName.
        /// </summary>
        private string columnFilter;

        /// <summary>
        /// One lock shared by every instance. Each Get...Columns method checks its static list for
        /// null and fills it inside this lock, so concurrent first calls do not build the same list
        /// twice.
        /// </summary>
        private static object syncRoot = new object();

        private static string foreignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";

        /// <summary>
        /// Static column layouts, one per virtual table, shared by all instances and filled lazily
        /// by the matching Get...Columns method. Callers never receive the list itself, only a new
        /// ColumnSet made from B(typeof(ColumnInfo)) of it.
        /// </summary>
        private static ObjectList2<ColumnInfo> catalogsColumns;

        private static ObjectList2<ColumnInfo> schemasColumns;

        private static ObjectList2<ColumnInfo> tablesViewsColumns;

        private static ObjectList2<ColumnInfo> tablesColumns;

        private static ObjectList2<ColumnInfo> viewsColumns;

        private static ObjectList2<ColumnInfo> tableColumnsColumns;

        private static ObjectList2<ColumnInfo> viewColumnsColumns;

        private static ObjectList2<ColumnInfo> proceduresColumns;

        private static ObjectList2<ColumnInfo> procedureParametersColumns;

        private static ObjectList2<ColumnInfo> keyColumnsColumns;

        private static ObjectList2<ColumnInfo> connectionPropsColumns;

        private static ObjectList2<ColumnInfo> sqlInfoColumns;

        private static ObjectList2<ColumnInfo> queryStatsColumns;

        private static ObjectList2<ColumnInfo> syncStatusColumns;

        private static ObjectList2<ColumnInfo> identityColumns;

        private static ObjectList2<ColumnInfo> indexesColumns;

        private static ObjectList2<ColumnInfo> optionsColumns;

        private static ObjectList2<ColumnInfo> informationColumns;

        /// <summary>
        /// Custom column mappings parsed from configuration. Each entry names an extra result
        /// column and the extra-info key its value is read from. These fields start null and are
        /// filled by the Ensure... methods. ParseCustomColumnMappings returns a list even when
        /// nothing is configured, so once a field is filled it stays non-null.
        /// </summary>
        private static ObjectList2<CustomColumnMapping> customTableColumnProperties;

        private static ObjectList2<CustomColumnMapping> customViewColumnProperties;

        private static ObjectList2<CustomColumnMapping> customTableProperties;

        private static ObjectList2<CustomColumnMapping> customViewProperties;

        /// <summary>
        /// Union of the table and view mappings. It is assigned only while the sys_tablesviews
        /// layout is first built, and that layout is its only reader.
        /// </summary>
        private static ObjectList2<CustomColumnMapping> customTablesViewsProperties;

        /// <summary>
        /// Raw ProcedureName criterion of the latest sys_procedures or sys_procedureparameters
        /// query. Unlike the other filters it is read with GetCriteriaValue. Only those two
        /// branches set it, so it keeps its old value while other tables are queried.
        /// </summary>
        private string procedureFilter;

        /// <summary>
        /// Set only when the connection given is a DataConnection. Almost every method dereferences
        /// it, so a DataConnection must arrive through the constructor or SetConnection before any
        /// query runs.
        /// </summary>
        private DataConnection dataConnection;

        /// <summary>
        /// Read once in the constructor. GetColumnRows asks it for a dialect type name and uses
        /// TypeMapper.C instead when it is null or its answer fails the StringHelper.Ro test.
        /// </summary>
        private IDataTypeExtension dataTypeExtension;

        /// <summary>
        /// Passes null as the base's second argument. A connection that is not a DataConnection
        /// leaves both dataConnection and dataTypeExtension null.
        /// </summary>
        public RedshiftMetadataProvider(IDataConnection connection) : base(connection, null) {
            if (connection is DataConnection) {
                this.dataConnection = (DataConnection)connection;
                this.dataTypeExtension = this.dataConnection.GetDataTypeExtension();
            }
        }

        /// <summary>
        /// Replaces dataConnection only when a DataConnection is given and ignores other types.
        /// dataTypeExtension keeps the value read from the constructor's connection.
        /// </summary>
        public void SetConnection(IDataConnection connection) {
            if (connection is DataConnection) {
                this.dataConnection = (DataConnection)connection;
            }
        }

        /// <summary>
        /// Reports every query as evaluable. The result is built from q alone, and nothing in the
        /// query is inspected here.
        /// </summary>
        public IQueryEvaluationResult CanExecute(SQLQuery q) {
            IQueryEvaluationResult result = new QueryEvaluationResult(q);
            return result;
        }

        public IDataConnection GetConnection() {
            // Null if no DataConnection was ever supplied.
            IDataConnection result = this.dataConnection;
            return result;
        }

        ///<summary>Gets the options supported by the driver.</summary>
        ///<returns>The options supported by the driver.</returns>
        public override DbOption GetDbOption() {
            // Delegates to the connection's option set, so it needs dataConnection to be set.
            DbOption result = this.dataConnection.GetOptionSet();
            return result;
        }

        // metadata support
        ///<summary>Gets the column definitions of the given metadata table.</summary>
        ///<param name="table">the metadata table name to be queried</param>
        ///<returns>An array of ColumnInfo objects that describe the columns of the given table</returns>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            // Picks the static layout from the table name alone; catalog and schema play no part.
            // Each branch runs StringHelper.uf with one sys_ name and the requested table, and the
            // first branch that passes wins. Both sys_connection_props and
            // sys_connection_properties lead to the same layout.
            ColumnSet columns;
            if (StringHelper.uf("sys_catalogs", table)) {
                columns = this.GetCatalogsColumns();
            } else if (StringHelper.uf("sys_schemas", table)) {
                columns = this.GetSchemasColumns();
            } else if (StringHelper.uf("sys_tables", table)) {
                // Building the sys_tables layout also runs EnsureCustomTableProperties.
                // ExecuteQuery calls this method before its row branch, so customTableProperties
                // is filled by the time GetTableRows reads it.
                columns = this.GetTablesColumns();
            } else if (StringHelper.uf("sys_views", table)) {
                columns = this.GetViewsColumns();
            } else if (StringHelper.uf("sys_tablesviews", table)) {
                // The sys_tablesviews layout builder also fills both the table and the view
                // mapping lists, which GetTablesAndViewsRows reads per row.
                columns = this.GetTablesViewsColumns();
            } else if (StringHelper.uf("sys_tablecolumns", table)) {
                columns = this.GetTableColumnsColumns();
            } else if (StringHelper.uf("sys_viewcolumns", table)) {
                columns = this.GetViewColumnsColumns();
            } else if (StringHelper.uf("sys_procedures", table)) {
                columns = this.GetProceduresColumns();
            } else if (StringHelper.uf("sys_procedureparameters", table)) {
                columns = this.GetProcedureParametersColumns();
            } else if (StringHelper.uf("sys_keycolumns", table)) {
                columns = this.GetKeyColumnsColumns();
            } else if (StringHelper.uf("sys_connection_props", table) || StringHelper.uf("sys_connection_properties", table)) {
                columns = this.GetConnectionPropsColumns();
            } else if (StringHelper.uf("sys_sqlinfo", table)) {
                columns = this.GetSqlInfoColumns();
            } else if (StringHelper.uf("sys_querystats", table)) {
                columns = this.GetQueryStatsColumns();
            } else if (StringHelper.uf("sys_syncstatus", table)) {
                columns = this.GetSyncStatusColumns();
            } else if (StringHelper.uf("sys_identity", table)) {
                columns = this.GetIdentityColumns();
            } else if (StringHelper.uf("sys_indexes", table)) {
                columns = this.GetIndexesColumns();
            } else if (StringHelper.uf("sys_options", table)) {
                columns = this.GetOptionsColumns();
            } else if (StringHelper.uf("sys_information", table)) {
                columns = this.GetInformationColumns();
            } else {
                // Any other name ends in a DataConnectionException that carries the name.
                // ExecuteQuery calls this method for a named FROM table, so a query on an unknown
                // table fails here, before any metadata is fetched.
                throw new DataConnectionException("", ErrorFactory.x("The table [{0}] does not exist.", new object[] { table }));
            }
            // The ColumnInfo[] handed back is taken from the chosen ColumnSet through Q.
            ColumnInfo[] result = columns.Q();
            return result;
        }

        ///<summary>Executes a SQL Query against the metadata and returns the query results</summary>
        ///<remarks>
        ///The metadata queries are supposed to be sent as SELECT on the tables 
        ///<code><br>sys_catalogs</br><br>sys_schemas</br><br>sys_tables</br><br>sys_views</br><br>sys_tablesviews</br><br>sys_tablecolumns</br><br>sys_viewcolumns</br><br>sys_procedures</br><br>sys_procedureparameters</br><br>sys_keycolumns</br><br>sys_connection_props</br><br>sys_sqlinfo</br><br>sys_querystats</br><br>sys_syncstatus</br><br>sys_identity</br><br>sys_indexes</br></code>
        ///</remarks>
        public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection queryparams, int maxrows) {
            IResultSet result = null;
            SqlParser qParser = query.GetQuery();
            // A parse with no SELECT part is rejected with a 400 error before any metadata is
            // read.
            if (qParser.GetSelect() == null) {
                throw ErrorFactory2.v(400, ErrorFactory.x("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            SqlQueryStatement select = qParser.GetSelect();
            SqlTable from = select.GetTable();
            // Maps the lower-cased table name of the select to its layout. The resolver and the
            // visitor below both receive this map, so they see the virtual table's columns.
            AliasDictionary<string, ColumnSet> tableColumns = new AliasDictionary<string, ColumnSet>();
            // With no FROM table, or a name that passes StringHelper.Ro, this whole resolution
            // block is skipped. The row branches below then test select.GetTableName() as it
            // stands.
            if (!(from == null || StringHelper.Ro(from.GetName()))) {
                // Besides giving the layout, this call rejects unknown table names. It also fills
                // the lazily built custom mapping lists that the row builders read later.
                ColumnInfo[] columnInfos = this.GetColumns(from.GetCatalog(), from.GetSchema(), from.GetName());
                if (!StringHelper.Ro(select.GetTableName())) {
                    tableColumns.R(select.GetTableName().ToLower(), new ColumnSet(columnInfos));
                }
                // resolver.v receives the parser and the map before the visitor that holds the
                // resolver walks the select. Keep that order if this block changes, because the
                // visitor is built around the already-called resolver.
                ColumnResolver resolver = new ColumnResolver(this.dataConnection);
                resolver.v(qParser, tableColumns);
                SqlTreeVisitor visitor = new SqlTreeVisitor(this.dataConnection, resolver, from.GetCatalog(), from.GetSchema(), from.GetName(), tableColumns);
                select.Accept(visitor);
            }

            // When PageSizing.w accepts maxrows, the result wraps an empty row list. No metadata
            // is fetched, and the filter fields keep whatever the previous query left in them.
            if (PageSizing.w(maxrows)) {
                result = new PagedResultSet(new ObjectList2<IValueTable>(), select, (BaseConnection)this.dataConnection, (StatementBase)null);
            } else {
                string columnName = null;
                string tableName = null;
                string schemaName = null;
                bool isPseudoColumn = false;
                // IsPseudoColumn is read as criterion text and turned into a flag by
                // StringHelper.uE with false as its second argument. GetColumnRows then uses the
                // flag to choose between pseudo and ordinary columns.
                isPseudoColumn = StringHelper.uE(this.GetCriteriaValue(select, "IsPseudoColumn", queryparams), false);
                // catalogName is read with GetCriteriaValue, so, unlike schema, table and column,
                // it never goes through the DL split below.
                string catalogName = this.GetCriteriaValue(select, "CatalogName", queryparams);

                // All three filters are stored before any row builder runs, because the builders
                // read them from the fields and not from their arguments.
                this.schemaFilter = this.ResolveCriteriaValue(select, "SchemaName", queryparams, true);
                this.tableFilter = this.ResolveCriteriaValue(select, "TableName", queryparams, true);
                this.columnFilter = this.ResolveCriteriaValue(select, "ColumnName", queryparams, true);
                SqlTextBuilder sb = new SqlTextBuilder();
                // The same pattern repeats for schema, table and column. With no resolved filter,
                // the plain criterion value becomes the name. Otherwise StringHelper.DL decides:
                // when it returns true the name passed to the connection is null, and the builder
                // later applies the stored filter through L; when it returns false, the text now
                // in sb is passed down as the name.
                if (this.schemaFilter == null) {
                    schemaName = this.GetCriteriaValue(select, "SchemaName", queryparams);
                } else {
                    schemaName = StringHelper.DL(this.schemaFilter, sb) ? null : sb.ToString();
                }
                if (this.tableFilter == null) {
                    tableName = this.GetCriteriaValue(select, "TableName", queryparams);
                } else {
                    tableName = StringHelper.DL(this.tableFilter, sb) ? null : sb.ToString();
                }
                if (this.columnFilter == null) {
                    columnName = this.GetCriteriaValue(select, "ColumnName", queryparams);
                } else {
                    columnName = StringHelper.DL(this.columnFilter, sb) ? null : sb.ToString();
                }

                // The whole WHERE clause is evaluated once. If a clause exists and yields null or
                // false, every row branch is skipped, values stays null and the result has no
                // rows. With no clause, or any other outcome, the branch for the table runs.
                object criteriaResult = select.GetCriteria() == null ? null : select.GetCriteria().Evaluate();
                ObjectList2<IValueTable> values = null;
                if (!(select.GetCriteria() != null && (criteriaResult == null || criteriaResult.Equals((object)false)))) {
                    // These branches test select.GetTableName(), not the FROM name checked by
                    // GetColumns. A name that matches none of them leaves values null, which
                    // becomes an empty result.
                    if (StringHelper.uf("sys_catalogs", select.GetTableName())) {
                        values = this.GetCatalogRows();
                    } else if (StringHelper.uf("sys_schemas", select.GetTableName())) {
                        values = this.GetSchemaRows(catalogName);
                    } else if (StringHelper.uf("sys_tables", select.GetTableName())) {
                        // TableType may carry several values, so it is read as an array.
                        // GetCriteriaValues returns null when there is no such criterion.
                        string[] tableTypes = this.GetCriteriaValues(select, "TableType", queryparams);
                        // customTableProperties is the static field. GetColumns above has filled
                        // it whenever the FROM table was named; until GetTablesColumns has run it
                        // is null, and the rows then get no custom columns.
                        values = this.GetTableRows(catalogName, schemaName, tableName, tableTypes, customTableProperties);
                    } else if (StringHelper.uf("sys_views", select.GetTableName())) {
                        values = this.GetViewRows(catalogName, schemaName, tableName, customViewProperties);
                    } else if (StringHelper.uf("sys_tablesviews", select.GetTableName())) {
                        values = this.GetTablesAndViewsRows(catalogName, schemaName, tableName);
                    } else if (StringHelper.uf("sys_tablecolumns", select.GetTableName())) {
                        // IsKey picks the mode: 3 when StringHelper.uE turns its text into true, 1
                        // otherwise. Mode 1 reads ordinary column info. Mode 3 reads reference
                        // columns, keeps only those accepted by KeyColumnList.Lc and marks them as
                        // keys.
                        string isKey = this.GetCriteriaValue(select, "IsKey", queryparams);
                        bool isKey_1 = StringHelper.uE(isKey, false);
                        values = this.GetColumnRows(catalogName, schemaName, tableName, columnName, isKey_1 ? 3 : 1, isPseudoColumn, customTableColumnProperties);
                    } else if (StringHelper.uf("sys_viewcolumns", select.GetTableName())) {
                        // Same mode choice as sys_tablecolumns, but with the view-column mappings
                        // as custom properties.
                        string isKey = this.GetCriteriaValue(select, "IsKey", queryparams);
                        bool isKey_1 = StringHelper.uE(isKey, false);
                        values = this.GetColumnRows(catalogName, schemaName, tableName, columnName, isKey_1 ? 3 : 1, isPseudoColumn, customViewColumnProperties);
                    } else if (StringHelper.uf("sys_indexes", select.GetTableName())) {
                        values = this.GetIndexRows(catalogName, schemaName, tableName);
                    } else if (StringHelper.uf("sys_procedures", select.GetTableName())) {
                        // The procedure branches re-read catalog and schema as plain criterion
                        // values, replacing those computed above. The schemaFilter field set
                        // earlier is still applied inside the row builders.
                        catalogName = this.GetCriteriaValue(select, "CatalogName", queryparams);
                        schemaName = this.GetCriteriaValue(select, "SchemaName", queryparams);
                        string procedureName = this.GetCriteriaValue(select, "ProcedureName", queryparams);
                        // procedureFilter keeps the raw name. The DL split then either passes sb's
                        // text down or passes null and leaves the narrowing to the row builder's L
                        // step.
                        this.procedureFilter = procedureName;
                        procedureName = StringHelper.DL(this.procedureFilter, sb) ? null : sb.ToString();

                        values = this.GetProcedureRows(catalogName, schemaName, procedureName);
                    } else if (StringHelper.uf("sys_procedureparameters", select.GetTableName())) {
                        catalogName = this.GetCriteriaValue(select, "CatalogName", queryparams);
                        schemaName = this.GetCriteriaValue(select, "SchemaName", queryparams);
                        string procedureName = this.GetCriteriaValue(select, "ProcedureName", queryparams);
                        this.procedureFilter = procedureName;
                        procedureName = StringHelper.DL(this.procedureFilter, sb) ? null : sb.ToString();

                        values = this.GetProcedureParameterRows(catalogName, schemaName, procedureName);
                    } else if (StringHelper.uf("sys_keycolumns", select.GetTableName())) {
                        // sys_keycolumns uses mode 4 when IsForeignKey tests true and mode 2
                        // otherwise, with no custom mappings. Both modes read reference columns.
                        // Mode 2 also emits the key columns themselves.
                        string isForeignKey = this.GetCriteriaValue(select, "IsForeignKey", queryparams);
                        bool isForeignKey_2 = StringHelper.uE(isForeignKey, false);
                        values = this.GetColumnRows(catalogName, schemaName, tableName, columnName, isForeignKey_2 ? 4 : 2, isPseudoColumn, null);
                    } else if (StringHelper.uf("sys_connection_props", select.GetTableName()) || StringHelper.uf("sys_connection_properties", select.GetTableName())) {
                        // Starts from the provider's property list. Value is filled in only for
                        // names that the connection lists in ListConnectionPropertyNames.
                        ConnectionPropertyList dt = ProviderConfig.GetConnectionProperties();
                        ObjectList2<string> propertyNames = this.dataConnection.ListConnectionPropertyNames();
                        int index;
                        for (index = 0; index < dt.e(); index++) {
                            IValueTable property = dt.i(index);
                            string propertyName = StringHelper.Rl(property.Ik("PropertyName"));
                            // Properties that StringUtil3.x pairs with RTK, OAuthClientId or
                            // OAuthClientSecret are passed over before their value is copied, so
                            // those values never reach the result.
                            if (StringUtil3.x(propertyName, "RTK") || StringUtil3.x(propertyName, "OAuthClientId") || StringUtil3.x(propertyName, "OAuthClientSecret")) {
                                continue;
                            }
                            if (propertyNames.Contains(propertyName)) {
                                dt.i(index).JU("Value", this.dataConnection.GetConnectionProperty(propertyName));
                            }
                        }

                        // A second pass adds a row for each connection property whose lower-cased
                        // name starts with _persist_, except names containing rtk, oauthclientid
                        // or oauthclientsecret. The row carries the lower-cased name, and its
                        // value is read under that name: _Persist_Token appears as _persist_token.
                        for (index = 0; index < propertyNames.j(); index++) {
                            string validationKey = propertyNames.cY(index).ToLower();
                            if (validationKey.StartsWith("_persist_")) {
                                if (validationKey.Contains("rtk") || validationKey.Contains("oauthclientid") || validationKey.Contains("oauthclientsecret")) {
                                    continue;
                                }
                                // The values are added in a fixed order: the name, a fixed
                                // description, String, two empty strings, Session, false, the
                                // current value, True and the name again. dt.e receives them in
                                // this order together with ConnectionPropertyList.v, so any change
                                // must keep the order.
                                ObjectList2<string> v = new ObjectList2<string>();
                                v.Add(validationKey);
                                v.Add("This is a session property, used to save information about this connection.");
                                v.Add("String");
                                v.Add("");
                                v.Add("");
                                v.Add("Session");
                                v.Add("false");
                                v.Add(this.dataConnection.GetConnectionProperty(validationKey));
                                v.Add("True");
                                v.Add(validationKey);
                                dt.e(v.L(), ConnectionPropertyList.v);
                            }
                        }

                        dt.d();
                        // dt.d() runs on the finished list before Q() yields the rows for the
                        // result.
                        values = dt.Q();
                    } else if (StringHelper.uf("sys_sqlinfo", select.GetTableName())) {
                        // sys_sqlinfo receives the raw WHERE root, so that GetSqlInfoRows can
                        // apply a single comparison on NAME or VALUE itself.
                        values = this.GetSqlInfoRows(select.GetCriteria(), this.dataConnection);
                    } else if (StringHelper.uf("sys_querystats", select.GetTableName())) {
                        string id = this.GetCriteriaValue(select, "Id", queryparams);
                        string connectionId = this.GetCriteriaValue(select, "ConnectionId", queryparams);
                        // Id and ConnectionId are each null when their criterion is absent, and
                        // they are passed on as they are.
                        values = this.GetQueryStatRows(connectionId, id);
                    } else if (StringHelper.uf("sys_syncstatus", select.GetTableName())) {
                        string query1 = this.GetCriteriaValue(select, "Query", queryparams);
                        values = this.GetSyncStatusRows(query1);
                    } else if (StringHelper.uf("sys_identity", select.GetTableName())) {
                        values = this.GetIdentityRows();
                    } else if (StringHelper.uf("sys_options", select.GetTableName())) {
                        // sys_options also receives the raw WHERE root for the same
                        // single-comparison filtering as sys_sqlinfo.
                        values = GetOptionRows(select.GetCriteria());
                    } else if (StringHelper.uf("sys_information", select.GetTableName())) {
                        values = this.GetInformationRows();
                    }
                }
                // A null values, left by a skipped or unmatched branch, is replaced by an empty
                // list, so the paged result is built over a list in every case.
                result = new PagedResultSet(values == null ? new ObjectList2<IValueTable>() : values, select, (BaseConnection)this.dataConnection, (StatementBase)null);
            }
            return result;
        }

        /// <summary>
        /// One row per catalog name from GetCatalogs2, with CatalogName as the only field. A null
        /// array gives an empty list. Any exception from the connection is rethrown as a
        /// DataConnectionException with the original as its inner exception.
        /// </summary>
        private ObjectList2<IValueTable> GetCatalogRows() {
            string[] catalogs = null;
            try {
                catalogs = this.dataConnection.GetCatalogs2();
            } catch (Exception e) {
                throw new DataConnectionException("GetSchemas", StringHelper.Px(e), e);
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            if (catalogs != null) {
                foreach (string catalog in catalogs) {
                    IValueTable value = ResultRowFactory.i();
                    value.JU("CatalogName", catalog);
                    values.Add(value);
                }
            }

            return values;
        }

        /// <summary>
        /// catalog is the CatalogName criterion, or null, passed unchanged to GetSchemas2. Each
        /// SchemaInfo gives one row with its own catalog and schema names.
        /// </summary>
        private ObjectList2<IValueTable> GetSchemaRows(string catalog) {
            SchemaInfo[] schemas = null;
            try {
                schemas = this.dataConnection.GetSchemas2(catalog);
            } catch (Exception e) {
                throw new DataConnectionException("GetCatalogs", StringHelper.Px(e), e);
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            if (schemas != null) {
                foreach (SchemaInfo schema in schemas) {
                    IValueTable value = ResultRowFactory.i();
                    value.JU("CatalogName", schema.GetCatalogName());
                    value.JU("SchemaName", schema.GetSchemaName());
                    values.Add(value);
                }
            }

            return values;
        }

        /// <summary>
        /// Passes names and types to GetTableInfosFiltered and wraps its failures. It then narrows
        /// the list with the stored filters through L and turns each TableInfo into a row: five
        /// fixed fields plus one field per custom mapping. The L steps are outside the try, so
        /// their exceptions pass through unwrapped.
        /// </summary>
        private ObjectList2<IValueTable> GetTableRows(string catalog, string schema, string table, string[] types, ObjectList2<CustomColumnMapping> customSysTableProperties) {
            TableOptions options = new TableOptions();
            // ExpandCatalogSchemas comes from the connection's options and SortTables from
            // ConfigSource, each defaulting to true. options.C is always false.
            options.y = this.dataConnection.GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
            options.C = false;
            options.J = ConfigSource.U.GetConfigAsBoolean(DbOptions.SortTables, true);

            MetadataList tables;
            try {
                tables = new MetadataList(this.dataConnection.GetTableInfosFiltered(catalog, schema, table, options, types));
            } catch (Exception e) {
                throw new DataConnectionException("", StringHelper.Px(e), e);
            }

            // Each narrowing step runs only for a non-null filter whose StringHelper.DL test
            // holds, mirroring the split ExecuteQuery made. Schema is applied first, then table.
            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                tables.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.tableFilter, null) && this.tableFilter != null) {
                tables.L(5, this.tableFilter, "TableName");
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < tables.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                TableInfo tableInfo = tables.i(i);
                value.JU("CatalogName", tableInfo.GetCatalogName());
                value.JU("SchemaName", tableInfo.GetSchemaName());
                value.JU("TableName", tableInfo.GetTableName());
                value.JU("TableType", tableInfo.GetTableType());
                value.JU("Description", tableInfo.GetRemark());
                // Each mapping adds a field named mapping.Name holding the table's extra info
                // under mapping.InfoKey. A mapping Owner to OwnerKey gives the row Owner =
                // GetExtraInfo("OwnerKey").
                if (customSysTableProperties != null) {
                    using (ListEnumerator<CustomColumnMapping> enum3 = customSysTableProperties.K()) {
                        while (enum3.MoveNext()) {
                            CustomColumnMapping current3 = enum3.Current;
                            value.JU(current3.Name, tableInfo.GetExtraInfo(current3.InfoKey));
                        }
                    }
                }
                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Reports per-row outcomes of the last write batch, which is taken from the session cache.
        /// Batch rows held in the cache are read directly; otherwise the statement builder's
        /// LastResultInfo result is read column by column. With no session cache the list is empty.
        /// </summary>
        private ObjectList2<IValueTable> GetIdentityRows() {
            SessionCache identityData = this.dataConnection.GetSessionCache();
            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();

            if (identityData != null) {
                // FindKeyColumnName gives an empty string when the cached table has no key column
                // or the lookup fails. In that case the Id value is read from a field named Id.
                string idColumnName = FindKeyColumnName(identityData.i(), this.dataConnection);
                ObjectList2<IValueTable> batchResults = identityData.g();
                string batchId = identityData.C();
                SqlParser originalQuery = identityData.v();
                // Operation stays UNKNOWN unless the cached statement is an INSERT, UPDATE, DELETE
                // or UPSERT, which map to INSERTED, UPDATED, DELETED and UPSERTED.
                string affectedRowsColumnName = "UNKNOWN";
                if (originalQuery != null) {
                    if (originalQuery.GetStatementType() == StatementType.INSERT) {
                        affectedRowsColumnName = "INSERTED";
                    } else if (originalQuery.GetStatementType() == StatementType.UPDATE) {
                        affectedRowsColumnName = "UPDATED";
                    } else if (originalQuery.GetStatementType() == StatementType.DELETE) {
                        affectedRowsColumnName = "DELETED";
                    } else if (originalQuery.GetStatementType() == StatementType.UPSERT) {
                        affectedRowsColumnName = "UPSERTED";
                    }
                }
                if (batchResults != null) {
                    using (ListEnumerator<IValueTable> enum6 = batchResults.K()) {
                        while (enum6.MoveNext()) {
                            IValueTable current = enum6.Current;
                            IValueTable value = ResultRowFactory.i();
                            value.JU("Id", current.Ik(StringHelper.Ro(idColumnName) ? "Id" : idColumnName));
                            value.JU("Batch", batchId);
                            value.JU("Operation", affectedRowsColumnName);
                            // Message is set only when StringHelper.uE turns the Success value
                            // into false and ErrorMessage passes the non-Ro test. With
                            // ErrorStatusCode 404 and ErrorMessage Not found, Message is 404:Not
                            // found. With no status code it is just FAILED, and the message text
                            // is not kept.
                            if (!StringHelper.uE(current.Ik("Success"), false)) {
                                string message = current.Ik("ErrorMessage");
                                string errorStatusCode = current.Ik("ErrorStatusCode");
                                if (!StringHelper.Ro(message)) {
                                    string messageColumnValue = StringHelper.Ro(errorStatusCode) ? "FAILED" : errorStatusCode + ":" + message;
                                    value.JU("Message", messageColumnValue);
                                }
                            }
                            values.Add(value);
                        }
                    }
                } else {
                    // Without cached batch rows, the builder is asked for LastResultInfo. If that
                    // call or reading its metadata throws, the empty list is returned without an
                    // error.
                    StatementBuilder builder = this.dataConnection.GetStatementBuilder();
                    IResultSet lastResultRecord;
                    ColumnSet lastResultColumns;
                    try {
                        lastResultRecord = builder.R("LastResultInfo");
                        lastResultColumns = new ColumnSet(lastResultRecord.GetMetadata());
                    } catch (Exception) {
                        return values;
                    }
                    try {
                        // Column positions are looked up once, by name, before reading.
                        // idColumnIndex stays -1 when there is no key column name, and then no Id
                        // is written.
                        int successColumnIndex = lastResultColumns.h("Success", (string)null);
                        int errorStatusCodeColumnIndex = lastResultColumns.h("ErrorStatusCode", (string)null);
                        int errorMessageColumnIndex = lastResultColumns.h("ErrorMessage", (string)null);
                        int idColumnIndex = StringHelper.Ro(idColumnName) ? -1 : lastResultColumns.h(idColumnName, (string)null);
                        while (lastResultRecord.Next()) {
                            IValueTable value = ResultRowFactory.i();
                            if (idColumnIndex > -1)
                                value.JU("Id", (string)lastResultRecord.GetValue(idColumnIndex, 16));
                            value.JU("Batch", batchId);
                            value.JU("Operation", affectedRowsColumnName);
                            // Success is cast straight to bool, and the other values to string, so
                            // LastResultInfo must supply those types in those columns.
                            if (!(bool)lastResultRecord.GetValue(successColumnIndex, 3)) {
                                string errorMessage = (string)lastResultRecord.GetValue(errorMessageColumnIndex, 16);
                                string errorStatusCode = (string)lastResultRecord.GetValue(errorStatusCodeColumnIndex, 16);
                                if (!StringHelper.Ro(errorMessage)) {
                                    string messageColumnValue = StringHelper.Ro(errorStatusCode) ? "FAILED" : errorStatusCode + ":" + errorMessage;
                                    value.JU("Message", messageColumnValue);
                                }
                            }
                            values.Add(value);
                        }
                    } finally {
                        try {
                            lastResultRecord.Close();
                        } catch (Exception) {
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// GetIndexSet runs outside any try, so its exceptions reach the caller unwrapped. Each
        /// IndexInfo becomes one row, with booleans and numbers written through ToString.
        /// </summary>
        private ObjectList2<IValueTable> GetIndexRows(string catalog, string schema, string table) {
            IndexList indexes = null;
            indexes = this.dataConnection.GetIndexSet(catalog, schema, table);

            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                indexes.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.tableFilter, null) && this.tableFilter != null) {
                indexes.L(5, this.tableFilter, "TableName");
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < indexes.e(); i++) {
                IndexInfo index = indexes.y(i);
                IValueTable value = ResultRowFactory.i();
                value.JU("CatalogName", index.GetCatalogName());
                value.JU("SchemaName", index.GetSchemaName());
                value.JU("TableName", index.GetTableName());
                value.JU("IndexName", index.GetIndexName());
                value.JU("ColumnName", index.GetColumnName());
                value.JU("IsUnique", index.GetIsUnique().ToString());
                value.JU("IsPrimary", index.GetIsprimary().ToString());
                value.JU("Type", index.GetType().ToString());
                value.JU("SortOrder", index.GetSortOrder());
                value.JU("Ordinal_Position", index.GetOrdinal().ToString());
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Same shape as GetTableRows, for views, plus IsUpdateable. GetUpdateable is given VIEW as
        /// the type here, so the view's own TableType does not change that result.
        /// </summary>
        private ObjectList2<IValueTable> GetViewRows(string catalog, string schema, string table, ObjectList2<CustomColumnMapping> customSysViewProperties) {
            MetadataList views = this.dataConnection.GetViewSet(catalog, schema, table);

            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                views.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.tableFilter, null) && this.tableFilter != null) {
                views.L(5, this.tableFilter, "TableName");
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < views.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                TableInfo view = views.i(i);
                value.JU("CatalogName", view.GetCatalogName());
                value.JU("SchemaName", view.GetSchemaName());
                value.JU("TableName", view.GetTableName());
                value.JU("TableType", view.GetTableType());
                value.JU("Description", view.GetRemark());
                value.JU("IsUpdateable", GetUpdateable(view, "VIEW"));
                if (customSysViewProperties != null) {
                    using (ListEnumerator<CustomColumnMapping> enum4 = customSysViewProperties.K()) {
                        while (enum4.MoveNext()) {
                            CustomColumnMapping mapping = enum4.Current;
                            value.JU(mapping.Name, view.GetExtraInfo(mapping.InfoKey));
                        }
                    }
                }
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Lists tables and views together. The combined list is narrowed by the stored filters and
        /// optionally sorted, then walked with duplicates dropped. Each entry gets the custom
        /// fields of its own kind.
        /// </summary>
        private ObjectList2<IValueTable> GetTablesAndViewsRows(string catalog, string schema, string table) {
            MetadataList tables = this.dataConnection.GetAllTablesAndViews(catalog, schema, table, false);

            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                tables.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.tableFilter, null) && this.tableFilter != null) {
                tables.L(5, this.tableFilter, "TableName");
            }
            // Sorting here follows the connection's SortTables option, while GetTableRows reads
            // SortTables from ConfigSource; both default to true.
            if (this.dataConnection.GetOptionBool(DbOptions.SortTables, true)) {
                tables.d();
            }
            ObjectList2<TableInfo> tableList = new ObjectList2<TableInfo>();
            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < tables.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                TableInfo table1 = tables.i(i);
                // tableList records every TableInfo already emitted, and Contains skips any later
                // entry equal to one of them, so a table listed twice yields a single row. The row
                // object created above is simply dropped for a skipped entry.
                if (!tableList.Contains(table1)) {
                    value.JU("CatalogName", table1.GetCatalogName());
                    value.JU("SchemaName", table1.GetSchemaName());
                    value.JU("TableName", table1.GetTableName());
                    value.JU("TableType", table1.GetTableType());
                    value.JU("Description", table1.GetRemark());
                    // GetUpdateable gets null here, so it falls back to the entry's own TableType.
                    value.JU("IsUpdateable", GetUpdateable(table1, null));
                    // Entries whose type StringHelper.uf matches with VIEW take
                    // customViewProperties, and all others take customTableProperties. A row
                    // therefore holds values only for its own kind's mappings, even though the
                    // sys_tablesviews layout lists the merged set.
                    if (StringHelper.uf("VIEW", table1.GetTableType())) {
                        if (customViewProperties != null) {
                            using (ListEnumerator<CustomColumnMapping> enum3 = customViewProperties.K()) {
                                while (enum3.MoveNext()) {
                                    CustomColumnMapping current = enum3.Current;
                                    value.JU(current.Name, table1.GetExtraInfo(current.InfoKey));
                                }
                            }
                        }
                    } else {
                        if (customTableProperties != null) {
                            using (ListEnumerator<CustomColumnMapping> enum4 = customTableProperties.K()) {
                                while (enum4.MoveNext()) {
                                    CustomColumnMapping current = enum4.Current;
                                    value.JU(current.Name, table1.GetExtraInfo(current.InfoKey));
                                }
                            }
                        }
                    }
                    values.Add(value);
                    tableList.Add(table1);
                }
            }
            return values;
        }

        /// <summary>
        /// Builds rows for sys_tablecolumns, sys_viewcolumns and sys_keycolumns. Mode 1 reads
        /// ordinary column info; modes 2, 3 and 4 read reference columns. Mode 3 keeps the indices
        /// KeyColumnList.Lc accepts. Mode 4 keeps those KeyColumnList.v accepts and expands each
        /// into reference rows. Mode 2 emits key columns and expands the references of any column.
        /// </summary>
        private ObjectList2<IValueTable> GetColumnRows(string catalog, string schema, string table, string columnName, int mode, bool isPseudoColumn, ObjectList2<CustomColumnMapping> customSysTableColumnProperties) {
            ColumnSet columns = new ColumnSet();
            if (mode >= 2) {
                // A failed fetch is logged and leaves the empty ColumnSet, so the query returns no
                // rows instead of failing.
                try {
                    columns = this.dataConnection.GetReferenceColumns(catalog, schema, table);
                } catch (Exception e) {
                    this.dataConnection.Log(ArchiveException.Q(e), 1);
                }

            } else {
                // The ShowAPICallColumn connection setting turns on options.V; the other three
                // option fields always take the values set here.
                ColumnOptions options = new ColumnOptions();
                options.P = true;
                options.a = false;
                options.B = true;
                if (this.dataConnection.GetConnectionBool("ShowAPICallColumn", false)) {
                    options.V = true;
                }
                try {
                    ColumnInfo[] columnInfos = this.dataConnection.GetColumnInfos(catalog, schema, table, options);
                    columns = new ColumnSet(columnInfos);
                } catch (Exception e) {
                    this.dataConnection.Log(ArchiveException.Q(e), 1);
                }
            }
            // Filters are applied in the order schema, table, column, each under the same non-null
            // and DL condition used by the other builders.
            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                columns.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.tableFilter, null) && this.tableFilter != null) {
                columns.L(5, this.tableFilter, "TableName");
            }
            if (StringHelper.DL(this.columnFilter, null) && this.columnFilter != null) {
                columns.L(5, this.columnFilter, "ColumnName");
            }

            // The PseudoColumns connection property is read together with the table name into a
            // list through NameFormatter.Q. The loop uses this list when pseudo columns were not
            // explicitly requested.
            string pseudoColumns = this.dataConnection.GetConnectionProperty("PseudoColumns");

            ObjectList2<PseudoColumnInfo> psuedoColumnList = NameFormatter.Q(pseudoColumns, table);

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < columns.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                ColumnInfo column = columns.o(i);
                bool caPseudoColumn = StringHelper.uE(column.GetExtraInfo("IsPseudoColumn"), false);
                // With IsPseudoColumn requested, only columns whose extra info flags
                // IsPseudoColumn are kept. Otherwise flagged columns are dropped unless
                // NameFormatter.w accepts their name against the PseudoColumns list, and unflagged
                // columns always pass.
                if (isPseudoColumn) {
                    if (caPseudoColumn == false)
                        continue;
                } else if (caPseudoColumn && !NameFormatter.w(psuedoColumnList, column.GetColumnName()))
                    continue;

                // Modes 3 and 4 always took columns from GetReferenceColumns above. These casts
                // require that object to be a KeyColumnList.
                if (mode == 3) {
                    if (!((KeyColumnList)(object)columns).Lc(i))
                        continue;
                } else if (mode == 4) {
                    if (!((KeyColumnList)(object)columns).v(i))
                        continue;
                }
                // columnName comes from the ColumnName criterion, or is null. When it is set,
                // names that StringHelper.uf does not pair with it are skipped, on top of the
                // columnFilter narrowing above.
                if (columnName != null && !StringHelper.uf(columnName, columns.K(i)))
                    continue;

                value.JU("CatalogName", column.GetCatalogName());
                value.JU("SchemaName", column.GetSchemaName());
                value.JU("TableName", column.GetTableName());
                value.JU("ColumnName", column.GetColumnName());

                // start standard columns
                int dataType = column.GetDataType();
                value.JU("DataType", dataType.ToString());
                string dialectType = null;
                if (this.dataTypeExtension != null) {
                    dialectType = this.dataTypeExtension.GetDataTypeName(column);
                }
                if (StringHelper.Ro(dialectType)) {
                    dialectType = TypeMapper.C(dataType);
                }
                value.JU("DataTypeName", dialectType);
                // Length, NumericScale and NumericPrecision are written only for values above -1,
                // so a column reporting -1 leaves those fields unset rather than holding -1.
                if (column.GetColumnSize() > -1)
                    value.JU("Length", column.GetColumnSize().ToString());
                if (column.GetScale() > -1)
                    value.JU("NumericScale", column.GetScale().ToString());
                value.JU("IsNullable", column.GetIsNullable().ToString());
                value.JU("Description", column.GetDescription());
                value.JU("Ordinal", column.GetOrdinal().ToString());
                value.JU("IsAutoIncrement", column.GetIsAutoIncrement().ToString());
                value.JU("IsGeneratedColumn", column.GetIsDbGenerated().ToString());
                value.JU("IsOwnedByDb", column.GetIsOwnedByDB().ToString());
                value.JU("IsReadOnly", column.GetIsReadonly().ToString());
                value.JU("IsKey", column.GetIsKey().ToString());
                // PrimaryKeyName is copied from extra info only for key columns.
                if (column.GetIsKey())
                    value.JU("PrimaryKeyName", column.GetExtraInfo("PrimaryKeyName"));

                // IsArray and IsPseudoColumn are always written as lower-case true or false text.
                bool isArray = StringHelper.uE(column.GetExtraInfo("IsArray"), false);
                value.JU("IsArray", isArray ? "true" : "false");
                value.JU("IsPseudoColumn", caPseudoColumn ? "true" : "false");
                if (column.GetPrecision() > -1)
                    value.JU("NumericPrecision", column.GetPrecision().ToString());

                // Custom mappings add one field per mapping, read from the column's extra info
                // under the mapping's InfoKey.
                if (customSysTableColumnProperties != null) {
                    using (ListEnumerator<CustomColumnMapping> enum5 = customSysTableColumnProperties.K()) {
                        while (enum5.MoveNext()) {
                            CustomColumnMapping current5 = enum5.Current;
                            value.JU(current5.Name, column.GetExtraInfo(current5.InfoKey));
                        }
                    }
                }
                value.JU("IsHidden", column.GetIsHidden().ToString());

                // end standard columns
                // start views/foreign key columns
                if (mode == 3) {
                    value.JU("IsKey", "true");
                    value.JU("IsForeignKey", "false");
                }
                // Modes 2 and 4 add rows here instead of at the end. In mode 2 a key column is
                // first added as itself, with IsForeignKey false. Then, in mode 2 or 4, a column
                // whose reference fails the StringHelper.Ro test adds one more row per referenced
                // column. A mode 2 non-key column with no reference adds nothing.
                if (mode == 4 || mode == 2) {
                    if (mode == 2 && column.GetIsKey()) {
                        value.JU("IsForeignKey", "false");
                        values.Add(value);
                    }
                    string reference = column.GetReference();
                    if (!StringHelper.Ro(reference)) {
                        // The reference text is wrapped in parentheses and parsed as an expression
                        // within a SqlSelectStatement with no dialect. Any parse error is rethrown
                        // as "Reference value is invalid." with the original exception inside.
                        reference = "(" + reference + ")";
                        SqlExpression exp = null;
                        try {
                            SqlTokenizer tokenizer = new SqlTokenizer(reference);
                            SqlStatement statement = new SqlSelectStatement((Dialect)null);
                            exp = ParameterChecker.B(tokenizer, statement);
                        } catch (Exception e) {
                            throw new DataConnectionException("ParseReference", ErrorFactory.x("Reference value is invalid.", new object[0]), e);
                        }
                        SqlExpressionList expList = null;
                        // A SqlExpressionList yields one row per item. Any other expression is
                        // wrapped as a one-item list, so the loop below handles both cases the
                        // same way.
                        if (exp is SqlExpressionList) {
                            expList = (SqlExpressionList)exp;
                        } else {
                            expList = new SqlExpressionList(new SqlExpression[] { exp });
                        }
                        foreach (SqlExpression sqlExpression in expList.GetExprList()) {
                            // Each reference row starts from ResultRowFactory.B(value), so it
                            // carries the column fields written above before the key fields are
                            // set on it.
                            IValueTable val = ResultRowFactory.B(value);
                            string referenceName = "";
                            string referenceCatalog = "";
                            string referenceSchema = "";
                            string referenceTable = "";
                            string referenceColumn = "";
                            // A SqlCriteria item takes its left column name as the foreign key
                            // name and its right column as the referenced column. A bare column
                            // item gives only the referenced column. Either way the referenced
                            // column must carry a table, or the reference is rejected as invalid.
                            // Any other item kind leaves all names empty.
                            if (sqlExpression is SqlCriteria) {
                                SqlCriteria criteria = (SqlCriteria)sqlExpression;
                                SqlExpression left = criteria.GetLeft();
                                if (left is SqlGeneralColumn) {
                                    referenceName = ((SqlGeneralColumn)left).GetColumnName();
                                }
                                SqlExpression right = criteria.GetRight();
                                if (right is SqlGeneralColumn) {
                                    SqlGeneralColumn column1 = (SqlGeneralColumn)right;
                                    SqlTable table1 = column1.GetTable();
                                    if (table1 == null)
                                        throw new DataConnectionException("ParseReference", ErrorFactory.x("Reference value is invalid.", new object[0]));
                                    referenceCatalog = table1.GetCatalog();
                                    referenceSchema = table1.GetSchema();
                                    referenceTable = column1.GetTableName();
                                    referenceColumn = column1.GetColumnName();
                                }
                            } else if (sqlExpression is SqlGeneralColumn) {
                                SqlTable table1 = ((SqlGeneralColumn)sqlExpression).GetTable();
                                if (table1 == null)
                                    throw new DataConnectionException("ParseReference", ErrorFactory.x("Reference value is invalid.", new object[0]));
                                referenceCatalog = table1.GetCatalog();
                                referenceSchema = table1.GetSchema();
                                referenceTable = ((SqlGeneralColumn)sqlExpression).GetTableName();
                                referenceColumn = ((SqlGeneralColumn)sqlExpression).GetColumnName();
                            }
                            // With no name taken from the reference, BuildForeignKeyName derives
                            // one from this column and the referenced parts.
                            if (StringHelper.Ro(referenceName)) {
                                referenceName = BuildForeignKeyName(column, referenceCatalog, referenceSchema, referenceTable, referenceColumn);
                            }

                            val.JU("IsKey", "false");
                            val.JU("IsForeignKey", "true");
                            // PrimaryKeyName here names the referenced key. It is built from the
                            // referenced parts before the catalog and schema fallbacks below are
                            // applied.
                            val.JU("PrimaryKeyName", BuildPrimaryKeyName(referenceCatalog, referenceSchema, referenceTable, referenceColumn));
                            val.JU("ForeignKeyName", referenceName);
                            // A null referenced catalog or schema is replaced by the connection's
                            // own catalog or schema name, while an empty string is kept as it is.
                            val.JU("ReferencedCatalogName", referenceCatalog != null ? referenceCatalog : this.dataConnection.GetCatalogName());
                            val.JU("ReferencedSchemaName", referenceSchema != null ? referenceSchema : this.dataConnection.GetSchemaName());
                            val.JU("ReferencedTableName", referenceTable);
                            val.JU("ReferencedColumnName", referenceColumn);
                            values.Add(val);
                        }
                    }
                } else
                    values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Reads the expanded procedure list, with false as its last argument. The list is narrowed
        /// by schemaFilter and procedureFilter, and each SpInfo becomes one row.
        /// </summary>
        private ObjectList2<IValueTable> GetProcedureRows(string catalog, string schema, string procedure) {
            ProcedureList procedures = this.dataConnection.GetExpandedProcedureSet(catalog, schema, procedure, false);

            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                procedures.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.procedureFilter, null) && this.procedureFilter != null) {
                procedures.L(5, this.procedureFilter, "ProcedureName");
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < procedures.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                SpInfo proc = procedures.f(i);
                value.JU("CatalogName", proc.GetCatalogName());
                value.JU("SchemaName", proc.GetSchemaName());
                value.JU("ProcedureName", proc.GetProcedureName());
                value.JU("Description", proc.GetDescription());
                value.JU("ProcedureType", proc.GetProcedureType());
                values.Add(value);
            }
            return values;
        }

        private ObjectList2<IValueTable> GetProcedureParameterRows(string catalog, string schema, string procedure) {
            // Parameters come from GetProcedureParameterSetWithoutDirection and are narrowed by
            // schema, procedure and column filters, in that order.
            ProcedureParameterList procedureParameters = this.dataConnection.GetProcedureParameterSetWithoutDirection(catalog, schema, procedure);

            if (StringHelper.DL(this.schemaFilter, null) && this.schemaFilter != null) {
                procedureParameters.L(5, this.schemaFilter, "SchemaName");
            }
            if (StringHelper.DL(this.procedureFilter, null) && this.procedureFilter != null) {
                procedureParameters.L(5, this.procedureFilter, "ProcedureName");
            }
            if (StringHelper.DL(this.columnFilter, null) && this.columnFilter != null) {
                procedureParameters.L(5, this.columnFilter, "ColumnName");
            }

            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            for (int i = 0; i < procedureParameters.e(); i++) {
                IValueTable value = ResultRowFactory.i();
                SpParameterInfo parameter = procedureParameters.L(i);
                value.JU("CatalogName", parameter.GetCatalogName());
                value.JU("SchemaName", parameter.GetSchemaName());
                value.JU("ProcedureName", parameter.GetProcedureName());
                // The parameter name is reported under ColumnName, matching the
                // sys_procedureparameters layout, so ColumnName criteria select parameters.
                value.JU("ColumnName", parameter.GetParameterName());
                value.JU("Direction", parameter.GetParamType().ToString());
                value.JU("DataType", parameter.GetDataType().ToString());
                value.JU("DataTypeName", parameter.GetDataTypeName());
                value.JU("NumericPrecision", parameter.GetPrecision().ToString());
                value.JU("Length", parameter.GetColumnSize().ToString());
                // The row key NumbericScale matches the column name declared in
                // GetProcedureParametersColumns, so the two must change together.
                value.JU("NumbericScale", parameter.GetScale().ToString());
                value.JU("IsNullable", parameter.GetIsNullable().ToString());
                value.JU("IsRequired", parameter.GetIsRequired().ToString());
                bool array = StringHelper.uE(parameter.GetExtraInfo("IsArray"), false);
                value.JU("IsArray", array ? "true" : "false");
                value.JU("Description", parameter.GetDescription());
                value.JU("Ordinal", parameter.GetOrdinal().ToString());
                values.Add(value);
            }
            return values;
        }

        private ObjectList2<IValueTable> GetQueryStatRows(string connectionId, string id) {
            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            // Each QueryStat returned for the given connection id and id becomes one row through
            // CreateQueryStatRow.
            QueryStat[] stats = QueryStatSource.i(connectionId, id);
            foreach (QueryStat stat in stats) {
                values.Add(CreateQueryStatRow(stat));
            }
            return values;
        }

        private ObjectList2<IValueTable> GetSyncStatusRows(string query) {
            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            SqlReplicateStatement replicate = null;
            // When the Query criterion fails the StringHelper.Ro test, its text must parse, and
            // its replicate part is passed to info.j. Otherwise replicate stays null and null is
            // passed.
            if (!StringHelper.Ro(query)) {
                replicate = SqlParser.Parse(query).GetReplicate();
            }
            ReplicateInfo info = ReplicateInfo.a(this.dataConnection, this.dataConnection.ParseConnectionString());
            info.j(replicate);
            // One row is added each time info.C() returns true. LastModTime, LastRunTime, Info and
            // Status are written only when their values are non-null, and the two times use a
            // pattern that ends in a zone offset.
            while (info.C()) {
                IValueTable value = ResultRowFactory.i();
                value.JU("ReplicateId", info.i());
                value.JU("Query", info.a());
                value.JU("Source", info.N());
                value.JU("Destination", info.x());
                value.JU("Other", info.v());
                if (info.t() != null) {
                    value.JU("LastModTime", info.t().fn("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                if (info.m() != null) {
                    value.JU("LastRunTime", info.m().fn("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                value.JU("AffectedRows", info.w().ToString());
                if (info.S() != null) {
                    value.JU("Info", info.S());
                }
                if (info.h() != null) {
                    value.JU("Status", info.h());
                }
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// IsRunning is written as lower-case true or false text. StartTime is null when absent,
        /// and otherwise uses the yyyy-MM-dd HH:mm:ss pattern, which, unlike the sync status times,
        /// has no zone part.
        /// </summary>
        private static IValueTable CreateQueryStatRow(QueryStat stat) {
            IValueTable value = ResultRowFactory.i();
            value.JU("Id", stat.bea);
            value.JU("ConnectionId", stat.K);
            value.JU("Sql", stat.m);
            value.JU("IsRunning", stat.C ? "true" : "false");
            value.JU("StartTime", stat.U == null ? null : stat.U.fn("yyyy-MM-dd HH:mm:ss"));
            value.JU("AffectedRows", stat.P.ToString());
            return value;
        }

        /// <summary>
        /// Built once under syncRoot; later calls skip the body and only wrap the shared list.
        /// ordinal starts at 0, so CatalogName is ordinal 0.
        /// </summary>
        private ColumnSet GetCatalogsColumns() {
            lock (syncRoot) {
                if (catalogsColumns == null) {
                    catalogsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    catalogsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_catalogs", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(catalogsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// CatalogName takes ordinal 0 and SchemaName ordinal 1, matching the two fields
        /// GetSchemaRows writes.
        /// </summary>
        private ColumnSet GetSchemasColumns() {
            lock (syncRoot) {
                if (schemasColumns == null) {
                    schemasColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    schemasColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_schemas", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    schemasColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_schemas", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(schemasColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Six fixed columns take ordinals 0 to 5, so the first merged custom column gets ordinal
        /// 6.
        /// </summary>
        private ColumnSet GetTablesViewsColumns() {
            lock (syncRoot) {
                if (tablesViewsColumns == null) {
                    tablesViewsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    // The merged list is computed only here, on the first build. Later changes to
                    // configuration do not reach this static layout.
                    customTablesViewsProperties = MergeCustomTableAndViewProperties();
                    if (customTablesViewsProperties != null) {
                        using (ListEnumerator<CustomColumnMapping> enumerator = customTablesViewsProperties.K()) {
                            while (enumerator.MoveNext()) {
                                CustomColumnMapping mapping = enumerator.Current;
                                tablesViewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tablesviews", mapping.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                            }
                        }
                    }
                }
            }
            return new ColumnSet(tablesViewsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Five fixed columns take ordinals 0 to 4, and each custom mapping follows from 5 in
        /// configured order. EnsureCustomTableProperties runs inside the lock, so the list is set
        /// before it is read.
        /// </summary>
        private ColumnSet GetTablesColumns() {
            lock (syncRoot) {
                if (tablesColumns == null) {
                    tablesColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
                    EnsureCustomTableProperties();
                    if (customTableProperties != null) {
                        using (ListEnumerator<CustomColumnMapping> enumerator = customTableProperties.K()) {
                            while (enumerator.MoveNext()) {
                                CustomColumnMapping mapping = enumerator.Current;
                                tablesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_tables", mapping.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                            }
                        }
                    }
                }
            }
            return new ColumnSet(tablesColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Six fixed columns take ordinals 0 to 5, and the view mappings follow from 6.
        /// </summary>
        private ColumnSet GetViewsColumns() {
            lock (syncRoot) {
                if (viewsColumns == null) {
                    viewsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    EnsureCustomViewProperties();
                    if (customViewProperties != null) {
                        using (ListEnumerator<CustomColumnMapping> enumerator = customViewProperties.K()) {
                            while (enumerator.MoveNext()) {
                                CustomColumnMapping mapping = enumerator.Current;
                                viewsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_views", mapping.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                            }
                        }
                    }
                }
            }
            return new ColumnSet(viewsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Ten columns whose names match the keys GetInformationRows writes into its single row.
        /// </summary>
        private ColumnSet GetInformationColumns() {
            lock (syncRoot) {
                if (informationColumns == null) {
                    informationColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "Product", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "Version", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "Datasource", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "NodeId", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "HelpURL", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "License", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "Location", "4096", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "Environment", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "DataSyncVersion", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    informationColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_information", "DataSyncCategory", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(informationColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// The mappings are ensured before AddColumnDefinitions, so that they can be appended to
        /// the layout.
        /// </summary>
        private ColumnSet GetTableColumnsColumns() {
            lock (syncRoot) {
                if (tableColumnsColumns == null) {
                    tableColumnsColumns = new ObjectList2<ColumnInfo>();
                    EnsureCustomTableColumnProperties();
                    AddColumnDefinitions(tableColumnsColumns, "EvdeFen", "Redshift", "sys_tablecolumns", customTableColumnProperties);
                }
            }
            return new ColumnSet(tableColumnsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Same construction as the table-column layout, but with the view-column mappings.
        /// </summary>
        private ColumnSet GetViewColumnsColumns() {
            lock (syncRoot) {
                if (viewColumnsColumns == null) {
                    viewColumnsColumns = new ObjectList2<ColumnInfo>();
                    EnsureCustomViewColumnProperties();
                    AddColumnDefinitions(viewColumnsColumns, "EvdeFen", "Redshift", "sys_viewcolumns", customViewColumnProperties);
                }
            }
            return new ColumnSet(viewColumnsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Fills the layout shared by sys_tablecolumns and sys_viewcolumns. Eighteen fixed columns
        /// take ordinals 0 to 17, IsPseudoColumn takes 18, and custom mappings follow from 19 in
        /// configured order.
        /// </summary>
        private static void AddColumnDefinitions(ObjectList2<ColumnInfo> columns, string catalog, string schema, string table, ObjectList2<CustomColumnMapping> customProperties) {
            int ordinal = 0;
            columns.Add(NameFormatter.s(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(NameFormatter.s(catalog, schema, table, "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            // IsPseudoColumn alone is made with NameFormatter.T and carries extra info
            // IsPseudoColumn set to true.
            ObjectDictionary extraInfo = new ObjectDictionary();
            extraInfo.SetValue("IsPseudoColumn", "true");
            columns.Add(NameFormatter.T(catalog, schema, table, "IsPseudoColumn", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false, false, null, extraInfo));
            if (customProperties != null) {
                using (ListEnumerator<CustomColumnMapping> enumerator = customProperties.K()) {
                    while (enumerator.MoveNext()) {
                        CustomColumnMapping mapping = enumerator.Current;
                        columns.Add(NameFormatter.s(catalog, schema, table, mapping.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    }
                }
            }
        }

        /// <summary>
        /// Four columns matching the keys GetIdentityRows writes.
        /// </summary>
        private ColumnSet GetIdentityColumns() {
            lock (syncRoot) {
                if (identityColumns == null) {
                    identityColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    identityColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_identity", "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    identityColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_identity", "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    identityColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_identity", "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    identityColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_identity", "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(identityColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Ten columns matching the keys GetIndexRows writes, including Ordinal_Position.
        /// </summary>
        private ColumnSet GetIndexesColumns() {
            lock (syncRoot) {
                if (indexesColumns == null) {
                    indexesColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    indexesColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_indexes", "Ordinal_Position", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(indexesColumns.B(typeof(ColumnInfo)));
        }

        private ColumnSet GetProceduresColumns() {
            lock (syncRoot) {
                if (proceduresColumns == null) {
                    proceduresColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    proceduresColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedures", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    proceduresColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedures", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    proceduresColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedures", "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    proceduresColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedures", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    proceduresColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedures", "ProcedureType", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(proceduresColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Fifteen columns matching the keys GetProcedureParameterRows writes, including the
        /// NumbericScale spelling.
        /// </summary>
        private ColumnSet GetProcedureParametersColumns() {
            lock (syncRoot) {
                if (procedureParametersColumns == null) {
                    procedureParametersColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "IsRequired", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    procedureParametersColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_procedureparameters", "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(procedureParametersColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Twelve columns for the key and reference fields that GetColumnRows writes in modes 2 and
        /// 4.
        /// </summary>
        private ColumnSet GetKeyColumnsColumns() {
            lock (syncRoot) {
                if (keyColumnsColumns == null) {
                    keyColumnsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    keyColumnsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_keycolumns", "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(keyColumnsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Nine columns for the rows of the connection properties list.
        /// </summary>
        private ColumnSet GetConnectionPropsColumns() {
            lock (syncRoot) {
                if (connectionPropsColumns == null) {
                    connectionPropsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    connectionPropsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_connection_props", "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(connectionPropsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Upper-case NAME and VALUE match the keys CreateSqlInfoRow writes, which FilterRows reads
        /// through the criterion's resolved left name.
        /// </summary>
        private ColumnSet GetSqlInfoColumns() {
            lock (syncRoot) {
                if (sqlInfoColumns == null) {
                    sqlInfoColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    sqlInfoColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_sqlinfo", "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sqlInfoColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_sqlinfo", "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sqlInfoColumns.B(typeof(ColumnInfo)));
        }

        private ColumnSet GetQueryStatsColumns() {
            lock (syncRoot) {
                if (queryStatsColumns == null) {
                    queryStatsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    queryStatsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_querystats", "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_querystats", "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    // StartTime is declared as timestamp and AffectedRows as long, while
                    // CreateQueryStatRow writes both as text.
                    queryStatsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_querystats", "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_querystats", "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_querystats", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(queryStatsColumns.B(typeof(ColumnInfo)));
        }

        private ColumnSet GetSyncStatusColumns() {
            lock (syncRoot) {
                if (syncStatusColumns == null) {
                    syncStatusColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    // Ten columns matching the keys GetSyncStatusRows writes.
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "ReplicateId", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Source", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Destination", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Query", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "LastModTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "LastRunTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Status", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Info", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
                    syncStatusColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_syncstatus", "Other", "4000", ordinal++, "string", true, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(syncStatusColumns.B(typeof(ColumnInfo)));
        }

        private ColumnSet GetOptionsColumns() {
            lock (syncRoot) {
                if (optionsColumns == null) {
                    optionsColumns = new ObjectList2<ColumnInfo>();
                    int ordinal = 0;
                    // Name and Value match the keys CreateOptionRow writes, which FilterRows reads
                    // for sys_options criteria.
                    optionsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_options", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    optionsColumns.Add(NameFormatter.s("EvdeFen", "Redshift", "sys_options", "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(optionsColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Returns the name of the first column for which GetIsKey holds, in the order C.GetColumns
        /// lists them. Columns Name, Id (key) and OtherId (key) give Id. An empty string comes back
        /// when b is null, when no column is a key or when anything throws.
        /// </summary>
        public static string FindKeyColumnName(SqlTable b, IDataConnection C) {
            string result = "";
            try {
                if (b != null) {
                    ColumnInfo[] columns = C.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName());
                    for (int i = 0; i < columns.Length; i++) {
                        if (columns[i].GetIsKey()) {
                            result = columns[i].GetColumnName();
                            break;
                        }
                    }
                }
            } catch (Exception) {
            }
            return result;
        }

        /// <summary>
        /// Turns each configured entry into a CustomColumnMapping. An entry such as Owner =
        /// OwnerKey gives Name Owner and InfoKey OwnerKey. A null configuration value gives an
        /// empty list rather than null, so the Ensure... methods parse only once after success.
        /// </summary>
        private static ObjectList2<CustomColumnMapping> ParseCustomColumnMappings(DbOptions option) {
            string[] value = ConfigSource.U.GetConfigAsStringArray(option);
            if (value == null)
                return new ObjectList2<CustomColumnMapping>();
            ObjectList2<CustomColumnMapping> collection = new ObjectList2<CustomColumnMapping>();
            foreach (string str in value) {
                SqlTokenizer tokenizer = new SqlTokenizer(str);
                try {
                    string key = tokenizer.NextToken().Value;
                    // The entry must tokenize as a name, an equals sign and a value;
                    // EnsureNextToken raises the error when the equals sign is missing.
                    tokenizer.EnsureNextToken("=");
                    string str1 = tokenizer.NextToken().Value;
                    // Any token after the value makes the entry invalid. This error is itself
                    // caught below and rethrown, so every failure in an entry surfaces as a
                    // DataConnectionException carrying the message.
                    if (!tokenizer.EOF())
                        throw new DataConnectionException("ParseReference", ErrorFactory.x("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    // Entries whose key or value passes StringHelper.Ro are skipped rather than
                    // rejected.
                    if (!StringHelper.Ro(key) && !StringHelper.Ro(str1))
                        collection.Add(new CustomColumnMapping(key, str1));
                } catch (Exception ex) {
                    throw new DataConnectionException("", StringHelper.Px(ex), ex);
                }
            }
            return collection;
        }

        /// <summary>
        /// Keeps the rows whose field value matches val under comp. Rows without the field are
        /// always dropped. Only LIKE and = are handled, so any other operator, such as &lt;&gt;,
        /// leaves no rows.
        /// </summary>
        private static ObjectList2<IValueTable> FilterRows(string field, string comp, string val, ObjectList2<IValueTable> c) {
            ObjectList2<IValueTable> Filtered = new ObjectList2<IValueTable>();
            using (ListEnumerator<IValueTable> enumerator = c.K()) {
                while (enumerator.MoveNext()) {
                    IValueTable value = enumerator.Current;
                    string tok_val = value.Ik(field);
                    if (tok_val != null) {
                        bool ok = false;
                        // LIKE is tested through StringUtil3.x, and its pattern is val passed
                        // through StringHelper.RI before PatternMatcher.u. The = operator must be
                        // exactly that string, and its values are compared with StringUtil3.x.
                        if (StringUtil3.x(comp, "LIKE")) {
                            ok = PatternMatcher.u(tok_val, StringHelper.RI(val));
                        } else if (comp.Equals("=")) {
                            ok = StringUtil3.x(tok_val, val);
                        }
                        if (ok) {
                            Filtered.Add(value);
                        }
                    }
                }
            }
            return Filtered;
        }

        /// <summary>
        /// All rows are built first. They are cut down only when the WHERE root is a single
        /// SqlCriteria with a column on the left, an operator and a right side. Its right side is
        /// evaluated to text, and the resolved left name picks the field. For NAME = 'COUNT',
        /// FilterRows receives NAME, = and COUNT.
        /// </summary>
        private ObjectList2<IValueTable> GetSqlInfoRows(SqlConditionNode root, DataConnection connection) {
            ObjectList2<IValueTable> values = this.BuildSqlInfoRows(connection);

            if (root is SqlCriteria) {
                SqlCriteria root_criteria = (SqlCriteria)root;
                if (root_criteria.GetLeft() is SqlGeneralColumn && root_criteria.GetOperatorAsString() != null && root_criteria.GetRight() != null) {
                    ObjectList2<IValueTable> filtered;
                    try {
                        filtered = FilterRows(root_criteria.GetResolvedLeftName(), root_criteria.GetOperatorAsString(), root_criteria.GetRight().Evaluate().GetValueAsString((string)null), values);
                    } catch (Exception ex) {
                        // Failures while evaluating or filtering are rethrown as
                        // DataConnectionException with the original inside.
                        throw new DataConnectionException("", ArchiveException.Q(ex), ex);
                    }
                    return filtered;
                }
            }

            // Any other root, including none, returns every capability row.
            return values;
        }

        /// <summary>
        /// Same single-criterion filtering as GetSqlInfoRows, over the option rows. It needs no
        /// instance state, since BuildOptionRows reads only static configuration.
        /// </summary>
        private static ObjectList2<IValueTable> GetOptionRows(SqlConditionNode root) {
            ObjectList2<IValueTable> values = BuildOptionRows();

            if (root is SqlCriteria) {
                SqlCriteria root_criteria = (SqlCriteria)root;
                if (root_criteria.GetLeft() is SqlGeneralColumn && root_criteria.GetOperatorAsString() != null && root_criteria.GetRight() != null) {
                    ObjectList2<IValueTable> filtered;
                    try {
                        filtered = FilterRows(root_criteria.GetResolvedLeftName(), root_criteria.GetOperatorAsString(), root_criteria.GetRight().Evaluate().GetValueAsString((string)null), values);
                    } catch (Exception ex) {
                        throw new DataConnectionException("", ArchiveException.Q(ex), ex);
                    }
                    return filtered;
                }
            }

            return values;
        }

        /// <summary>
        /// Always exactly one row, with each field read from ProviderConfig under the same name as
        /// its column.
        /// </summary>
        private ObjectList2<IValueTable> GetInformationRows() {
            ObjectList2<IValueTable> result = new ObjectList2<IValueTable>();
            IValueTable row = ResultRowFactory.i();
            row.JU("Product", ProviderConfig.GetProperty("Product"));
            row.JU("Version", ProviderConfig.GetProperty("Version"));
            row.JU("Datasource", ProviderConfig.GetProperty("Datasource"));
            row.JU("NodeId", ProviderConfig.GetProperty("NodeId"));
            row.JU("HelpURL", ProviderConfig.GetProperty("HelpURL"));
            row.JU("License", ProviderConfig.GetProperty("License"));
            row.JU("Location", ProviderConfig.GetProperty("Location"));
            row.JU("Environment", ProviderConfig.GetProperty("Environment"));
            row.JU("DataSyncVersion", ProviderConfig.GetProperty("DataSyncVersion"));
            row.JU("DataSyncCategory", ProviderConfig.GetProperty("DataSyncCategory"));
            result.Add(row);
            return result;
        }

        /// <summary>
        /// Builds the NAME/VALUE capability rows in a set order. Most values come from IsSupported,
        /// which asks the connection's IsReservedName about a keyword, or from connection and
        /// configuration options.
        /// </summary>
        private ObjectList2<IValueTable> BuildSqlInfoRows(DataConnection connection) {
            ObjectList2<IValueTable> result = new ObjectList2<IValueTable>();
            string aggregateFunctions = "";
            // Without aggs the value is empty text, not NO.
            if (this.IsSupported("aggs")) {
                aggregateFunctions = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
            }
            result.Add(CreateSqlInfoRow("AGGREGATE_FUNCTIONS", aggregateFunctions));
            result.Add(CreateSqlInfoRow("COUNT", this.IsSupported("count") ? "YES" : "NO"));
            // The quote characters default to [ and ] when the options are not set.
            result.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", this.dataConnection.GetOptionStringOrDefault(DbOptions.IdentifierOpenQuote, "[")));
            result.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", this.dataConnection.GetOptionStringOrDefault(DbOptions.IdentifierCloseQuote, "]")));
            SqlTextBuilder operators = new SqlTextBuilder();
            // GetOperators is called once for the null check and again for the loop. The ", "
            // separator is written whenever operators.Q() is above 0, so the entries come out as a
            // comma-separated list.
            if (GetOperators() != null) {
                foreach (string op in GetOperators()) {
                    if (operators.Q() > 0) {
                        operators.IT(", ");
                    }
                    operators.IT(op);
                }
            }
            result.Add(CreateSqlInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
            // With groupby and groupbycollate supported but not groupbynorelation, the value is
            // EQUALS_SELECT, SQL_GB_COLLATE. Without groupby it is NO.
            string groupBy = "NO";
            if (this.IsSupported("groupby")) {
                groupBy = "";
                if (this.IsSupported("groupbynorelation")) {
                    groupBy = "NO_RELATION";
                } else {
                    groupBy = "EQUALS_SELECT";
                }
                if (this.IsSupported("groupbycollate")) {
                    groupBy += ", SQL_GB_COLLATE";
                }
            }
            result.Add(CreateSqlInfoRow("GROUP_BY", groupBy));
            // If both joins and joinsfull are supported, the joins list wins because it is tested
            // first. With neither, OJ_CAPABILITIES and OUTER_JOINS both read NO.
            string joins = "";
            if (this.IsSupported("joins")) {
                joins = "LEFT, RIGHT, FULL, INNER";
            } else if (this.IsSupported("joinsfull")) {
                joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
            }
            result.Add(CreateSqlInfoRow("OJ_CAPABILITIES", this.IsSupported("joins") || this.IsSupported("joinsfull") ? joins : "NO"));
            result.Add(CreateSqlInfoRow("OUTER_JOINS", this.IsSupported("joins") || this.IsSupported("joinsfull") ? "YES" : "NO"));
            // Same precedence as joins: subqueries is tested before subqueriesfull, and NO is
            // reported when neither is supported.
            string subqueries = "";
            if (this.IsSupported("subqueries")) {
                subqueries = "COMPARISON, EXISTS, IN";
            } else if (this.IsSupported("subqueriesfull")) {
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
            result.Add(CreateSqlInfoRow("SUBQUERIES", this.IsSupported("subqueries") || this.IsSupported("subqueriesfull") ? subqueries : "NO"));
            // The three function lists are normalised by their Format... helpers, which supply
            // fixed defaults when the option text passes StringHelper.Ro.
            result.Add(CreateSqlInfoRow("STRING_FUNCTIONS", FormatStringFunctions(this.dataConnection.GetOptionString(DbOptions.StringFunctions))));
            result.Add(CreateSqlInfoRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(this.dataConnection.GetOptionString(DbOptions.NumericFunctions))));
            result.Add(CreateSqlInfoRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(this.dataConnection.GetOptionString(DbOptions.TimeDateFunctions))));
            result.Add(CreateSqlInfoRow("REPLICATION_SKIP_TABLES", this.dataConnection.GetOptionStringOrDefault(DbOptions.ReplicationSkipTables, null)));
            result.Add(CreateSqlInfoRow("REPLICATION_TIMECHECK_COLUMNS", this.dataConnection.GetOptionStringOrDefault(DbOptions.ReplicationTimeCheckColumns, null)));
            result.Add(CreateSqlInfoRow("IDENTIFIER_PATTERN", this.dataConnection.GetOptionStringOrDefault(DbOptions.IdentifierPattern, null)));
            result.Add(CreateSqlInfoRow("SUPPORT_TRANSACTION", this.dataConnection.GetOptionBool(DbOptions.SupportTransaction, false) ? "YES" : "NO"));
            // A non-null option value that is not a Dialect is cast to string, so it must be a
            // string. A Dialect object or null adds no DIALECT row at all.
            object dialect = this.dataConnection.GetOptionValue(DbOptions.Dialect);
            if (!(dialect == null || dialect is Dialect)) {
                result.Add(CreateSqlInfoRow("DIALECT", (string)dialect));
            }
            result.Add(CreateSqlInfoRow("KEY_PROPERTIES", this.dataConnection.GetOptionStringOrDefault(DbOptions.KeyProperties, null)));
            result.Add(CreateSqlInfoRow("SUPPORTS_MULTIPLE_SCHEMAS", this.dataConnection.GetOptionBool(DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
            result.Add(CreateSqlInfoRow("SUPPORTS_MULTIPLE_CATALOGS", this.dataConnection.GetOptionBool(DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
            result.Add(CreateSqlInfoRow("DataSyncVersion".ToUpper(), ProviderConfig.GetProperty("DataSyncVersion")));
            result.Add(CreateSqlInfoRow("DataSyncCategory".ToUpper(), ProviderConfig.GetProperty("DataSyncCategory")));
            result.Add(CreateSqlInfoRow("SUPPORTSENHANCEDSQL", SupportsEnhancedSql(connection) ? "true" : "false"));
            // Reports YES when any of bulkinsert, bulkupdate or bulkdelete is a reserved name on
            // the connection.
            result.Add(CreateSqlInfoRow("SUPPORTS_BATCH_OPERATIONS", this.dataConnection.IsReservedName("bulkinsert") || this.dataConnection.IsReservedName("bulkupdate") || this.dataConnection.IsReservedName("bulkdelete") ? "YES" : "NO"));
            result.Add(CreateSqlInfoRow("SQL_CAP", GetSqlCapabilities()));
            // The option object is cast straight to string, so PreferredCacheOptions must hold a
            // string or null.
            result.Add(CreateSqlInfoRow("PREFERRED_CACHE_OPTIONS", (string)this.dataConnection.GetDbOption(DbOptions.PreferredCacheOptions)));
            result.Add(CreateSqlInfoRow("ENABLE_EF_ADVANCED_QUERY", ConfigSource.U.GetConfigAsBoolean(DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
            return result;
        }

        /// <summary>
        /// Walks every DbOptions value and emits a row for each one that ConfigSource.U holds a
        /// value for. Strings, bools and ints are written with ToString, so a true bool appears as
        /// True. String arrays are joined with commas, so {a, b} becomes a,b. Other value types and
        /// nulls are skipped.
        /// </summary>
        private static ObjectList2<IValueTable> BuildOptionRows() {
            ObjectList2<IValueTable> values = new ObjectList2<IValueTable>();
            Array array = Enum.GetValues(typeof(DbOptions));
            if (array != null) {
                for (int i = 0; i < array.Length; i++) {
                    DbOptions option = (DbOptions)array.GetValue(i);
                    object optionValue = ConfigSource.U.GetConfigAsObject(option);
                    if (optionValue != null) {
                        if (optionValue is string || optionValue is bool || optionValue is int) {
                            values.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), option), optionValue.ToString()));
                        } else if (optionValue is string[]) {
                            SqlTextBuilder valueBuilder = new SqlTextBuilder();
                            string[] tmp = (string[])optionValue;
                            for (int j = 0; j < tmp.Length; j++) {
                                if (j > 0)
                                    valueBuilder.IT(",");
                                valueBuilder.IT(tmp[j]);
                            }
                            values.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), option), valueBuilder.ToString()));
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Walks the data-access chain through GetNext and reports true when any link is an
        /// ExecutionModel. An exception from GetNext ends the walk but keeps a true already found.
        /// </summary>
        private static bool SupportsEnhancedSql(DataConnection connection) {
            bool result = false;

            IDataAccess dx = connection.GetDataAccess();
            while (dx != null) {
                if (dx is ExecutionModel) {
                    result = true;
                }
                try {
                    dx = dx.GetNext();
                } catch (Exception) {
                    dx = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Each piece that StringHelper.uQ yields for ',' is trimmed and upper-cased, then rejoined
        /// with commas and no spaces, so the pieces " left" and "substring " give LEFT,SUBSTRING.
        /// When the option text passes StringHelper.Ro, a fixed default list is returned instead.
        /// </summary>
        private static string FormatStringFunctions(string b) {
            string result;
            if (!StringHelper.Ro(b)) {
                string[] functions = StringHelper.uQ(b, ',');
                SqlTextBuilder functionNamesBuilder = new SqlTextBuilder();
                for (int i = 0; i < functions.Length; i++) {
                    string name = functions[i];
                    string functionName = name.Trim();
                    if (functionNamesBuilder.Q() > 0)
                        functionNamesBuilder.IT(",");
                    functionNamesBuilder.IT(functionName.ToUpper());
                }
                result = functionNamesBuilder.ToString();
            } else
                result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            return result;
        }

        /// <summary>
        /// Same normalisation as FormatStringFunctions, with its own fixed default list of numeric
        /// functions.
        /// </summary>
        private static string FormatNumericFunctions(string b) {
            string result;
            if (!StringHelper.Ro(b)) {
                string[] functionNamesArray = StringHelper.uQ(b, ',');
                SqlTextBuilder functionNamesBuilder = new SqlTextBuilder();
                for (int i = 0; i < functionNamesArray.Length; i++) {
                    string functionName = functionNamesArray[i];
                    string strippedFunctionName = functionName.Trim();
                    if (functionNamesBuilder.Q() > 0)
                        functionNamesBuilder.IT(",");
                    functionNamesBuilder.IT(strippedFunctionName.ToUpper());
                }
                result = functionNamesBuilder.ToString();
            } else
                result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            return result;
        }

        /// <summary>
        /// Same normalisation again, with a short fixed default list of date and time functions.
        /// </summary>
        private static string FormatTimeDateFunctions(string b) {
            string result;
            if (!StringHelper.Ro(b)) {
                string[] functionNamesArray = StringHelper.uQ(b, ',');
                SqlTextBuilder functionNamesBuilder = new SqlTextBuilder();
                for (int i = 0; i < functionNamesArray.Length; i++) {
                    string functionName = functionNamesArray[i];
                    string strippedFunctionName = functionName.Trim();
                    if (functionNamesBuilder.Q() > 0)
                        functionNamesBuilder.IT(",");
                    functionNamesBuilder.IT(strippedFunctionName.ToUpper());
                }
                result = functionNamesBuilder.ToString();
            } else
                result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            return result;
        }

        /// <summary>
        /// The upper-case NAME and VALUE keys must stay in step with the sys_sqlinfo layout and
        /// with any criterion FilterRows applies.
        /// </summary>
        private static IValueTable CreateSqlInfoRow(string b, string c) {
            IValueTable v = ResultRowFactory.i();
            v.JU("NAME", b);
            v.JU("VALUE", c);
            IValueTable result = v;
            return result;
        }

        /// <summary>
        /// The Name and Value keys must stay in step with the sys_options layout.
        /// </summary>
        private static IValueTable CreateOptionRow(string b, string c) {
            IValueTable v = ResultRowFactory.i();
            v.JU("Name", b);
            v.JU("Value", c);
            IValueTable result = v;
            return result;
        }

        /// <summary>
        /// A feature counts as supported when the connection's IsReservedName accepts its keyword,
        /// for example groupby or joinsfull.
        /// </summary>
        private bool IsSupported(string b) {
            bool result = this.dataConnection.IsReservedName(b);
            return result;
        }

        private static string GetSqlCapabilities() {
            string result = ProviderConfig.GetSupportedFeatures();
            return result;
        }

        /// <summary>
        /// The base value is false for VIEW and true for any other type. c falls back to the
        /// entry's own type when it passes StringHelper.Ro. That value goes to StringHelper.uE
        /// together with the IsUpdateable extra info, and the result is written as true or false
        /// text.
        /// </summary>
        private static string GetUpdateable(TableInfo b, string c) {
            if (StringHelper.Ro(c)) {
                c = b.GetTableType();
            }
            bool y = StringHelper.uf("VIEW", c);
            bool updateable;
            if (y) {
                updateable = false;
            } else {
                updateable = true;
            }
            string value = StringHelper.uE(b.GetExtraInfo("IsUpdateable"), updateable) ? "true" : "false";
            return value;
        }

        private static string[] GetOperators() {
            string[] result = ProviderConfig.GetOperators();
            return result;
        }

        /// <summary>
        /// Builds a name such as FK_Orders_CustId_REF_Customers_Id. Catalog and schema parts are
        /// inserted only when the matching multiple-catalog or multiple-schema option is on and the
        /// part is non-empty, on both sides.
        /// </summary>
        private static string BuildForeignKeyName(ColumnInfo b, string c, string k, string r, string t) {
            // With SupportsMultipleSchemas on and SupportsMultipleCatalogs off, column
            // Orders.CustId in schema sales referencing sales.Customers.Id gives
            // FK_sales_Orders_CustId_REF_sales_Customers_Id. Both options are read from
            // ConfigSource, not from the connection. r and t are appended with their underscore
            // unchecked.
            SqlTextBuilder sb = new SqlTextBuilder();
            sb.IT("FK");
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringHelper.Ro(b.GetCatalogName()))
                sb.IT("_").IT(b.GetCatalogName());
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringHelper.Ro(b.GetSchemaName()))
                sb.IT("_").IT(b.GetSchemaName());
            sb.IT("_").IT(b.GetTableName());
            sb.IT("_").IT(b.GetColumnName());
            sb.IT("_REF");
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringHelper.Ro(c))
                sb.IT("_").IT(c);
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringHelper.Ro(k))
                sb.IT("_").IT(k);
            sb.IT("_").IT(r);
            sb.IT("_").IT(t);
            string result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Builds a name such as PK_Customers_Id. The catalog and schema parts are added only when
        /// the matching multiple-catalog or multiple-schema option is on and they are non-empty.
        /// </summary>
        private static string BuildPrimaryKeyName(string b, string c, string k, string r) {
            // With both options off, BuildPrimaryKeyName(null, null, "Customers", "Id") gives
            // PK_Customers_Id. With schemas on and c = sales it gives PK_sales_Customers_Id.
            SqlTextBuilder sb = new SqlTextBuilder();
            sb.IT("PK");
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringHelper.Ro(b))
                sb.IT("_").IT(b);
            if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringHelper.Ro(c))
                sb.IT("_").IT(c);
            sb.IT("_").IT(k);
            sb.IT("_").IT(r);
            return sb.ToString();
        }

        /// <summary>
        /// Table mappings come first. A view mapping is appended only when no mapping already in
        /// the list has a name MatchesName pairs with it. Table [Owner, Size] and view [Owner,
        /// Definition] give Owner (the table's), Size, Definition.
        /// </summary>
        private static ObjectList2<CustomColumnMapping> MergeCustomTableAndViewProperties() {
            EnsureCustomTableProperties();
            EnsureCustomViewProperties();

            ObjectList2<CustomColumnMapping> all2 = new ObjectList2<CustomColumnMapping>();
            using (ListEnumerator<CustomColumnMapping> tableItems = customTableProperties.K()) {
                while (tableItems.MoveNext()) {
                    all2.Add(tableItems.Current);
                }
            }
            using (ListEnumerator<CustomColumnMapping> viewItems = customViewProperties.K()) {
                while (viewItems.MoveNext()) {
                    CustomColumnMapping overridenItem = viewItems.Current;
                    bool exists = false;
                    using (ListEnumerator<CustomColumnMapping> currentItems = all2.K()) {
                        while (currentItems.MoveNext()) {
                            if (currentItems.Current.MatchesName(overridenItem)) {
                                exists = true;
                                break;
                            }
                        }
                    }
                    if (!exists)
                        all2.Add(overridenItem);
                }
            }
            return all2;
        }

        /// <summary>
        /// Not locked itself. GetTablesColumns, and MergeCustomTableAndViewProperties through
        /// GetTablesViewsColumns, call it while holding syncRoot.
        /// </summary>
        private static void EnsureCustomTableProperties() {
            if (customTableProperties == null) {
                customTableProperties = ParseCustomColumnMappings(DbOptions.CustomizedSysTables);
            }
        }

        /// <summary>
        /// Same lazy parse as EnsureCustomTableProperties, for the CustomizedSysViews option.
        /// </summary>
        private static void EnsureCustomViewProperties() {
            if (customViewProperties == null) {
                customViewProperties = ParseCustomColumnMappings(DbOptions.CustomizedSysViews);
            }
        }

        /// <summary>
        /// Lazily parses CustomizedSysTableColumns. Its only caller is GetTableColumnsColumns,
        /// which holds syncRoot.
        /// </summary>
        private static void EnsureCustomTableColumnProperties() {
            if (customTableColumnProperties == null) {
                customTableColumnProperties = ParseCustomColumnMappings(DbOptions.CustomizedSysTableColumns);
            }
        }

        /// <summary>
        /// Lazily parses CustomizedSysViewColumns. Its only caller is GetViewColumnsColumns, which
        /// holds syncRoot.
        /// </summary>
        private static void EnsureCustomViewColumnProperties() {
            if (customViewColumnProperties == null) {
                customViewColumnProperties = ParseCustomColumnMappings(DbOptions.CustomizedSysViewColumns);
            }
        }

        /// <summary>
        /// Collects every value given for criterion c, in the order SettingsParser.a returns the
        /// expressions. Returns null when there are none. A parameter expression takes its value
        /// from the parameter collection, and a missing parameter raises a 400 error. A literal
        /// that evaluates to NULL leaves a null entry in the array.
        /// </summary>
        private string[] GetCriteriaValues(SqlQueryStatement b, string c, QueryParameterCollection k) {
            SqlExpression[] expressions = SettingsParser.a(b.GetCriteria(), c);
            if (expressions == null || expressions.Length == 0) {
                return null;
            }
            string[] ha5U7 = new string[expressions.Length];
            int i = 0;

            for (; i < expressions.Length; i++) {
                if (ParameterChecker.i(expressions[i])) {
                    QueryParameter parameter = SettingsParser.R(k, ((SqlValueExpression)expressions[i]).GetParameterName());
                    if (parameter == null) {
                        throw ErrorFactory2.v(400, ErrorFactory.x("Parameter {0} was not found in the parameter collection.", new object[] { ((SqlValueExpression)expressions[i]).GetParameterName() }));
                    }
                    ha5U7[i] = parameter.GetValueAsString();
                } else {
                    SqlValue evaluate = expressions[i].Evaluate();
                    if (evaluate.GetValueType() == SqlValueType.NULL) {
                        ha5U7[i] = null;
                        continue;
                    }
                    ha5U7[i] = evaluate.GetValueAsString((string)null);
                }
            }

            return ha5U7;
        }

        private string GetCriteriaValue(SqlQueryStatement b, string c, QueryParameterCollection k) {
            string value = this.ResolveCriteriaValue(b, c, k, false);
            return value;
        }

        /// <summary>
        /// Before searching the WHERE clause, c is matched against the select list. If some
        /// column's alias or name pairs with c through StringUtil3.x, that column's name is
        /// searched first and its alias second. For SELECT TableName AS tn ... WHERE tn = 'X',
        /// asking for TableName finds nothing under TableName, then finds X under tn.
        /// </summary>
        private string ResolveCriteriaValue(SqlQueryStatement b, string c, QueryParameterCollection k, bool r) {
            string result = null;
            string _c = c;
            string _c2 = c;
            foreach (SqlColumn column in b.GetColumns()) {
                if (StringUtil3.x(c, column.GetAlias()) || StringUtil3.x(c, column.GetColumnName())) {
                    _c = column.GetColumnName();
                    _c2 = column.GetAlias();
                    break;
                }
            }
            result = this.FindCriteriaValue(b, _c, k, r);
            // The alias is tried only when the first search found nothing and StringUtil3.x says
            // the two names differ.
            if (result == null && !StringUtil3.x(_c, _c2))
                return this.FindCriteriaValue(b, _c2, k, r);
            else
                return result;
        }

        /// <summary>
        /// Finds one criterion expression for c through SettingsParser.w, passing r on. It returns
        /// null when there is none or the value evaluates to NULL. A parameter reference is read
        /// from k, and a missing parameter raises a 400 error.
        /// </summary>
        private string FindCriteriaValue(SqlQueryStatement b, string c, QueryParameterCollection k, bool r) {
            SqlExpression expV = SettingsParser.w(b.GetCriteria(), c, r);
            if (expV == null) {
                return null;
            } else if (ParameterChecker.i(expV)) {
                QueryParameter parameter = SettingsParser.R(k, ((SqlValueExpression)expV).GetParameterName());
                if (parameter == null) {
                    throw ErrorFactory2.v(400, ErrorFactory.x("Parameter {0} was not found in the parameter collection.", new object[] { ((SqlValueExpression)expV).GetParameterName() }));
                }
                return parameter.GetValueAsString();
            } else {
                SqlValue evaluate = expV.Evaluate();
                if (evaluate.GetValueType() == SqlValueType.NULL) {
                    return null;
                }
                return evaluate.GetValueAsString((string)null);
            }
        }

        /// <summary>
        /// One configured extra column: Name is the field name written to rows and layouts, and
        /// InfoKey is the key passed to GetExtraInfo to fill it.
        /// </summary>
        private sealed class CustomColumnMapping {
            public string Name;

            public string InfoKey;

            public CustomColumnMapping(string name, string infoKey) {
                Name = name;
                InfoKey = infoKey;
            }

            /// <summary>
            /// Two mappings count as the same when StringHelper.uf pairs their names. InfoKey is
            /// not compared, so the first mapping with a given name wins in a merge.
            /// </summary>
            public bool MatchesName(CustomColumnMapping other) {
                return StringHelper.uf(Name, other.Name);
            }
        }
    }
}
