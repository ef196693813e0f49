/*
 * Gathers several SQL-layer helpers. Two XML writers capture the text of buffered elements under a
 * key read from the current query entry. Two statement classes answer a query, either with a fixed
 * one-row DUAL-style table or through an IDataAccess chain built around a wrapped connection.
 * ExecOperationHandler parses or receives a query, runs it through the editor's data access, and
 * writes schema rows and then data rows, with a page token in an extra slot. The rest are small
 * pieces: an empty result set, a LIKE pattern classifier, a tree node and an abstract column
 * mapper.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    /// <summary>
    /// Builds a PropertyMap of element text keyed by a name taken in CheckPath. CheckPath chooses
    /// the key when an element is reached, and EndElement stores the buffered content under it,
    /// keeping the first value seen for each key.
    /// </summary>
    sealed class NamedColumnRecorder : BufferedXmlWriter {
        
        public override void CheckPath (string path, string element, string uri, bool closing)
        {
            // Reset first, so an element whose first query entry does not pass the "name" check
            // never inherits the previous element's key.
            currentName = null;
            base.CheckPath(path, element, uri, closing);
            // Only buffered elements with a positive Query.g() go on. The key comes from
            // Query.f(0), and only when Query.B(0) is non-null and passes StringSlicer.t against
            // "name".
            if (!IsBuffering || Query.g() <= 0) return;
            string attributeName = Query.B(0);
            if (attributeName == null || !StringSlicer.t(attributeName, "name")) return;
            currentName = Query.f(0);
        }
        
        public override void EndElement (string path, string element, string uri, bool closing)
        {
            if (IsBuffering && currentName != null)
            {
                // Empty keys and null content are skipped. The ContainsKey test keeps the first
                // value stored for a key, so a later element with the same key does not overwrite
                // it even though ReplaceValue is used.
                if (!Utilities.IsNullOrEmpty(currentName) && base.Content != null && !values.ContainsKey(currentName))
                    values.ReplaceValue(currentName, base.Content.ToString());
            }
            base.EndElement(path, element, uri, closing);
        }
        
        /// <summary>
        /// Returns the map instance itself, so elements processed after this call still add to what
        /// the caller holds.
        /// </summary>
        public PropertyMap GetValues ()
        {
            return values;
        }
        
        private string currentName = null;
        private PropertyMap values = new PropertyMap();
        
    }
    
    



    /// <summary>
    /// Does the same capture as NamedColumnRecorder but stores the results as one flat list of
    /// alternating names and contents. For example, elements keyed a and b with texts 1 and 2 give
    /// [a, 1, b, 2].
    /// </summary>
    sealed class NamedColumnList : BufferedXmlWriter {
   
        public override void CheckPath (string path, string element, string uri, bool closing)
        {
            currentName = null;
            base.CheckPath(path, element, uri, closing);
            if (!IsBuffering || Query.g() <= 0) return;
            string attributeName = Query.B(0);
            if (attributeName == null || !StringSlicer.t(attributeName, "name")) return;
            currentName = Query.f(0);
        }
        
        public override void EndElement (string path, string element, string uri, bool closing)
        {
            if (IsBuffering && currentName != null)
            {
                // The duplicate test runs IndexOf over every entry, names and contents alike, so
                // the name is skipped if it appears anywhere in the list.
                if (!Utilities.IsNullOrEmpty(currentName) && base.Content != null && names.IndexOf(currentName) < 0)
                {
                    // The name goes in before its content so that names sit at even positions and
                    // contents at the odd position after them.
                    names.Add(currentName);
                    names.Add(base.Content.ToString());
                }
            }
            base.EndElement(path, element, uri, closing);
        }
        
        public ItemList<string> GetNames ()
        {
            return names;
        }
        
        private string currentName = null;
        private ItemList<string> names = new ItemList<string>();
    }
}

namespace SqlFunctions {
    /// <summary>
    /// A statement base that resolves its source table when preparing. It supplies a single DUMMY
    /// column only when the table name passes StringSlicer.t against "DUAL". Its result set is one
    /// fixed row rather than data read from a source.
    /// </summary>
    class TableResultBase : DataStatementBase
    {
        /// <summary>
        /// Static lock shared by all instances, guarding the one-time build of cachedColumns.
        /// </summary>
        static protected internal object SyncRoot = new object();
        /// <summary>
        /// Built once and reused by every instance. The ColumnInfo inside carries the catalog,
        /// schema and table passed by the first caller.
        /// </summary>
        static ItemList<ColumnInfo> cachedColumns;
        protected internal SqlTable Table;
        
        private FormulaRegistry formulaRegistry;
        
        public TableResultBase() : base()
        {
        }
        

        /// <summary>
        /// The steps depend on each other in order. The table must be known before the column map
        /// is built, the map must exist before the formula registry loads, and wildcard expansion
        /// replaces the query before the binder visits its select.
        /// </summary>
        protected internal override void PrepareStatement ()
        {
            base.PrepareStatement();

            this.Table = GetSourceTable();
            this.columnMap = this.BuildTableMap("", "", Table.GetName(), null);
            
            this.formulaRegistry = new FormulaRegistry(this.connection);
            this.formulaRegistry.LoadFrom(this.query, this.columnMap);
            // Wildcard expansion runs only for a non-empty table name and a query that has a
            // select.
            if (!Utilities.IsNullOrEmpty(this.Table.GetName()) && this.query.GetSelect() != null)
                this.SetQueryAndRefresh(SqlWildcardExpander.ExpandParserSimple(this.query, this));
            SqlQueryBinder binder = new SqlQueryBinder(this.connection, this.formulaRegistry, this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName(), this.columnMap);
            this.query.GetSelect().Accept(binder);
        }
        
        protected internal override IResultSet CreateResultSet ()
        {
            // No source is read: the result is a single row with DUMMY set to "X", handed to
            // PagedResultSet together with the select.
            SqlQueryStatement select = this.query.GetSelect();
            this.connection.TestConnection();
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            ResultRow row = RecordFactory.CreateEmpty();
            row.Tn("DUMMY", "X");
            rows.Add(row);
            IResultSet resultSet = new PagedResultSet(rows, select, this.connection, this);
            return resultSet;
        }
        
        /// <summary>
        /// Returns an empty map unless the table name matches DUAL. The key is the lowercased name,
        /// so lookups must lowercase too.
        /// </summary>
        protected internal virtual TypedHashtable<string, ColumnInfoCollection> BuildTableMap (string catalog, string schema, string table, ItemList<SqlJoin> joins)
        {
            TypedHashtable<string, ColumnInfoCollection> tableMap = new TypedHashtable<string, ColumnInfoCollection>();

            if (StringSlicer.t(table, "DUAL")) tableMap.SetItem(table.ToLower(), this.GetDualColumns(catalog, schema, table.ToLower()));
            return tableMap;
        }
        
        private ColumnInfoCollection GetDualColumns (string catalog, string schema, string table)
        {
            lock (SyncRoot)
            {
                if (cachedColumns == null)
                {
                    cachedColumns = new ItemList<ColumnInfo>();
                    int ordinal = 0;
                    // DUMMY is the only column, at ordinal 0, with size given as the text "255".
                    cachedColumns.Add(SqlMetadataHelper.CreateColumnInfo(catalog, schema, table, "DUMMY", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnInfoCollection(TableResultBase.cachedColumns.ToArrayOf(typeof(ColumnInfo)));
        }
         
    }
    
    
  

    /// <summary>
    /// A variant that reads column metadata and rows through an IDataAccess instead of the fixed
    /// DUAL row. In wrapper mode the access is a layered chain over a ConnectionWrapper, and a
    /// plain SELECT * switches the statement to direct access while preparing.
    /// </summary>
    sealed class DataAccessTableResult : TableResultBase
    {
        public DataAccessTableResult (bool useWrapper) : base()
        {
            this.useWrapper = useWrapper;
        }
         
        /// <summary>
        /// The default constructor uses wrapper mode.
        /// </summary>
        public DataAccessTableResult () : this(true)
        {
        }
         
        /// <summary>
        /// Without the wrapper, the base prepare runs and builds its map through this class's
        /// BuildTableMap. With the wrapper, only the table is resolved and wildcards are expanded.
        /// A simple SELECT * then turns the wrapper off, and any other query is normalized against
        /// the connection.
        /// </summary>
        protected internal override void PrepareStatement ()
        {
            if (!this.useWrapper) base.PrepareStatement();
            else
            {
                Table = GetSourceTable();
                if (DataAccessTableResult.IsSimpleSelectAll(this.query.GetSelect()))
                {
                    this.SetQueryAndRefresh(SqlWildcardExpander.ExpandParserSimple(this.query, this));
                    // From here on, GetAccess returns the direct access.
                    this.useWrapper = false;
                }
                else
                {
                    this.SetQueryAndRefresh(SqlWildcardExpander.ExpandParserSimple(this.query, this));
                    SqlParser.Normalize(this.query, this.connection);
                }
            }
        }
        
        /// <summary>
        /// Only select statements get a custom size. The sys_sqlinfo and sys_information tables
        /// give 0, the two connection-properties tables give 1, and any other table gives 6. Names
        /// are compared without regard to case.
        /// </summary>
        public override int GetFetchSize ()
        {
            if (!(this.query.GetStatement() is SqlSelectStatement)) return base.GetFetchSize();
            int fetchSize;
            if (Utilities.EqualsIgnoreCase("sys_sqlinfo", this.query.GetSelect().GetTableName()) || Utilities.EqualsIgnoreCase("sys_information", this.query.GetSelect().GetTableName())) fetchSize = 0;
            else if (Utilities.EqualsIgnoreCase("sys_connection_properties", this.query.GetSelect().GetTableName()) || Utilities.EqualsIgnoreCase("sys_connection_props", this.query.GetSelect().GetTableName()))
                fetchSize = 1;
            else fetchSize = 6;
            return fetchSize;
        }
        
        protected internal override TypedHashtable<string, ColumnInfoCollection> BuildTableMap (string catalog, string schema, string table, ItemList<SqlJoin> joins)
        {
            // Columns are requested from the active access even when the table name is empty, but
            // an empty name still yields an empty map.
            ColumnInfo[] columns = this.GetAccess().GetColumns(catalog, schema, table);
            TypedHashtable<string, ColumnInfoCollection> tableMap = new TypedHashtable<string, ColumnInfoCollection>();
            if (!Utilities.IsNullOrEmpty(table))
                tableMap.SetItem(table.ToLower(), new ColumnInfoCollection(columns));
            return tableMap;
        }
        
        protected internal override IResultSet CreateResultSet ()
        {
            // Execution is delegated to the active access, using the base statement's commandType,
            // parameters and behavior.
            SQLQuery sqlQuery = new SQLQuery(this.query, this.commandType, null, null);
            IResultSet resultSet = this.GetAccess().ExecuteQuery(sqlQuery, this.parameters, this.behavior);
            return resultSet;
        }
        
        
        /// <summary>
        /// Creates at most one access per mode, on first use, and keeps it. Flipping useWrapper
        /// switches between the two cached instances instead of rebuilding.
        /// </summary>
        private IDataAccess GetAccess ()
        {
            if (this.useWrapper) {
                if (this.wrappedAccess == null) this.wrappedAccess = this.CreateAccess(true);
                return this.wrappedAccess;
            }
            if (this.directAccess == null) this.directAccess = this.CreateAccess(false);
            return this.directAccess;
        }
        
        /// <summary>
        /// In wrapped mode, ConnectionDataAccess sits over ExecModel, which sits over the plain
        /// data access, and both outer layers share the wrapper. A failed Connect is swallowed so
        /// an access is still returned. The wrapper is pointed at the finished outermost access
        /// last, so its GetDataAccess stops falling back to the connection.
        /// </summary>
        private IDataAccess CreateAccess (bool wrapped)
        {
            DataAccessTableResult.ConnectionWrapper wrapper = new DataAccessTableResult.ConnectionWrapper(this.connection);
            IDataAccess access;
            if (wrapped) {
                access = new ExecModel(wrapper, new SnowflakeDataAccess(this.connection));
                access = new ConnectionDataAccess(wrapper, access);
                try {access.Connect();} catch (Exception) { }
            }
            else
            {
                access = new SnowflakeDataAccess(this.connection);
            }
            wrapper.SetAccess(access);
            return access;
        }
        
        /// <summary>
        /// True only for a single wildcard column over one table, with no criteria, no join, no
        /// limit, no non-empty ORDER BY or GROUP BY, and a table that resolves to itself. For
        /// example, SELECT * FROM t qualifies, while SELECT * FROM t WHERE x = 1 does not.
        /// </summary>
        private static bool IsSimpleSelectAll (SqlQueryStatement select)
        {
            if (select.GetCriteria() != null || select.IsJoinQuery()) return false;
            if (select.GetOrderBy() != null && select.GetOrderBy().Size() > 0) return false;
            if (select.GetGroupBy() != null && select.GetGroupBy().Size() > 0) return false;
            if (select.GetTable() == null || select.GetTable().Resolve() != select.GetTable() || select.GetLimitExpr() != null) return false;
            return select.GetColumns().Size() == 1 && select.GetColumns().Get(0) is SqlWildcardColumn;
        }
        
        private IDataAccess directAccess;
        private IDataAccess wrappedAccess;
        
        private bool useWrapper;
        
       
        /// <summary>
        /// Forwards most calls to the underlying connection. It differs in four places: the data
        /// access after SetAccess, its own function resolver, the SourceResolvesFunctions option
        /// and the empty property name.
        /// </summary>
        private sealed class ConnectionWrapper : IConnectionExt, IDataConnection
        {
            public ConnectionWrapper (ConnectionBase connection)
            {
                this.connection = connection;
                // Each wrapper builds its own registry from the connection and adds the two helper
                // functions to it. Any registration error is ignored.
                this.functionResolver = this.connection.CreateFunctionRegistry();
                try {
                    this.functionResolver.Register(new DataAccessTableResult._EF_DATA_TYPE_());
                    this.functionResolver.Register(new DataAccessTableResult._EF_GET_SCALE_());
                    } catch (Exception) {
                }
            }
            
            public IDataAccess GetDataAccess ()
            {
                // Until CreateAccess calls SetAccess, the connection's own access is returned.
                if (this.dataAccess != null) return this.dataAccess;
                return this.connection.GetDataAccess();
            }
            
            public string GetCatalogName ()
            {
                string catalogName = this.connection.GetCatalogName();
                return catalogName;
            }
            
            public string GetSchemaName ()
            {
                string schemaName = this.connection.GetSchemaName();
                return schemaName;
            }
            
            public ItemList<string> ListConnectionPropertyNames ()
            {
                ItemList<string> names = this.connection.ListConnectionPropertyNames();
                return names;
            }
            
            public string GetConnectionProperty (string name)
            {
                // An empty property name answers "false" without asking the connection.
                if (Utilities.EqualsIgnoreCase("", name)) return "false";
                return this.connection.GetConnectionProperty(name);
            }
            
            public bool GetFlag (string name, bool defaultValue)
            {
                // A value that makes ParseBoolStrict throw DetailedException falls back to the
                // default. Other exceptions propagate.
                try {return Utilities.ParseBoolStrict(this.GetConnectionProperty(name), defaultValue);} catch (DetailedException) {
                    return defaultValue;}
            }
            
            /// <summary>
            /// A string option is returned as is, and a string array is joined with commas through
            /// JoinValuesEscaped. Any other value, null included, yields the default.
            /// </summary>
            public string GetOption (DbOptions option, string defaultValue)
            {
                object value = this.GetDbOption(option);
                string result;
                if (value is string) result = (string) value;
                else if (value is string[]) result = Utilities.JoinValuesEscaped(",", (string[]) value, true);
                else result = defaultValue;
                return result;
            }
            
            public bool GetOptionFlag (DbOptions option, bool defaultValue)
            {
                object value = this.GetDbOption(option);
                bool result;
                // Only a boxed bool counts, so an option holding the string "true" still returns
                // the default.
                if (value is bool) result = (bool) value;
                else result = defaultValue;
                return result;
            }
            
            public ValueConverter GetCache2 ()
            {
                ValueConverter converter = this.connection.GetCache2();
                return converter;
            }
            
            public ValueConverter GetCache ()
            {
                ValueConverter converter = this.connection.GetCache();
                return converter;
            }
            
            public void SetConnectionProperty (string name, string value)
            {
                this.connection.SetConnectionProperty(name, value);
            }
            
            public TableInfo[] GetTables (string catalog, string schema, string table)
            {
                TableInfo[] tables = this.connection.GetTables(catalog, schema, table);
                return tables;
            }
            
            public TableInfo[] GetViews (string catalog, string schema, string table)
            {
                TableInfo[] views = this.connection.GetViews(catalog, schema, table);
                return views;
            }
            
            public ColumnInfo[] GetColumns (string catalog, string schema, string table)
            {
                ColumnInfo[] columns = this.connection.GetColumns(catalog, schema, table);
                return columns;
            }
            
            public SpInfo[] GetProcedures (string catalog, string schema, string procedure)
            {
                SpInfo[] procedures = this.connection.GetProcedures(catalog, schema, procedure);
                return procedures;
            }
            
            public SpParameterInfo[] GetProcedureParameters (string catalog, string schema, string procedure)
            {
                SpParameterInfo[] procedureParameters = this.connection.GetProcedureParameters(catalog, schema, procedure);
                return procedureParameters;
            }
            
            public object GetDbOption (DbOptions option)
            {
                // SourceResolvesFunctions is fixed at "Disable" here, so GetOption also reports
                // "Disable" for it.
                if (option == DbOptions.SourceResolvesFunctions) return "Disable";
                return this.connection.GetDbOption(option);
            }
            
            public void RegisterFunction (IFunction function)
            {
                this.connection.RegisterFunction(function);
            }
            
            public IFunctionResolver GetFunctionResolver (SqlStatement statement)
            {
                // A null statement gets the shared registry. Otherwise WithStatement scopes it to
                // that statement.
                if (statement == null) return this.functionResolver;
                return this.functionResolver.WithStatement(statement);
            }
            
            public IQueryEvaluation GetQueryEvaluation ()
            {
                IQueryEvaluation evaluation = this.connection.GetQueryEvaluation();
                return evaluation;
            }
            
            public ResultState GetSettings ()
            {
                ResultState settings = this.connection.GetSettings();
                return settings;
            }
            
            public ILogger GetLogger ()
            {
                ILogger logger = this.connection.GetLogger();
                return logger;
            }
            
            public object GetService (Type serviceType)
            {
                object service = this.connection.GetService(serviceType);
                return service;
            }
            
            internal void SetAccess (IDataAccess access)
            {
                this.dataAccess = access;
            }
            
            ConnectionBase connection;
            SqlFunctionResolver functionResolver;
            IDataAccess dataAccess;
        }
        
        /// <summary>
        /// Maps an integer type code to a type name. A null argument yields "varchar".
        /// </summary>
        public sealed class _EF_DATA_TYPE_ : ArgumentCheckedFunctionBase
        {
            public _EF_DATA_TYPE_ () : base("_EF_DATA_TYPE_", 11, 1, 1)
            {
            }
            
            public override object Evaluate (object[] args)
            {
                this.ValidateArgs(args);
                if (this.IsNullValue(args[0])) return "varchar";
                int typeCode = ArgumentCheckedFunctionBase.ValueConverter.K(args[0], 16);
                // Any code without a case falls to "varchar", just as 16 does. For example, 11
                // gives "int" and 4 gives "varchar".
                switch (typeCode) {
                case 1: return "binary";
                case 12: return "bigint";
                case 2: return "tinyint";
                case 3: return "bool";
                case 5: return "date";
                case 6: return "datetime";
                case 7: return "decimal";
                case 8: return "real";
                case 9: return "uuid";
                case 11: return "int";
                case 10: return "smallint";
                case 17: return "time";
                case 15: return "float";
                case 16: return "varchar";
                default: return "varchar";
                }
            }
        }
        
        /// <summary>
        /// Returns 0 for a null argument. Otherwise the code obtained through ValueConverter.K is
        /// passed to SqlMetadataHelper.ClassifyNumericType.
        /// </summary>
        public sealed class _EF_GET_SCALE_ : ArgumentCheckedFunctionBase
        {
            public _EF_GET_SCALE_ () : base("_EF_GET_SCALE_", 11, 1, 1)
            {
            }
            
            public override object Evaluate (object[] args)
            {
                this.ValidateArgs(args);
                if (this.IsNullValue(args[0])) return 0;
                int typeCode = ArgumentCheckedFunctionBase.ValueConverter.K(args[0], 0);
                return SqlMetadataHelper.ClassifyNumericType(typeCode);
            }
        }
    }
}

namespace SqlFunctions {
    /// <summary>
    /// A result set with no rows: every navigation call in this class returns false and CurrentRow
    /// returns 0.
    /// </summary>
    class EmptyResultSet2 : ResultSetBase2
    {
        public EmptyResultSet2 () : base()
        {
        }

        public override bool Previous ()
        {
            return false;
        }
        
        public override bool Next ()
        {
            return false;
        }
        
        public override bool Absolute (int row)
        {
            return false;
        }
        
        public override int CurrentRow ()
        {
            return 0;
        }
        
        /// <summary>
        /// Returns a new empty instance that carries this one's state through CopyStateTo.
        /// </summary>
        public override ResultSetBase2 GetInnerResult ()
        {
            EmptyResultSet2 copy = new EmptyResultSet2();
            this.CopyStateTo(copy);
            return copy;
        }
        
        /// <summary>
        /// The watcher is discarded, since this class has no pages to report.
        /// </summary>
        public override void AddNextPageWatcher (INextPageWatcher watcher)
        {
        }
    }
}


namespace SqlFunctions  {
    
    
    /// <summary>
    /// Runs a query through the editor's IDataAccess and writes one schema row per column, then one
    /// row per result row. It registers itself as the result set's page watcher so that the token
    /// for the following page can be written into a row.
    /// </summary>
    sealed class ExecOperationHandler : IQueryBuilder, INextPageWatcher
    {
        
        /// <summary>
        /// Set by OnPageEnd. WriteResultRows puts it into the extra rows@next slot.
        /// </summary>
        private string nextPageToken;
        
        /// <summary>
        /// True when the editor supplied a rows@next token. The schema rows are then not written
        /// again.
        /// </summary>
        private bool isContinuation = false;
        
        /// <summary>
        /// Formats non-string values. It is replaced by the connection's GetCache2 converter when
        /// the editor context holds a ConnectionBase.
        /// </summary>
        private ValueConverter valueConverter = ValueConverter.Default;
        
        public string GetName()
        {
            return "<mirorel:info title=\"ExecOperation\" desc=\"Execute a query by IDataAccess mode.\">\r\n  <input name=\"query\"       desc=\"The query content.\" />\r\n  <input name=\"param#\"      desc=\"The parameter.\"/>\r\n  <output name=\"*\"      \r\n</mirorel:info>";
        }
         
        /// <summary>
        /// The query comes either from the "query" input text through ParseQuery, or, when that
        /// text is empty, from the parser, parameters and query id in the editor context. Only the
        /// context path copies the inputs into settings and reads a page token. A failure during
        /// execution closes the result set and is rethrown as a DetailedException.
        /// </summary>
        public void Build (ISchemaEditor editor)
        {
            ResultRow inputs = editor.GetTable();
            QueryParameterCollection paramList = new QueryParameterCollection();
            SqlParser parser = ExecOperationHandler.ParseQuery(inputs, paramList);
            SQLQuery query;
            if (editor.GetContextObject("connection") is ConnectionBase)
                valueConverter = ((ConnectionBase)editor.GetContextObject("connection")).GetCache2();
            string pageToken;
            if (parser == null) {
                parser = (SqlParser) editor.GetContextObject ("query");
                if (parser == null)
                    return;
                paramList = (QueryParameterCollection) editor.GetContextObject ("parameters");
                string queryid = (string)editor.GetContextObject ("queryid");
                
                query = new SQLQuery (parser, parser.GetStatement() == null? 4: 1, queryid);
                
                TypedHashtable<string, object> settings = new TypedHashtable<string, object> ();
                query.SetSettings (settings);
                // When inputs.uF reports more than one entry for a name, the entries from
                // inputs.TX are gathered into a string array. Otherwise inputs.uT supplies the
                // single value.
                foreach (string name in inputs.dl ()) {
                object val;
                int cnt = inputs.uF(name);
                if (cnt > 1) {
                string[] vs = new string[cnt];
                for (int j = 0; j < cnt; j++) {
                val = inputs.TX(name, j);
                vs[j] = (string)val;
                }
                val = vs;
                }else {
                val = inputs.uT(name);
                }
                settings.SetItem(name, val);
                }
                pageToken = editor.GetMetadataValue("rows@next");
                // A non-empty token is passed to the query as a PageInfo setting and marks this
                // run as a continuation.
                if (pageToken != null && pageToken.Length > 0) {
                settings.SetItem ("rows@next", (object)new PageInfo (pageToken));
                isContinuation = true;
                }
            }else {
            query = new SQLQuery (parser, parser.GetStatement() == null? 4: 1);
            }
            if (parser == null)
                return;
            IDataAccess dataaccess = (IDataAccess)editor.GetContextObject ("dataaccess");
            IResultSet resultset = null;
            try {
                // If the context access has a next layer, the query runs there instead of on the
                // context access itself.
                IDataAccess nextAccess = dataaccess.GetNext();
                if (nextAccess != null)
                    resultset = nextAccess.ExecuteQuery (query, paramList, 0);
                else
                    resultset = dataaccess.ExecuteQuery (query, paramList, 0);
                // The watcher is attached before any row is read.
                resultset.AddNextPageWatcher (this);
                WriteResultRows(editor, resultset);
            }catch (Exception e) {
                // Errors from Close are ignored, and the original exception is kept as the inner
                // exception.
                if (resultset != null)
                    try {
                        resultset.Close ();
                    }catch (Exception) {
                    }
                throw new DetailedException ("ExecOperation", Utilities.GetExceptionMessage (e), e);
            }
        }
         
        /// <summary>
        /// Returns without writing anything when the metadata is null. The ordinal map holds each
        /// lowercased alias, or the column name when there is no alias, plus rows@next at index
        /// Length. For example, columns ID and Name give id→0, name→1 and rows@next→2.
        /// </summary>
        public void WriteResultRows (ISchemaEditor editor, IResultSet res)
        {
            PropertyMap ordinalMapping = new PropertyMap();
            ColumnInfo[] colinfs = res.GetMetadata();
            if (colinfs == null) return;
            for (int j = 0; j < colinfs.Length; j++) {
                ColumnInfo colinf = colinfs[j];
                string name = colinf.GetColumnAlias() != null? colinf.GetColumnAlias(): colinf.GetColumnName();
                // Because ReplaceValue is used, two columns with the same lowercased name leave
                // only the later index in the map.
                ordinalMapping.ReplaceValue(name.ToLower(), (object)j);
            }
            ordinalMapping.ReplaceValue("rows@next", (object)colinfs.Length);
            if (!isContinuation) {
                // One schema row per column: each attribute is set through SetAlias, followed by
                // CountRows.
                for (int j = 0; j < colinfs.Length; j++) {
                ColumnInfo colinf = colinfs[j];
                editor.SetAlias ("Ordinal", j + "");
                editor.SetAlias ("@isschema", "true");
                editor.SetAlias ("IsKey", colinf.GetIsKey()? "true": "false");
                editor.SetAlias ("NumericScale", colinf.GetScale() + "");
                editor.SetAlias ("NumericPrecision", colinf.GetPrecision() + "");
                editor.SetAlias ("ColumnSize", colinf.GetColumnSize() + "");
                editor.SetAlias ("DataTypeName", SqlMetadataHelper.MapCodeToTypeName(colinf.GetDataType()));
                editor.SetAlias ("Description", colinf.GetDescription());
                editor.SetAlias ("IsAutoIncrement", colinf.GetIsAutoIncrement()? "true": "false");
                editor.SetAlias ("BaseCatalogName", colinf.GetCatalogName());
                editor.SetAlias ("BaseSchemaName", colinf.GetSchemaName());
                editor.SetAlias ("BaseTableName", colinf.GetTableName());
                editor.SetAlias ("TableName", colinf.GetTableAlias());
                editor.SetAlias ("BaseColumnName", colinf.GetColumnName());
                editor.SetAlias ("ColumnName", colinf.GetColumnAlias());
                editor.CountRows();
                }
            }
            
            ResultRow output = editor.GetInputItem();
            output.uu(true);
            ObjectList row = null;
            bool nextPageEmitted = false;
            while (res.Next ()) {
                // Each row has one slot more than there are columns, to hold the page token.
                row = new ObjectList (ordinalMapping.GetCount());
                row.Truncate (ordinalMapping.GetCount());
                output.uP (ordinalMapping);
                
                for (int j = 0; j < colinfs.Length; j++) {
                // Strings go in unchanged. Any other value, null included, goes through
                // valueConverter.FormatValue.
                object val = res.GetValue(j, 16);
                if (val is string)
                    row.SetAt (j, (string)val);
                else
                    row.SetAt (j, valueConverter.FormatValue (val));
                }
                // The token is written once, into the first row read after it becomes known.
                if (!nextPageEmitted && this.nextPageToken != null) {
                row.SetAt ((int)ordinalMapping.GetValue ("rows@next"), this.nextPageToken);
                nextPageEmitted = true;
                }
                output.uG (row);
                editor.CountRows ();
            }
            res.Close ();
            // If no row has received the token yet, it is set on the last row, which was already
            // passed to output.uG.
            if (!nextPageEmitted && this.nextPageToken != null && row != null)
            row.SetAt ((int)ordinalMapping.GetValue ("rows@next"), this.nextPageToken);
        }
         
        private static SqlParser ParseQuery(ResultRow inputs, QueryParameterCollection parameters)
        {
            string text = inputs.uT("query");
            if (Utilities.IsNullOrEmpty(text)) return null;
            SqlParser parser = SqlParser.Parse(text);
            if (parser.GetStatement() == null && parser.GetFailedParseException() != null)
                throw new DetailedException("", Utilities.GetExceptionMessage(parser.GetFailedParseException()));
            SqlCollection<SqlValueExpression> parameterList = parser.GetStatement().GetParameterList();
            for (int j = 0; j < parameterList.Size(); j++) {
                SqlValueExpression exp = parameterList.Get(j);
                string pname = exp.GetParameterName();
                string field = pname;
                if (pname.StartsWith ("@")) field = StringSlicer.c (pname, 1);
                String value = inputs.uT (field);
                if (Utilities.IsNullOrEmpty (value)) value = inputs.TX("param", j);
                QueryParameter qp = new QueryParameter(pname, value);
                parameters.Add(qp);
            }
            try {
                // Values are bound using SqlValue.DEFAULTDATETIMEFORMAT. A binding error becomes a
                // DetailedException.
                DataHelper.BindParameters(parser, parameters, SqlValue.DEFAULTDATETIMEFORMAT);
            }catch (Exception e) {
                throw new DetailedException("ExecOperation", Utilities.GetExceptionMessage(e), e);
            }
            return parser;
        }
        
        public void OnNextPage (object state)
        {
        }
         
        /// <summary>
        /// Keeps the token of the following page. A later call overwrites an earlier one.
        /// </summary>
        public void OnPageEnd (PageInfo page)
        {
            this.nextPageToken = page.GetPageToken();
        }
    }
    
    
}

namespace SqlFunctions {
    /// <summary>
    /// Holds a LIKE text classified by where its wildcards sit, together with the remaining text
    /// and the escape.
    /// </summary>
    class LikePattern
    {
        readonly public int kind;
        readonly public string pattern;
        readonly public string escapeChar;
        public LikePattern (int type, string p, string extra)
        {
            kind = type;
            pattern = p;
            escapeChar = extra;
        }
        
        /// <summary>
        /// The tests run in this order: null or "%" gives kind 0 with a null pattern, %x% gives 4,
        /// x% gives 2, %x gives 3, a leading "!" gives 6, and anything else gives 1 with the text
        /// unchanged. So "%a%" is 4 rather than 2, and "!a%" is 2.
        /// </summary>
        public static LikePattern FromLikeText(string p, string escape)
        {
            int type;
            string val;
            if (p == null)
            {
                type = 0;
                val = null;
            }
            else if (p.Equals("%"))
            {
                type = 0;
                val = null;
            }
            else if (p.StartsWith("%") && p.EndsWith("%"))
            {
                type = 4;
                val = StringSlicer.g(p, 1, p.Length - 1);
            } else if (p.EndsWith("%"))
            {
                type = 2;
                val = StringSlicer.g(p, 0, p.Length - 1);
            } else if (p.StartsWith("%"))
            {
                type = 3;
                val = StringSlicer.c(p, 1);
            } else if (p.StartsWith("!"))
            {
                type = 6;
                val = StringSlicer.c(p, 1);
            }
            else
            {
                type = 1;
                val = p;
            }
            LikePattern likePattern = new LikePattern(type, val, escape);
            return likePattern;
        }
    }
}

namespace SqlFunctions {
    partial class TreeNode
    {
        
        internal TreeNode ()
        {
            this.children = new ItemList<TreeNode>();
        }
        
        public virtual int GetChildCount()
        {
            return this.children.CountItems();
        }
        
        public virtual TreeNode GetChild (int index)
        {
            return this.children.GetItem(index);
        }
        
        public virtual void AddChild (TreeNode child)
        {
            this.children.Add(child);
        }
        
        /// <summary>
        /// The copy shares the original's children list, so AddChild on either node shows up in
        /// both.
        /// </summary>
        public virtual TreeNode Clone()
        {
            TreeNode copy = new TreeNode();
            copy.CopyFrom(this);
            return copy;
        }
                 
        /// <summary>
        /// Copies every field, including the children list reference itself.
        /// </summary>
        protected internal void CopyFrom(TreeNode ins)
        {
            this.Payload = ins.Payload;
            this.sourceColumn = ins.sourceColumn;
            this.outputInfo = ins.outputInfo;
            Payload = ins.Payload;
            this.children = ins.children;
        }
        
        protected internal object Payload;
        
        private ColumnInfo sourceColumn;
        
        private gv outputInfo;
        
        
        private ItemList<TreeNode> children;
        
    }
}

namespace SqlFunctions {
    /// <summary>
    /// Abstract mapper: subclasses report how many columns a table has and build a TreeNode for the
    /// column at each index.
    /// </summary>
    abstract class SqlMapperBase
    {
        
        private MapperSettings settings =new MapperSettings();
        
        protected internal abstract int CountColumns (SqlTable table);
        
        protected internal abstract TreeNode CreateNode (SqlTable table, int index);
        
        /// <summary>
        /// Defaults are keyword "PERIOD", separator ".", disabled, and no map. The constructor sets
        /// the same values the field initializers already give.
        /// </summary>
        sealed class MapperSettings
        {
            public MapperSettings ()
            {
                this.Keyword = "PERIOD";
                this.Separator = ".";
                this.Enabled = false;
                this.Map = null;
            }
            
            public string Keyword = "PERIOD";
            
            public string Separator = ".";
            
            public bool Enabled = false;
            
            public TypedHashtable<string, int> Map = null;
        }
    }
}
