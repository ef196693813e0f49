/*
 * Supplies the shared behaviour of an ADO.NET DbConnection built on a pooled connection. Open gets
 * that connection from ConnectionPool2 using ConnectionKey and AcquireOptions and keeps it in
 * ManagedConnection; Close and Dispose hand it back. Schema requests enter through GetSchemaTable,
 * which checks the collection name and restriction count, then sends the request to one helper per
 * collection. Most helpers turn restrictions into a filtered query on a sys_ table and wrap the
 * result so its columns are renamed or computed from the collection's column definitions. Fixed
 * collections are built from in-memory rows instead, and the two static caches are filled on first
 * use and shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Security;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Serves as the log sink and transform-event target for its pooled connection. Open passes the
  /// log handler, and the object itself when transform handlers exist, to the pool and the
  /// connection.
  /// </summary>
  public abstract class AdoConnection : DbConnection, IIntSink, ITransformEvents {

    /// <summary>
    /// Four collection names. Nothing in the code shown reads this array.
    /// </summary>
    static String[] sUnnecessaryRenamedData = {
      MetaDataCollectionNames.DataSourceInformation,
      MetaDataCollectionNames.ConnectionProperties,
      MetaDataCollectionNames.Restrictions,
      MetaDataCollectionNames.MetaDataCollections
    };

    /// <summary>
    /// Matches the level 5 that every LogMessage call in this class passes as a literal.
    /// </summary>
    public const int DefaultTraceLevel = 5;

    /// <summary>
    /// Supplied by the concrete subclass. Open passes it to the object returned by
    /// ManagedConnection.BeginTransaction.
    /// </summary>
    internal abstract DbConnectionStringBuilder ConnString {
      get;
    }

    /// <summary>
    /// Supplied by the concrete subclass. Schema queries, statement creation and the Timeout and
    /// FlatProcedureResults properties all go through it.
    /// </summary>
    internal abstract DataConnection DataConnection {
      get;
    }

    /// <summary>
    /// Static, so every connection instance shares it. It holds one positional row per data type
    /// and is built by the first GetSchemaDataTypes call.
    /// </summary>
    static ValueList cachedDataTypes;
    /// <summary>
    /// Static list of the supported collections and their restriction columns. The first
    /// InitializeCollectionColumns call builds it, so whatever that call's connection state is
    /// decides whether Databases and Users appear for all instances.
    /// </summary>
    static ValueList cachedCollections;
    /// <summary>
    /// Raised by IIntSink.L. Open also stores it in AcquireOptions under "_logsinkevent" so the
    /// pooled connection receives it.
    /// </summary>
    internal ConnectionEventHandler LogEventHandler;
    /// <summary>
    /// Invoked late-bound through DynamicInvoke with (this, args), so its parameters must accept an
    /// object sender and a TransformEventArgs.
    /// </summary>
    internal Delegate TransformStartHandler;
    /// <summary>
    /// Called from TransformRows in the same way as the start handler. If it or the start handler
    /// is set, Open registers this object as the session context.
    /// </summary>
    internal Delegate TransformEndHandler;

    /// <summary>
    /// Filled lazily from DataConnection.GetStatementCache() by GetSchemaSource and kept for the
    /// life of the instance.
    /// </summary>
    IRecordFinder mutationAgent;
    /// <summary>
    /// Used only to build in-memory schema results while no pooled connection is open. Created on
    /// demand and cleared by Close.
    /// </summary>
    PooledConnection alternateConnection;
    /// <summary>
    /// Non-null only between Open and Close. Several schema helpers dereference it directly, so
    /// they need an open connection.
    /// </summary>
    internal PooledConnection ManagedConnection;
    /// <summary>
    /// Both the pool lookup key in Open and the source of the settings GetAlternateConnection
    /// parses.
    /// </summary>
    internal String ConnectionKey;
    /// <summary>
    /// Options handed to the pool on every Open. Open adds to it, so values build up across reopen
    /// cycles.
    /// </summary>
    internal ColumnCollection AcquireOptions;

    /// <summary>
    /// Holds the values written through ApplyConnectionProperty for names other than Timeout and
    /// FlatProcedureResults, keyed by StringUtil.XT of the property.
    /// </summary>
    System.Collections.Hashtable propCache =
      new System.Collections.Hashtable();

    /// <summary>
    /// AcquireOptions must exist before Open or a subclass adds options to it.
    /// </summary>
    public AdoConnection() {
      AcquireOptions = new ColumnCollection();
    }

    /// <summary>
    /// Turns the call into a StatusEventArgs, with b as its first argument and a as its second, and
    /// raises LogEventHandler. With no handler the message is dropped.
    /// </summary>
    void IIntSink.L(String a, int b) {
      if (LogEventHandler != null)
        LogEventHandler(this, new StatusEventArgs(b, a));
    }

    /// <summary>
    /// Raises the start handler only. The end handler is raised separately by TransformRows.
    /// </summary>
    void ITransformEvents.TransformColumns(TransformEventArgs a) {
      if (TransformStartHandler != null)
        TransformStartHandler.DynamicInvoke(this, a);
    }

    void ITransformEvents.TransformRows(TransformEventArgs a) {
      if (TransformEndHandler != null)
        TransformEndHandler.DynamicInvoke(this, a);
    }

    /// <summary>
    /// Builds a name-to-value map from the last row of the pooled connection's last results. It
    /// returns an empty map when the connection is closed or has no results, and the row must be an
    /// RssItem or the cast throws. A name with a colon, such as "Price:Items", also adds the part
    /// after the colon ("Items") as a key, but only if "Price" is among the record's names and
    /// "Items" is not itself a name in the row. Names with several values get 1-based "#n"
    /// suffixes.
    /// </summary>
    internal Hashtable GetRestrictionMap()
    {
      Hashtable newProperties = new Hashtable();

      QueryResultState state = (ManagedConnection == null) ? null : ManagedConnection.GetSqlDialect();
      RecordList<IValueNode>
        propeRow = (state == null) ? null : state.GetLastResults();
      if (propeRow == null || propeRow.Count == 0)
        return newProperties;

      // Only the newest row counts; earlier rows are ignored.
      IValueNode dispRow = propeRow[propeRow.Count - 1];
      ValueList retDispNames = ((RssItem)dispRow).GetRecord().W();
      
      // Snapshot of the row's own names. A derived table key that collides with one of them is
      // never added, so the real column keeps its slot.
      System.Collections.Generic.List<String> writeToProps = 
        new System.Collections.Generic.List<String>(dispRow.GetNames());
      foreach (String colName in dispRow.GetNames())
      {
        // Look for tablename
        int iIdx = colName.IndexOf(":");
        String tableName = null;
        String columnName = null;
        if (iIdx > -1)
        {
          // Splits at the first colon: "Price:Items" gives columnName "Price" and tableName
          // "Items".
          columnName = colName.Substring(0, iIdx);
          tableName = colName.Substring(iIdx + 1);
          // The derived key is dropped unless the part before the colon is one of the record's
          // names.
          if (!retDispNames.Contains(columnName))                                                               
            tableName = null;   
        }  
        
        // GetValueCount is read again on each pass, so the single-value and multi-value branches
        // are both chosen from the current count.
        for (int i = 0; i < dispRow.GetValueCount(colName); i++)                                                           
        {
          if (dispRow.GetValueCount(colName) == 1) 
          {
            if (tableName != null && !writeToProps.Contains(tableName) && !newProperties.ContainsKey(tableName))
              newProperties.Add(tableName, dispRow.GetIndexedValue(colName, i));
            // A derived table key that was already added keeps its first value, so Hashtable.Add
            // does not throw on a duplicate key.
            newProperties.Add(colName, dispRow.GetIndexedValue(colName, i));
          } 
          else
          {
            // Example: "Price:Items" with values 10 and 20 gives Price:Items#1=10 and
            // Price:Items#2=20, plus Items#1=10 and Items#2=20 when the derived key is allowed.
            if (tableName != null && !writeToProps.Contains(tableName) && !newProperties.ContainsKey(tableName + "#" + (i + 1)))
              newProperties.Add(tableName + "#" + (i + 1), dispRow.GetIndexedValue(colName, i));
            newProperties.Add(colName + "#" + (i + 1), dispRow.GetIndexedValue(colName, i));
          }
        }
      }
      
      return newProperties;
    }
 
    /// <summary>
    /// Handles both validation and dispatch for a schema collection. CheckSchemaType runs before
    /// the try block, so an unknown collection or too many restrictions throws its own exception
    /// rather than the wrapped provider error.
    /// </summary>
    internal DataTable GetSchemaTable(String aMetaDataType, String[] restrictions) {

      CheckSchemaType(aMetaDataType, restrictions);

      IResultSet result = null;

      // Replaces null or empty restrictions with one null slot so the helpers can read
      // qualifier[0] and branch on Length without null checks.
      if (restrictions == null || restrictions.Length == 0)
        restrictions = new String[1];

      try {
        if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Columns)) {
          result = GetSchemaColumns(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Databases)) {
          result = GetSchemaCatalogs(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Users)) {
          result = GetSchemaUsers(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.ConnectionProperties)) {
          result = GetSchemaConnectionProperties(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.DataSourceInformation)) {
          // Returned directly, because this table is built in memory and does not pass through
          // SchemaDefinitions.ReadResultSet.
          return GetSchemaDataSourceInformation();
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.DataTypes)) {
          result = GetSchemaDataTypes();
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.ForeignKeys)) {
          result = GetSchemaForeignKeys(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.IndexColumns)) {
          result = GetSchemaIndexColumns(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Indexes)) {
          result = GetSchemaIndexes(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.MetaDataCollections)) {
          result = GetSchemaMetadataCollections();
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.ProcedureParameters)) {
          result = GetSchemaProcedureParameters(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Procedures)) {
          result = GetSchemaProcedures(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.ReservedWords)) {
          result = GetSchemaReservedWords();
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Tables)) {
          result = GetSchemaTables(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.ViewColumns)) {
          result = GetSchemaViewColumns(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Views)) {
          result = GetSchemaViews(restrictions);
        } else if (StringUtil.sx(aMetaDataType, MetaDataCollectionNames.Restrictions)) {
          result = GetSchemaRestrictions();
        }

        // If the chosen helper yields null, the caller gets an empty DataTable with no columns
        // instead of an error.
        if (result == null) {
          return new DataTable();
        } else {
          return SchemaDefinitions.ReadResultSet(result, aMetaDataType);
        }
      } catch (Exception e) {
        // Every failure inside the dispatch, including ones from the helpers, reaches the caller
        // wrapped by ErrorMessages6.WrapProviderError.
        throw ErrorMessages6.WrapProviderError(e);
      }
    }

    /// <summary>
    /// Close the object and its nested resources
    /// </summary>
    /// <param name="disposing">
    /// If the call is intended to close the object and its nested
    /// resources.
    /// </param>
    protected override void Dispose(bool disposing) {
      // Close runs before base disposal, so the pooled connection goes back to the pool even when
      // the caller only disposes.
      if (disposing) {
        Close();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Reopening an open connection first carries the current connection's properties into
    /// AcquireOptions through AcquireOptions.o, then releases that connection. The next Acquire
    /// therefore sees those properties along with ConnectionKey.
    /// </summary>
    public override void Open() {
      if (ManagedConnection != null) {
        IValueSource e = ManagedConnection.ConnectionProperties.K();
        while (e.YO()) {
          String key = (String)e.Yi();
          AcquireOptions.o(key, ManagedConnection.ConnectionProperties.W(key));
        }
        ConnectionPool2.GetInstance().ReleaseConn(ManagedConnection);
        ManagedConnection = null;
      }

      // Stored as an option so the pooled connection can receive the handler at acquire time.
      // Adding a handler after Open has no effect until the next Open.
      if (LogEventHandler != null) // Transfer LogEvent into connection properties
        AcquireOptions.o("_logsinkevent", LogEventHandler);
      // The key and options decide which pooled connection is handed back; an earlier one was
      // released above.
      ManagedConnection = (PooledConnection)ConnectionPool2.GetInstance().Acquire(ProviderConfig.EditionName, ConnectionKey, 
        AcquireOptions);

      // Registers this object as the ITransformEvents target only when a transform handler exists.
      // A handler added after Open needs a reopen to take effect.
      if ((TransformStartHandler != null || TransformEndHandler != null))
        ManagedConnection.SetSessionContext(this);

      // When ManagedConnection.BeginTransaction returns a non-null object, the subclass's
      // connection string builder is passed to that object's o.
      if (ManagedConnection.BeginTransaction() != null)
        ManagedConnection.BeginTransaction().o(ConnString);
    }

    /// <summary>
    /// Clears the alternate connection and releases ManagedConnection to the pool, whether or not
    /// it is null, then drops the reference so State-dependent checks see a closed connection.
    /// </summary>
    public override void Close() {
      if (alternateConnection != null)
        alternateConnection = null;

      ConnectionPool2.GetInstance().ReleaseConn(ManagedConnection);
      ManagedConnection = null;
    }

    /// <summary>
    /// Requires State to be Open, otherwise it throws error 201. It then calls
    /// ManagedConnection.CommitTransaction. The closed-state exception is thrown inside the try, so
    /// it also reaches the caller wrapped.
    /// </summary>
    public virtual void CheckOpen() {
      try {
        if (State != System.Data.ConnectionState.Open)
          throw ErrorMessages6.CreateDbException(201, ErrorMessages6.FormatMessage("Cannot execute a command on a " +
            "closed connection.", new object[0]), new object[0]);

        ManagedConnection.CommitTransaction();
      } catch (Exception e) {
        throw ErrorMessages6.WrapProviderError(e);			
      }
    }

    /// <summary>
    /// Follows the same pattern as CheckOpen but calls RollbackTransaction. Error 201 for a closed
    /// connection is likewise wrapped.
    /// </summary>
    public virtual void ResetConnection() {
      try {
        if (State != System.Data.ConnectionState.Open)
          throw ErrorMessages6.CreateDbException(201, ErrorMessages6.FormatMessage("Cannot execute a command on a " +
            "closed connection.", new object[0]), new object[0]);

        ManagedConnection.RollbackTransaction();
      } catch (Exception e) {
        throw ErrorMessages6.WrapProviderError(e);			
      }
    }

    /// <summary>
    /// Throws error 200 once the pooled connection, viewed as a DataConnection, reports GetState()
    /// true. With no pooled connection the string may still be changed.
    /// </summary>
    internal void EnsureConnectionStringModifiable() {
      if (ManagedConnection != null && ((DataConnection)ManagedConnection).GetState()) {
        throw ErrorMessages6.CreateDbException(200, ErrorFactory.W("The connection string cannot be modified " +
          "after the connection has been opened.", new object[0]), null);
      }
    }

    /// <summary>
    /// Needs a pooled connection whose GetState() is true, otherwise it throws error 201.
    /// VerifyConnection then performs the actual check.
    /// </summary>
    internal void TestConnection() {
      if (ManagedConnection == null || !((DataConnection)ManagedConnection).GetState()) {
        throw ErrorMessages6.CreateDbException(201, ErrorMessages6.FormatMessage("A connection must be opened before " +
          "it can be tested.", new object[0]), new object[0]);
      }

      // Throws if not connected
      ManagedConnection.VerifyConnection();
    }

    /// <summary>
    /// Reads or writes one connection property. When prop.n() holds, the current value is returned
    /// and nothing is written. Otherwise the value is written and "" is returned. Timeout and
    /// FlatProcedureResults go to the DataConnection, and every other name is kept in propCache.
    /// </summary>
    internal String ApplyConnectionProperty(ConnectionOptionSet prop){
    
      String propName = "";
      // Reading Timeout returns DataConnection.GetTimeoutSeconds2 formatted by StringUtil.Xv.
      // Writing passes prop.p() to SetConnectionProperty.
      if (prop.d("Timeout")) {
        if (prop.n())
          return StringUtil.Xv(DataConnection.GetTimeoutSeconds2());
        DataConnection.SetConnectionProperty("Timeout", prop.p());   
      } else if (prop.d("FlatProcedureResults")) {
        if (prop.n())
          return DataConnection.IsForceReconnect() ? "True" : "False";
        DataConnection.SetForceReconnect(prop.b());      
      }  else {
        // Property names are keyed through StringUtil.XT, so two names that map to the same key
        // share one cache slot.
        propName = StringUtil.XT(prop.G());
        if (propCache.ContainsKey(propName))
        {
          if (prop.n())
            return (String)propCache[propName];
          propCache[propName] = prop.q();
        } else {
          // Reading a name that was never written gives "" rather than null.
          if (prop.n())
            return "";
          propCache.Add(propName, prop.q());
        }
      }
      return "";
    }

    /// <summary>
    /// Creates the statement through the cached statement source, so every statement built here
    /// shares the same DataConnection.
    /// </summary>
    internal DataQueryBase BuildStatement(int ir, String ic) {
      return GetSchemaSource().CreateCommand(DataConnection, ir, ic);
    }

    /// <summary>
    /// Fetched once from DataConnection.GetStatementCache and reused. Swapping the DataConnection
    /// later does not refresh it.
    /// </summary>
    internal IRecordFinder GetSchemaSource(){
      if (mutationAgent == null) {
         mutationAgent = DataConnection.GetStatementCache();
      }
      return mutationAgent;
    }

    internal DataConnection CurrentDataConnection() {
      return DataConnection;
    }

    /// <summary>
    /// Empty hook that subclasses may override.
    /// </summary>
    internal virtual void Initialize() {
    }

    /// <summary>
    /// Restrictions are read by position. One or two values mean only the table name (a second
    /// value is ignored). Three values are catalog, schema and table. Four add the column name.
    /// </summary>
    private IResultSet GetSchemaColumns(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetColumns(" + GetArrayAsString(qualifier) + ")", 5);

      String table = null;
      String schema = null;
      String catalog = null;
      String column = null;
      if (qualifier.Length < 3) 
        table = qualifier[0];
      else if (qualifier.Length == 3 || qualifier.Length == 4) {
        catalog = qualifier[0];
        schema = qualifier[1];
        table = qualifier[2];
      }

      if (qualifier.Length == 4) 
        column = qualifier[3];

      // These names are resolved against ColumnsSchema in GetSchemaData. A name that matches a
      // definition is filtered through that definition's Alias, and any other name is used as
      // written.
      String[] ColumnValues = {"TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName"};
      String[] Restrictions = { catalog, schema, table, column };
      IResultSet result = GetSchemaData("sys_tablecolumns", ColumnValues, Restrictions, SchemaDefinitions.ColumnsSchema);
      return result;
    }

    /// <summary>
    /// Table types come from the pooled connection's extension, so this collection needs an open
    /// connection.
    /// </summary>
    private IResultSet GetSchemaTables(String[] qualifier)
    {
      LogMessage("ADOConnectionImpl.GetTables(" + GetArrayAsString(qualifier) + ")", 5);
      ITableTypeExtension ext = ManagedConnection.GetTableTypeExtension();

      IResultSet result = GetSchemaTables(qualifier,
                                                                SchemaDefinitions.TablesSchemaColumns,
                                                                ext);

      return result;
    }

    /// <summary>
    /// Builds a filter tree instead of SQL text: LIKE conditions on the name parts, ANDed together
    /// with an OR group of TableType equalities. Example: {null,"dbo","Ord%","TABLE"}, with an
    /// extension reporting two table types A and B, gives SchemaName LIKE dbo AND TableName LIKE
    /// Ord% AND (TableType=A OR TableType=B).
    /// </summary>
    private IResultSet GetSchemaTables(String[] restrictions, ColumnDefinition4[] dataToMap, ITableTypeExtension ext) {
      RecordList<SqlConditionNode> restrictionsExpression = new RecordList<SqlConditionNode>();

      // The copy goes into a four-slot array, so the caller's array is never written.
      if (restrictions != null && restrictions.Length > 0) {
        // Copy into temp array so we don't mangle the incoming parameters.
        String[] actualRestrictions = new String[4];
        restrictions.CopyTo(actualRestrictions, 0);
        // With one or two restrictions only the first counts, and it is treated as a table name
        // pattern.
        if (restrictions.Length < 3) {
          if (actualRestrictions[0] != null) {
            restrictionsExpression.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, actualRestrictions[0]));
          }
        } else {
          if (restrictions[0] != null) {
            restrictionsExpression.Add(SqlUtilities.CreateColumnCondition("CatalogName", ComparisonType.LIKE, restrictions[0]));
          }
          if (restrictions[1] != null) {
            restrictionsExpression.Add(SqlUtilities.CreateColumnCondition("SchemaName", ComparisonType.LIKE, restrictions[1]));
          }
          if (restrictions[2] != null) {
            restrictionsExpression.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[2]));
          }
        }
      }

      String[] tableTypeRestrictions = new String[0];

      // Only "TABLE" (exact case), "BASE TABLE" (any case) and "VIEW" (exact case) add a type
      // filter. Any other fourth value adds no TableType condition.
      if (restrictions.Length > 3 && restrictions[3] != null)
      {
        if (String.Compare("TABLE", restrictions[3]) == 0 || String.Compare("BASE TABLE", restrictions[3], true) == 0)
        {
          tableTypeRestrictions = ext.GetTableTypes();
        } 
        else if (String.Compare("VIEW", restrictions[3]) == 0)
          tableTypeRestrictions = ext.GetViewTypes();
      }

      RecordList<SqlConditionNode> requestedTypeRestriction = new RecordList<SqlConditionNode>();

      for (int i = 0; i < tableTypeRestrictions.Length; i++)
        requestedTypeRestriction.Add(SqlUtilities.CreateColumnCondition("TableType", ComparisonType.EQUAL, tableTypeRestrictions[i]));

      // The OR group is added only when at least one type was supplied, so an empty type list
      // leaves types unfiltered.
      if (requestedTypeRestriction.CountItems() > 0)
        restrictionsExpression.Add(SqlUtilities.JoinConditions(requestedTypeRestriction, SqlLogicalOperator.Or));

      SqlConditionNode combined = SqlUtilities.JoinConditions(restrictionsExpression, SqlLogicalOperator.And); 
      IResultSet result = GetSchemaData("sys_tables", dataToMap, combined);
      return result;
    }

    /// <summary>
    /// Views default to every type ext.GetViewTypes reports. A fourth restriction other than
    /// exactly "VIEW" replaces that list with the single value given, so the caller can ask for one
    /// specific view type.
    /// </summary>
    private IResultSet GetSchemaViews(String[] restrictions, ITableTypeExtension ext) {
      RecordList<SqlConditionNode> restrictionsExpression = new RecordList<SqlConditionNode>();

      String[] tableTypeRestrictionArray = ext.GetViewTypes();

      // CatalogName, SchemaName, TableName
      // TableType
      if (restrictions.Length < 3) {
        // GetSchemaTable guarantees at least one slot, so restrictions[0] exists here.
        if (restrictions[0] != null) {
          restrictionsExpression.Add(
            SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[0]));
        }
      } else {
        if (restrictions[0] != null) {
          restrictionsExpression.Add(
            SqlUtilities.CreateColumnCondition("CatalogName", ComparisonType.LIKE, restrictions[0]));
        }
        if (restrictions[1] != null) {
          restrictionsExpression.Add(
             SqlUtilities.CreateColumnCondition("SchemaName", ComparisonType.LIKE, restrictions[1]));
        }
        if (restrictions[2] != null) {
          restrictionsExpression.Add(
             SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[2]));
        }
        if (restrictions.Length > 3 && restrictions[3] != null) {
          if (String.Compare("VIEW", restrictions[3]) != 0)
            tableTypeRestrictionArray = new String[] {restrictions[3]};
        }                                                       
      }

      RecordList<SqlConditionNode> requestedTypeRestriction = new RecordList<SqlConditionNode>();
      for (int i = 0; i < tableTypeRestrictionArray.Length; i++)
        requestedTypeRestriction.Add(SqlUtilities.CreateColumnCondition(
          "TableType", ComparisonType.EQUAL, tableTypeRestrictionArray[i]));

      if (requestedTypeRestriction.CountItems() > 0)
        restrictionsExpression.Add(
          SqlUtilities.JoinConditions(requestedTypeRestriction, SqlLogicalOperator.Or));

      SqlConditionNode combined =
        SqlUtilities.JoinConditions(restrictionsExpression, SqlLogicalOperator.And); 
      IResultSet result = GetSchemaData("sys_tables", SchemaDefinitions.ViewsSchemaColumns, combined);
      return result;
    }

    /// <summary>
    /// Needs an open connection, because the view types come from ManagedConnection's table-type
    /// extension.
    /// </summary>
    private IResultSet GetSchemaViews(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetViews(" + GetArrayAsString(qualifier) + ")", 5);

      ITableTypeExtension ext = ManagedConnection.GetTableTypeExtension();

      IResultSet result = GetSchemaViews(qualifier, ext);

      return result;
    }

    /// <summary>
    /// Restrictions map as in the other collections: fewer than three means name only, three means
    /// catalog, schema and name, four adds the procedure type. CheckSchemaType rules out more than
    /// four.
    /// </summary>
    private IResultSet GetSchemaProcedures(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetProcedures(" + GetArrayAsString(qualifier) + ")", 5);
      String procedureName = null;
      String procedureSchema = null;
      String procedureCatalog = null;
      String procedureType = null;
      if (qualifier.Length < 3) {
        procedureName = qualifier[0];
      }else if (qualifier.Length == 3) {
        procedureCatalog = qualifier[0];
        procedureSchema = qualifier[1];
        procedureName = qualifier[2];
      }else if (qualifier.Length == 4) {
        procedureCatalog = qualifier[0];
        procedureSchema = qualifier[1];
        procedureName = qualifier[2];
        procedureType = qualifier[3];
      }
 
      String[] cols = { "CatalogName", "SchemaName", "ProcedureName",
                                  "ProcedureType" };
      String[] restrictions = { procedureCatalog, procedureSchema,
                                       procedureName, procedureType };
    
      IResultSet result = GetSchemaData(
        "sys_procedures", cols, restrictions, SchemaDefinitions.RoutinesSchema);
      return result;
    }

    private IResultSet GetSchemaProcedureParameters(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetProcedureParameters(" + GetArrayAsString(qualifier) + ")", 5);

      String procedureName = null;
      String procedureSchema = null;
      String procedureCatalog = null;
      String parameterName = null;
      // A single restriction is the procedure name. Three or four follow the catalog, schema,
      // name, parameter order.
      if (qualifier.Length == 1) {
        procedureName = qualifier[0];
      }else if (qualifier.Length == 3) {
        procedureCatalog = qualifier[0];
        procedureSchema = qualifier[1];
        procedureName = qualifier[2];
      }else if (qualifier.Length == 4) {
        procedureCatalog = qualifier[0];
        procedureSchema = qualifier[1];
        procedureName = qualifier[2];
        parameterName = qualifier[3] ;
      }
      String[] Columns = { "CatalogName", "SchemaName", "ProcedureName",
                                  "ColumnName"  };
      String[] Restrictions = { procedureCatalog, procedureSchema,
                                       procedureName, parameterName };
      IResultSet result = GetSchemaData(
        "sys_procedureparameters", Columns, Restrictions, SchemaDefinitions.ParametersSchema);
      if (result != null) {
        ColumnInfo[] metadata = result.GetMetadata();
        if (metadata != null) {

          GrowList<ValueList> list = new GrowList<ValueList>();

          if (result != null) {

            ColumnInfo[] columns = result.GetMetadata();
            int iParameterNameIdx = GetIndexInArray(columns, "PARAMETER_NAME");
            int iSpecificNameIdx = GetIndexInArray(columns, "SPECIFIC_NAME");
            int iParameterModeIdx =
              GetIndexInArray(columns, "PARAMETER_MODE");

            // The merge cannot work without these three columns, so the call fails with error 500
            // instead of returning unmerged rows.
            if (iParameterNameIdx == -1 || iSpecificNameIdx == -1 ||
              iParameterModeIdx == -1)
              throw ErrorMessages6.CreateDbException(500, null, new object[0]);
            
            Hashtable hashCache = new Hashtable();

            while (result.Next()) {

              // A null parameter name becomes "", so unnamed parameters of one procedure share a
              // single key and merge.
              String parameterRowNameUpper =
                ((String)result.GetValue(iParameterNameIdx, 16) ?? "").ToUpperInvariant();
              String specificNameUpper =
                ((String)result.GetValue(iSpecificNameIdx, 16)).ToUpperInvariant();
              String parameterRowMode =
                (String)result.GetValue(iParameterModeIdx, 16);

              // Checked before the duplicate lookup, so RETURN rows never reach the cache or the
              // output.
              if (StringUtil.sx(parameterRowMode, "RETURN"))
                continue;

              // The comma keeps specific names and parameter names from running together in the
              // key.
              String rowParamCache = specificNameUpper + "," +
                parameterRowNameUpper;
              if (hashCache.ContainsKey(rowParamCache)) {
                // Found a procedure that already has a parameter
                String thisParameterMode =
                  (String)result.GetValue(iParameterModeIdx, 16);
                ValueList previousRow =
                  (ValueList)hashCache[rowParamCache];
                String previousRowParamMode =
                  (String)previousRow.S(iParameterModeIdx);
                // Only an IN/OUT pair changes the mode. Any other duplicate, such as IN followed
                // by IN, is simply discarded.
                if ((StringUtil.sx(thisParameterMode, "IN") && StringUtil.sx(previousRowParamMode, "OUT"))
                  || (StringUtil.sx(thisParameterMode, "OUT") && StringUtil.sx(previousRowParamMode, "IN"))) {
                  // Change to INOUT
                  previousRow.Ow(iParameterModeIdx, "INOUT");
                }
              } else {
                // New Row
                ValueList row = new ValueList();

                // Copies every column of the first occurrence. Later duplicates only ever change
                // the stored mode.
                for (int i = 0; i < metadata.Length; i++) {
                  row.Add(result.GetValue(i));
                }
                hashCache.Add(rowParamCache, row);
                list.Add(row);
              }
            }
          }

          // Rebuilds the result from the collected rows with the original metadata. Rows keep the
          // order of their first appearance.
          result = new ResultSetChain(ManagedConnection, null).WithRowsOf(result.GetMetadata(), list).GetResultSet();
        }
      }

      return result;
    }

    /// <summary>
    /// Runs a parameterised LIKE query on a system table, then re-projects the rows through
    /// dataToMap. restrictions and queryColumns pair by index and must have equal length, or error
    /// 500 is thrown. Null or empty restrictions add no condition.
    /// </summary>
    private IResultSet GetSchemaData(String tableName,
      String[] queryColumns, String[] restrictions, ColumnDefinition4[] dataToMap) {
      QueryParameterCollection queryParams =
        new QueryParameterCollection();
      // The filter runs against the raw system table with SELECT *. The second string describes
      // the renamed or computed output columns.
      String sqlQuery = "SELECT * FROM " + tableName + " ";
      // Each output column is written as "Alias as Name" or "Comment() as Name" by
      // GeneratedDataColumns.
      String rawQuery =  "SELECT " + GeneratedDataColumns(dataToMap) + " FROM " + tableName + " ";

      if (restrictions != null && queryColumns != null) {

        if (!((restrictions.Length) == queryColumns.Length)) {
          throw ErrorMessages6.CreateDbException(500, ErrorMessages6.FormatMessage("Invalid parameters.", new object[0]), new object[0]);
        }
        bool prependWhere = true;

        int[] queryColumnToDataColumnMap = BuildColumnMap(dataToMap, queryColumns);

        // Parameter names keep the restriction's index, so gaps are possible. Example:
        // {null,"dbo","Orders",null} gives WHERE <col1> LIKE @p1 AND <col2> LIKE @p2 with p1="dbo"
        // and p2="Orders".
        for (int i = 0; i < queryColumns.Length; i++) {
          if (String.IsNullOrEmpty(restrictions[i])) continue;
          string queryColumnName = queryColumns[i];
          // The filter uses the definition's Alias, which is the raw table's column, not the
          // renamed output name.
          if (queryColumnToDataColumnMap[i] != -1)
            queryColumnName = dataToMap[queryColumnToDataColumnMap[i]].Alias;

          if (prependWhere)
          {
            sqlQuery += " WHERE " + queryColumnName + " LIKE @p" + i;
            prependWhere = false;
          }
          else
            sqlQuery += " AND " + queryColumnName + " LIKE @p" + i;

          queryParams.Add(new QueryParameter("p" + i, restrictions[i]));
        }
      }
      // Fetch size 1 and the resolved table are set before any date parameter formatting or
      // execution.
      DataQueryBase schemaStmt = new SqlMetadataSelect(false);
      schemaStmt.Attach(DataConnection);
      schemaStmt.SetParser(SqlParser.Parse(sqlQuery));
      schemaStmt.SetFetchSize(1);
      schemaStmt.ResolveTable();
      schemaStmt.FormatDateParameters(queryParams);
      // When the DataConnection reports no state and bit 2 of GetMaxRetries is set, the query
      // fails with error 201 before execution.
      int iRC = schemaStmt.GetMaxRetries();
      if (!DataConnection.GetState()) {
        if ((iRC & 2) > 0)
          throw ErrorMessages6.CreateDbException(201, null, new object[0]);
      }
      IResultSet result = schemaStmt.ExecuteQuery2(schemaStmt.GetParameters2());

      // Cast columns appropriately
      SqlStatement stmtCasted = SqlParser.Parse(rawQuery).GetStatement();
      // This context ties the raw result's metadata to the column list of the cast statement,
      // which lets the wrapper evaluate aliases and formulas per row.
      SqlFormulaContext srcMeta = new SqlFormulaContext(ManagedConnection, stmtCasted.GetTable(), stmtCasted.GetColumns(), result.GetMetadata());

      // Functions in the cast list are not resolved by the source; with a formula present,
      // CreateFormulaBuilder supplies a builder for them.
      srcMeta.SetOption(DbOptions.SourceResolvesFunctions, "Disable");

      WrapperResultSet results = new WrapperResultSet(ManagedConnection, stmtCasted, result);
      results.SetColumnBuilder(CreateFormulaBuilder(dataToMap));
      results.SetMetadataResolver(new ColumnResolver3(dataToMap));
      results.SetRowState(srcMeta);
      // Alias names are switched off, so callers see each definition's Name as the column heading.
      results.SetUseAliasNames(false);
      results.Initialize();
     
      return results;
    }

    /// <summary>
    /// Same pipeline as the string-based overload, but the filter arrives as a ready condition tree
    /// and the statement is built as objects, so no SQL text or parameters are involved. A null
    /// expression returns all rows.
    /// </summary>
    private IResultSet GetSchemaData(String systemTable,
      ColumnDefinition4[] queryColumns, SqlConditionNode expression) {
      String rawQuery =  "SELECT " + GeneratedDataColumns(queryColumns) + " FROM " + systemTable + " ";

      SqlSelectStatement stmt = new SqlSelectStatement(null);
      stmt.SetTable(new SqlTable(systemTable));    // Internal system table
      SqlCollection<SqlColumn> colsCollection = new SqlCollection<SqlColumn>();
      colsCollection.Add(new SqlWildcardColumn());        // Auto generated columns
      stmt.SetColumns(colsCollection);

      if (expression != null)                             // Set filter
        stmt.SetCriteria(expression);

      DataQueryBase diag = new SqlMetadataSelect(false);
      diag.Attach(DataConnection);
      diag.SetParser(new SqlParser(null, stmt, StatementType.SELECT));
      diag.SetFetchSize(1);
      diag.ResolveTable();
      // Uses the same GetMaxRetries bit-2 rule to decide whether a closed DataConnection fails
      // early with error 201.
      int iRC = diag.GetMaxRetries();

      if (!DataConnection.GetState())
        if ((iRC & 2) > 0)
          throw ErrorMessages6.CreateDbException(201, null, new object[0]);

      IResultSet result = diag.ExecuteQuery2(diag.GetParameters2());

      // Cast/rename columns appropriately
      SqlStatement stmtCasted = SqlParser.Parse(rawQuery).GetStatement();
      SqlFormulaContext srcMeta = new SqlFormulaContext(ManagedConnection, stmtCasted.GetTable(), stmtCasted.GetColumns(), result.GetMetadata());

      srcMeta.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
      
      WrapperResultSet results = new WrapperResultSet(ManagedConnection, stmtCasted, result);
      results.SetColumnBuilder(CreateFormulaBuilder(queryColumns));
      results.SetMetadataResolver(new ColumnResolver3(queryColumns));
      results.SetRowState(srcMeta);
      results.SetUseAliasNames(false);
      results.Initialize();

      return results;
    }

    /// <summary>
    /// Returns the first column of the first row as a string. A missing row or a null value gives
    /// "", so callers cannot tell the two cases apart.
    /// </summary>
    private String GetSingleValue(String sQLStatement) {
      DataQueryBase diagStmt = BuildStatement(1, sQLStatement);

      IResultSet resultSet = diagStmt.ExecuteQuery2(diagStmt.GetParameters2());
      String retVal;
      if (resultSet.Next())
      {
        Object obj = resultSet.GetValue(0);
        if (obj == null)
          retVal = "";
        else
          retVal = obj.ToString();
      }
      else
        retVal = "";
      return retVal;
    }

    /// <summary>
    /// Validates against the static collection list. An unknown name throws error 500. Too many
    /// restrictions also throw 500, where the limit is the number of ColumnSpecs for the
    /// collection; Tables, for example, has four, so five restrictions fail.
    /// </summary>
    private void CheckSchemaType(String requestedSchema, 
        String [] qualifier) {
      InitializeCollectionColumns();
 
      bool found = false;
      int qualifierCount = -1;

      foreach (ColumnSet mc in cachedCollections)
      {
        if (StringUtil.sx(mc.Name, requestedSchema))
        {
          found = true;
          qualifierCount = mc.Columns.Length;
          break;
        }
      }

      if (!found)
      {
        throw ErrorMessages6.CreateDbException(500,
          String.Format("The requested collection ({0}) is not defined.", requestedSchema), new object[0]);
      }

      // A null qualifier passes here, because GetSchemaTable substitutes its one-slot array only
      // after this check.
      if (qualifier != null && qualifier.Length > qualifierCount)
        throw ErrorMessages6.CreateDbException(500,
          String.Format("More restrictions were provided than the requested schema ('{0}') supports.", requestedSchema), new object[0]);
    }

    /// <summary>
    /// Same positional mapping as GetSchemaColumns, but the results are shaped by
    /// ViewColumnsSchema.
    /// </summary>
    private IResultSet GetSchemaViewColumns(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetViewColumns(" +
        GetArrayAsString(qualifier) + ")", 5);
      String table = null;
      String schema = null;
      String catalog = null;
      String column = null;

      if (qualifier.Length < 3)
        table = qualifier[0];
      else if (qualifier.Length == 3 || qualifier.Length == 4) {
        catalog = qualifier[0];
        schema = qualifier[1];
        table = qualifier[2];
      }

      if (qualifier.Length == 4) 
        column = qualifier[3];

      String[] Columns = { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
      String[] Restrictions = { catalog, schema, table, column };

      IResultSet result = GetSchemaData(
        "sys_tablecolumns", Columns, Restrictions, SchemaDefinitions.ViewColumnsSchema);
      return result;
    }

    /// <summary>
    /// Only data access layers that implement IRelationalDataAccess can list catalogs; anything
    /// else raises ArgumentException. The first restriction, which may be null, is passed through
    /// as the catalog filter.
    /// </summary>
    private IResultSet GetSchemaCatalogs(String[] qualifier) {
      IDataAccess iDAccess = DataConnection.GetDataAccess();
      IRelationalDataAccess iRAccess = iDAccess as IRelationalDataAccess;

      if (iRAccess == null)
      {
        throw new ArgumentException("Invalid collection");
      }
      String catalog = qualifier.Length > 0 ? qualifier[0] : null;
      IResultSet result = iRAccess.GetRelationalCatalogs(catalog);

      return result;
    }

    /// <summary>
    /// Handles access and filtering as GetSchemaCatalogs does, but calls GetRelationalUsers.
    /// </summary>
    private IResultSet GetSchemaUsers(String[] qualifier) {
      IDataAccess iDAccess = DataConnection.GetDataAccess();
      IRelationalDataAccess iRAccess = iDAccess as IRelationalDataAccess;

      if (iRAccess == null)
      {
        throw new ArgumentException("Invalid collection");
      }

      String catalog = qualifier.Length > 0 ? qualifier[0] : null;
      IResultSet result = iRAccess.GetRelationalUsers(catalog);

      return result;
    }

    /// <summary>
    /// Builds a one-row table in memory. The quote characters are fetched from sys_sqlinfo through
    /// GetSingleValue, and DataSource and ServerVersion come from the DbConnection members.
    /// </summary>
    private DataTable GetSchemaDataSourceInformation() {
      LogMessage("ADOConnectionImpl.GetDataSourceInformation()", 5);   
      DataTable DSITable;
      DSITable = new DataTable(MetaDataCollectionNames.DataSourceInformation);
      DSITable.Columns.Add(DataSourceInfoNames.CompositeIdentifierSeparatorPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.DataSourceProductName, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.SupportsQuotedIdentifierParts, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.IdentifierOpenQuote, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.IdentifierCloseQuote, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.DataSourceProductVersion, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.DataSourceProductVersionNormalized, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.GroupByBehavior, typeof(GroupByBehavior));
      DSITable.Columns.Add(DataSourceInfoNames.IdentifierPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.IdentifierCase, typeof(IdentifierCase));
      DSITable.Columns.Add(DataSourceInfoNames.OrderByColumnsInSelect, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterMarkerFormat, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterMarkerPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterNameMaxLength, typeof(int));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterNamePattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.QuotedIdentifierPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.QuotedIdentifierCase, typeof(IdentifierCase));
      DSITable.Columns.Add(DataSourceInfoNames.StatementSeparatorPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.StringLiteralPattern, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.SupportedJoinOperators, typeof(SupportedJoinOperators));
      DSITable.Columns.Add(DataSourceInfoNames.SupportsAnsi92Sql, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterPrefix, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.ParameterPrefixInName, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.SupportsVerifySql, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.TableSupported, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.ViewSupported, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.UserSupported, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.SchemaSupported, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.CatalogSupported, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.QuotedIdentifierPartsStorageCase, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.CatalogSupportedInDml, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.IdentifierPartsCaseSensitive, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.QuotedIdentifierPartsCaseSensitive, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.SchemaSupportedInDml, typeof(System.Boolean));
      DSITable.Columns.Add(DataSourceInfoNames.DataSourceProduct, typeof(System.String));
      DSITable.Columns.Add(DataSourceInfoNames.DataSourceVersion, typeof(System.String));
      // An optional DSIParameterNamePattern connection property overrides the marker format. When
      // absent or empty, the format falls back to "{0}".
      string DSIParameterNamePattern = null;
      if (DataConnection != null)
        DSIParameterNamePattern =
          DataConnection.GetConnectionProperty(
            "DSIParameterNamePattern");

      DataRow row = DSITable.NewRow();
      row[DataSourceInfoNames.CompositeIdentifierSeparatorPattern] = "\\.";
      row[DataSourceInfoNames.DataSourceProductName] = DataSource;
      row[DataSourceInfoNames.SupportsQuotedIdentifierParts] = "true";
      // Each quote character costs a separate query.
      row[DataSourceInfoNames.IdentifierOpenQuote] = GetSchemaDataSourceInformationQuotePrefix();
      row[DataSourceInfoNames.IdentifierCloseQuote] = GetSchemaDataSourceInformationQuoteSuffix();
      row[DataSourceInfoNames.DataSourceProductVersion] = ServerVersion;
      row[DataSourceInfoNames.DataSourceProductVersionNormalized] = ServerVersion;
      row[DataSourceInfoNames.GroupByBehavior] = "2";
      row[DataSourceInfoNames.IdentifierPattern] = 
        "(^\\[\\p{Lo}\\p{Lu}\\p{Ll}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Nd}@$#_]*$)|(^\\[[^\\]\\0]|\\]\\]+\\]$)|(^\\\"[^\\\"\\0]|\\\"\\\"+\\\"$)";
      row[DataSourceInfoNames.IdentifierCase] = "1";
      row[DataSourceInfoNames.OrderByColumnsInSelect] = "false";
      row[DataSourceInfoNames.ParameterMarkerFormat] = String.IsNullOrEmpty(DSIParameterNamePattern)
        ? "{0}"
        : DSIParameterNamePattern;
      row[DataSourceInfoNames.ParameterMarkerPattern] =
        @"@[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
      // Taken from provider configuration, defaulting to 128 when the option is not set.
      row[DataSourceInfoNames.ParameterNameMaxLength] = ProviderSetup.OptionBuilder.GetConfigAsInteger(DbOptions.ParameterNameMaxLength, 
        128);
      row[DataSourceInfoNames.ParameterNamePattern] =
        @"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";
      row[DataSourceInfoNames.QuotedIdentifierPattern] = "(([^\\[]|\\]\\])*)";
      row[DataSourceInfoNames.QuotedIdentifierCase] = "1";
      row[DataSourceInfoNames.StatementSeparatorPattern] = ";";
      row[DataSourceInfoNames.StringLiteralPattern] = "'(([^']|'')*)'";
      // Stored as a flag combination of the four join kinds.
      row[DataSourceInfoNames.SupportedJoinOperators] = JoinOperatorKind.Inner |
        JoinOperatorKind.LeftOuter | JoinOperatorKind.RightOuter |
        JoinOperatorKind.FullOuter;
      row[DataSourceInfoNames.SupportsAnsi92Sql] = true;
      row[DataSourceInfoNames.ParameterPrefix] = "@";
      row[DataSourceInfoNames.ParameterPrefixInName] = true;
      row[DataSourceInfoNames.SupportsVerifySql] = false;
      row[DataSourceInfoNames.TableSupported] = true;
      row[DataSourceInfoNames.ViewSupported] = true;
      row[DataSourceInfoNames.UserSupported] = false;
      row[DataSourceInfoNames.SchemaSupported] = true;
      row[DataSourceInfoNames.CatalogSupported] = true;
      row[DataSourceInfoNames.QuotedIdentifierPartsStorageCase] = "M";
      row[DataSourceInfoNames.CatalogSupportedInDml] = true;
      row[DataSourceInfoNames.IdentifierPartsCaseSensitive] = false;
      row[DataSourceInfoNames.QuotedIdentifierPartsCaseSensitive] = true;
      row[DataSourceInfoNames.SchemaSupportedInDml] = true;
      row[DataSourceInfoNames.DataSourceProduct] = DataSource;
      row[DataSourceInfoNames.DataSourceVersion] = ServerVersion;

      DSITable.Rows.Add(row);
      return DSITable;
    }    

    /// <summary>
    /// One row per collection from cachedCollections: the name, then coll.Count twice.
    /// </summary>
    private IResultSet GetSchemaMetadataCollections() {
      LogMessage("ADOConnectionImpl.GetMetadataCollection()", 5);
      IResultSet metadataCollections = GetSchemaData(SchemaDefinitions.MetaDataCollectionsSchema,
        GetListMetadataCollections());
      return metadataCollections;
    }

    /// <summary>
    /// One row per restriction column of every collection, built by GetListRestrictions.
    /// </summary>
    private IResultSet GetSchemaRestrictions() {
      LogMessage("ADOConnectionImpl.GetRestrictions()", 5);
      IResultSet restrictionsCollections = GetSchemaData(SchemaDefinitions.RestrictionsSchema,
        GetListRestrictions());
      return restrictionsCollections;      
    }

    /// <summary>
    /// The value named indexName is matched against TABLE_NAME. One or two restrictions supply only
    /// that value, and three or more supply catalog, schema and that name.
    /// </summary>
    private IResultSet GetSchemaIndexes(String[] qualifier) {
      
      LogMessage("ADOConnectionImpl.GetIndexes(" + GetArrayAsString(qualifier) + ")", 5);
    
      String indexName = null;
      String indexSchema = null;
      String indexCatalog = null;
      // The copy only feeds the first-slot read; three or more restrictions are read from the
      // original array.
      if (qualifier != null && qualifier.Length > 0) {
        String[] actualQualifier = new String[qualifier.Length];

        qualifier.CopyTo(actualQualifier, 0);
        if (qualifier.Length < 3){
            indexName = actualQualifier[0];
        }else{
          indexCatalog = qualifier[0];
          indexSchema = qualifier[1];
          indexName = qualifier[2];
        }        
      }
      
      String[] QueryColumns = {"INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME"};
      String[] Restrictions = { indexCatalog, indexSchema, indexName };

      IResultSet result = GetSchemaData("sys_indexes", QueryColumns, Restrictions, SchemaDefinitions.IndexesSchema);
      return result;
    }

    /// <summary>
    /// Restrictions are parsed exactly as in GetSchemaIndexes and the query also reads sys_indexes.
    /// Only the output definitions, IndexColumnsSchema, differ.
    /// </summary>
    private IResultSet GetSchemaIndexColumns(String[] qualifier) {    
      LogMessage("ADOConnectionImpl.GetIndexColumns(" + GetArrayAsString(qualifier) + ")", 5);
  
      String indexName = null;
      String indexSchema = null;
      String indexCatalog = null;
     if (qualifier != null && qualifier.Length > 0) {
        String[] actualQualifier = new String[qualifier.Length];

        qualifier.CopyTo(actualQualifier, 0);
        if (qualifier.Length < 3){
            indexName = actualQualifier[0];
        }else{
          indexCatalog = qualifier[0];
          indexSchema = qualifier[1];
          indexName = qualifier[2];
        }        
      }
      
      String[] QueryColumns = {"INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME"};
      String[] Restrictions = { indexCatalog, indexSchema, indexName };

      IResultSet result = GetSchemaData("sys_indexes", QueryColumns, Restrictions, SchemaDefinitions.IndexColumnsSchema);
      return result;
    }

    /// <summary>
    /// Fewer than three restrictions make the first one a constraint-name pattern. Three give
    /// catalog, schema and table. Four or more add the constraint name.
    /// </summary>
    private IResultSet GetSchemaForeignKeys(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetForeignKeys(" + GetArrayAsString(qualifier) + ")", 5);
      
      String foreignTable = null;
      String foreignSchema = null;
      String foreignCatalog = null;
      String foreignKey = null;
      if (qualifier.Length < 3) {
        foreignKey = qualifier[0];
      } else if (qualifier.Length == 3) {
        foreignCatalog = qualifier[0];
        foreignSchema = qualifier[1];
        foreignTable = qualifier[2];
      } else if (qualifier.Length >= 4) {
        foreignCatalog = qualifier[0];
        foreignSchema = qualifier[1];
        foreignTable = qualifier[2];
        foreignKey = qualifier[3];
      }

      // The fifth restriction is fixed, so every result is filtered with ForeignKeyType LIKE
      // FOREIGNKEY_TYPE_IMPORT whatever the caller passes.
      String[] QueryColumns = {"TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "CONSTRAINT_NAME", "ForeignKeyType"};
      String[] Restrictions = {foreignCatalog, foreignSchema, foreignTable, foreignKey, "FOREIGNKEY_TYPE_IMPORT"};

      IResultSet result = GetSchemaData("sys_foreignkeys", QueryColumns, Restrictions, SchemaDefinitions.ForeignKeysSchema);
      return result;
    }   

    /// <summary>
    /// The type list is built once per process. If the configured DataTypeExtensionClass object
    /// implements IDataTypeExtension its types are used, otherwise SchemaDefinitions.GetTypeNames.
    /// Later changes to that configuration are not seen.
    /// </summary>
    private IResultSet GetSchemaDataTypes() {
      LogMessage("ADOConnectionImpl.GetDataTypes()", 5);   

      if (cachedDataTypes == null) {
        ValueList dataTypes = new ValueList();
        Object ext = ProviderSetup.OptionBuilder.GetConfigAsObject(
          DbOptions.DataTypeExtensionClass, null);
        String[] supportedDataTypeNames;
        if (ext is IDataTypeExtension) {
          // Extension is specified
          DataTypeInfo[] supportedDataTypes =
            ((IDataTypeExtension)ext).GetSupportedDataTypes();
          supportedDataTypeNames = new String[supportedDataTypes.Length];
          for (int i = 0; i < supportedDataTypes.Length; i++)
            supportedDataTypeNames[i] = SchemaDefinitions.GetSqlTypeName(supportedDataTypes[i].DataType);
        } else {
          supportedDataTypeNames = SchemaDefinitions.GetTypeNames();
        }
        // Each name becomes one positional row through GetSchemaDataDataTypeRow.
        foreach (String s in supportedDataTypeNames)
          dataTypes.Add(GetSchemaDataDataTypeRow(s));
        cachedDataTypes = dataTypes;
      }
      return GetSchemaData(SchemaDefinitions.DataTypesSchema, cachedDataTypes);
    }

    private IResultSet GetSchemaReservedWords() {
      LogMessage("ADOConnectionImpl.GetReservedWords()", 5);
      // Without a pooled connection the collection is returned empty but with its columns.
      if (ManagedConnection == null) {
        // If connection isn't open ... 
        return GetSchemaData(SchemaDefinitions.ReservedWordsSchema, new ValueList());
      } else {
        // Keywords are split on commas, and empty entries are removed. For example "SELECT,,FROM"
        // gives two one-column rows.
        string[] words = ManagedConnection.GetSqlKeywords().Split(new Char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
        ValueList reservedWordList = new ValueList();
        foreach (string s in words) {
          ValueList reservedWord = new ValueList();
          reservedWord.Add(s);
          reservedWordList.Add(reservedWord);
        }
        return GetSchemaData(SchemaDefinitions.ReservedWordsSchema, reservedWordList);
      }
    }

    /// <summary>
    /// Queries sys_connection_props for one platform. The first restriction names it and defaults
    /// to "ado". The second restriction, when StringUtil.su reports true for it, adds the
    /// IncludeInvisible filter.
    /// </summary>
    private IResultSet GetSchemaConnectionProperties(String[] qualifier) {
      LogMessage("ADOConnectionImpl.GetConnectionProperties(" + GetArrayAsString(qualifier) + ")", 5);
      
      String dataProvider = (qualifier.Length >= 1 ? qualifier[0] : null);
      if (dataProvider == null)
        dataProvider = "ado";

      StringBuilder sQLQuery = new StringBuilder();
      sQLQuery.Append("SELECT * FROM ").Append("sys_connection_props");
      // The platform is inlined as a literal with single quotes doubled, so O'X becomes 'O''X'.
      sQLQuery.Append(" WHERE platform = '").Append(dataProvider.Replace("'", "''")).Append("' ");
      bool includeInvisible = qualifier.Length >= 2 &&
        StringUtil.su(qualifier[1], false);
      if (includeInvisible) {
        sQLQuery.Append(" AND IncludeInvisible = 'true' ");
      }    
      SqlMetadataSelect retrieveSchemaStmt = new SqlMetadataSelect(false);
      retrieveSchemaStmt.Attach(DataConnection);
      retrieveSchemaStmt.SetParser(SqlParser.Parse(sQLQuery.ToString()));
      retrieveSchemaStmt.SetFetchSize(1);
      retrieveSchemaStmt.ResolveTable();
      // Unlike the other query helpers, the result is returned as fetched, with no column
      // re-projection.
      IResultSet result = retrieveSchemaStmt.ExecuteQuery2(new QueryParameterCollection());
      return result;
    }

    private String GetSchemaDataSourceInformationQuotePrefix() {
      return GetSingleValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
    }

    private String GetSchemaDataSourceInformationQuoteSuffix() {
      return GetSingleValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
    }

    /// <summary>
    /// Turns in-memory rows into a result set. Each row must be a ValueList with one value per
    /// column, in column order. A SELECT over TABLE_EMPTY naming the columns supplies the statement
    /// used for formula and sort handling.
    /// </summary>
    private IResultSet GetSchemaData(ColumnDefinition4[] columns, ValueList rows) {
      try {
        // Metadata is derived only from each column's Name and Scale; the other constructor
        // arguments are constants.
        MetaInfo[] metaInfos = new MetaInfo[columns.Length];
        StringBuilder query = new StringBuilder();
        query.Append("SELECT ");
        for (int i = 0; i < columns.Length; i++) {
          if (i > 0)
            query.Append(", ");
          query.Append(columns[i].Name);
          metaInfos[i] = new MetaInfo(-1, "", "", "", "", columns[i].Name, columns[i].Name, columns[i].Scale,
            0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
        query.Append(" FROM TABLE_EMPTY");
        SqlParser parser = SqlParser.Parse(query.ToString());

        GrowList<ValueList> list = new GrowList<ValueList>();
        foreach (Object row in rows)
          list.Add((ValueList)row);

        // Falls back to the lazily built alternate connection, so these fixed collections work
        // before Open.
        PooledConnection connection = ManagedConnection;
        if (connection == null)
          connection = GetAlternateConnection();

        // Failures anywhere in the build, including a row that is not a ValueList, reach the
        // caller through WrapProviderError.
        return new ResultSetChain(connection, null).WithRowsOf(metaInfos, list)
          .WithNodeSorting(CreateFormulaBuilder(columns), new ColumnResolver3(columns), parser.GetStatement(), true)
          .GetResultSet();
      } catch (Exception e) {
        throw ErrorMessages6.WrapProviderError(e);
      }
    }

    /// <summary>
    /// Builds the static collection list once. Databases and Users are added only if the building
    /// call has a pooled connection whose data access implements IRelationalDataAccess.
    /// </summary>
    private ValueList InitializeCollectionColumns()
    {
      if (cachedCollections == null)
      {
        ValueList restrictionCollection = new ValueList();
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.DataSourceInformation, new ColumnSpec[0]));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Tables, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("TableType", 3) }, 3));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.DataTypes, new ColumnSpec[0]));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.ReservedWords, new ColumnSpec[0]));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.ConnectionProperties, new ColumnSpec[] { new ColumnSpec("Target", 0), new ColumnSpec("IncludeInVisible", 1) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Columns, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("Column", 3) })); 
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Views, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("TableType", 3) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.ViewColumns, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("Column", 3) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Procedures, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Name", 2), new ColumnSpec("RoutineType", 3) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.ProcedureParameters, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Name", 2), new ColumnSpec("ParameterName", 3) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Indexes, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("Name", 3) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.IndexColumns, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("TableUniqueKey", 3), new ColumnSpec("Name", 4) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.ForeignKeys, new ColumnSpec[] { new ColumnSpec("Catalog", 0), new ColumnSpec("Schema", 1), new ColumnSpec("Table", 2), new ColumnSpec("TableForeignKey", 3), new ColumnSpec("ColumnName", 4) }));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.MetaDataCollections, new ColumnSpec[0]));
        restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Restrictions, new ColumnSpec[0]));
        if (ManagedConnection != null) {
          IDataAccess iDAccess = ManagedConnection.GetDataAccess();
          IRelationalDataAccess iRAccess = iDAccess as IRelationalDataAccess;
          if (iRAccess != null) {
            restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Databases, new ColumnSpec[] { new ColumnSpec("Name", 0) }));
            restrictionCollection.Add(new ColumnSet(MetaDataCollectionNames.Users, new ColumnSpec[] { new ColumnSpec("Name", 0) }));
          }
        }
        cachedCollections = restrictionCollection;
      }
      return cachedCollections;
    }

    private ValueList GetListMetadataCollections()
    {
      InitializeCollectionColumns();

      ValueList collection = new ValueList();
      foreach (ColumnSet coll in cachedCollections)
      {
        // Each collection becomes a three-value row with the name followed by coll.Count twice.
        collection.Add(DataStringArray(new String[3] {coll.Name, coll.Count.ToString()
                                                          , coll.Count.ToString()}));
      }
      return collection;
    }

    private ValueList GetListRestrictions()
    {
      InitializeCollectionColumns();

      ValueList restrictionsCollection = new ValueList();
      foreach (ColumnSet coll in cachedCollections)
      {
        ColumnSpec[] schemaParts = coll.Columns;
        foreach (ColumnSpec sp in schemaParts)
        {
          // Emits the collection name, the part's Name, Alias and Width as text. Tables, with four
          // ColumnSpecs, yields four rows.
          restrictionsCollection.Add(DataStringArray(
            new String[4]{coll.Name, 
                               sp.Name , sp.Alias
                              , sp.Width.ToString()   
            }));
        }
      }
      return restrictionsCollection;
    }

    /// <summary>
    /// A single column with a Formula is enough to need a MetadataFormulaBuilder. With none, null
    /// is returned and no builder is set.
    /// </summary>
    private FormulaBuilder CreateFormulaBuilder(ColumnDefinition4[] dataColumns)
    {
      for (int i = 0; i < dataColumns.Length; i++)
      {
        if (dataColumns[i].Formula != null)
          return new MetadataFormulaBuilder();
      }
      return null;
    }

    /// <summary>
    /// Matches by alias, or by column name when StringUtil.Xh reports true for the alias. Returns
    /// the first match, or -1 when none matches or the array is null.
    /// </summary>
    private int GetIndexInArray(ColumnInfo[] columns, String name)
    {
      if (columns == null)
        return -1;
      for (int i = 0; i < columns.Length; i++)
      {
        if (StringUtil.Xh(columns[i].GetColumnAlias())) {
          if (StringUtil.sx(columns[i].GetColumnName(), name))
            return i;
        } else {
          if (StringUtil.sx(columns[i].GetColumnAlias(), name))
            return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Wraps string values as one in-memory row for GetSchemaData.
    /// </summary>
    private ValueList DataStringArray(params String[] values)
    {
      ValueList row = new ValueList();
      for (int i = 0; i < values.Length; i++)
        row.Add(values[i]);
      return row;
    }

    /// <summary>
    /// Maps each query column to the index of the data definition with the same Name, or -1 when
    /// none matches. If several match, the last one wins.
    /// </summary>
    private int[] BuildColumnMap(ColumnDefinition4[] dataColumns, String[] queryColumns)
    {
      int[] iDataToRestrictionsMap = new int[queryColumns.Length];

      for (int i = 0; i < queryColumns.Length; i++)
      {
        iDataToRestrictionsMap[i] = -1;
        for (int j = 0; j < dataColumns.Length; j++)
        {
          if (StringUtil.sx(queryColumns[i], dataColumns[j].Name))
          {
            iDataToRestrictionsMap[i] = j;
          }
        }
      }
      return iDataToRestrictionsMap;
    }

    /// <summary>
    /// Produces the comma-separated select list. A definition with Alias "TableName" and Name
    /// "TABLE_NAME" becomes "TableName as TABLE_NAME", and a formula definition uses its Comment as
    /// the function name.
    /// </summary>
    private String GeneratedDataColumns(ColumnDefinition4[] dataColumns) {
      StringBuilder columns = new StringBuilder();

      foreach (ColumnDefinition4 metadata in dataColumns)
      {
        if (columns.Length > 0)
          columns.Append(",");

        if (metadata.Formula != null)
        {
          columns.Append(metadata.Comment + "() as " + metadata.Name);
        }
        else
          columns.Append(metadata.Alias + " as " + metadata.Name);
      }

      return columns.ToString();
    }

    /// <summary>
    /// Formats restrictions for log messages: {"a", null} becomes 'a',null.
    /// </summary>
    private String GetArrayAsString(String[] restrictions)
    {
      StringBuilder buf = new StringBuilder();
      foreach (String r in restrictions)
      {
        if (buf.Length != 0) buf.Append(",");
        buf.Append((r == null) ? "null" : "'" + r + "'");
      }
      return buf.ToString();
    }

    /// <summary>
    /// Returns the values in slot order, with nulls for the slots left unset. Flags are
    /// "True"/"False" from bool.ToString, except the literal "TRUE" entries. Example: Int32 gives
    /// IsFixedLength "True", IsFixedPrecisionScale "True", IsUnsigned "False" and null create
    /// format, while String gives IsFixedLength "False" and a quote for both create slots.
    /// </summary>
    private ValueList GetSchemaDataDataTypeRow(String datatype) {
      Type t = SchemaDefinitions.ParseSqlType(datatype);

      ValueList values = new ValueList();
      values.Add((String)datatype);              //TypeName
      values.Add((int)DataConnectionHelper.ToDbType(t));              //ProviderDbType
      values.Add(null);
      values.Add(null);
      values.Add(null);
      values.Add((String)t.ToString());              //DataType
      values.Add(null);
      values.Add((String)"TRUE");              //IsSearchable
      values.Add(null);
      values.Add(null);
      // Only strings count as variable length; every other type is reported as fixed length.
      values.Add((String)(!Object.Equals(t, typeof(String))).ToString());              //IsFixedLength
      values.Add(null);
      values.Add((String)(t.IsPrimitive ||
         Object.Equals(t, typeof(String))).ToString());              //IsFixedPrecisionScale
      values.Add(null);
      values.Add((String)"TRUE");              //IsLong
      values.Add((String)(!Object.Equals(t, typeof(Object))).ToString());              //AllowsNull
      values.Add(null);
      values.Add((String)((Object.Equals(t, typeof(byte)) ||
        Object.Equals(t, typeof(ushort)) ||
        Object.Equals(t, typeof(uint)) ||
        Object.Equals(t, typeof(ulong)))).ToString());              //IsUnsigned
      // Strings, dates, times and Guids get a single quote in both create slots; other types get
      // nulls.
      if (Object.Equals(t, typeof(String)) ||
        Object.Equals(t, typeof(DateTime)) ||
        Object.Equals(t, typeof(TimeSpan)) ||
        Object.Equals(t, typeof(Guid))) {
        values.Add("'");              //CreateFormat
        values.Add("'");              //CreateParameters
      } else {
        values.Add(null);              //CreateFormat
        values.Add(null);              //CreateParameters
      }
      values.Add(null);  // COLUMN_SIZE
      values.Add(null);  // METADATA COLLECTION NAME

      return values;
    }

    /// <summary>
    /// Created once and reused until Close clears it. Settings parsed from ConnectionKey are copied
    /// in, unless StringUtil.Xh reports true for ConnectionKey.
    /// </summary>
    private PooledConnection GetAlternateConnection() {
      if (alternateConnection == null) {
        alternateConnection = new PooledConnection("ADO Alternative");
        if (!StringUtil.Xh(ConnectionKey)) {
          ColumnCollection props = DataConnectionHelper.ParseToMap(ConnectionKey);
          IValueSource keys = props.G();
          while (keys.YO()) {
            String key = (String)keys.Yi();
            Object value = props.W(key);
            alternateConnection.SetConnectionValue(key, value);
          }
        }
      }
      return alternateConnection;
    }

    /// <summary>
    /// Messages are passed to the pooled connection with their level and are dropped while no
    /// connection is open.
    /// </summary>
    private void LogMessage(String message, int level) {
      if (ManagedConnection != null)
        ManagedConnection.SetIntProperty(message, level);
    }

    /// <summary>
    /// LogEventHandler uses this signature; IIntSink.L supplies this object as the sender.
    /// </summary>
    public delegate void ConnectionEventHandler(object sender, StatusEventArgs e);
  }
}
