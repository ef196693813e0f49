/*
 * An abstract ADO.NET connection that rents a pooled inner connection in Open and hands it back in
 * Close, answers schema requests by name, and relays trace and transform events from the inner
 * connection to its delegate fields. A schema request first passes ValidateRestrictions, which
 * checks the collection name and restriction count against a catalog built on first use. A
 * per-collection builder then turns the positional restrictions into filters for QuerySystemTable,
 * or assembles fixed rows through BuildStaticResult, and GetSchema2 converts the result into a
 * DataTable. The catalog and the data type rows are static, so every instance shares them.
 * Logging, schema queries and commands depend on Open having set InnerConnection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;

namespace SqlFunctions {
/// <summary>
/// Subclasses supply the connection string builder and the data connection. Every query built here
/// runs on that data connection, not on InnerConnection directly.
/// </summary>
public abstract class AdoConnection : DbConnection, ILineWriter, ITransformListener {
  /// <summary>
  /// Has the same value, 5, that each schema builder passes to Log as a literal.
  /// </summary>
  public const int DefaultTraceLevel = 5;
  /// <summary>
  /// Filled once by GetDataTypes and then reused by every instance, so a change to the configured
  /// type extension only shows after the process restarts.
  /// </summary>
  private static ObjectList dataTypeRows;
  /// <summary>
  /// Built by GetSchemaCollections on first use. ValidateRestrictions, BuildMetadataCollectionRows
  /// and BuildRestrictionRows all walk it in the same insertion order.
  /// </summary>
  private static ObjectList schemaCollections;
  /// <summary>
  /// Open registers this object as the inner connection's trace sink only when this delegate is
  /// already set, so a handler added after Open is hooked up by the next Open.
  /// </summary>
  internal  InfoMessageHandler2 InfoMessageHandler;
  /// <summary>
  /// Both transform delegates are called through DynamicInvoke with (this, args), so an assigned
  /// delegate must take exactly two parameters that accept those values.
  /// </summary>
  internal  System.Delegate TransformStartHandler;
  internal  System.Delegate TransformCompleteHandler;
  /// <summary>
  /// Created from DataConnection on the first GetCachedInfo call and kept for the life of this
  /// instance.
  /// </summary>
  private IFieldFactory fieldFactory;
  /// <summary>
  /// Null while closed. Log, BuildRestrictionMap, ThrowIfOpened and TestConnection2 each test it
  /// for null before use.
  /// </summary>
  internal  PooledConnection InnerConnection;
  internal  string PoolKey;
  /// <summary>
  /// Passed to the pool on each Acquire. Open also copies the properties of a previous inner
  /// connection back into it before releasing that connection.
  /// </summary>
  internal  PropertyMap ConnectionOptions;
  
  public  AdoConnection() {
    ConnectionOptions=new PropertyMap();
  }
  public delegate void  InfoMessageHandler2(object sender,ColumnEventArgs args);
  /// <summary>
  /// Holds values for property names other than Timeout and FlatProcedureResults, keyed by the
  /// lower-cased name. It lives on this instance and is never handed to the pool.
  /// </summary>
  private Hashtable propertyValues=new Hashtable();
  internal abstract DbConnectionStringBuilder ConnString{get;}
  internal abstract ConnectionBase DataConnection{get;}
  /// <summary>
  /// Builds a name-to-value map from the last row of the inner connection's settings results. A
  /// field seen once is keyed by its own name, and a repeated field gets 1-based "#n" keys. For a
  /// field "a:b" whose prefix "a" is in the prefix list, and where "b" is not itself a field, two
  /// occurrences give the keys "a:b#1", "b#1", "a:b#2" and "b#2". The map is empty when there is no
  /// inner connection, no settings, or no result rows.
  /// </summary>
  internal Hashtable BuildRestrictionMap(){
    Hashtable map=new Hashtable();
    ResultState state=(InnerConnection==null)?(null):(InnerConnection.GetSettings());
    ItemList<ResultRow> results=(state==null)?(null):(state.GetResults());
    if(results==null||results.Count==0){
      return map;
    }
    // Only the last row counts; earlier result rows are ignored.
    ResultRow row=results[results.Count  - 1];
    // The row must be an RssItem, or this cast throws. The list taken from it decides which field
    // prefixes may produce an alias.
    ObjectList prefixes=((RssItem)(row)).GetItem().f();
    List<string> fieldNames=new List<string>(row.GetFieldNames());
    foreach(string field in row.GetFieldNames()){
      string alias=null;
      string prefix=null;
      // The split happens at the first colon, so "x:y:z" gives the prefix "x" and the alias "y:z".
      // A field with no colon never gets an alias.
      int colon=field.IndexOf(":");
      if(colon>-1){
        prefix=field.Substring(0,colon);
        alias=field.Substring(colon  + 1);
        if(!(prefixes.Contains(prefix))){
          alias=null;
        }
      }
      
      for(int index=0; index<row.CountByName(field); index++) {
        // The alias is added only when it is not already a field name of its own. Otherwise the
        // alias key could collide with that field's key, and Hashtable.Add would throw. An alias
        // already taken by a field with another prefix keeps its first value.
        bool addAlias=!(alias==null||fieldNames.Contains(alias));
        if(row.CountByName(field)==1){
          if(addAlias&&!map.ContainsKey(alias)){
            map.Add(alias,row.GetNamedOccurrence(field,index));
          }
          map.Add(field,row.GetNamedOccurrence(field,index));
        } else {
          // The suffix uses index + 1, so the first occurrence is "#1", not "#0".
          if(addAlias&&!map.ContainsKey(alias  + "#"  + (index  + 1))){
            map.Add(alias  + "#"  + (index  + 1),row.GetNamedOccurrence(field,index));
          }
          map.Add(field  + "#"  + (index  + 1),row.GetNamedOccurrence(field,index));
        }
      }
    }
    
    return map;
  }
  /// <summary>
  /// Validation runs before the try block, so an unknown collection or too many restrictions
  /// reaches the caller without going through the error helper's wrapping. The collection name is
  /// matched case-insensitively, and every name in the catalog has a branch here.
  /// DataSourceInformation returns its table directly and skips ToDataTable.
  /// </summary>
  internal DataTable GetSchema2(string collectionName, string[] restrictions){
    ValidateRestrictions(collectionName,restrictions);
    EvdeFen.Sql.IResultSet results=null;
    // A null or empty array becomes a one-element array holding null. Builders that read
    // restrictions[0] then get null, which QuerySystemTable treats as no filter.
    if(!(restrictions!=null&&restrictions.Length!=0)){
      restrictions=new string[1];
    }
    try {
      if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ColumnsName)){
        results=GetColumns(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ConnectionPropertiesName)){
        results=GetConnectionProperties(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.DataSourceInformationName)){
        return GetDataSourceInformation();
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.DataTypesName)){
        results=GetDataTypes();
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ForeignKeysName)){
        results=GetForeignKeys(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.IndexColumnsName)){
        results=GetIndexColumns(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.IndexesName)){
        results=GetIndexes(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.MetaDataCollectionsName)){
        results=GetMetadataCollections();
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ProcedureParametersName)){
        results=GetProcedureParameters(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ProceduresName)){
        results=GetProcedures(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ReservedWordsName)){
        results=GetReservedWords();
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.TablesName)){
        results=GetTables(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ViewColumnsName)){
        results=GetViewColumns(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.ViewsName)){
        results=GetViews(restrictions);
      } else if(Utilities.EqualsIgnoreCase(collectionName,SchemaCollectionNames.RestrictionsName)){
        results=GetRestrictions();
      }
      
      // A builder that returns null yields an empty DataTable with no name and no columns.
      if(results==null){
        return new DataTable();
      }
      return SchemaDefinitions.ToDataTable(results,collectionName);
    }catch (Exception ex) {
      // Every failure from a builder or from ToDataTable is rethrown wrapped by the error helper.
      throw (SnowflakeErrors.WrapException(ex));
    }
  }
  /// <summary>
  /// When disposing, Close returns the inner connection to the pool before the base class disposes.
  /// </summary>
  protected override void Dispose(bool disposing){
    if(disposing){
      Close();
    }
    base.Dispose(disposing);
  }
  /// <summary>
  /// Reopening while an inner connection is held swaps it out. The old connection's properties are
  /// first copied into ConnectionOptions, then the old connection is released, and a new one is
  /// acquired with the updated options.
  /// </summary>
  public override void Open() {
    if(InnerConnection!=null){
      IObjectHolder keys=InnerConnection.connectionProperties.GetCount();
      // The loop runs while the holder reports IsDirty and takes one key per GetObject call. Each
      // value read from the old connection replaces that option.
      while(keys.IsDirty()){
        string key=(string)keys.GetObject();
        ConnectionOptions.ReplaceValue(key,InnerConnection.connectionProperties.t(key));
      }
      ConnectionPoolManager.GetInstance().ReleaseConn(InnerConnection);
      InnerConnection=null;
    }
    
    // The pool manager must return a PooledConnection here, or the cast throws.
    InnerConnection=(PooledConnection)ConnectionPoolManager.GetInstance().Acquire(ProviderMetadata.TargetFrameworkName,PoolKey,ConnectionOptions);
    if(InfoMessageHandler!=null){
      InnerConnection.SetTraceSink(this);
    }
    // Either transform delegate is enough to register this object, because OnTransforming and
    // OnTransformed each check their own delegate.
    if((TransformStartHandler!=null)||(TransformCompleteHandler!=null)){
      InnerConnection.SetConnectionHandler(this);
    }
    // This step is skipped when the inner connection reports no pool.
    if(InnerConnection.GetPool()!=null){
      InnerConnection.GetPool().g(ConnString);
    }
  }
  /// <summary>
  /// The reference is cleared after release, so ThrowIfOpened and TestConnection2 then treat the
  /// connection as not opened, and Log stops writing.
  /// </summary>
  public override void Close() {
    ConnectionPoolManager.GetInstance().ReleaseConn(InnerConnection);
    InnerConnection=null;
  }
  /// <summary>
  /// Guarded by State: on a closed connection it throws code 201 and does not reach CommitWork.
  /// That closed-state error and any CommitWork failure are both rethrown wrapped.
  /// </summary>
  public virtual void ExecuteOnConnection() {
    try {
      if(State!=ConnectionState.Open){
        throw (SnowflakeErrors.CreateDbError(201,SnowflakeErrors.FormatMessage("Cannot execute a command on a closed connection.",new object[0]),new object[0]));
      }
      ((ConnectionBase)InnerConnection).CommitWork();
    }catch (Exception ex) {
      throw (SnowflakeErrors.WrapException(ex));
    }
  }
  /// <summary>
  /// Uses the same guard and wrapping as ExecuteOnConnection, but calls RollbackWork on the inner
  /// connection.
  /// </summary>
  public virtual void ExecuteCommandCore() {
    try {
      if(State!=ConnectionState.Open){
        throw (SnowflakeErrors.CreateDbError(201,SnowflakeErrors.FormatMessage("Cannot execute a command on a closed connection.",new object[0]),new object[0]));
      }
      InnerConnection.RollbackWork();
    }catch (Exception ex) {
      throw (SnowflakeErrors.WrapException(ex));
    }
  }
  /// <summary>
  /// Throws code 200 only when an inner connection exists and reports connected. A closed or
  /// never-opened connection passes.
  /// </summary>
  internal void ThrowIfOpened() {
    if(InnerConnection!=null&&InnerConnection.IsConnected()){
      throw (SnowflakeErrors.CreateDbError(200,ErrorFactory.Q("The connection string cannot be modified after the connection has been opened.",new object[0]),null));
    }
  }
  /// <summary>
  /// Throws code 201 unless an inner connection exists and reports connected, then runs the inner
  /// connection's own test. Exceptions from that test are not wrapped here.
  /// </summary>
  internal void TestConnection2() {
    if(!(InnerConnection!=null&&InnerConnection.IsConnected())){
      throw (SnowflakeErrors.CreateDbError(201,SnowflakeErrors.FormatMessage("A connection must be opened before it can be tested.",new object[0]),new object[0]));
    }
    ((ConnectionBase)InnerConnection).TestConnection();
  }
  /// <summary>
  /// Timeout is routed to the data connection's timeout, and FlatProcedureResults to its
  /// deferred-open flag, which reads back as "True" or "False". Any other name goes to
  /// propertyValues. A check on the entry decides whether a branch returns the current value or
  /// stores a new one, and a store always returns an empty string.
  /// </summary>
  internal string ResolveConnectionProperty(ConnectionConfig entry) {
    if(entry.Q("Timeout")){
      if(entry.e()){
        return Utilities.IntToString(DataConnection.GetTimeout());
      }
      DataConnection.SetConnectionProperty("Timeout",entry.g());
    } else if(entry.Q("FlatProcedureResults")){
      if(entry.e()){
        return (DataConnection.GetDeferredOpen())?("True"):("False");
      }
      DataConnection.SetDeferredOpen(entry.h());
    } else {
      // Lower-casing makes the keys case-insensitive, so "MyProp" and "MYPROP" share one slot.
      string key=Utilities.ToLowerInvariant(entry.B());
      if(propertyValues.ContainsKey(key)){
        if(entry.e()){
          return (string)propertyValues[(key)];
        }
        propertyValues[(key)]=entry.D();
      } else {
        // Reading a name that was never stored returns an empty string, not null.
        if(entry.e()){
          return "";
        }
        propertyValues.Add(key,entry.D());
      }
    }
    
    return "";
  }
  /// <summary>
  /// The statement comes from the per-instance factory, so the first command built also creates
  /// that factory.
  /// </summary>
  internal DataStatementBase CreateCommandFor(int commandType, string commandText) {
    DataStatementBase statement=GetCachedInfo().CreateField(DataConnection,commandType,commandText);
    return statement;
  }
  internal IFieldFactory GetCachedInfo() {
    if(fieldFactory==null){
      fieldFactory=DataConnection.CreateProvider();
    }
    
    return fieldFactory;
  }
  internal ConnectionBase GetServerConnection() {
    ConnectionBase connection=DataConnection;
    return connection;
  }
  /// <summary>
  /// Empty hook that subclasses may override.
  /// </summary>
  internal  virtual void Initialize() {
  }
  /// <summary>
  /// With fewer than three restrictions, only the first is used, as the table name. Three or four
  /// give catalog, schema and table, and a fourth adds the column. For example, {"db","s","t","c"}
  /// filters on all four. GetSchema2 always passes at least one element, and validation caps
  /// Columns at four.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetColumns(string[] restrictions) {
    Log("ADOConnectionImpl.GetColumns(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    string column=null;
    if(restrictions.Length<3){
      table=restrictions[0];
    } else if(restrictions.Length==3||restrictions.Length==4){
      catalog=restrictions[0];
      schema=restrictions[1];
      table=restrictions[2];
    }
    
    if(restrictions.Length==4){
      column=restrictions[3];
    }
    
    // These names are matched against the column definitions by MapColumnIndexes to find the
    // external column used in the WHERE clause. Filters whose value is null or empty are left out
    // of the query.
    string[] names=new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME","ColumnName"};
    string[] values=new string[]{catalog,schema,table,column};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_tablecolumns",names,values,SchemaDefinitions.ColumnsSchemaColumns);
    return results;
  }
  /// <summary>
  /// Delegates to GetTablesOrViews, where a fourth restriction chooses between tables, views or
  /// both.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetTables(string[] restrictions) {
    Log("ADOConnectionImpl.GetTables(" + FormatRestrictions(restrictions)  + ")",5);
    EvdeFen.Sql.IResultSet results=GetTablesOrViews(restrictions,SchemaDefinitions.TablesSchemaColumns);
    return results;
  }
  /// <summary>
  /// Validation allows four restrictions here, but only the first three are read, so a TableType
  /// value has no effect on views.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetViews(string[] restrictions) {
    Log("ADOConnectionImpl.GetViews(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    if(restrictions.Length<3){
      table=restrictions[0];
    } else {
      catalog=restrictions[0];
      schema=restrictions[1];
      table=restrictions[2];
    }
    
    string[] names=new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"};
    string[] values=new string[]{catalog,schema,table};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_views",names,values,SchemaDefinitions.ViewsSchemaColumns);
    return results;
  }
  /// <summary>
  /// A single restriction is read as the procedure name, not the catalog. Three give catalog,
  /// schema and procedure.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetProcedures(string[] restrictions) {
    Log("ADOConnectionImpl.GetProcedures(" + FormatRestrictions(restrictions)  + ")",5);
    string procedure=null;
    string catalog=null;
    string schema=null;
    if(restrictions.Length<3){
      procedure=restrictions[0];
    } else if(restrictions.Length==3){
      catalog=restrictions[0];
      schema=restrictions[1];
      procedure=restrictions[2];
    }
    
    string[] names=new string[]{"CatalogName","SchemaName","ProcedureName"};
    string[] values=new string[]{catalog,schema,procedure};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_procedures",names,values,SchemaDefinitions.ProceduresSchemaColumns);
    return results;
  }
  /// <summary>
  /// Only lengths 1 and 3 set filters; with exactly two restrictions no branch matches and every
  /// filter stays null. The raw rows are then merged so that each procedure and parameter name pair
  /// appears once.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetProcedureParameters(string[] restrictions) {
    Log("ADOConnectionImpl.GetProcedureParameters(" + FormatRestrictions(restrictions)  + ")",5);
    string procedure=null;
    string catalog=null;
    string schema=null;
    if(restrictions.Length==1){
      procedure=restrictions[0];
    } else if(restrictions.Length==3){
      catalog=restrictions[0];
      schema=restrictions[1];
      procedure=restrictions[2];
    }
    
    string[] names=new string[]{"CatalogName","SchemaName","ProcedureName"};
    string[] values=new string[]{catalog,schema,procedure};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_procedureparameters",names,values,SchemaDefinitions.ProcedureParametersColumns);
    // When the query yields no result set or no metadata, the unmerged result is returned as is.
    if(results==null){
      return results;
    }
    EvdeFen.Sql.ColumnInfo[] columns=results.GetMetadata();
    if(columns==null){
      return results;
    }
    // The merged set reuses the source metadata, so its columns and ordinals match the raw query.
    MetaResultSet merged=new MetaResultSet(results.GetMetadata());
    ColumnInfoCollection columnInfo=new ColumnInfoCollection(results.GetMetadata());
    int nameOrdinal=columnInfo.GetOrdinalByName("PARAMETER_NAME");
    int procedureOrdinal=columnInfo.GetOrdinalByName("SPECIFIC_NAME");
    int modeOrdinal=columnInfo.GetOrdinalByName("PARAMETER_MODE");
    Hashtable seen=new Hashtable();
    // Keys are upper-cased, so names differing only in case merge. For example, rows
    // ("P1","X","IN") and then ("p1","x","OUT") leave one row for P1,X with mode INOUT.
    while(results.Next()){
      // A null parameter name, as on a function's return-value row, counts as an empty name.
      string parameterName=((string)(results.GetValue(nameOrdinal,16)) ?? "").ToUpperInvariant();
      string procedureName=((string)(results.GetValue(procedureOrdinal,16))).ToUpperInvariant();
      string key=procedureName  + ","  + (parameterName);
      if(!(seen.ContainsKey(key))){
        // The first row for a key is copied value by value into a new list. That list is both
        // stored in seen and passed to merged.
        ObjectList row=new ObjectList();
        for(int index=0; index<columns.Length; index++) {
          row.Add(results.GetValue(index));
        }
        
        seen.Add(key,row);
        merged.J(row);
        continue;
      }
      
      string mode=(string)(results.GetValue(modeOrdinal,16));
      ObjectList existing=(ObjectList)(seen[(key)]);
      string existingMode=(string)(existing.GetItem(modeOrdinal));
      // Only an IN and OUT pair, in either order, becomes INOUT. Other duplicates, such as IN
      // twice, are dropped without changing the kept row. The change is made on the list held in
      // seen, the same object given to merged.
      if((Utilities.EqualsIgnoreCase(mode,"IN")&&Utilities.EqualsIgnoreCase(existingMode,"OUT"))||(Utilities.EqualsIgnoreCase(mode,"OUT")&&Utilities.EqualsIgnoreCase(existingMode,"IN"))){
        existing.SetAt(modeOrdinal,"INOUT");
      }
    }
    
    return merged;
  }
  /// <summary>
  /// Runs "SELECT * FROM table" on the data connection with a LIKE filter for each non-empty value,
  /// then wraps the rows with column metadata taken from a second, parsed "SELECT external as name"
  /// statement. Filter values travel as parameters, so "%" and "_" in a restriction act as LIKE
  /// wildcards. Table and column names are joined into the SQL text. Passing null names or values
  /// gives an unfiltered query.
  /// </summary>
  private EvdeFen.Sql.IResultSet QuerySystemTable(string table, string[] names, string[] values, ColumnDefinition2[] columns) {
    EvdeFen.Sql.QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
    string query="SELECT * FROM "  + table  + " ";
    string selectQuery="SELECT "  + BuildSelectList(columns)  + " FROM "  + table  + " ";
    if(names!=null&&values!=null){
      // Names and values are paired by position, so their lengths must match; otherwise the call
      // throws code 500.
      if(values.Length!=names.Length){
        throw (SnowflakeErrors.CreateDbError(500,SnowflakeErrors.FormatMessage("Invalid parameters.",new object[0]),new object[0]));
      }
      int[] indexes=MapColumnIndexes(columns,names);
      bool first=true;
      for(int index=0; index<names.Length; index++) {
        if(string.IsNullOrEmpty(values[index])){
          continue;
        }
        
        string name=names[index];
        // A name with no matching column definition is used as written in the WHERE clause.
        if(indexes[index]!=-1){
          name=columns[indexes[index]].ExternalName;
        }
        
        if(first){
          // Parameters are numbered by their position in names, so skipped filters leave gaps. For
          // values {null,"s","t"} the clause becomes "WHERE <schema column> LIKE @p1 AND <table
          // column> LIKE @p2".
          query+=" WHERE "  + name  + " LIKE @p"  + (index);
          first=false;
        } else {
          query+=" AND "  + name  + " LIKE @p"  + (index);
        }
        
        parameters.Add(new EvdeFen.Sql.QueryParameter("p"  + (index),values[index]));
      }
      
    }
    
    DataStatementBase statement=new DataAccessTableResult(false);
    statement.SetConnection(DataConnection);
    statement.SetQuery(EvdeFen.Sql.SqlParser.Parse(query));
    statement.SetCommandType(1);
    statement.RefreshTable();
    statement.SetParameters(parameters);
    int fetchSize=statement.GetFetchSize();
    // A disconnected data connection throws code 201 only when the value from GetFetchSize has bit
    // value 2 set. Otherwise execution is attempted anyway.
    if(!(DataConnection.IsConnected())){
      if((fetchSize&2)>0){
        throw (SnowflakeErrors.CreateDbError(201,null,new object[0]));
      }
    }
    
    EvdeFen.Sql.IResultSet results=statement.Execute(statement.GetCommandParameters());
    // This parsed select list is never executed. The visitor attaches the column definitions to
    // it, and the wrapper uses it to present the executed rows under the definition names.
    EvdeFen.Sql.SqlParser parser=EvdeFen.Sql.SqlParser.Parse(selectQuery);
    parser.GetStatement().Accept(new ColumnMetadataVisitor(DataConnection,columns));
    EvdeFen.Sql.IResultSet wrapped=new ResultSetWrapper(results,parser.GetStatement(),(IConnectionExt)DataConnection);
    return wrapped;
  }
  /// <summary>
  /// Returns the first column of the first row as text. If there are no rows or the value is null,
  /// it returns an empty string.
  /// </summary>
  private string ExecuteScalarString(string sql) {
    DataStatementBase statement=CreateCommandFor(1,sql);
    EvdeFen.Sql.IResultSet results=statement.Execute(statement.GetCommandParameters());
    if(results.Next()){
      object value=results.GetValue(0);
      if(value==null){
        return "";
      }
      return value.ToString();
    }
    
    return "";
  }
  /// <summary>
  /// The collection name is compared case-insensitively against the catalog. The allowed
  /// restriction count is the number of restriction specs in that entry, so Tables accepts up to
  /// four and DataTypes none. A null restrictions array passes the count check.
  /// </summary>
  private void ValidateRestrictions(string collectionName, string[] restrictions) {
    GetSchemaCollections();
    bool found=false;
    int maxRestrictions=-1;
    foreach(ColumnGroup collection in schemaCollections) {
      if(!(Utilities.EqualsIgnoreCase(collection.Name,collectionName))){
        continue;
      }
      
      found=true;
      maxRestrictions=collection.Columns.Length;
      break;
    }
    
    if(!(found)){
      throw (SnowflakeErrors.CreateDbError(500,string.Format("The requested collection ({0}) is not defined.",collectionName),new object[0]));
    }
    
    if(restrictions!=null&&restrictions.Length>maxRestrictions){
      throw (SnowflakeErrors.CreateDbError(500,string.Format("More restrictions were provided than the requested schema ('{0}') supports.",collectionName),new object[0]));
    }
    
  }
  /// <summary>
  /// A fourth restriction picks the source. Null searches the combined tables-and-views table,
  /// "TABLE" or "BASE TABLE" searches tables, and "VIEW" searches views, all compared
  /// case-insensitively. For example, {"db","s","t","VIEW"} queries views filtered on db, s and t.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetTablesOrViews(string[] restrictions, ColumnDefinition2[] columns) {
    string table=null;
    string catalog=null;
    string schema=null;
    if(restrictions!=null&&restrictions.Length>0){
      // The copy has room for four entries, which matches the four-restriction cap that validation
      // sets for Tables and Views.
      string[] copy=new string[4];
      restrictions.CopyTo(copy,0);
      if(restrictions.Length<3){
        table=copy[0];
      } else {
        catalog=restrictions[0];
        schema=restrictions[1];
        table=restrictions[2];
      }
    }
    
    int kind=0;
    if(restrictions.Length>3){
      if(restrictions[3]==null){
        kind=0;
      } else if(string.Compare("TABLE",restrictions[3],true)==0||string.Compare("BASE TABLE",restrictions[3],true)==0){
        kind=1;
      } else if(string.Compare("VIEW",restrictions[3],true)==0){
        kind=2;
      } else {
        // Any other table type returns sys_tables with no filters at all, so the catalog, schema
        // and table restrictions are dropped too.
        return QuerySystemTable("sys_tables",null,null,columns);
      }
    }
    
    string[] names=new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"};
    string[] values=new string[]{catalog,schema,table};
    switch (kind){
      case 1:{
        return QuerySystemTable("sys_tables",names,values,columns);
      }
      case 2:{
        return QuerySystemTable("sys_views",names,values,columns);
      }
      default:{
        // With no type given, the combined source is wrapped in a ViewResultSet before it is
        // returned.
        ViewResultSet combined=new ViewResultSet();
        combined.A(QuerySystemTable("sys_tablesviews",names,values,columns));
        return combined;
      }
    }
  }
  /// <summary>
  /// Uses the same restriction mapping as GetColumns, but reads sys_viewcolumns with the
  /// view-column definitions.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetViewColumns(string[] restrictions) {
    Log("ADOConnectionImpl.GetViewColumns(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    string column=null;
    if(restrictions.Length<3){
      table=restrictions[0];
    } else if(restrictions.Length==3||restrictions.Length==4){
      catalog=restrictions[0];
      schema=restrictions[1];
      table=restrictions[2];
    }
    
    if(restrictions.Length==4){
      column=restrictions[3];
    }
    
    string[] names=new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME","ColumnName"};
    string[] values=new string[]{catalog,schema,table,column};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_viewcolumns",names,values,SchemaDefinitions.ColumnsWithViewColumns);
    return results;
  }
  /// <summary>
  /// Builds a one-row table of fixed descriptive values. Product name and version come from
  /// DataSource and ServerVersion. The quote characters are queried from sys_sqlinfo on every call,
  /// which costs two round trips. The parameter marker format comes from a connection property.
  /// </summary>
  private DataTable GetDataSourceInformation() {
    Log("ADOConnectionImpl.GetDataSourceInformation()",5);
    DataTable table=new DataTable(SchemaCollectionNames.DataSourceInformationName);
    table.Columns.Add(DataSourceInformationKeys.CompositeIdentifierSeparatorPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.DataSourceProductName,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.SupportsQuotedIdentifierParts,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.IdentifierOpenQuote,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.IdentifierCloseQuote,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.DataSourceProductVersion,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.DataSourceProductVersionNormalized,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.GroupByBehavior,typeof(GroupByBehavior));
    table.Columns.Add(DataSourceInformationKeys.IdentifierPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.IdentifierCase,typeof(IdentifierCase));
    table.Columns.Add(DataSourceInformationKeys.OrderByColumnsInSelect,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.ParameterMarkerFormat,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.ParameterMarkerPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.ParameterNameMaxLength,typeof(int));
    table.Columns.Add(DataSourceInformationKeys.ParameterNamePattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.QuotedIdentifierPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.QuotedIdentifierCase,typeof(IdentifierCase));
    table.Columns.Add(DataSourceInformationKeys.StatementSeparatorPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.StringLiteralPattern,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.SupportedJoinOperators,typeof(SupportedJoinOperators));
    table.Columns.Add(DataSourceInformationKeys.SupportsAnsi92Sql,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.ParameterPrefix,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.ParameterPrefixInName,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.SupportsVerifySQL,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.TableSupported,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.ViewSupported,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.UserSupported,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.SchemaSupported,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.CatalogSupported,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.QuotedIdentifierPartsStorageCase,typeof(string));
    table.Columns.Add(DataSourceInformationKeys.CatalogSupportedInDml,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.IdentifierPartsCaseSensitive,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.QuotedIdentifierPartsCaseSensitive,typeof(bool));
    table.Columns.Add(DataSourceInformationKeys.SchemaSupportedInDml,typeof(bool));
    string parameterPattern=null;
    // Without a data connection the parameter pattern stays null, and the marker format falls back
    // to "{0}".
    if(DataConnection!=null){
      parameterPattern=DataConnection.GetConnectionProperty("DSIParameterNamePattern");
    }
    
    DataRow row=table.NewRow();
    row[DataSourceInformationKeys.CompositeIdentifierSeparatorPattern]="\\.";
    row[DataSourceInformationKeys.DataSourceProductName]=DataSource;
    row[DataSourceInformationKeys.SupportsQuotedIdentifierParts]="true";
    row[DataSourceInformationKeys.IdentifierOpenQuote]=GetIdentifierOpenQuote();
    row[DataSourceInformationKeys.IdentifierCloseQuote]=GetIdentifierCloseQuote();
    row[DataSourceInformationKeys.DataSourceProductVersion]=ServerVersion;
    row[DataSourceInformationKeys.DataSourceProductVersionNormalized]=ServerVersion;
    row[DataSourceInformationKeys.GroupByBehavior]="2";
    row[DataSourceInformationKeys.IdentifierPattern]="(^\\[\\p{Lo}\\p{Lu}\\p{Ll}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Nd}@$#_]*$)|(^\\[[^\\]\\0]|\\]\\]+\\]$)|(^\\\"[^\\\"\\0]|\\\"\\\"+\\\"$)";
    row[DataSourceInformationKeys.IdentifierCase]="1";
    row[DataSourceInformationKeys.OrderByColumnsInSelect]="false";
    row[DataSourceInformationKeys.ParameterMarkerFormat]=(string.IsNullOrEmpty(parameterPattern))?("{0}"):(parameterPattern);
    row[DataSourceInformationKeys.ParameterMarkerPattern]="@[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
    // Taken from provider configuration, with 128 used when the setting is absent.
    row[DataSourceInformationKeys.ParameterNameMaxLength]=ProviderConfiguration.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.ParameterNameMaxLength,128);
    row[DataSourceInformationKeys.ParameterNamePattern]="^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
    row[DataSourceInformationKeys.QuotedIdentifierPattern]="(([^\\[]|\\]\\])*)";
    row[DataSourceInformationKeys.QuotedIdentifierCase]="1";
    row[DataSourceInformationKeys.StatementSeparatorPattern]=";";
    row[DataSourceInformationKeys.StringLiteralPattern]="'(([^']|'')*)'";
    row[DataSourceInformationKeys.SupportedJoinOperators]="15";
    row[DataSourceInformationKeys.SupportsAnsi92Sql]=true;
    row[DataSourceInformationKeys.ParameterPrefix]="@";
    row[DataSourceInformationKeys.ParameterPrefixInName]=true;
    row[DataSourceInformationKeys.SupportsVerifySQL]=false;
    row[DataSourceInformationKeys.TableSupported]=true;
    row[DataSourceInformationKeys.ViewSupported]=true;
    row[DataSourceInformationKeys.UserSupported]=false;
    row[DataSourceInformationKeys.SchemaSupported]=true;
    row[DataSourceInformationKeys.CatalogSupported]=true;
    row[DataSourceInformationKeys.QuotedIdentifierPartsStorageCase]="M";
    row[DataSourceInformationKeys.CatalogSupportedInDml]=true;
    row[DataSourceInformationKeys.IdentifierPartsCaseSensitive]=false;
    row[DataSourceInformationKeys.QuotedIdentifierPartsCaseSensitive]=true;
    row[DataSourceInformationKeys.SchemaSupportedInDml]=true;
    table.Rows.Add(row);
    return table;
  }
  /// <summary>
  /// Each row lists a catalog collection and its count, built fresh on each call from the shared
  /// catalog.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetMetadataCollections() {
    Log("ADOConnectionImpl.GetMetadataCollection()",5);
    EvdeFen.Sql.IResultSet results=BuildStaticResult(SchemaDefinitions.MetaDataCollectionsColumns,BuildMetadataCollectionRows());
    return results;
  }
  /// <summary>
  /// Lists one row per restriction spec in the catalog, in catalog order.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetRestrictions() {
    Log("ADOConnectionImpl.GetRestrictions()",5);
    EvdeFen.Sql.IResultSet results=BuildStaticResult(SchemaDefinitions.RestrictionsColumns,BuildRestrictionRows());
    return results;
  }
  /// <summary>
  /// The index name, the fourth restriction that validation allows, is not used as a filter. Only
  /// catalog, schema and table narrow the query.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetIndexes(string[] restrictions) {
    Log("ADOConnectionImpl.GetIndexes(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    if(restrictions!=null&&restrictions.Length>0){
      string[] copy=new string[restrictions.Length];
      restrictions.CopyTo(copy,0);
      if(restrictions.Length<3){
        table=copy[0];
      } else {
        catalog=restrictions[0];
        schema=restrictions[1];
        table=restrictions[2];
      }
    }
    
    string[] names=new string[]{"INDEX_CATALOG","INDEX_SCHEMA","TABLE_NAME"};
    string[] values=new string[]{catalog,schema,table};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_indexes",names,values,SchemaDefinitions.IndexesSchemaColumns);
    return results;
  }
  /// <summary>
  /// Reads the same sys_indexes table as GetIndexes, with the index-column definitions deciding
  /// which columns are returned. The fourth and fifth restrictions are not used as filters.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetIndexColumns(string[] restrictions) {
    Log("ADOConnectionImpl.GetIndexColumns(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    if(restrictions!=null&&restrictions.Length>0){
      string[] copy=new string[restrictions.Length];
      restrictions.CopyTo(copy,0);
      if(restrictions.Length<3){
        table=copy[0];
      } else {
        catalog=restrictions[0];
        schema=restrictions[1];
        table=restrictions[2];
      }
    }
    
    string[] names=new string[]{"INDEX_CATALOG","INDEX_SCHEMA","TABLE_NAME"};
    string[] values=new string[]{catalog,schema,table};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_indexes",names,values,SchemaDefinitions.IndexColumnsSchemaColumns);
    return results;
  }
  /// <summary>
  /// A filter of "TRUE" on IsForeignKey is always applied, so only foreign-key rows of
  /// sys_keycolumns can match. One or two restrictions treat the first as the key name, not the
  /// table. Three give catalog, schema and table, and four add the key name, so
  /// {"db","s","t","FK1"} filters on all four. A fifth restriction is ignored.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetForeignKeys(string[] restrictions) {
    Log("ADOConnectionImpl.GetForeignKeys(" + FormatRestrictions(restrictions)  + ")",5);
    string table=null;
    string catalog=null;
    string schema=null;
    string foreignKey=null;
    if(restrictions.Length<3){
      foreignKey=restrictions[0];
    } else if(restrictions.Length==3){
      catalog=restrictions[0];
      schema=restrictions[1];
      table=restrictions[2];
    } else if(restrictions.Length>=4){
      catalog=restrictions[0];
      schema=restrictions[1];
      table=restrictions[2];
      foreignKey=restrictions[3];
    }
    
    string[] names=new string[]{"IsForeignKey","TABLE_CAT","TABLE_SCHEM","TABLE_NAME","ForeignKeyName"};
    string[] values=new string[]{"TRUE",catalog,schema,table,foreignKey};
    EvdeFen.Sql.IResultSet results=QuerySystemTable("sys_keycolumns",names,values,SchemaDefinitions.ForeignKeysSchemaColumns);
    return results;
  }
  /// <summary>
  /// The type list is computed once per process. If the configured extension object implements
  /// IDataTypeExtension, its type codes are mapped to names; otherwise the default name list is
  /// used. A new result set is built over the shared rows on each call.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetDataTypes() {
    Log("ADOConnectionImpl.GetDataTypes()",5);
    if(dataTypeRows==null){
      ObjectList rows=new ObjectList();
      object extension=ProviderConfiguration.ConfigReader.GetConfigAsObject(EvdeFen.Sql.DbOptions.DataTypeExtensionClass,null);
      string[] typeNames;
      if(extension is EvdeFen.Sql.IDataTypeExtension){
        int[] types=((EvdeFen.Sql.IDataTypeExtension)extension).GetSupportedDataTypes();
        typeNames=new string[types.Length];
        for(int index=0; index<types.Length; index++) {
          typeNames[index]=SchemaDefinitions.GetSqlTypeName(types[index]);
        }
        
      } else {
        typeNames=SchemaDefinitions.GetSqlTypeNames();
      }
      
      for(int index=0; index<typeNames.Length; index++) {
        rows.Add(BuildDataTypeRow(typeNames[index]));
      }
      
      dataTypeRows=rows;
    }
    
    EvdeFen.Sql.IResultSet results=BuildStaticResult(SchemaDefinitions.DataTypesColumns,dataTypeRows);
    return results;
  }
  /// <summary>
  /// Returns the column layout with no rows.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetReservedWords() {
    Log("ADOConnectionImpl.GetReservedWords()",5);
    EvdeFen.Sql.IResultSet results=BuildStaticResult(SchemaDefinitions.ReservedWordsColumns,new ObjectList());
    return results;
  }
  /// <summary>
  /// An empty or missing target reads sys_connection_props unfiltered. Otherwise the provider's
  /// properties for that target are listed, and hidden ones are included only when the second
  /// restriction parses strictly as true.
  /// </summary>
  private EvdeFen.Sql.IResultSet GetConnectionProperties(string[] restrictions) {
    Log("ADOConnectionImpl.GetConnectionProperties(" + FormatRestrictions(restrictions)  + ")",5);
    string target=restrictions.Length>=1?restrictions[0]:(null);
    bool includeInvisible=restrictions.Length>=2&&Utilities.ParseBoolStrict(restrictions[1],false);
    EvdeFen.Sql.IResultSet results;
    if(string.IsNullOrEmpty(target)){
      results=QuerySystemTable("sys_connection_props",null,null,SchemaDefinitions.DataSourceInformationColumns);
    } else {
      ObjectList rows=new ObjectList();
      ProviderPropertyEnumerator properties=new ProviderPropertyEnumerator(target,includeInvisible);
      while(properties.MoveNext()) {
        // Values are positional, twelve per row, in the order DataSourceInformationColumns
        // expects. The eighth is always an empty string, so reordering these adds shifts every
        // later column.
        ObjectList row=new ObjectList();
        row.Add(properties.Field1());
        row.Add(properties.Field4());
        row.Add(properties.Field7());
        row.Add(properties.Field3());
        row.Add(properties.Field2());
        row.Add(properties.Field6());
        row.Add(properties.Field5());
        row.Add("");
        row.Add(properties.Enabled());
        row.Add(properties.Field9());
        row.Add(properties.Field10());
        row.Add(properties.Field11());
        rows.Add(row);
      }
      
      results=BuildStaticResult(SchemaDefinitions.DataSourceInformationColumns,rows);
    }
    
    return results;
  }
  /// <summary>
  /// Each call runs a query on the server; nothing is cached.
  /// </summary>
  private string GetIdentifierOpenQuote() {
    return ExecuteScalarString("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
  }
  private string GetIdentifierCloseQuote() {
    return ExecuteScalarString("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
  }
  /// <summary>
  /// Builds an in-memory result. The query "SELECT col, ... FROM TABLE_EMPTY" is only parsed so the
  /// visitor and wrapper get column metadata; it is never executed. Each row must supply one value
  /// per column, in column order. Any failure is rethrown wrapped.
  /// </summary>
  private ResultSetWrapper BuildStaticResult(ColumnDefinition2[] columns, ObjectList rows) {
    try {
      EvdeFen.Sql.MetaInfo[] metadata=new EvdeFen.Sql.MetaInfo[columns.Length];
      StringBuilder query=new StringBuilder();
      query.Append("SELECT ");
      for(int index=0; index<columns.Length; index++) {
        if(index>0){
          query.Append(", ");
        }
        
        query.Append(columns[index].Name);
        // Each column's metadata takes its name as both labels and its size from the definition.
        metadata[index]=new EvdeFen.Sql.MetaInfo(-1,"","","","",columns[index].Name,columns[index].Name,columns[index].Size,0,2000,0,0,false,false,false,true,true,false,false,null,null,null);
      }
      
      query.Append(" FROM TABLE_EMPTY");
      EvdeFen.Sql.SqlParser parser=EvdeFen.Sql.SqlParser.Parse(query.ToString());
      parser.GetSelect().Accept(new ColumnMetadataVisitor(DataConnection,columns));
      MetaResultSet results=new MetaResultSet(metadata);
      foreach(object row in rows) {
        results.J((ObjectList)(row));
      }
      
      return new ResultSetWrapper(results,parser.GetStatement(),(IConnectionExt)DataConnection);
    }catch (Exception ex) {
      throw (SnowflakeErrors.WrapException(ex));
    }
  }
  private ObjectList ToRow(string[] values) {
    ObjectList row=new ObjectList();
    int index=0;
    while(index<values.Length) {
      row.Add(values[index]);
      index++;
    }
    
    return row;
  }
  /// <summary>
  /// Joins the definitions as "external as name" pairs. For example, (EXT_A, A) and (EXT_B, B) give
  /// "EXT_A as A,EXT_B as B".
  /// </summary>
  private string BuildSelectList(ColumnDefinition2[] columns) {
    StringBuilder builder=new StringBuilder();
    foreach(ColumnDefinition2 column in columns) {
      if(builder.Length!=0){
        builder.Append(",");
      }
      
      builder.Append(column.ExternalName + " as " + (column.Name));
    }
    
    return builder.ToString();
  }
  /// <summary>
  /// For each filter name, returns the index of the column definition with the same name, ignoring
  /// case, or -1 if none. The inner loop does not stop at a match, so the last matching definition
  /// wins.
  /// </summary>
  private int[] MapColumnIndexes(ColumnDefinition2[] columns, string[] names) {
    int[] indexes=new int[names.Length];
    for(int nameIndex=0; nameIndex<names.Length; nameIndex++) {
      indexes[nameIndex]=-1;
      for(int columnIndex=0; columnIndex<columns.Length; columnIndex++) {
        if(!(Utilities.EqualsIgnoreCase(names[nameIndex],columns[columnIndex].Name))){
          continue;
        }
        
        indexes[nameIndex]=columnIndex;
      }
      
    }
    
    return indexes;
  }
  /// <summary>
  /// Used only in log text. For example, {null,"t"} becomes "null,'t'".
  /// </summary>
  private string FormatRestrictions(string[] restrictions) {
    StringBuilder builder=new StringBuilder();
    foreach(string restriction in restrictions) {
      if(builder.Length!=0){
        builder.Append(",");
      }
      
      builder.Append((restriction==null)?("null"):("'"  + restriction  + "'"));
    }
    
    return builder.ToString();
  }
  /// <summary>
  /// Builds a positional row of 22 values for one SQL type name, with flags stored as the strings
  /// "True" and "False" from bool.ToString. For int, the type is not string, so the first flag is
  /// "True", the primitive flag is "True" and the unsigned flag is "False". Only string gets "'" as
  /// its literal prefix and suffix.
  /// </summary>
  private ObjectList BuildDataTypeRow(string typeName) {
    Type type=SchemaDefinitions.ParseSqlType(typeName);
    ObjectList row=new ObjectList();
    row.Add(typeName);
    row.Add((int)DataHelper.ToDbType(type));
    row.Add(null);
    row.Add(null);
    row.Add(null);
    row.Add(type.ToString());
    row.Add(null);
    row.Add("TRUE");
    row.Add(null);
    row.Add(null);
    row.Add((type!=typeof(string)).ToString());
    row.Add(null);
    row.Add((type.IsPrimitive||type==typeof(string)).ToString());
    row.Add(null);
    row.Add("TRUE");
    row.Add((type!=typeof(object)).ToString());
    row.Add(null);
    row.Add((type==typeof(byte)||type==typeof(ushort)||type==typeof(uint)||type==typeof(ulong)).ToString());
    row.Add((type==typeof(string))?("'"):(null));
    row.Add((type==typeof(string))?("'"):(null));
    row.Add(null);
    row.Add(null);
    return row;
  }
  /// <summary>
  /// Each collection's spec count is the restriction cap that ValidateRestrictions enforces. The
  /// same specs, with their ordinals, feed the Restrictions collection. Collections with no specs
  /// accept no restrictions.
  /// </summary>
  private ObjectList GetSchemaCollections() {
    if(schemaCollections==null){
      ObjectList collections=new ObjectList();
      collections.Add(new ColumnGroup(SchemaCollectionNames.DataSourceInformationName,new ColumnSpec2[0]));
      collections.Add(new ColumnGroup(SchemaCollectionNames.TablesName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("TableType",3)},3));
      collections.Add(new ColumnGroup(SchemaCollectionNames.DataTypesName,new ColumnSpec2[0]));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ReservedWordsName,new ColumnSpec2[0]));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ConnectionPropertiesName,new ColumnSpec2[]{
        new ColumnSpec2("Target",0),
        new ColumnSpec2("IncludeInVisible",1)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ColumnsName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("Column",3)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ViewsName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("TableType",3)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ViewColumnsName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("Column",3)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ProceduresName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Name",2)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ProcedureParametersName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Name",2)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.IndexesName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("Name",3)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.IndexColumnsName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("TableUniqueKey",3),
        new ColumnSpec2("Name",4)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.ForeignKeysName,new ColumnSpec2[]{
        new ColumnSpec2("Catalog",0),
        new ColumnSpec2("Schema",1),
        new ColumnSpec2("Table",2),
        new ColumnSpec2("TableForeignKey",3),
        new ColumnSpec2("ColumnName",4)}));
      collections.Add(new ColumnGroup(SchemaCollectionNames.MetaDataCollectionsName,new ColumnSpec2[0]));
      collections.Add(new ColumnGroup(SchemaCollectionNames.RestrictionsName,new ColumnSpec2[0]));
      schemaCollections=collections;
    }
    
    return schemaCollections;
  }
  /// <summary>
  /// Each row holds three values: the collection name and ColumnCount written twice as text.
  /// </summary>
  private ObjectList BuildMetadataCollectionRows() {
    GetSchemaCollections();
    ObjectList rows=new ObjectList();
    foreach(ColumnGroup collection in schemaCollections) {
      rows.Add(ToRow(new string[]{collection.Name,collection.ColumnCount + "",collection.ColumnCount + ""}));
    }
    
    return rows;
  }
  /// <summary>
  /// Each row holds four values: the collection name, the spec name, its default value and its
  /// ordinal as text.
  /// </summary>
  private ObjectList BuildRestrictionRows() {
    GetSchemaCollections();
    ObjectList rows=new ObjectList();
    foreach(ColumnGroup collection in schemaCollections) {
      ColumnSpec2[] specs=collection.Columns;
      for(int index=0; index<specs.Length; index++) {
        ColumnSpec2 spec=specs[index];
        rows.Add(ToRow(new string[]{collection.Name,spec.Name,spec.DefaultValue,spec.Ordinal + ""}));
      }
      
    }
    
    return rows;
  }
  /// <summary>
  /// Reached only after Open has registered this object as trace sink. Each message is raised to
  /// InfoMessageHandler with its level.
  /// </summary>
  void ILineWriter.WriteIndented(string message,int level){
    if(InfoMessageHandler!=null){
      InfoMessageHandler(this,new ColumnEventArgs(level,message));
    }
  }
  /// <summary>
  /// Called before a transform. An exception thrown by the handler reaches the caller wrapped in a
  /// TargetInvocationException, because the call goes through DynamicInvoke.
  /// </summary>
  void ITransformListener.OnTransforming(EvdeFen.Sql.TransformEventArgs args){
    if(TransformStartHandler!=null){
      TransformStartHandler.DynamicInvoke(new object[]{this,args});
    }
  }
  /// <summary>
  /// Called after a transform, with the same DynamicInvoke wrapping as OnTransforming.
  /// </summary>
  void ITransformListener.OnTransformed(EvdeFen.Sql.TransformEventArgs args){
    if(TransformCompleteHandler!=null){
      TransformCompleteHandler.DynamicInvoke(new object[]{this,args});
    }
  }
  /// <summary>
  /// Does nothing while closed, so schema calls made before Open leave no log entries.
  /// </summary>
  private void Log(string message,int level){
    if(InnerConnection!=null){
      InnerConnection.LogMessage(message,level);
    }
  }
}

}
