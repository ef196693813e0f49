/*
 * Implements a provider command that holds text, type, timeout, transaction and parameters, and
 * runs them through a statement object taken from the connection's session. Each execute path goes
 * through VerifyConnectionPresentAndOpen, which creates or reuses the statement and brings up an
 * inactive connection. DeriveParameters then turns the typed parameters into a reused
 * QueryParameterCollection for ExecuteQuery2. Stored-procedure output flows back into Parameters
 * through OnSPOutputResultFetched. The Begin/End async pairs share one pending flag guarded by
 * SyncObject, so only one asynchronous call may be outstanding per command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using SqlFunctions;
using EvdeFen.Sql;

namespace System.Data.CData.Elasticsearch {

  /// <summary>
  /// The public Connection, Transaction and Parameters members shadow the DbCommand ones with typed
  /// versions, while the protected Db* overrides read and write the same fields, so both views
  /// always agree.
  /// </summary>
  [System.ComponentModel.Designer("System.Data.CData.Elasticsearch.ElasticsearchCommandDesigner, System.Data.CData.Elasticsearch.Designer, Version=20.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ElasticsearchCommand : SqlCommandBase, IDbCommand, IDisposable, ICloneable {
    /// <summary>
    /// Backing field for both Connection and DbConnection; assigning through DbConnection casts, so
    /// a connection of another type throws InvalidCastException.
    /// </summary>
    private ElasticsearchConnection providerelasticsearchConnection;
    /// <summary>
    /// Statement built from the current command text; it is replaced when the text changes and
    /// reset after some non-queries and when a CloseConnection reader closes.
    /// </summary>
    private DataQueryBase _adoStatement;
    /// <summary>
    /// EndInvoke has to be called on the same delegate instance that BeginInvoke ran on, so each
    /// Begin call stores its delegate here for the matching End call.
    /// </summary>
    private NonQueryEventHandler _nonQueryEvent;
    private ReaderQueryEventHandler _readerQueryEvent;
    /// <summary>
    /// Parsed statements keyed by command text, compared ordinally, so only identical texts
    /// share one parser.
    /// </summary>
    private Dictionary<String, SqlParser> _sqlParsers;
    /// <summary>
    /// The setter discards any value, so the getter always returns the same fixed text.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [System.ComponentModel.Editor(typeof(AboutElasticsearchConnectionTypeEditor), typeof(UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ADO.NET Provider for Elasticsearch 2020 - www.vendor.example")]
    public String About {
      get { 
        return "CData ADO.NET Provider for Elasticsearch 2020 [Build 7696]"; 
      }
      set {}
    }
    public ElasticsearchCommand() : this((String)null, (ElasticsearchConnection)null) {}
    public ElasticsearchCommand(String commandText) : this(commandText, (ElasticsearchConnection)null) {}
    /// <summary>
    /// Copies settings and adds a clone of each parameter; the connection and transaction objects
    /// are shared with the source, while the statement and parser cache start empty, so the copy
    /// builds its own on first use. A null source throws NullReferenceException.
    /// </summary>
    public ElasticsearchCommand(ElasticsearchCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (ElasticsearchParameter p in cmd.Parameters) {
        this.Parameters.Add((ElasticsearchParameter)p.Clone());
      }
    }

#region Private Members
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private ElasticsearchTransaction transaction = null;
    private ElasticsearchParameterCollection parameters = new ElasticsearchParameterCollection();
    private bool _designTimeVisible = true;
    private String _commandText = "";
    private int _commandTimeout = 60;
    /// <summary>
    /// Kept as an int because it is handed unchanged to CreateCommand and y when the statement is
    /// built.
    /// </summary>
    private int _commandType = (int)CommandType.Text;
    /// <summary>
    /// SyncObject guards _pendingAsyncRequest, which either Begin call sets and either End call
    /// clears; the reader and non-query paths share the flag, so BeginExecuteReader throws while a
    /// BeginExecuteNonQuery is still pending.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
#endregion

#region Constructors

    public ElasticsearchCommand(String commandText, ElasticsearchConnection connection) : this(commandText, connection, null) {}

    public ElasticsearchCommand(String commandText, ElasticsearchConnection connection, ElasticsearchTransaction transaction) {
      // Created here so every constructor path, including the copy constructor, starts with its
      // own empty parser cache.
      _sqlParsers = new Dictionary<String, SqlParser>(StringComparer.Ordinal);
      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }

#endregion

#region Command Properties

    public override String CommandText {
      get {  return _commandText;  }
      // Setting the text does not touch _adoStatement; the change is picked up at the next
      // execution or Prepare, which compares it with the text the current parser was built from.
      set {  _commandText = value;  }
    }

    protected override System.Data.Common.DbConnection DbConnection {
      get {  return providerelasticsearchConnection;  }
      set {  providerelasticsearchConnection = (ElasticsearchConnection)value;  }
    }

    public new ElasticsearchConnection Connection {
      get {  return providerelasticsearchConnection;  }
      set {  providerelasticsearchConnection = value;  }
    }

    public override int CommandTimeout {
      get {  return _commandTimeout;  }
      set {  _commandTimeout = value;  }
    }

    public override CommandType CommandType {
      get {  return (CommandType)_commandType;  }
      set {  _commandType = (int)value;  }
    }

    protected override System.Data.Common.DbParameterCollection DbParameterCollection {
      get { return this.Parameters; }
    }

    public new ElasticsearchParameterCollection Parameters {
      get {  return parameters;  }
    }

    [EditorBrowsable(EditorBrowsableState.Never), DesignOnly(true), Browsable(false), DefaultValue(true)]
    public override bool DesignTimeVisible {
      get {  return _designTimeVisible;  }
      set {  _designTimeVisible = value;  }
    }

    protected override System.Data.Common.DbTransaction DbTransaction {
      get { return this.Transaction; } 
      set { this.Transaction = (ElasticsearchTransaction)value; }
    }

    public new ElasticsearchTransaction Transaction {
      get {  return transaction;  }
      set {  transaction = value;  }
    }

    public override UpdateRowSource UpdatedRowSource {
      get {  return updatedRowSource;  }
      set {  updatedRowSource = value;  }
    }

#endregion

#region Private Fields
    /// <summary>
    /// Reused across executions: DeriveParameters resizes it and updates entries that already exist
    /// instead of building new ones.
    /// </summary>
    private QueryParameterCollection _parameterCache = new QueryParameterCollection();
#endregion

#region Private Functions

    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate ElasticsearchDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    private void VerifyConnectionPresentAndOpen() {
      IRecordFinder _adoCmdSpecifics;
      DataConnection defaultSession;
      int _executionStatus;
      // A missing connection is an error, but a connection whose session is null or not active
      // falls back to the shared DEFAULT_CONNECTION session and its statement cache, so the
      // statement can still be built before the connection is brought up below.
      if (Connection == null) {
          throw ErrorMessages6.CreateError(240);
      }

      defaultSession = Connection.v();
      if (defaultSession == null || !defaultSession.GetState()) {
          defaultSession = DEFAULT_CONNECTION;
          _adoCmdSpecifics = defaultSession.GetStatementCache();
      } else {
          _adoCmdSpecifics = Connection.G();
      }

      // The statement is rebuilt only when the command text differs, by ordinal Equals, from the
      // parser's original text; otherwise it is only reattached if it belongs to another session.
      // A null command text keeps the existing statement.
      if (_adoStatement == null) {
          _adoStatement = _adoCmdSpecifics.CreateCommand(defaultSession, _commandType, _commandText);
      } else {
           if (_commandText != null && !_commandText.Equals(_adoStatement.GetParser().GetOriginal()) ) {
               _adoStatement.Reset();
               _adoStatement = _adoCmdSpecifics.CreateCommand(defaultSession, _commandType, _commandText);
           } else if (_adoStatement.GetContext() != defaultSession) {
               _adoStatement.Attach(defaultSession);
           } 
      }
      // The result is tested bit by bit: the bit with value 2 chooses Open over Initialize for an
      // inactive session, and the bit with value 4 calls ValidateLicense. For example, 6 opens the
      // connection and then validates.
      _executionStatus = _adoStatement.GetMaxRetries();
      // After Open or Initialize the statement is moved to the connection's session, its parser
      // and fetch size are set back on it, and the table is resolved again against that session.
      if (!defaultSession.GetState()) {
          if ((_executionStatus & 2) > 0) {
              Connection.Open();
          } else {
              Connection.Initialize();
          }
          _adoStatement.Attach(Connection.v());
          _adoStatement.SetParser(_adoStatement.GetParser());
          _adoStatement.SetFetchSize(_adoStatement.GetFetchSize());
          _adoStatement.ResolveTable();
      }
      if ((_executionStatus & 4) > 0)  {
          Connection.ValidateLicense();
      }
  }

    private ElasticsearchDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      try {
        ElasticsearchDataReader dataReader = null;
        // Only with CloseConnection does closing the reader run OnDataReaderClosed, which resets
        // the statement and closes the connection; otherwise the handler is null, and adding null
        // to the Closed event has no effect.
        EventHandler dataReaderCloseEvent = ((behavior & CommandBehavior.CloseConnection) != 0) ? new EventHandler(this.OnDataReaderClosed) : null;

        _adoStatement.SetMode(DataConnectionHelper.CommandBehaviorToInt(behavior));
        String tableName;
        // Without table info the reader is named SchemaDefinitions.SchemaTableName; otherwise it
        // takes the resolved table's alias.
        if (_adoStatement.ResolveTableInfo() == null) {
          tableName = SchemaDefinitions.SchemaTableName;
        } else {
          tableName = _adoStatement.ResolveTableInfo().GetAlias();
        }

        // Parameters are converted here, at execution time, so each run sends the current Value,
        // Direction and DbType of every parameter.
        dataReader = new ElasticsearchDataReader(_adoStatement.ExecuteQuery2(DeriveParameters()), tableName, DataConnectionHelper.CommandBehaviorToInt(behavior));
        if (_adoStatement.IsCancelled()) {
            dataReader.o(1);
        }
        dataReader.e(new EventHandler(OnSPOutputResultFetched));
        dataReader.Closed += dataReaderCloseEvent;

        dataReader.v(Connection.v().GetDataTypeExtension());
        dataReader.h();
        return dataReader;
      }
      catch (Exception ex) {
        // Failures from execution and reader setup are wrapped with the original message appended;
        // errors raised by VerifyConnectionPresentAndOpen happen before the try and pass through
        // unwrapped.
        throw ErrorMessages6.BuildException(500, String.Format("Could not execute the specified command: {0}", ex.Message), ex);
      }
    }

    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      IResultSet rs = null;
      try {
        _adoStatement.SetMode(DataConnectionHelper.CommandBehaviorToInt(behavior));

        // The count is read from the first result before walking the rest. In a multiple result
        // set each result flagged by IsSPResult feeds output parameters, and a single ISPResultSet
        // does the same; a null result returns 0.
        rs = _adoStatement.ExecuteQuery2(DeriveParameters());
        if (rs != null) {
          int count = rs.GetRowsAffected();
          if (rs is IMultipleResultSet) {
            IMultipleResultSet mrs = (IMultipleResultSet)rs;
            do {
              if (mrs.IsSPResult()) {
                OnSPOutputResultFetched(mrs, new EventArgs());
              }
            }
            while (mrs.NextResult());
          }
          else if (rs is ISPResultSet) {
            OnSPOutputResultFetched(rs, new EventArgs());
          }
          return count;
        }
        
        return 0;

      }
      catch (Exception ex) {
        throw ErrorMessages6.BuildException(500, String.Format("Could not execute the specified command: {0}", ex.Message), ex);
      }
      finally {
        // Runs on success and failure alike: the result set is always closed, and the statement is
        // reset when GetSqlQuery returns null.
        if (rs != null) {
          rs.Close();
        }
        if (this._adoStatement.GetSqlQuery() == null) {
          this._adoStatement.Reset();
        };
      }
      
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      IAsyncResult asyncResult;
      // The check and the set happen under one lock, so two concurrent Begin calls cannot both
      // pass; the delegate then runs ExecuteNonQuery on a thread-pool thread.
      lock (SyncObject) {
        if (_pendingAsyncRequest == true) {
          throw ErrorMessages6.CreateErrorWithMessage(500, String.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress."));
        }
        _pendingAsyncRequest = true;
      }
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      asyncResult = _nonQueryEvent.BeginInvoke(behavior, callback, state);
      return asyncResult;
    }
#endregion

#region Private Functionality Related
    /// <summary>
    /// Returns default connection in case none is provided.
    /// </summary>
    private static PooledConnection DEFAULT_CONNECTION = new PooledConnection(ProviderConfig.EditionName);

    /// <summary>
    /// Each Output, InputOutput or ReturnValue parameter is read by bare name, with -99 passed as
    /// the second argument. A value that is itself a result set is wrapped in a reader named after
    /// the parameter. If the lookup throws, that parameter keeps its previous Value and the loop
    /// moves on.
    /// </summary>
    private void OnSPOutputResultFetched(Object sender, EventArgs e) {
      ISPResultSet sprs = (ISPResultSet)sender;

      if (parameters != null) {
        foreach (ElasticsearchParameter parameter in parameters) {
            if ((parameter.Direction == ParameterDirection.Output) || (parameter.Direction == ParameterDirection.InputOutput) || (parameter.Direction == ParameterDirection.ReturnValue)) {
              try {
                parameter.Value = sprs.GetOutputValue(parameter.GetBareParameterName(), -99);
                if (parameter.Value is IResultSet) {
                  ElasticsearchDataReader rs = new ElasticsearchDataReader((IResultSet)parameter.Value, parameter.GetBareParameterName(), DataConnectionHelper.CommandBehaviorToInt(CommandBehavior.Default));
                  rs.h();
                  parameter.Value = rs;
                }
              }
              catch (Exception) {
                // ignored
              }
              
            }
        }
      }
    }
#endregion

#region DataAccess Functionality Related

    /// <summary>
    /// Any reader this command returned earlier that is still open is closed first;
    /// base.ExecuteReader then goes through ExecuteDbDataReader and ExecuteDataReader with the
    /// default behavior.
    /// </summary>
    public ElasticsearchDataReader ExecuteReader() {
      if (currentReader != null && !currentReader.IsClosed) {
        currentReader.Close();
      }
      currentReader = base.ExecuteReader();
      return (ElasticsearchDataReader) currentReader;
    }

    public ElasticsearchDataReader ExecuteReader(CommandBehavior behavior) {
      if (currentReader != null && !currentReader.IsClosed) {
        currentReader.Close();
      }
      currentReader = base.ExecuteReader(behavior);
      return (ElasticsearchDataReader) currentReader;
    }
#endregion

    /// <summary>
    /// Cancels the currently executing command.
    /// </summary>
    public override void Cancel() {
      // Before any execution or Prepare there is no statement, and Cancel does nothing.
      if (_adoStatement != null)
      {
        _adoStatement.Cancel();
      }
    }

    /// <summary>
    /// Returns a new CData.ADO.NET.ElasticsearchParameter object.
    /// </summary>
    protected override System.Data.Common.DbParameter CreateDbParameter() {
      return new ElasticsearchParameter();
    }

    /// <summary>
    /// Returns a new CData.ADO.NET.ElasticsearchParameter object.
    /// </summary>
    public ElasticsearchParameter CreateParameter()
    {
      return new ElasticsearchParameter();
    }

#region Execute Functions

    /// <summary>
    /// Returns the number of rows affected.
    /// </summary>
    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <summary>
    /// Returns the first column in the results.
    /// </summary>
    public override object ExecuteScalar() {
      // Gives the first column of the first row, or null when there are no rows, and disposes the
      // reader before returning; the connection check also runs again inside the reader path.
      VerifyConnectionPresentAndOpen();

      using(System.Data.Common.DbDataReader rdr = ExecuteReader()) {
        return rdr.Read() ? rdr.GetValue(0) : null;
      }
    }

    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    ///<summary>
    ///Returns the number of rows affected.
    ///</summary>
    ///<param name="asyncResult">Represents IAsyncResult. Returned by «BeginExecuteNonQuery» Function.</param>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      int returnedVal;
      lock (SyncObject) {
        // The flag is cleared before EndInvoke, so the command can start a new async call even
        // when EndInvoke rethrows the execution's exception.
        _pendingAsyncRequest = false;
      }
      returnedVal = _nonQueryEvent.EndInvoke(asyncResult);
      return returnedVal;
    }

    /// <summary>
    /// Returns a new CData.ADO.NET.ElasticsearchDataReader object.
    /// </summary>
    protected override System.Data.Common.DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      // Reached from both ExecuteReader overloads through the DbCommand base class.
      return ExecuteDataReader(behavior);
    }

    public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
    {
      return BeginExecuteReader(null, null, behavior);
    }
    public IAsyncResult BeginExecuteReader()
    {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state)
    {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }


    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior)
    {
      IAsyncResult asyncResult;
      lock (SyncObject) {
        if (_pendingAsyncRequest == true) {
          throw ErrorMessages6.CreateErrorWithMessage(500, String.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress."));
        }
        _pendingAsyncRequest = true;
      }
      // The delegate targets ExecuteReader(CommandBehavior), so an async reader also closes any
      // earlier open reader from this command.
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      asyncResult = _readerQueryEvent.BeginInvoke(behavior, callback, state);
      return asyncResult;
    }

    ///<summary>
    ///Creates new CData.ADO.NET.ElasticsearchDataReader Object.
    ///</summary>
    ///<param name="asyncResult">Represents IAsyncResult. Returned by «BeginExecuteReader» Function.</param>
    public ElasticsearchDataReader EndExecuteReader(IAsyncResult asyncResult)
    {
      ElasticsearchDataReader returnedVal;
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      returnedVal = _readerQueryEvent.EndInvoke(asyncResult);
      return returnedVal;
    }
#endregion

    /// <summary>
    /// Creates a prepared version of the command on the backend database. This can be useful for commands that will be executed
    /// multiple times in performance critical situations, but may not be supported by all database systems.
    /// For example, insert or update queries may commonly be prepared. Please see your database documentation for more
    /// information.
    /// </summary>
    public override void Prepare() {
      // Unlike execution, this silently does nothing without an open connection. It builds the
      // statement through y rather than a session statement cache, and it never reattaches a
      // statement to another session.
      if (Connection == null || Connection.State != ConnectionState.Open) {
        return;
      }

      if (_adoStatement == null) {
        _adoStatement = providerelasticsearchConnection.y(_commandType, _commandText);
      }
      else {
        if (_commandText != null && !(_commandText.Equals(_adoStatement.GetParser().GetOriginal()))) {
          _adoStatement.Reset();
          _adoStatement = providerelasticsearchConnection.y(_commandType, _commandText);
        }
      }
      _adoStatement.PrepareStatement();
    }

    public void BuildParameters() {
    }

#region GetWarnings/ClearWarnings Functionality
    /// <summary>
    /// Returns all warnings for the command.
    /// </summary>
    public List<SQLWarning> GetWarnings()
    {
      // Walks the session's data-access chain through GetNext and collects warnings from each link
      // that implements IWarningsSupport; no session gives an empty list. Connection must be set,
      // since it is dereferenced before the session check.
      List<SQLWarning> warnList = new List<SQLWarning>();

      DataConnection session = Connection.v();

      if (session != null) {
      for (IDataAccess dataAccess=session.GetDataAccess(); dataAccess != null; dataAccess=dataAccess.GetNext()) {
        if (dataAccess is IWarningsSupport) {
          IList<SQLWarning> warnings = ((IWarningsSupport)dataAccess).GetWarnings();
          if (warnings != null)
            warnList.AddRange(warnings);
        }
      }
      
      }

      return warnList;
    }

    /// <summary>
    /// Clears all warnings for the command.
    /// </summary>
    public  void ClearWarnings()
    {
      DataConnection session = Connection.v();

      if (session != null) {

      // Same chain walk as GetWarnings; links without IWarningsSupport are skipped.
      for (IDataAccess dataAccess=session.GetDataAccess(); dataAccess != null; dataAccess=dataAccess.GetNext()) {
        if (dataAccess is IWarningsSupport) {
          ((IWarningsSupport)dataAccess).ClearWarnings();
        }
      }
      }
    }
#endregion

    internal override SqlParser GetSqlParser(string commandText)
    {
      // The first request for a text parses it, and later requests with the identical string
      // return that same parser instance. A null text makes the dictionary lookup throw
      // ArgumentNullException.
      var cacheKey = commandText;

      if (_sqlParsers.TryGetValue(cacheKey, out SqlParser cachedSqlParser))
      {
        return cachedSqlParser;
      }
      else
      {
        _sqlParsers.Add(cacheKey, SqlParser.Parse(commandText));
        return _sqlParsers[cacheKey];
      }
    }

    internal void FillDeriveParameters()
    {
      var sql = CommandText;

      // Null or empty text is rejected before Clear runs, so the existing parameters survive this
      // error.
      if (string.IsNullOrEmpty(sql))
      {
        // format error message
        throw ErrorMessages6.CreateErrorWithMessage(500, String.Format("{0} property has not been initialized", "CommandText"));
        
      }

      try
      {
        // Clear is inside the try, so if the ProcedureParameters schema query fails the collection
        // is already empty when the wrapped error is thrown.
        parameters.Clear();
        // CommandText is passed as the first restriction value, and each returned row becomes one
        // parameter.
        var paramQuery = Connection.GetSchema(MetaDataCollectionNames.ProcedureParameters, new string[] { sql });

        foreach (DataRow row in paramQuery.Rows)
        {
          var paramName = row["PARAMETER_NAME"] as string;
          var paramType = DataConnectionHelper.ToDbType(row["PROVIDER_TYPE"] as Type);
          var param = new ElasticsearchParameter(paramName, paramType);

          // The mode is matched ignoring case: OUT gives Output, INOUT gives InputOutput, and
          // anything else, including null, stays Input, so ReturnValue is never produced here.
          var paramMode = row["PARAMETER_MODE"] as string;
          var paramDir = ParameterDirection.Input;
          if (paramMode != null)
          {
            StringComparison org = StringComparison.InvariantCultureIgnoreCase;
            if (paramMode.Equals("OUT", org))
            {
              paramDir = ParameterDirection.Output;
            }
            else if (paramMode.Equals("INOUT", org))
            {
              paramDir = ParameterDirection.InputOutput;
            }
          }
          param.Direction = paramDir;

          parameters.Add(param);
        }
      }
      catch (Exception ex) {
        throw ErrorMessages6.WrapProviderError(ex);
      }
    }

    internal override QueryParameterCollection DeriveParameters() {
        var parameterCache = this._parameterCache;
        var newParameters = this.Parameters;
        // For a stored-procedure statement whose first parameter's source column starts with "?",
        // parameters are reordered to the procedure's declared order, each declared slot taking
        // the first user parameter that StringUtil.Y pairs with it. For example, slot indices [1,
        // -1, 0] give user parameter 1 and then parameter 0, and unpaired slots and parameters are
        // dropped.
        if (this._adoStatement is StoredProcedureStatement && this.Parameters.Count > 0 && this.Parameters[0].GetSourceColumnName().StartsWith("?")) {
            var spCmdSpec = ((StoredProcedureStatement)this._adoStatement).IsCancelled();
            var spCount = spCmdSpec.K().ic();
            var indices = new int[spCount];
            for (var i = 0; i < spCount; ++i) {
                var parameterInfo = ((NamedItemCollection<SpParameterInfo>)spCmdSpec).GetAt(i);
                indices[i] = -1;
                for (var j = 0; j < this.Parameters.Count; ++j) {
                    var p = this.Parameters[j];
                    if (StringUtil.Y(p.GetSourceColumnName(), 1, parameterInfo.GetParameterName(), 0)) {
                        indices[i] = j;
                        break;
                    }
                }
            }

            newParameters = new ElasticsearchParameterCollection();
            for (var i = 0; i < spCount; ++i)
            {
                if (indices[i] >= 0)
                {
                    newParameters.Add(this.Parameters[indices[i]]);
                }
            }
        }

        // The cache is sized to the final parameter count; slots for which Get returns an existing
        // entry are updated in place below.
        parameterCache.SetSize(newParameters.Count);

        int i2 = 0;
        string datetimeFormat = getDatetimeFormat();
        foreach (ElasticsearchParameter p2 in newParameters) {
            // Input maps to 0 and InputOutput to 2; Output, ReturnValue and anything else map to
            // 1.
            int direction = 1;
            switch (p2.Direction) {
                case ParameterDirection.Input:
                    direction = 0;
                    break;
                case ParameterDirection.InputOutput:
                    direction = 2;
                    break;
                case ParameterDirection.Output:
                    direction = 1;
                    break;
                default:
                    direction = 1;
                    break;
            }
            object value = p2.Value;
            if (p2.Value is DateTime) {
                DateTime dt = (DateTime)p2.Value;
                // With a connection, the option awx picks the conversion: when set, Local and
                // Unspecified values go through ToUniversalTime, which treats Unspecified as
                // local; when not set, UTC values go through ToLocalTime. Without a connection the
                // value is wrapped unchanged.
                if (null != Connection)
                {
                    var useDateTimeClass = Connection.v().ResolvedOptions.awx;
                    if (useDateTimeClass && dt.Kind != DateTimeKind.Utc) {
                        // convert to UTC Datetime
                        dt = dt.ToUniversalTime();
                    }
                    else if ((!useDateTimeClass) && (dt.Kind == DateTimeKind.Utc)) {
                        // convert to local Datetime
                        dt = dt.ToLocalTime();
                    }
                }
                value = new FlexibleDateTime(dt);
            } else if (p2.Value is TimeSpan) {
                TimeSpan ts = (TimeSpan)p2.Value;
                // A TimeSpan becomes a DateTime that far past SqlSchemaHelper.UnixEpochTicks,
                // tagged 2, the same tag used below for DbType.Time; for example, 1:30:00 becomes
                // 01:30 on that base day.
                DateTime aMockDateTimeValue = new DateTime(ts.Ticks + SqlSchemaHelper.UnixEpochTicks);
                value = new FlexibleDateTime(aMockDateTimeValue);
                ((FlexibleDateTime)value).SetTag(2);
            }
            else if (p2.Value == DBNull.Value ) {
                // DBNull.Value is sent as null, which also makes the data type DbType.Object
                // below.
                value = null;
            }
            if (value is FlexibleDateTime) {
                // An explicit DbType of DateTime, Date or Time sets the tag to 0, 1 or 2; any
                // other DbType keeps the tag set earlier, if any.
                if (System.Data.DbType.DateTime == p2.DbType) {
                    ((FlexibleDateTime)value).SetTag(0);
                } else if(System.Data.DbType.Date == p2.DbType) {
                    ((FlexibleDateTime)value).SetTag(1);
                } else if (System.Data.DbType.Time == p2.DbType) {
                    ((FlexibleDateTime)value).SetTag(2);
                }
            }

            int dataType = (int)(System.Data.DbType.Object);
            if (value != null) {
                // An explicit DbType wins. DbType.Object is replaced by the type mapped from the
                // converted value, so for dates the FlexibleDateTime type is what gets mapped, not
                // DateTime.
                dataType = (int)(p2.DbType == System.Data.DbType.Object ? DataConnectionHelper.ToDbType(value.GetType()) : p2.DbType);
            }
            QueryParameter p3 = parameterCache.Get(i2);
            if (p3 == null) {
                p3 = new QueryParameter(p2.GetBareParameterName(), dataType, direction, value);
                parameterCache.Set(i2, p3);
            }
            else {
                p3.SetName(p2.GetBareParameterName());
                p3.SetDataType(dataType);
                p3.SetDirection(direction);
                p3.SetValue(value);
            }
            // The connection's source datetime format option, when present, is applied to every
            // parameter of this execution.
            if (datetimeFormat != null) {
                p3.SetDatetimeFormat(datetimeFormat);

            }
            i2++;
        }
        return parameterCache;
    }

    object ICloneable.Clone() {
      // Goes through the copy constructor, so parameters are cloned and the statement is not
      // shared.
      return new ElasticsearchCommand(this);
    }

    private void OnDataReaderClosed(Object sender, EventArgs e)
    {
      // Registered only for readers run with CommandBehavior.CloseConnection.
      if (_adoStatement != null)
      {
        _adoStatement.Reset();
      }
      if (Connection != null)
      {
        Connection.Close();
      }
    }

    private string getDatetimeFormat() {
      if (null == this.Connection)
      {
        return null;
      }
      // The string option is read with a null default, so an unset option leaves parameter formats
      // untouched.
      return this.Connection.v().GetStringOption(DbOptions.SourceDatetimeStringFormat, null);
    }
  }
}
