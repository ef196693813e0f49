/*
 * Implements an ADO.NET command that passes its text, type and parameters to the inner
 * `connection` statement object and returns the results as MongoDBDataReader instances or
 * affected-row counts. Every execution path first runs VerifyConnectionPresentAndOpen, which
 * creates or reuses the statement for the current CommandText. DeriveParameters then converts the
 * Parameters collection into the reused _parameterCache before the statement executes.
 * OnSPOutputResultFetched copies stored-procedure output values back into Output, InputOutput and
 * ReturnValue parameters. The asynchronous Begin/End pairs share the _pendingAsyncRequest flag
 * under SyncObject, so only one asynchronous request can be outstanding, and each End call must
 * follow its own Begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using EvdeFen.Sql;

namespace System.Data.CData.MongoDB {
  [DesignerAttribute("System.Data.CData.MongoDB.MongoDBCommandDesigner, System.Data.CData.MongoDB.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class MongoDBCommand : MongoDbProvider.SqlCommandBase, IDbCommand, IDisposable, ICloneable {
    /// <summary>
    /// Backing store shared by Connection and DbConnection. It is not the lowercase connection
    /// field, which holds the statement object that the execution methods create, execute and
    /// close.
    /// </summary>
    private MongoDBConnection providermongodbConnection;

    /// <summary>
    /// Set by each BeginExecuteNonQuery call and read by EndExecuteNonQuery, which must call
    /// EndInvoke on the same delegate instance that started the work.
    /// </summary>
    private MongoDBCommand.NonQueryEventHandler _nonQueryEvent;

    /// <summary>
    /// Paired with EndExecuteReader in the same way; each BeginExecuteReader call overwrites it.
    /// </summary>
    private MongoDBCommand.ReaderQueryEventHandler _readerQueryEvent;

    /// <summary>
    /// Filled only by GetSqlParser, which adds one entry per distinct command text and never
    /// removes any.
    /// </summary>
    private Dictionary<string, SqlParser> _sqlParsers;

    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ADO.NET Provider for MongoDB 2020 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof (AboutMongoDBConnectionTypeEditor), typeof (UITypeEditor))]
    public string About {
      get {
        string about = "CData ADO.NET Provider for MongoDB 2020 [Build 7524]";
        return about;
      }
      // Assigned values are discarded, so About always reads back the fixed text from the getter.
      set {
      }
    }

    public MongoDBCommand() : this((string) null, (MongoDBConnection) null) {

    }

    public MongoDBCommand(string commandText) : this(commandText, (MongoDBConnection) null) {

    }

    /// <summary>
    /// Copies the timeout, command type, design-time flag, transaction and update source, and
    /// shares the source's Connection and Transaction. Each parameter is added as its Clone()
    /// result; a parameter that isn't a MongoDBParameter makes the cast throw InvalidCastException.
    /// </summary>
    public MongoDBCommand(MongoDBCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      MongoDBParameter p;
      // Uses the same dispose-in-finally pattern that a foreach produces, so an IDisposable
      // enumerator is released even when Clone or Add throws.
      IEnumerator local1 = cmd.Parameters.GetEnumerator();
      try {
        while (local1.MoveNext()) {
          p = (MongoDBParameter) local1.Current;
          Parameters.Add((object) p.Clone());
        }
      }
      finally {
        IDisposable local = local1 as IDisposable;
        if (local != null) {
          local.Dispose();
        }
      }
    }

    public MongoDBCommand(string commandText, MongoDBConnection connection) : this(commandText, connection, (MongoDBTransaction) null) {

    }

    /// <summary>
    /// Field initializers run before any constructor body, so these defaults (a timeout of 60 and
    /// CommandType.Text, for example) hold unless a constructor or setter replaces them.
    /// </summary>
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private MongoDBTransaction transaction = null;
    private MongoDBParameterCollection parameters = new MongoDBParameterCollection();
    private bool _designTimeVisible = true;
    private string _commandText = "";
    private int _commandTimeout = 60;
    /// <summary>
    /// Kept as an int because it is passed in that form to the statement-creating calls in
    /// VerifyConnectionPresentAndOpen and Prepare; the CommandType property casts it in both
    /// directions.
    /// </summary>
    private int _commandType = ((int) CommandType.Text);
    /// <summary>
    /// Lock object that guards only _pendingAsyncRequest in the Begin and End methods.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
    /// <summary>
    /// Reused by every DeriveParameters call, which resizes it and updates its entries in place, so
    /// the collection it returns is overwritten by the next execution.
    /// </summary>
    private global::EvdeFen.Sql.QueryParameterCollection _parameterCache = new global::EvdeFen.Sql.QueryParameterCollection();
    /// <summary>
    /// Every other constructor chains here, so _sqlParsers exists before any parser lookup. The
    /// three setters below only store their values.
    /// </summary>
    public MongoDBCommand(string commandText, MongoDBConnection connection, MongoDBTransaction transaction) {
      // Parsers are cached per command text, compared ordinally, so only identical texts share
      // one parsed result.
      _sqlParsers = new Dictionary<string, SqlParser> (StringComparer.Ordinal);
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    }

    public override string CommandText {
      get {
        string commandText = _commandText;
        return commandText;
      }
      // Changing the text doesn't touch an existing statement. VerifyConnectionPresentAndOpen and
      // Prepare later compare the new text with the statement parser's original text and rebuild
      // the statement when they differ.
      set {
        _commandText = value;
      }
    }

    protected override DbConnection DbConnection {
      get {
        DbConnection dbConnection = (DbConnection) providermongodbConnection;
        return dbConnection;
      }
      // The cast throws InvalidCastException for a non-null connection of another type; null is
      // stored as is.
      set {
        providermongodbConnection = (MongoDBConnection) value;
      }
    }

    public MongoDBConnection Connection {
      get {
        MongoDBConnection mongodbConnection = providermongodbConnection;
        return mongodbConnection;
      }
      set {
        providermongodbConnection = value;
      }
    }

    public override int CommandTimeout {
      get {
        int commandTimeout = _commandTimeout;
        return commandTimeout;
      }
      set {
        _commandTimeout = value;
      }
    }

    public override CommandType CommandType {
      get {
        CommandType commandType = (CommandType) _commandType;
        return commandType;
      }
      set {
        _commandType = (int) value;
      }
    }

    protected override DbParameterCollection DbParameterCollection {
      get {
        DbParameterCollection dbParameterCollection = (DbParameterCollection) Parameters;
        return dbParameterCollection;
      }
    }

    public MongoDBParameterCollection Parameters {
      get {
        MongoDBParameterCollection parameterCollection = (MongoDBParameterCollection) parameters;
        return parameterCollection;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DefaultValue(true)]
    [DesignOnly(true)]
    public override bool DesignTimeVisible {
      get {
        bool designTimeVisible = _designTimeVisible;
        return designTimeVisible;
      }
      set {
        _designTimeVisible = value;
      }
    }

    protected override DbTransaction DbTransaction {
      get {
        DbTransaction dbTransaction = (DbTransaction) Transaction;
        return dbTransaction;
      }
      // A DbTransaction of another type makes this cast throw; null clears the transaction.
      set {
        Transaction = (MongoDBTransaction) value;
      }
    }

    public MongoDBTransaction Transaction {
      get {
        MongoDBTransaction mongodbTransaction = (MongoDBTransaction) transaction;
        return mongodbTransaction;
      }
      set {
        transaction = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource {
      get {
        UpdateRowSource source = (UpdateRowSource) updatedRowSource;
        return source;
      }
      set {
        updatedRowSource = (UpdateRowSource) value;
      }
    }

    /// <summary>
    /// Cancels through the statement object, so before the first execution or Prepare the call does
    /// nothing.
    /// </summary>
    public override void Cancel() {
      if (connection != null) {
        connection.Cancel();
      }
    }

    protected override DbParameter CreateDbParameter() {
      var parameter = new MongoDBParameter();
      return parameter;
    }

    public MongoDBParameter CreateParameter() {
      var mp = new MongoDBParameter();
      return mp;
    }

    public override int ExecuteNonQuery() {
      int num = ExecuteNonQuery(CommandBehavior.Default);
      return num;
    }

    /// <summary>
    /// Returns column 0 of the first row, or null rather than DBNull when the reader has no rows.
    /// The reader is disposed in finally, and the ExecuteReader call also closes any earlier reader
    /// this command left open.
    /// </summary>
    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen ();

      object result = null;
      DbDataReader dataReader = (DbDataReader) ExecuteReader();
      try {
        if (dataReader.Read ()) {
          result = dataReader.GetValue(0);
        }
      } finally {
        if (dataReader != null) dataReader.Dispose ();
      }

      return result;
    }

    public IAsyncResult BeginExecuteNonQuery() {
      IAsyncResult result = BeginExecuteNonQuery(CommandBehavior.Default, null, null);
      return result;
    }

    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      IAsyncResult iAsyncResult = BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
      return iAsyncResult;
    }

    /// <summary>
    /// The pending flag is cleared before EndInvoke waits, so a new Begin call is accepted from
    /// this point on. An exception thrown by the background ExecuteNonQuery surfaces from
    /// EndInvoke.
    /// </summary>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      bool lockTaken = false;
      int result;
      try
      {
        // The ref lockTaken form lets the finally block release the monitor only if it was
        // actually acquired.
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);
        _pendingAsyncRequest = false;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(SyncObject);
        }
      }
      result = _nonQueryEvent.EndInvoke(asyncResult);
      return result;
    }

    /// <summary>
    /// Reached from base.ExecuteReader, which the public ExecuteReader overloads call.
    /// </summary>
    protected override global::System.Data.Common.DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      global::System.Data.Common.DbDataReader dataReader = (global::System.Data.Common.DbDataReader) ExecuteDataReader(behavior);
      return dataReader;
    }

    /// <summary>
    /// Errors from VerifyConnectionPresentAndOpen escape unwrapped because it runs before the try.
    /// Anything thrown after that point is rethrown with code 500 and a message that includes the
    /// inner exception's message.
    /// </summary>
    private MongoDBDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      MongoDBDataReader dataReader = null;

      // Only CloseConnection requests get a handler. When the handler is null, the later Closed +=
      // adds nothing, so closing the reader leaves the statement and the Connection open.
      EventHandler closeHandler = (behavior & CommandBehavior.CloseConnection) != 0
          ? new EventHandler(OnDataReaderClosed)
          : null;

      try {
        connection.SetMode(MongoDbProvider.DataTypeMapper.J(behavior));
        // Uses MongoDbProvider.vD.r as the name when ResolveTable returns null; otherwise it uses
        // the resolved table's alias, and ResolveTable is then called a second time.
        string tableName = connection.ResolveTable() == null ? MongoDbProvider.vD.r : connection.ResolveTable().GetAlias ();

        dataReader = new MongoDBDataReader (connection.Execute(DeriveParameters()), tableName, MongoDbProvider.DataTypeMapper.J(behavior));
        if (connection.IsCancelled()) {
          dataReader.p(1);
        }
        dataReader.J(new EventHandler(OnSPOutputResultFetched));
        dataReader.Closed += closeHandler;
        dataReader.m(Connection.q().GetDataTypeExtension());
        dataReader.B();
      }
      catch (Exception e) {
        throw MongoDbProvider.ErrorFactory.CreateMongoException(500, MongoDbProvider.MessageFormatter.v("Could not execute the specified command: {0}", new object[] { e.Message }), e);
      }

      return dataReader;
    }

    /// <summary>
    /// Returns the rows-affected count of the first result, read before any further results are
    /// walked, or 0 when Execute returns null. The walk itself only copies stored-procedure output
    /// values into parameters.
    /// </summary>
    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      try {
        connection.SetMode(MongoDbProvider.DataTypeMapper.J(behavior));

        global::EvdeFen.Sql.IResultSet result = connection.Execute(DeriveParameters());
        if (result != null) {
          int rowsAffected = result.GetRowsAffected();

          // A result that implements both interfaces takes this branch. There, each result, the
          // first one included, is checked with IsSPResult before NextResult advances.
          if (result is global::EvdeFen.Sql.IMultipleResultSet) {
            global::EvdeFen.Sql.IMultipleResultSet nextResultSet = (global::EvdeFen.Sql.IMultipleResultSet)result;
            do {
              if (nextResultSet.IsSPResult ()) {
                OnSPOutputResultFetched (nextResultSet, new EventArgs ());
              }
            } while (nextResultSet.NextResult ());
          } else if (result is global::EvdeFen.Sql.ISPResultSet) {
            OnSPOutputResultFetched (result, new EventArgs ());
          }

          return rowsAffected;
        }
        return 0;
      }
      catch (Exception e) {
        throw MongoDbProvider.ErrorFactory.CreateMongoException(500, MongoDbProvider.MessageFormatter.v("Could not execute the specified command: {0}", new object[] { e.Message }), e);
      }
      finally {
        // The statement is closed after every attempt, successful or not, unless GetQuery2 returns
        // a value.
        if (connection.GetQuery2() == null) connection.CloseStatement();
      }
    }

    /// <summary>
    /// Static, so every command shares one instance. VerifyConnectionPresentAndOpen falls back to
    /// it while the command's own connection resource is missing or not open.
    /// </summary>
    private static MongoDbProvider.ConnectionPool DEFAULT_CONNECTION = new MongoDbProvider.ConnectionPool(MongoDbProvider.ProviderDefaults.FrameworkDescription);

    /// <summary>
    /// The test-and-set of _pendingAsyncRequest happens under SyncObject, so when two Begin calls
    /// run at once only one proceeds; the other throws until End runs. The synchronous
    /// ExecuteNonQuery(behavior) then runs through Delegate.BeginInvoke on a thread-pool thread.
    /// </summary>
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      bool lockTaken = false;
      IAsyncResult result;

      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);
        if (_pendingAsyncRequest) {
          throw MongoDbProvider.ErrorFactory.CreateWithMessage(500, MongoDbProvider.MessageFormatter.v("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }

        _pendingAsyncRequest = true;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(SyncObject);
        }
      }

      _nonQueryEvent = new NonQueryEventHandler (this.ExecuteNonQuery);
      result = _nonQueryEvent.BeginInvoke (behavior, callback, state);
      return result;
    }

    /// <summary>
    /// Closes the reader this command handed out last if it is still open, since the reader field
    /// tracks only one reader. base.ExecuteReader then reaches ExecuteDbDataReader.
    /// </summary>
    public MongoDBDataReader ExecuteReader() {
      if (reader != null && !reader.IsClosed) {
        reader.Close ();
      }

      reader = base.ExecuteReader ();
      MongoDBDataReader dataReader = (MongoDBDataReader) reader;
      return dataReader;
    }

    public MongoDBDataReader ExecuteReader(CommandBehavior behavior) {
      if (reader != null && !reader.IsClosed) {
        reader.Close ();
      }

      reader = base.ExecuteReader(behavior);
      MongoDBDataReader dataReader = (MongoDBDataReader) reader;
      return dataReader;
    }

    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      IAsyncResult result = BeginExecuteReader(null, null, behavior);
      return result;
    }

    public IAsyncResult BeginExecuteReader() {
      IAsyncResult result = BeginExecuteReader(null, null, CommandBehavior.Default);
      return result;
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      IAsyncResult result = BeginExecuteReader(callback, state, CommandBehavior.Default);
      return result;
    }

    /// <summary>
    /// Uses the same guard and the same flag as BeginExecuteNonQuery, so a pending non-query blocks
    /// this call and the reverse. The delegate type selects the ExecuteReader(CommandBehavior)
    /// overload, so closing the previous reader also happens on the background thread.
    /// </summary>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      bool lockTaken = false;
      IAsyncResult result;

      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);
        if (_pendingAsyncRequest) {
          throw MongoDbProvider.ErrorFactory.CreateWithMessage(500, MongoDbProvider.MessageFormatter.v("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }

        _pendingAsyncRequest = true;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(SyncObject);
        }
      }

      _readerQueryEvent = new ReaderQueryEventHandler (this.ExecuteReader);
      result = _readerQueryEvent.BeginInvoke (behavior, callback, state);
      return result;
    }

    /// <summary>
    /// Clears the shared flag before EndInvoke waits. The returned reader is the one that
    /// ExecuteReader also stored in the reader field.
    /// </summary>
    public MongoDBDataReader EndExecuteReader(IAsyncResult asyncResult) {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);
        _pendingAsyncRequest = false;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(SyncObject);
        }
      }
      MongoDBDataReader dataReader = _readerQueryEvent.EndInvoke(asyncResult);
      return dataReader;
    }

    /// <summary>
    /// Does nothing, without error, when Connection is null or not open.
    /// </summary>
    public override void Prepare() {
      if (Connection == null || Connection.State != ConnectionState.Open) {
        return;
      }

      if (connection == null) {
        connection = providermongodbConnection.B(_commandType, _commandText);
      }
      else if (connection.GetParser().GetOriginal() != _commandText) {
        connection.CloseStatement();
        connection = providermongodbConnection.B(_commandType, _commandText);
      }

      connection.PrepareStatement();
    }

    public void BuildParameters() {
    }

    /// <summary>
    /// Walks the data-access chain from GetDataAccess through GetNext until it reaches null, adding
    /// the warnings of each link that implements IWarningsSupport. Returns an empty list when
    /// Connection.q() returns null.
    /// </summary>
    public List<global::EvdeFen.Sql.SQLWarning> GetWarnings() {
      List<global::EvdeFen.Sql.SQLWarning> ws = new List<global::EvdeFen.Sql.SQLWarning>();

      MongoDbProvider.MongoDbConnection2 c = Connection.q();
      if (c != null) {
        global::EvdeFen.Sql.IDataAccess da = c.GetDataAccess();
        while (da != null) {
          if (da is global::EvdeFen.Sql.IWarningsSupport) {
            List<global::EvdeFen.Sql.SQLWarning> aw = ((global::EvdeFen.Sql.IWarningsSupport)da).GetWarnings();
            if (aw != null) {
              ws.AddRange(aw);
            }
          }
          da = da.GetNext();
        }
      }
      return ws;
    }

    /// <summary>
    /// Same chain walk as GetWarnings, clearing the warnings instead of collecting them.
    /// </summary>
    public void ClearWarnings() {
      MongoDbProvider.MongoDbConnection2 c = Connection.q();
      if (c != null) {
        global::EvdeFen.Sql.IDataAccess da = c.GetDataAccess();
        while (da != null) {
          if (da is global::EvdeFen.Sql.IWarningsSupport) {
            ((global::EvdeFen.Sql.IWarningsSupport)da).ClearWarnings();
          }
          da = da.GetNext();
        }
      }
    }

    /// <summary>
    /// A parse that throws stores nothing, so the next call with that text parses again. A cache
    /// hit returns the same SqlParser instance every time.
    /// </summary>
    internal override global::EvdeFen.Sql.SqlParser GetSqlParser(string commandText) {
      string key = commandText;
      global::EvdeFen.Sql.SqlParser sqlParser;
      if (_sqlParsers.TryGetValue(key, out sqlParser)) {
        return sqlParser;
      } else {
        _sqlParsers.Add (key, SqlParser.Parse (commandText));
        return _sqlParsers [key];
      }
    }

    /// <summary>
    /// An empty or null CommandText throws before the try, so that error isn't wrapped. The
    /// existing parameters are cleared before the schema query, so a failing GetSchema leaves the
    /// collection empty. One parameter is added per schema row, in row order.
    /// </summary>
    internal void FillDeriveParameters() {
      string commandText = CommandText;
      if (string.IsNullOrEmpty (commandText)) {
        throw MongoDbProvider.ErrorFactory.CreateWithMessage(500, MongoDbProvider.MessageFormatter.v("{0} property has not been initialized", new object[] { "CommandText" }));
      }

      try {
        parameters.Clear ();

        DataTable pt = Connection.GetSchema (MongoDbProvider.SchemaNames.o, new string[1] { commandText });

        foreach (DataRow row in pt.Rows) {
          string paramName = row ["PARAMETER_NAME"] as string;
          // A DATA_TYPE cell that isn't a Type reaches DataTypeMapper.k as null.
          DbType paramDbType = MongoDbProvider.DataTypeMapper.k (row ["DATA_TYPE"] as Type);

          var param = new MongoDBParameter (paramName, paramDbType);

          // Only OUT and INOUT, in any letter case, change the direction. Null, IN or any other
          // text leaves Input, so a derived parameter is never ReturnValue.
          string direction = row ["PARAMETER_MODE"] as string;
          ParameterDirection dir = ParameterDirection.Input;
          if (direction != null) {
            StringComparison ignoreCase = StringComparison.InvariantCultureIgnoreCase;
            if (direction.Equals ("OUT", ignoreCase)) {
              dir = ParameterDirection.Output;
            }
            else if (direction.Equals ("INOUT", ignoreCase)) {
              dir = ParameterDirection.InputOutput;
            }
          }

          param.Direction = dir;

          parameters.Add (param);
        }
      }
      catch (Exception e) {
        throw MongoDbProvider.ErrorFactory.WrapException(e);
      }
    }

    /// <summary>
    /// Builds the provider-side parameter list for the next Execute. It first reorders the
    /// parameters to a stored procedure's declared order when that applies, then converts each
    /// parameter's direction, value and type into the reused _parameterCache.
    /// </summary>
    internal override global::EvdeFen.Sql.QueryParameterCollection DeriveParameters() {
      global::EvdeFen.Sql.QueryParameterCollection parameterCache = _parameterCache;
      MongoDBParameterCollection nativeParameter = Parameters;

      // Reordering applies only when the statement is a StoredProcedureStatement and the first
      // parameter's source column name starts with "?". For each declared procedure parameter, the
      // index of the first user parameter for which StringUtil.e returns true is recorded, or -1
      // if there is none. Example: declared (a, b, c), Parameters[0] matches c and Parameters[1]
      // matches a, which gives the mapping [1, -1, 0] and the new list Parameters[1],
      // Parameters[0]. Unmatched declared parameters and unmatched user parameters are both left
      // out.
      if (connection is MongoDbProvider.StoredProcedureStatement && Parameters.Count > 0 && Parameters [0].GetSourceColumnName ().StartsWith ("?")) {
        MongoDbProvider.ProcedureParameterCollection sp = ((MongoDbProvider.StoredProcedureStatement)connection).GetContext ();
        int spParameterLength = sp.c ().MW ();
        int[] mappingFromIndexToParameters = new int [spParameterLength];

        for (int spIndex = 0; spIndex < spParameterLength; spIndex++) {
          global::EvdeFen.Sql.SpParameterInfo spParameter = ((MongoDbProvider.ArrayBackedCollection<global::EvdeFen.Sql.SpParameterInfo>) sp).S (spIndex);
          mappingFromIndexToParameters [spIndex] = -1;

          for (int parameterIndex = 0; parameterIndex < Parameters.Count; parameterIndex++) {
            MongoDBParameter p = Parameters [parameterIndex];
            if (MongoDbProvider.StringUtil.e (p.GetSourceColumnName (), 1, spParameter.GetParameterName (), 0)) {
              mappingFromIndexToParameters [spIndex] = parameterIndex;
              break;
            }
          }
        }

        nativeParameter = new MongoDBParameterCollection ();
        for (int i = 0; i < spParameterLength; i++) {
          if (mappingFromIndexToParameters [i] >= 0) {
            nativeParameter.Add (Parameters [mappingFromIndexToParameters [i]]);
          }
        }
      }

      // Sized to the final list, which after reordering can be shorter than Parameters, before the
      // slots are filled by index.
      parameterCache.SetSize (nativeParameter.Count);

      int index = 0;
      // Read once per call and applied to every parameter below.
      string format = this.getDatetimeFormat ();
      foreach (MongoDBParameter parameter in nativeParameter) {
        // Direction codes: Input 0, Output 1, InputOutput 2. ReturnValue and any other direction
        // fall back to 1, the same as Output.
        int paramDirection = 1; //Output - default

        switch (parameter.Direction) {
          case ParameterDirection.Input:
            paramDirection = 0;
            break;
          case ParameterDirection.InputOutput:
            paramDirection = 2;
            break;
          case ParameterDirection.Output:
            paramDirection = 1;
            break;
          default:
            paramDirection = 1;
            break;
        }

        object paramValue = parameter.Value;
        // When Settings.a is true, a value whose Kind isn't Utc is converted to UTC, and
        // ToUniversalTime treats Unspecified as local. When it is false, only Utc values are
        // converted, to local time. Example: a Local 10:00 at UTC+2 becomes 08:00 Utc when
        // Settings.a is true. Without a Connection the value passes through unconverted.
        if (parameter.Value is DateTime) {
          DateTime dateTimeValue = (DateTime) parameter.Value;
          if (Connection != null) {
            bool userIsLocal = Connection.q().Settings.a;
            if (userIsLocal && dateTimeValue.Kind != DateTimeKind.Utc) {
              dateTimeValue = dateTimeValue.ToUniversalTime ();
            }
            else if (!userIsLocal && dateTimeValue.Kind == DateTimeKind.Utc) {
              dateTimeValue = dateTimeValue.ToLocalTime ();
            }
          }
          paramValue = new MongoDbProvider.DateTimeValue (dateTimeValue);
        }
        else if (parameter.Value is TimeSpan) {
          var r = (TimeSpan) parameter.Value;
          var t = new DateTime (r.Ticks, DateTimeKind.Utc);
          paramValue = new MongoDbProvider.DateTimeValue (t);
          ((MongoDbProvider.DateTimeValue) paramValue).iV (2);
        }
        else if (parameter.Value == DBNull.Value) {
          paramValue = null;
        }

        // A null value is typed DbType.Object. Otherwise an explicit DbType wins, and only
        // DbType.Object defers to DataTypeMapper.k on the value's runtime type; for example, an
        // int left at DbType.Object takes whatever k returns for Int32.
        int sqlDataType = (int) DbType.Object;
        if (paramValue != null) {
          sqlDataType = parameter.DbType == DbType.Object ? (int) MongoDbProvider.DataTypeMapper.k (paramValue.GetType ()) : (int) parameter.DbType;
        }

        // An entry is created the first time its slot is used and afterwards has all four fields
        // updated, so no name, type, direction or value carries over from an earlier execution.
        global::EvdeFen.Sql.QueryParameter qp = parameterCache.Get (index);
        if (qp == null) {
          qp = new global::EvdeFen.Sql.QueryParameter(parameter.GetUnprefixedName(), sqlDataType, paramDirection, paramValue);
          parameterCache.Set(index, qp);
        }
        else {
          qp.SetName (parameter.GetUnprefixedName ());
          qp.SetDataType (sqlDataType);
          qp.SetDirection (paramDirection);
          qp.SetValue (paramValue);
        }

        if (format != null) {
          qp.SetDatetimeFormat (format);
        }

        index++;
      }

      return parameterCache;
    }

    /// <summary>
    /// Goes through the copy constructor, so the clone shares Connection and Transaction but holds
    /// cloned parameters.
    /// </summary>
    object ICloneable.Clone() {
      var command = new MongoDBCommand(this);
      return command;
    }

    /// <summary>
    /// Throws CreateError(240) when there is no Connection. Otherwise it picks a resource and a
    /// factory and makes sure the statement object matches the current CommandText and resource.
    /// When the resource isn't open, it then opens or initializes the Connection and rebinds the
    /// statement to it.
    /// </summary>
    private void VerifyConnectionPresentAndOpen() {
      MongoDbProvider.CommandFactory cmdExecutor;

      // Verify the connection exists.
      if (Connection == null) {
        throw MongoDbProvider.ErrorFactory.CreateError(240);
      }

      // Verify that the connection is open.
      MongoDbProvider.MongoDbConnection2 resource = Connection.q();
      // While the command's connection resource is missing or closed, the shared
      // DEFAULT_CONNECTION and a session backend created from it stand in.
      if (resource == null || !resource.IsOpen()) {
        resource = DEFAULT_CONNECTION;
        cmdExecutor = resource.CreateSessionBackend();
      }
      else {
        cmdExecutor = Connection.g();
      }

      // With no statement yet, one is created. A changed CommandText closes the old statement and
      // creates a new one. Otherwise the existing statement is moved to the chosen resource if it
      // points elsewhere.
      if (connection == null) {
        connection = cmdExecutor.yy(resource, _commandType, _commandText);
      }
      else if (connection.GetParser().GetOriginal() != _commandText) {
        connection.CloseStatement();
        connection = cmdExecutor.yy(resource, _commandType, _commandText);
      }
      else {
        if (connection.GetContext () != resource) {
          connection.SetContext (resource);
        }
      }

      // The bits of this value decide between Open and Initialize and whether CheckLicense runs.
      int connState = connection.GetTimeout();
      if (!resource.IsOpen()) {
        if ((connState & 2) > 0) {
          Connection.Open();
        } else {
          Connection.Initialize();
        }
        // After opening, the statement is pointed at Connection.q() instead of the resource chosen
        // above.
        connection.SetContext(Connection.q());
        connection.SetParser(connection.GetParser());
        connection.SetVariant(connection.GetVariant());
        connection.AssignTable();
      }

      if ((connState & 4) > 0) {
        Connection.CheckLicense ();
      }
    }

    /// <summary>
    /// Runs only for readers created with CommandBehavior.CloseConnection, and closes the statement
    /// before the Connection.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (connection != null) {
        connection.CloseStatement();
      }
      if (Connection != null) {
        Connection.Close();
      }
    }

    /// <summary>
    /// Fills every Output, InputOutput and ReturnValue parameter from the result by its unprefixed
    /// name and leaves Input parameters alone. The sender cast throws InvalidCastException for
    /// anything but an ISPResultSet.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      global::EvdeFen.Sql.ISPResultSet spResult = (global::EvdeFen.Sql.ISPResultSet)sender;

      if (parameters != null) {
        foreach (MongoDBParameter parameter in parameters) {
          if (parameter.Direction ==  ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.ReturnValue) {
            // Exceptions for one parameter are caught and dropped, so the remaining parameters are
            // still filled.
            try {
              parameter.Value = spResult.GetOutputValue (parameter.GetUnprefixedName(), -99);
              // An output value that is itself a result set is wrapped in a MongoDBDataReader
              // named after the parameter, so callers read it as a reader.
              if (parameter.Value is global::EvdeFen.Sql.IResultSet) {
                MongoDBDataReader rs = new MongoDBDataReader((global::EvdeFen.Sql.IResultSet)parameter.Value, parameter.GetUnprefixedName(), MongoDbProvider.DataTypeMapper.J(CommandBehavior.Default));
                rs.B();
                parameter.Value = rs;
              }
            }
            catch (Exception) {}
          }
        }
      }
    }

    /// <summary>
    /// Returns null when there is no Connection or the SourceDatetimeStringFormat option is unset;
    /// in that case DeriveParameters sets no format.
    /// </summary>
    private string getDatetimeFormat() {
      if (Connection == null) {
        return null;
      }

      return Connection.q().GetStringOptionOrDefault(global::EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, null);
    }

    /// <summary>
    /// The signatures match ExecuteNonQuery(CommandBehavior) and ExecuteReader(CommandBehavior), so
    /// the Begin methods can run those methods through BeginInvoke and the End methods can collect
    /// the results with EndInvoke.
    /// </summary>
    private delegate int NonQueryEventHandler(CommandBehavior behavior);

    private delegate MongoDBDataReader ReaderQueryEventHandler(CommandBehavior behavior);
  }
}
