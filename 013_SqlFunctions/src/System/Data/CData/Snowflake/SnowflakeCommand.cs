using System;
using System.ComponentModel;
using System.Data.Common;
using EvdeFen.Sql;
using SqlFunctions;

namespace System.Data.CData.Snowflake {
  /// <summary>
  /// Represents a SQL statement or stored procedure to execute against a CData Snowflake data source. This class cannot be inherited.
  /// </summary>
  [Designer("System.Data.CData.Snowflake.SnowflakeCommandDesigner, System.Data.CData.Snowflake.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class SnowflakeCommand : QueryCommandBase, IDbCommand, ICloneable {
    private SnowflakeConnection providersnowflakeConnection;
    DataStatementBase _adoStatement;
    private NonQueryEventHandler _nonQueryEvent;
    private ReaderQueryEventHandler _readerQueryEvent;
    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate SnowflakeDataReader ReaderQueryEventHandler(CommandBehavior behavior);
    private TypedHashtable<string, SqlParser> _sqlParsers;

    [Description("Information about the component. Click to visit the product web page."), DefaultValue("CData ADO.NET Provider for Snowflake 2019 - www.vendor.example"), ParenthesizePropertyName(true), Editor(typeof(AboutSnowflakeConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        return "CData ADO.NET Provider for Snowflake 2019 [Build 7207]";
      }
      set { }
    }

    /// <summary>
    /// Initializes a new instance of the System.Data.CData.Snowflake.SnowflakeCommand class.
    /// </summary>
    public SnowflakeCommand() : this((string)null, (SnowflakeConnection)null) {}
    
    /// <summary>
    /// Initializes a new instance of the System.Data.CData.Snowflake.SnowflakeCommand class using the given query.
    /// </summary>
    /// <param name="commandText">The text of the query.</param>
    public SnowflakeCommand(string commandText) : this(commandText, null) {}
    
    /// <summary>
    /// Initializes a new instance of the System.Data.CData.Snowflake.SnowflakeCommand class using the given command.
    /// </summary>
    /// <param name="cmd">The system.Data.CData.Snowflake.SnowflakeCommand object to use.</param>
    public SnowflakeCommand(SnowflakeCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      // The copy takes the source's settings and a clone of each parameter, so changing a
      // parameter on one command does not change the other.
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;
      
      foreach (SnowflakeParameter p in cmd.Parameters) {
        this.Parameters.Add((SnowflakeParameter)p.Clone());
      }
    }

    /// <summary>
    /// Initializes a new instance of the System.Data.CData.Snowflake.SnowflakeCommand class with the given query and connection.
    /// </summary>
    /// <param name="commandText">The text of the query.</param>
    /// <param name="connection">The system.Data.CData.Snowflake.SnowflakeConnection to use.</param>
    public SnowflakeCommand(string commandText, SnowflakeConnection connection) : this(commandText, connection, (SnowflakeTransaction)null) {}
    
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

    private SnowflakeTransaction transaction = null;
    /// <summary>
    /// Initializes a new instance of the System.Data.CData.Snowflake.SnowflakeCommand class with the given query, connection, and transaction.
    /// </summary>
    /// <param name="commandText">The text of the query.</param>
    /// <param name="connection">The system.Data.CData.Snowflake.SnowflakeConnection to use.</param>
    /// <param name="transaction">The transaction in which to execute.</param>
    public SnowflakeCommand(string commandText, SnowflakeConnection connection, SnowflakeTransaction transaction) {
      _sqlParsers = new TypedHashtable<string, SqlParser>();
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    }

    private string _commandText = "";
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;

    public override string CommandText {
      get {
        return _commandText;
      }
      set {
        _commandText = value;
      }
    }
    protected override DbConnection DbConnection {
      get { return providersnowflakeConnection; }
      set { providersnowflakeConnection = (SnowflakeConnection)value; }
    }

    /// <summary>
    /// The connection to use when executing the command.
    /// </summary>
    public SnowflakeConnection Connection {
      get { return providersnowflakeConnection; }
      set { providersnowflakeConnection = value; }
    }

    public override int CommandTimeout {
      get {
        return _commandTimeout;
      }
      set {
        _commandTimeout = value;
      }
    }

    public override System.Data.CommandType CommandType {
      get {
        return (System.Data.CommandType)_commandType;
      }
      set {
        _commandType = (int)value;
      }
    }
    protected override DbParameterCollection DbParameterCollection {
      get { return Parameters; }
    }

    private SnowflakeParameterCollection parameters = new SnowflakeParameterCollection();
    public new SnowflakeParameterCollection Parameters {
      get {
        return parameters;
      }
    }

    private bool _designTimeVisible = true;
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue(true)]
    [DesignOnly(true)]
    public override bool DesignTimeVisible {
      get {
        return _designTimeVisible;
      }
      set {
        _designTimeVisible = value;
      }
    }
    protected override DbTransaction DbTransaction {
      get { return Transaction; }
      set { Transaction = (SnowflakeTransaction)value; }
    }

    /// <summary>
    /// The transaction in in which to execute the command.
    /// </summary>
    public SnowflakeTransaction Transaction {
      get {
        return transaction;
      }
      set {
        transaction = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource {
      get {
        return updatedRowSource;
      }
      set {
        updatedRowSource = value;
      }
    }

    public override void Cancel() {}
    protected override DbParameter CreateDbParameter() {
      return new SnowflakeParameter();
    }
    
    /// <summary>
    /// Creates a new instance of a System.Data.CData.Snowflake.SnowflakeParameter object.
    /// </summary>
    /// <returns>The new instance.</returns>
    public new SnowflakeParameter CreateParameter() {
      return new SnowflakeParameter();
    }
    
    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();
      // The reader is disposed on return; only column 0 of the first row is read, and an empty
      // result gives null.
      using (SnowflakeDataReader dr = ExecuteReader()) {
        if (dr.Read())
          return dr.GetValue(0);
      }
      return null;
    }

    /// <summary>
    /// Executes the command asynchronously and returns an IAsyncResult object.
    /// </summary>
    /// <returns>An IAsyncResult object referring to the execution of the command.</returns>
    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <summary>
    /// Executes the command asynchronously and returns an IAsyncResult object.
    /// </summary>
    /// <param name="callback">A callback function to invoke when the query has completed.</param>
    /// <param name="state">A state object to use when invoking the callback function.</param>
    /// <returns>An IAsyncResult object referring to the execution of the command.</returns>
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <summary>
    /// Returns the results of an asynchronously executed command.
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult object referring to the execution of the command.</param>
    /// <returns>The results of the query.</returns>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      // The pending flag is cleared before EndInvoke, so the next Begin call is allowed even if
      // EndInvoke throws.
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }

      return _nonQueryEvent.EndInvoke(asyncResult);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
        return ExecuteDataReader(behavior);
    }

    private SnowflakeDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      SnowflakeDataReader reader = null;

      try {
        reader = null;
        // Close the connection if user requests it.
        EventHandler onCloseHandler = (behavior & CommandBehavior.CloseConnection) != 0 ?
            new EventHandler(OnDataReaderClosed) :
            null;

        _adoStatement.SetBehavior(DataHelper.CommandBehaviorValue(behavior));

        string schemaName;
        if (_adoStatement.GetSourceTable() == null) {
          schemaName = SchemaDefinitions.SchemaTableName;
        } else {
          schemaName = _adoStatement.GetSourceTable().GetAlias();
        }
        // The schema name is the source table's alias when the statement has one, otherwise the
        // shared schema-table name; the reader is built from the executed result of
        // DeriveParameters.
        reader = new SnowflakeDataReader(_adoStatement.Execute(DeriveParameters()), schemaName, DataHelper.CommandBehaviorValue(behavior));
        // Output, InputOutput and ReturnValue parameters are filled in from the stored-procedure
        // result set through this handler once that result is fetched.
        reader.AddResultSetHandler(new EventHandler(OnSPOutputResultFetched));
        reader.Closed += onCloseHandler;

        reader.SetTypeExtension(Connection.J().GetDataTypeExtension());
        // The first row is loaded before the reader is returned to the caller.
        reader.LoadNextRow();

        return reader;
      } catch (Exception ex) {
        // If the query could not be built and executed, throw the exception back to the caller.
        throw SnowflakeErrors.CreateErrorWithText(500, ErrorFactory.Q("Could not execute the specified command: {0}", ex.Message));
      }
    }

    private int ExecuteNonQuery(CommandBehavior behavior) {

        VerifyConnectionPresentAndOpen();
        try {
            _adoStatement.SetBehavior(DataHelper.CommandBehaviorValue(behavior));
            IResultSet recset = _adoStatement.Execute(DeriveParameters());
            if (recset != null) {
                // The rows-affected count comes from the result set; a null result set gives 0.
                return recset.GetRowsAffected();
            }
            return 0;
        } catch (Exception ex) {
            throw SnowflakeErrors.CreateErrorWithText(500, ErrorFactory.Q("Could not execute the specified command: {0}", ex.Message));
        } finally {
            // Statement resources are released only when nothing is prepared, so a prepared query
            // stays usable for later runs of this command.
            if (_adoStatement.GetPreparedQuery() == null) {
                _adoStatement.CloseResources();
            }
        }
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      // Only one asynchronous run per command may be pending; a second Begin call before the
      // matching End call throws error 500.
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw SnowflakeErrors.CreateErrorWithText(500, ErrorFactory.Q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
        _pendingAsyncRequest = true;
      }

      // The delegate is stored in a field because EndExecuteNonQuery has to call EndInvoke on this
      // same instance.
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }
    
    /// <summary>
    /// Executes the query and returns data from the data source as an instance fo the SnowflakeDataReader class.
    /// </summary>
    /// <returns>An instance of the SnowflakeDataReader class with an active connection to the data source and the results of the query.</returns>
    public SnowflakeDataReader ExecuteReader() {
        // A reader that is still open is closed first, so the command holds at most one open
        // reader.
        if (Reader != null && !Reader.IsClosed) {
            Reader.Close();
        }
        Reader = base.ExecuteReader();
        return (SnowflakeDataReader)Reader;
    }

    /// <summary>
    /// Executes the query and returns data from the data source as an instance fo the SnowflakeDataReader class.
    /// </summary>
    /// <param name="behavior">A bitwise combination of one or more values that instruct the provider about the results and execution scope of the query.</param>
    /// <returns>An instance of the SnowflakeDataReader class.</returns>
    public new SnowflakeDataReader ExecuteReader(CommandBehavior behavior) {
        // A reader that is still open is closed first, so the command holds at most one open
        // reader.
        if (Reader != null && !Reader.IsClosed) {
            Reader.Close();
        }
        Reader = base.ExecuteReader(behavior);
        return (SnowflakeDataReader)Reader;
    }

    /// <summary>
    /// Executes the query asynchronously and returns an IAsyncResult object.
    /// </summary>
    /// <param name="behavior">A bitwise combination of one or more values that instruct the provider about the results and execution scope of the query.</param>
    /// <returns>An IAsyncResult object referring to the execution of the query.</returns>
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      return BeginExecuteReader(null, null, behavior);
    }
    private int _commandTimeout = 60;
    private int _commandType = 1;
    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw SnowflakeErrors.CreateErrorWithText(500, ErrorFactory.Q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
        _pendingAsyncRequest = true;
      }

      // The delegate is stored in a field so EndExecuteReader can call EndInvoke on this same
      // instance; it shares the pending flag with the non-query path.
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// Returns an instance of the SnowflakeDataReader class for an asynchronously executed command.
    /// </summary>
    /// <param name="asyncResult">An IAsyncResult object referring to the execution of the command.</param>
    /// <returns>An instance of SnowflakeDataReader for the executed command.</returns>
    public SnowflakeDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }

      return _readerQueryEvent.EndInvoke(asyncResult);
    }

    public override void Prepare() {
      // Prepare does nothing unless the connection exists and is Open.
      if (this.Connection == null || (this.Connection != null && this.Connection.State != System.Data.ConnectionState.Open)) {
        return;
      }

      if (_adoStatement == null) {
        _adoStatement = providersnowflakeConnection.V(_commandType, _commandText);
      } else {
        // A statement is rebuilt only when the command text has changed since it was created; the
        // old one is closed first so its resources are not left open.
        if (_adoStatement.GetQuery().GetOriginal() != _commandText) {
          _adoStatement.CloseResources();
          // close old query
          _adoStatement = providersnowflakeConnection.V(_commandType, _commandText);
        }
      }

      _adoStatement.Prepare();
    }

    public void BuildParameters() {
    }

    internal override SqlParser GetSqlParser(string commandText) {
      // Parsers are cached by the exact text, so only identical statements share one parsed
      // SqlParser.
      string sqlText = commandText;
      if (_sqlParsers.ContainsKey(sqlText)) {
          return _sqlParsers.GetItem(sqlText);
      } else {
          _sqlParsers.SetItem(sqlText, SqlParser.Parse(commandText));
          return _sqlParsers.GetItem(sqlText);
      }
    }

    /// <summary>
    /// Fills the Parameters collection with proper types for the current command text.
    /// </summary>
    internal void FillDeriveParameters() {
      string commandText = this.CommandText;

      // Null or empty CommandText is rejected before the existing parameters are cleared.
      if (string.IsNullOrEmpty(commandText)) {
        throw SnowflakeErrors.CreateErrorWithText(500, ErrorFactory.Q("{0} property has not been initialized", "CommandText"));
      }

      try {
        // The collection is rebuilt from scratch, so parameters added by hand are lost.
        this.parameters.Clear();

        // supported for stored procedures.
        DataTable dt = this.Connection.GetSchema(SchemaCollectionNames.ProcedureParametersName, new string[] { commandText });

        foreach (DataRow restrictionRow in dt.Rows) {
          string parameterName = restrictionRow["PARAMETER_NAME"] as string;
          DbType parameterType = DataHelper.ToDbType(restrictionRow["DATA_TYPE"] as Type);

          SnowflakeParameter parameter = new SnowflakeParameter(parameterName, parameterType);

          string parameterMode = restrictionRow["PARAMETER_MODE"] as string;

          // A missing or unknown PARAMETER_MODE becomes Input; OUT and INOUT are matched without
          // regard to case.
          ParameterDirection direction = ParameterDirection.Input;
          if (parameterMode != null) {
            var cmp = System.StringComparison.InvariantCultureIgnoreCase;
            if (parameterMode.Equals("OUT", cmp)) {
              direction = ParameterDirection.Output;
            } else if (parameterMode.Equals("INOUT", cmp)) {
              direction = ParameterDirection.InputOutput;
            }
          }

          parameter.Direction = direction;
          this.parameters.Add(parameter);
        }
      } catch (Exception e) {
        // Any failure, including the schema lookup, is rethrown with code 500 and the original
        // exception as inner.
        throw SnowflakeErrors.WrapException(e);
      }
    }
    
    internal override QueryParameterCollection DeriveParameters() {
      QueryParameterCollection cols = new QueryParameterCollection();
      foreach (SnowflakeParameter param in Parameters) {
        // Direction codes sent on: Input 0, Output 1, InputOutput 2; ReturnValue and any other
        // value also send 1.
        int direction = 1;

        switch (param.Direction) {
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

        object values = param.Value;

        if (param.Value is DateTime) {
          DateTime dtm = (DateTime)param.Value;

          if (Connection != null) {
            // With convertdatetimetogmt set, non-UTC times are converted to UTC; without it, UTC
            // times are converted to local time. Unspecified kind counts as non-UTC.
            bool convertToGMT = Connection.J().GetFlag("convertdatetimetogmt", false);
            if (convertToGMT && dtm.Kind != DateTimeKind.Utc) {
              dtm = dtm.ToUniversalTime();
            } else if (!convertToGMT && dtm.Kind == DateTimeKind.Utc) {
              dtm = dtm.ToLocalTime();
            }
          }

          values = new FlexibleDateTime(dtm);
        } else if (param.Value is TimeSpan) {
          TimeSpan ts = (TimeSpan)param.Value;
          // A TimeSpan is sent as its tick count, e.g. 1 second becomes 10,000,000 ticks.
          values = new FlexibleDateTime(ts.Ticks);
        } else if (param.Value == DBNull.Value) {
          // DBNull becomes null, so it takes the default type code below.
          values = null;
        }

        // Null values keep type code 13; for DbType.Object the type is inferred from the converted
        // value's runtime type.
        int typeCode = 13;
        if (values != null) {
          typeCode = (int)(param.DbType == DbType.Object ? DataHelper.ToDbType(values.GetType()) : param.DbType);
        }

        QueryParameter col = new QueryParameter(param.li(), typeCode, direction, values);
        // The preferred date formats are read from configuration for every parameter; when none
        // are set the list is empty.
        col.SetPreferredDateFormats(ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));

        cols.Add(col);
      }
      return cols;
    }

    object ICloneable.Clone() {
      return new SnowflakeCommand(this);
    }

    private void VerifyConnectionPresentAndOpen() {
      if (Connection == null) {
        throw SnowflakeErrors.CreateError(240);
      }

      ConnectionBase conn = Connection.J();
      IFieldFactory srv;

      // When the connection is missing or not connected, the shared DEFAULT_CONNECTION and its
      // provider are used to build the statement.
      if (conn == null || !conn.IsConnected()) {
        conn = DEFAULT_CONNECTION;
        srv = conn.CreateProvider();
      } else {
        srv = Connection.I();
      }
      if (_adoStatement == null) {
        _adoStatement = srv.CreateField(conn, _commandType, _commandText);
      } else {
        // A changed command text rebuilds the statement; the same text on a different connection
        // only rebinds it.
        if (_adoStatement.GetQuery().GetOriginal() != _commandText) {
          _adoStatement.CloseResources();
          // close old query
          _adoStatement = srv.CreateField(conn, _commandType, _commandText);
        } else if (_adoStatement.GetConnection() != conn) {
          _adoStatement.SetConnection(conn);
        }
      }

      // The fetch-size bits decide the setup below: bit 2 opens the connection fully, otherwise
      // only first-connection setup runs; bit 4 applies license restrictions.
      int initMask = _adoStatement.GetFetchSize();

      // Ensure we're connected if we need it.
      if (!conn.IsConnected()) {
        if ((initMask & 2) > 0)
          Connection.Open();
        else {
          // Perform first-connection initialization.
          Connection.Initialize();
        }
        // After connecting, the statement is moved onto the live connection and its query, type
        // and table are reapplied to it.
        _adoStatement.SetConnection(Connection.J());
        _adoStatement.SetQuery(_adoStatement.GetQuery());
        _adoStatement.SetCommandType(_adoStatement.GetCommandType());
        _adoStatement.RefreshTable();
      }

      if ((initMask & 4) > 0) {
        Connection.ApplyLicenseRestrictions();
      }
    }

    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null) {
        _adoStatement.CloseResources();
      }
      if (Connection != null) {
        Connection.Close();
      }
    }

    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      ISPResultSet rs = (ISPResultSet)sender;
      if (parameters != null) {
        foreach (SnowflakeParameter param in parameters) {
          if (param.Direction == ParameterDirection.Output ||
              param.Direction == ParameterDirection.InputOutput ||
              param.Direction == ParameterDirection.ReturnValue) {
                try {
                  // A failed read of an output value is ignored, so that parameter keeps its
                  // previous Value.
                  param.Value = rs.GetOutputValue(param.li(), -99);
              } catch (Exception) {
              }
          }
        }
      }
    }
    private static PooledConnection DEFAULT_CONNECTION = new PooledConnection(ProviderMetadata.TargetFrameworkName);
  }
}
