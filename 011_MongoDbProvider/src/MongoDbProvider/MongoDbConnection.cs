/*
 * Implements the MongoDB provider operations that the SQL layer calls: metadata listing, query
 * execution, connection tests and batched writes. Every instance shares one static
 * ConnectionRegistry keyed by the _userconnection property, so instances with the same key share
 * one entry and its session. The constructor registers the connection, and Connect builds the
 * batch managers and caches. Metadata methods default the schema to the configured Database,
 * authenticate on the shared session and read through a reader class. ExecuteQuery sends writes to
 * the primary, and the batch methods forward to whichever manager last received an operation.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Resources;
using EvdeFen.Sql;
using System.Collections;

namespace MongoDbProvider
{
  // Summary:
  // Represents a data provider - statement, parameter and data access - for MongoDB
  /// <summary>
  /// Data provider for the MongoDB database.
  /// </summary>
  internal class MongoDbConnection : PL, IBatchOperationMgr
  {
    /// <summary>
    /// Static, so one registry serves every instance in the process.
    /// </summary>
    private static readonly ConnectionRegistry Registry = new ConnectionRegistry();
    #region MongoDbDataProvider Members

    private IDataConnection         connection;      // The data connection.
    private string                  connectionKey;   // A connection uri.
    private MongoConnectionSettings settings;        // Connect properties.
    private IBatchOperationMgr      insertManager;   // Insert operation manager.
    private IBatchOperationMgr      updateManager;   // Update operation manager.
    private IBatchOperationMgr      deleteManager;   // Delete operation manager.
    /// <summary>
    /// Receives every batch query and execute call; set by AddBatch and reset to null by
    /// ClearBatch.
    /// </summary>
    private IBatchOperationMgr      lastManager;     // The Last executed manager.
    private QueryExecutor   queryExecutor;     // The query executor.
    /// <summary>
    /// Caches, per table name plus .rsd, whether queryExecutor resolved that script, so each name
    /// is looked up once per Connect.
    /// </summary>
    private TypedHashtable<string, bool> schemaExists; // The schema built indication table.
    private TypedHashtable<string, EvdeFen.Sql.SqlParser>  originalParsers; // The original SQL command table.
    private bool supportEnhancedSql = true; // Whether it supports the enhanced SQL command.

    /**
     * Constructor for the provider instance.
     *
     * @param connection The associated connection.
     */
    public MongoDbConnection(IDataConnection connection) : base(connection)
    {
      // Init.
      this.connection = connection;
      // Because Register ignores a key that is already present, the settings here come from
      // whichever connection first registered this key.
      connectionKey = this.connection.GetConnectionProperty("_userconnection");
      Registry.Register(connectionKey, connection);
      ManagedConnection item = Registry.FindConnection(connectionKey);
      if (item != null) {
        settings = item.Settings;
      }

      // SupportEnhancedSQL.
      try {
        // Defaults to true; a value that fails to convert is ignored, which leaves true.
        supportEnhancedSql = StringUtil.ToBoolean(this.connection.GetConnectionProperty("SupportEnhancedSQL"), true);
      } catch (Exception) {}
    }

    public override CatalogInfo[] GetCatalogs()
    {
      return ((MongoDbConnection2)connection).ReadCatalogs();
    }

    public override SchemaInfo[] GetSchemas(string catalog)
    {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
     
      SchemaInfo schema;
      SchemaInfo[] schemas;
      // With a configured Database only that one schema is reported; otherwise schemas are listed
      // after authenticating against the admin database.
      if (!StringUtil.IsEmpty(settings.Database)) {
        schema = new SchemaInfo(catalog, settings.Database, (Hashtable)null);
        schemas = new SchemaInfo[] { schema };
      } else {
        var server = Registry.GetConnection(connectionKey);
        server.Authenticate(MessageBuilder.AdminDatabase);
        var reader = new DefaultColumnReader(server, catalog);
        schemas = reader.GetSchemas();
      }
      return schemas;
    }
    public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
    {
      // Default types.
      if (types == null) {
        // Null types means both tables and views; each listed type appends its results, and
        // unrecognised type names add nothing.
        types = new string[] { "TABLE",  "VIEW" };
      }

      // Get the results.
      TableRegistry tables = new TableRegistry();
      foreach (var type in types) {
        if (StringUtil.AreEqual("TABLE", type)) {
          tables.AddRange(GetTablesFromSchemas(catalog, schema, table));
        }
        if (StringUtil.AreEqual("VIEW", type)) {
          tables.AddRange(this.GetViews(catalog, schema, table));
        }
      }

      // Return.
      return tables.ToArray();
    }

    /**
     * Collections meta data.
     * 
     * @param catalog     Connection DB.
     * @param schema      DB schema.
     * @param like        Filter to apply on the name (can use '%' for wildcarding). Ignored.
     * 
     * @return Collection meta data.
     */
    public TableInfo[] GetTablesFromSchemas(string catalog, string schema, string like) {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      if (StringUtil.IsEmpty(schema)) {
        // The default database.
        schema = settings.Database;
      }
      var server = Registry.GetConnection(connectionKey);

      // Use the specified database. Note, a DB can't be empty.
      if (StringUtil.IsEmpty(schema)) {
        // With neither a schema nor a configured Database, every schema is scanned.
        SchemaInfo[] schemas = GetSchemas(catalog);
        ColumnCollection<TableInfo> list = new ColumnCollection<TableInfo>();
        foreach (var info in schemas) {
          try{ 
            // Schemas whose authentication fails are skipped, so the result holds only collections
            // from databases this login can open.
            server.Authenticate(info.GetSchemaName());
          } catch(ResolverException) {
            // Only the accessible database is allowed.
            continue;
          }
          var reader = new DefaultColumnReader(server, catalog);
          TableInfo[] found = reader.FindTables(info.GetSchemaName());
          foreach (var tableInfo in found) {
            list.Add(tableInfo);
          }
        }
        return (TableInfo[])list.ToArray(typeof(TableInfo));
      }

      // Use the connection db only.
      server.Authenticate(schema);
      var schemaReader = new DefaultColumnReader(server, catalog);
      return schemaReader.FindTables(schema);
    }

    /**
     * VIEWS meta data.
     * 
     * @param catalog     Connection DB.
     * @param schema      DB schema.
     * @param like        Filter to apply on the name (can use '%' for wildcarding). Ignored.
     * 
     * @return VIEWS meta data.
     */
    public TableInfo[] GetViews(string catalog, string schema, string like)
    {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      if (StringUtil.IsEmpty(schema)) {
        // The default database.
        schema = settings.Database;
      }
      var server = Registry.GetConnection(connectionKey);
      server.Authenticate(schema);

      // Views are read from one schema only; unlike tables, an empty schema does not trigger a
      // scan of every schema.
      var provider = new SchemaInfoProvider(server, catalog);
      return provider.GetTables(schema);
    }

    public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      if (StringUtil.IsEmpty(schema)) {
        // The default database.
        schema = settings.Database;
      }

      // Column lookup needs a database, so an empty schema with no configured Database is rejected
      // before any server call.
      if (StringUtil.IsEmpty(schema)) {
        throw MessageResources.CreateException(null, "The Database can't be empty.");
      }

      var server = Registry.GetConnection(connectionKey);
      server.Authenticate(schema);
      MetadataProviderBase provider = null;
      // Providers are tried in order. A table with a resolved mapping uses
      // MongoColumnInfoProvider; then a view or a UseFindApi server uses SchemaInfoProvider; then
      // an existing collection uses DefaultColumnReader. If none apply, the collection is reported
      // missing.
      var mapping = TableReference.ResolveTableName(new SqlTable(catalog, schema, table), connection);
      if (mapping != null) {
        provider = new MongoColumnInfoProvider(server, catalog);
      }
      if (null == provider) {
        var isView = SqlHelpers.TableOrViewExists(connection, true, schema, table);
        if (isView || server.GetSettings().UseFindApi) {
          provider = new SchemaInfoProvider(server, catalog);
        }
      }
      if (null == provider) {
        var isCollection = SqlHelpers.TableOrViewExists(connection, false, schema, table);
        if (isCollection) {
          provider = new DefaultColumnReader(server, catalog);
        }
      }
      if (null == provider) {
        throw MessageResources.CreateException(null, "The collection '{0}' doesn't exist.", table);
      }

      ColumnInfo[] columns = provider.GetColumnsForTable(schema, table);
      // The base call runs after the columns are read and its result is not used; the returned
      // columns come from the chosen provider.
      base.GetColumns(catalog, schema, table);
      return columns;
    }

    public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      return DataTypeMapper.GetIndexes((MongoDbConnection2)connection, catalog, schema, table);
    }

    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      if (StringUtil.IsEmpty(schema)) {
        // The default database.
        schema = settings.Database;
      }
      var server = Registry.GetConnection(connectionKey);
      server.Authenticate(schema);

      var reader = new DefaultColumnReader(server, catalog);
      return reader.GetProcedures(schema);
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      // Init.
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      if (StringUtil.IsEmpty(schema)) {
        // The default database.
        schema = settings.Database;
      }
      var server = Registry.GetConnection(connectionKey);
      server.Authenticate(schema);

      var reader = new DefaultColumnReader(server, catalog);
      return reader.GetProcedureParameters(schema, procedure);
    }

    /**
     * Create an IDataStatement.
     *
     * @param query The query.
     *
     * @return The IDataStatement instance.
     */
    public override IDataStatement CreateStatement(SQLQuery query)
    {
      IDataStatement statement = new DataStatement(connection, query);
      return statement;
    }

    /**
     * Prepare a query.
     *
     * @param statement The IDataStatement.
     *
     * @return The PreparedResult instance or null.
     */
    public override PreparedResult PrepareQuery(IDataStatement statement)
    {
      // No preparation step is done; null is returned.
      PreparedResult result = null;
      return result;
    }

    /**
     * Execute a query.
     *
     * @param statement The IDataStatement.
     * @param parameters The parameter collection.
     * @param scroll      Whether need scroll.
     * 
     * @return The ResultSet instance.
     */
    public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int scroll)
    {
      // Validate.
      var query = statement.GetQuery();
      var parser = query.GetQuery();
      var table = parser.GetStatement() != null ? parser.GetStatement().GetTable() : null;
      string database;
      // The statement's schema names the database; without a table or schema, the configured
      // Database is used.
      if (table != null && table.GetSchema() != null) {
        database = table.GetSchema();
      } else {
        database = settings.Database;
      }
      ServerConnection server = null;
      // INSERT, UPDATE and DELETE resolve against the primary, which closes and replaces the
      // shared session when it points at another member. Other statements reuse the existing
      // session or follow the configured read preference.
      if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DELETE || query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE || query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.INSERT) {
        server = Registry.ResolveReplicaConnection(connectionKey, ReadPreferenceMode.Primary);
      } else {
        server = Registry.GetConnection(connectionKey);
      }
      try{ 
        server.Authenticate(database);
      } catch(ResolverException) {
        throw MessageResources.CreateException("executeQuery", "The database '{0}' doesn't exist.", database);
      }
      // With enhanced SQL on and a criteria present, the NotEqualNull and then the LikeNull
      // modifiers run on a parser built over the same statement.
      if (supportEnhancedSql && query.GetQuery().GetStatement() != null && query.GetQuery().GetStatement().GetCriteria() != null) {
        var criteriaParser = new EvdeFen.Sql.SqlParser(query.GetQuery().GetStatement());
        SqlModifier modifier = new NotEqualNullModifier();
        modifier.Modify(criteriaParser);
        modifier = new LikeNullModifier();
        modifier.Modify(criteriaParser);
      }

      // Get the results.
      ResultSetFactoryBase factory = null;
      ISessionProvider provider = null;
      // Mode 2 uses SqlQueryCommand and wraps SELECT results in AliasedResultSet. Any other
      // positive mode uses CreateTableCommand3 and wraps SELECT results in ColumnMappedResultSet.
      // Results of other statement types are returned unwrapped.
      if (query.GetSettings() != null && query.GetSettings().GetMode() > 0 && parser.GetStatement() != null) {
        if (query.GetSettings().GetMode() == 2) {
          provider = new SqlQueryCommand(connection, server, query, parameters);
        } else {
          // This is classic and default mode.
          provider = new CreateTableCommand3(connection, server, query, parameters);
        }
        factory = provider.CreateExecutor();
        if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.SELECT) {
          if (query.GetSettings().GetMode() == 2) {
            return new AliasedResultSet(factory.CreateResultSet(), query.GetQuery().GetStatement().GetColumns());
          }
          return new ColumnMappedResultSet(factory.CreateResultSet(), query.GetQuery().GetStatement().GetColumns());
        }
        return factory.CreateResultSet();
      } else {
        if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.SELECT) {
          // SELECT columns are rewritten from the target table's column mappings before the
          // command is built.
          new BsonPathColumnModifier(DataTypeMapper.GetColumnMappings(connection, null, database, table.GetName())).Modify(query.GetQuery());
        }

        // Knows about the resource mappings.
        if (table != null) {
          // Tables with a resolved mapping go through ReadCommandFactory; others go through
          // CommandDispatcher, which receives true only when scroll is 16.
          var mapping = TableReference.ResolveTableName(table, connection);
          if (mapping != null) {
            provider = new ReadCommandFactory(connection, server, parser.GetStatement(), parameters);
          } else {
            provider = new CommandDispatcher(connection, server, parser.GetStatement(), parameters, scroll == 16);
          }
          factory = provider.CreateExecutor();
          return factory.CreateResultSet();
        }

        // Shell command doesn't require the schema mapping.
        var shell = new ShellCommandParser(parser.GetOriginal());
        // A parse failure is rethrown with the original text and the message. More than one target
        // uses ReadCommandFactory, and a single target uses CommandDispatcher.
        try{ 
          shell.Parse();
        } catch(Exception ex) {
          throw MessageResources.CreateException("executeQuery", "Unable to parse the shell command, {0}, {1}.", parser.GetOriginal(), StringUtil.GetMessage(ex));
        }
        if (shell.GetResult().GetTargets().GetCount() > 1) {
          provider = new ReadCommandFactory(connection, server, shell.GetResult(), null);
        } else {
          provider = new CommandDispatcher(connection, server, shell.GetResult(), null, false);
        }
        factory = provider.CreateExecutor();
        // A null executor means the command is unsupported; it is logged and an empty result set
        // is returned instead of an exception.
        if (null != factory) {
          return factory.CreateResultSet();
        }

        // Nothing to do.
        server.Log(MessageResources.Format("The query '{0}' is not supported.", parser.GetOriginal()), 0);
        return new EmptyResultSet();
      }
    }

    /**
     * Overridden to test the connection.
     */
    public override void TestConnection()
    {
      // Uses a dedicated connection built from this instance's settings rather than the registry
      // session, and closes it in the finally block whether or not authentication succeeds.
      var server = new ServerConnection(connection, connection.GetLogger(), settings, connectionKey);
      server.Open();
      try {
        // Authentication is attempted only when a Database is configured; otherwise opening the
        // connection is the whole test.
        if (!StringUtil.IsEmpty(settings.Database)) {
          server.Authenticate(settings.Database);
        }
      } catch (ResolverException ex) {
        throw MessageResources.CreateException("executeQuery", "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.", StringUtil.GetMessage(ex));
      } finally {
        server.Close();
      }
    }

    /**
     * Connect to the database.
     */
    public override void Connect()
    {
      // Reloads this connection's own settings, replacing those taken from the registry entry in
      // the constructor.
      settings = MongoConnectionSettings.FromConnection(connection);
      // The first lookup returns or selects the shared session before base.Connect runs; the
      // second fetches it for the batch managers.
      Registry.GetConnection(connectionKey);

      ServerConnection server;
      if (connection is MongoDbConnection2) {
        base.Connect();
      }
      server = Registry.GetConnection(connectionKey);
      insertManager = new InsertBatchOperation(connection, server);
      updateManager = new BatchUpdateManager(connection, server);
      deleteManager = new BatchDeleteOperation(connection, server);
      if (connection is MongoDbConnection2) {
        // Created only for MongoDbConnection2 connections; the parameterized AddBatch relies on it
        // for the first operation of a batch.
        queryExecutor = new QueryExecutor((MongoDbConnection2)connection, null);
      }
      // Both caches start empty on each Connect.
      schemaExists = new TypedHashtable<string, bool>();
      originalParsers = new TypedHashtable<string, EvdeFen.Sql.SqlParser>();
    }

    /**
     * Disconnect from the database.
     */
    public override void Disconnect()
    {
      // Releases the registry entry for this key, which closes the session shared with any other
      // instance using the same key.
      Registry.Release(connectionKey);
    }

    /**
     * Overridden to provide file streaming mechanism.
     */
    public override IDataAccess GetNext()
    {
      IDataAccess access = null;
      return access;
    }
    #endregion

    #region IBatchOpertionMgr Members
    /**
     * Add a batch operation.
     *
     * @param parser The sql parser instance.
     */
    public void AddBatch(EvdeFen.Sql.SqlParser parser)
    {
      // Insert is checked first, then update, then delete; a parser that is none of these queues
      // nothing and leaves lastManager as it was.
      if (parser.GetInsert() != null) {
        insertManager.AddBatch(parser);
        lastManager = insertManager;
      } else if (parser.GetUpdate() != null) {
        updateManager.AddBatch(parser);
        lastManager = updateManager;
      } else if (parser.GetDelete() != null) {
        deleteManager.AddBatch(parser);
        lastManager = deleteManager;
      }
    }

    /**
     * Add a batch operation.
     *
     * @param parser The sql parser instance.
     * @param parameters Parameter collection for the sql parser instance.
     */
    public void AddBatch(EvdeFen.Sql.SqlParser parser, QueryParameterCollection parameters)
    {
      // This runs only for the first operation since the last ClearBatch. The table name plus
      // .rsd, for example orders.rsd, is looked up once through queryExecutor and the answer is
      // cached. If the script exists and originalParsers holds a parser for the same original SQL
      // text, that parser replaces the one passed in.
      if (lastManager == null) {
        var script = parser.GetStatement().GetTableName() + ".rsd";
        bool exists = false;
        if (schemaExists.ContainsKey(script)) {
          exists = schemaExists.Get(script);
        } else {
          exists = queryExecutor.ResolveObject(script) != null;
          schemaExists.Replace(script, exists);
        }
        if (exists) {
          if (originalParsers.ContainsKey(parser.GetOriginal())) {
            parser = originalParsers.Get(parser.GetOriginal());
          }
        }
      }

      if (parser.GetInsert() != null) {
        insertManager.AddBatch(parser, parameters);
        lastManager = insertManager;
      } else if (parser.GetUpdate() != null) {
        updateManager.AddBatch(parser, parameters);
        lastManager = updateManager;
      } else if (parser.GetDelete() != null) {
        deleteManager.AddBatch(parser, parameters);
        lastManager = deleteManager;
      }
      // Throws only when neither this call nor an earlier one since ClearBatch set a manager.
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
    }

    /**
     * Clear operation batch.
     */
    public void ClearBatch()
    {
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
      // Resetting lastManager makes the next parameterized AddBatch repeat the .rsd check.
      lastManager.ClearBatch();
      lastManager = null;
    }

    /**
     * Execute defined batch operations.
     * 
     * @return The array of results returned by executeBatch.
     */
    public int[] ExecuteBatch()
    {
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
      // Runs only the most recently used manager; operations queued in the other managers are not
      // run by this call.
      return lastManager.ExecuteBatch();
    }

    /**
     * Get the affected count for the batch operation.
     *
     * @param index The number of batch.
     * @return The affeted count.
     */
    public int GetBatchAffectedRows(int index)
    {
      // Like the other batch accessors, this reads from the last manager, throws ArgumentException
      // when none is set, and leaves the index range to that manager.
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
      return lastManager.GetBatchAffectedRows(index);
    }

    public Exception GetBatchError(int index)
    {
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
      return lastManager.GetBatchError(index);
    }

    /**
     * Get the total count for the batch operation.
     *
     * @return The total count.
     */
    public int GetBatchCount()
    {
      if (lastManager == null) {
        throw new ArgumentException(MessageResources.Format("Invalid batch operation."));
      }
      return lastManager.GetBatchCount();
    }
    #endregion
  }
}
