/*
 * Runs a SQL query taken either from the request or from symbols left by an earlier call, then
 * streams the column schema and each row's values back through the symbol table.
 * HandleCreateSchema builds and executes the query, registers this executor as a page watcher and
 * passes the open result to StreamResultRows. OnPageEnd stores the next-page token, which
 * StreamResultRows writes into a row under "rows@next". The file also holds two key-value stores.
 * One forwards to an object's ReadToken, WriteToken, AcquireLock and ReleaseLock methods found by
 * reflection. The other maps ids to remembered file paths, each with a ".lock" path beside it.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  internal sealed class PagedQueryExecutor : IDescriber, INextPageWatcher {
    /// <summary>
    /// Null until OnPageEnd reports a token; after that StreamResultRows writes it into one row.
    /// </summary>
    private string nextPageToken;
    /// <summary>
    /// Becomes true when the request arrives with a "rows@next" symbol. StreamResultRows then skips
    /// the schema entries for that later page.
    /// </summary>
    private bool isContinuation = false;
    /// <summary>
    /// Formats non-string cell values. It is replaced by the connection's primary formatter when
    /// the "connection" symbol is a MongoDbConnection2.
    /// </summary>
    private ValueProvider formatter = ValueProvider.bbc;

    public string GetSchemaDescription(){
      String description = "";
      return description;
    }

    /// <summary>
    /// The query comes from the request's "query" field when that field has text. Otherwise the
    /// parser, parameters and query id stored under "query", "parameters" and "queryid" are used,
    /// and a missing parser ends the call with no output.
    /// </summary>
    public void HandleCreateSchema(ISymbolTable symbols){
      ResultRow request = symbols.AV();
      QueryParameterCollection parameters = new QueryParameterCollection();
      SqlParser parser = ParseQuery(request, parameters);
      SQLQuery query;
      String queryId;
      String[] keys;
      int count;
      if (symbols.lb("connection") is MongoDbConnection2) {
        formatter = ((MongoDbConnection2) symbols.lb("connection")).GetPrimaryFormatter();
      }

      if (parser == null) {
        parser = (SqlParser) symbols.lb("query");
        if (parser == null) {
          return;
        }
        parameters = (QueryParameterCollection) symbols.lb("parameters");
        queryId = (string) symbols.lb("queryid");

        query = new SQLQuery(parser, (parser.GetStatement() == null ? 0x4 : 0x1), queryId);
        TypedHashtable<string, object> settings = new TypedHashtable<string, object>();
        query.SetSettings(settings);

        // Every request field is copied into the query settings. A field with more than one value
        // becomes a string array (e.g. two "sort" values give two elements), and a single value is
        // stored as request.lC returns it.
        keys = request.AN();
        for (int z = 0x0; z < keys.Length; z++) {
          string name;
          object value;
          name = keys[z];
          count = request.lo(name);
          if (count > 0x1) {
            string[] values = new string[count];
            for (int n = 0x0; n < count; n++) {
              values[n] = request.Me(name, n);
            }
            value = values;
          } else {
            value = request.lC(name);
          }
          settings.Replace(name, value);
        }

        // A non-empty "rows@next" symbol marks this call as a continuation and is handed to the
        // query as a PageInfo setting.
        string nextPage = symbols.AP("rows@next");
        if (nextPage != null && nextPage.Length > 0x0) {
          settings.Replace("rows@next", new PageInfo(nextPage));
          isContinuation = true;
        }
      } else {
        query = new SQLQuery(parser, (parser.GetStatement() == null ? 0x4 : 0x1));
      }

      // When the data access has a next layer, the statement is created and executed on that layer
      // instead.
      IDataAccess access = (IDataAccess) symbols.lb("dataaccess");
      IDataStatement statement = null;
      IResultSet result = null;
      try {
        IDataAccess next = access.GetNext();
        if (next != null) {
          statement = next.CreateStatement(query);
          result = next.ExecuteQuery(statement, parameters, 0x0);
        } else {
          statement = access.CreateStatement(query);
          result = access.ExecuteQuery(statement, parameters, 0x0);
        }
        // The watcher is registered before any row is read, so a token reported through OnPageEnd
        // while streaming can still be written into a row.
        result.AddNextPageWatcher(this);
        StreamResultRows(symbols, result);

      } catch (Exception exception) {
        // Any failure, including one from streaming, surfaces as a ResolverException tagged
        // "ExecOperation" that keeps the original as its cause.
        throw new ResolverException("ExecOperation", StringUtil.Pd(exception), exception);
      } finally {
        // The result is closed before the statement. Errors from either close are dropped so they
        // cannot replace an exception that is already being thrown.
        if (result != null) {
          try {
            result.Close();
          } catch (Exception exception) {
          }
        }
        if (statement != null) {
          try {
            statement.Close();
          } catch (Exception exception) {
          }
        }
      }
    }

    /// <summary>
    /// Returns with no output when the result has no metadata. Columns are keyed by their
    /// lower-cased alias, or by their name when there is no alias. "rows@next" takes the ordinal
    /// after the last column, e.g. 3 when there are three columns.
    /// </summary>
    public void StreamResultRows(ISymbolTable symbols, IResultSet resultSet) {
      ParameterMap ordinals = new ParameterMap();
      ColumnInfo[] metadata = resultSet.GetMetadata();
      if (metadata == null) {
        return;
      }

      for (int x = 0x0; x < metadata.Length; x++) {
        ColumnInfo column = metadata[x];
        string name = (column.GetColumnAlias() != null) ? column.GetColumnAlias() : column.GetColumnName();
        ordinals.c(name.ToLower(), x);
      }
      ordinals.c("rows@next", metadata.Length);

      // Schema entries go out only on the first page. For each column the fields below go to
      // symbols.sU, followed by one symbols.Ar call, with numbers passed as text.
      if (!isContinuation) {
        for (int x = 0x0; x < metadata.Length; x++) {
          ColumnInfo column = metadata[x];
          symbols.sU("Ordinal", x + "");
          symbols.sU("@isschema", "true");
          symbols.sU("IsKey", column.GetIsKey() ? "true" : "false");
          symbols.sU("NumericScale", column.GetScale() + "");
          symbols.sU("NumericPrecision", column.GetPrecision() + "");
          symbols.sU("ColumnSize", column.GetColumnSize() + "");
          symbols.sU("DataTypeName", ColumnTypeInfo.S(column.GetDataType()));
          symbols.sU("Description", column.GetDescription());
          symbols.sU("IsAutoIncrement", column.GetIsAutoIncrement() ? "true" : "false");
          symbols.sU("BaseCatalogName", column.GetCatalogName());
          symbols.sU("BaseSchemaName", column.GetSchemaName());
          symbols.sU("BaseTableName", column.GetTableName());
          symbols.sU("TableName", column.GetTableAlias());
          symbols.sU("BaseColumnName", column.GetColumnName());
          symbols.sU("ColumnName", column.GetColumnAlias());
          symbols.Ar();
        }
      }

      RequestState rows = ((RequestCore) symbols).D();
      RowValues row = null;
      bool tokenWritten = false;
      while (resultSet.Next()) {
        row = new RowValues(ordinals.B());
        row.u(ordinals.B());
        for (int x = 0x0; x < metadata.Length; x++) {
          // String values are stored unchanged. Every other value, null included, goes through
          // formatter.IT.
          object value = resultSet.GetValue(x, 0x10);
          if (value != null && value is string) {
            row.D(x, (string) value);
          } else {
            row.D(x, formatter.IT(value));
          }
        }

        // The token is placed only in the first row that sees it non-null, at the "rows@next"
        // ordinal, before the row is handed to rows.nd.
        if (!tokenWritten && nextPageToken != null) {
          row.D((int) ordinals.k("rows@next"), nextPageToken);
          tokenWritten = true;
        }

        ResultEnvelope envelope = new ResultEnvelope(null, new RowContext(false, ordinals, row, null));
        rows.nd(envelope);
      }
      // If the page had no rows, row is still null at this point and the assignment is skipped.
      if (!tokenWritten && nextPageToken != null && row != null) {
        // Reaching this point with a row means the token was still null at every check inside the
        // loop and was set only afterwards.
        row.D((int) ordinals.k("rows@next"), nextPageToken);
      }
    }

    /// <summary>
    /// Returns null when the request has no "query" text, which sends HandleCreateSchema to the
    /// symbol fallback. A parse that yields no statement and reports a failure becomes a
    /// ResolverException.
    /// </summary>
    private static SqlParser ParseQuery(ResultRow request, QueryParameterCollection parameters) {
      string text = request.lC("query");
      if (StringUtil.IsEmpty(text)) {
        return null;
      }
      SqlParser parser = SqlParser.Parse(text);
      if (parser.GetStatement() == null && parser.GetFailedParseException() != null) {
        throw new ResolverException("", StringUtil.Pd(parser.GetFailedParseException()));
      }

      // Each parameter is read from the request field named after it, with the key produced by
      // NameEquality.u for names starting with "@". If that field is empty, the x-th "param" value
      // is used, so the second parameter falls back to "param" value 1.
      SqlCollection<SqlValueExpression> list = parser.GetStatement().GetParameterList();
      for (int x = 0x0; x < list.Size(); x++) {
        SqlValueExpression parameter = list.Get(x);
        string parameterName = parameter.GetParameterName();
        string key = parameterName;
        if (parameterName.StartsWith("@")) {
          key = NameEquality.u(parameterName, 0x1);
        }

        string value = request.lC(key);
        if (StringUtil.IsEmpty(value)) {
          value = request.Me("param", x);
        }

        QueryParameter argument = new QueryParameter(parameterName, value);
        parameters.Add(argument);
      }

      try {
        // The parser and parameters are passed to DataTypeMapper.H with the default date-time
        // format. Failures are reported as "ExecOperation" errors.
        DataTypeMapper.H(parser, parameters, SqlValue.DEFAULTDATETIMEFORMAT);
      } catch (Exception exception) {
        throw new ResolverException("ExecOperation", StringUtil.Pd(exception), exception);
      }

      return parser;
    }

    /// <summary>
    /// Does nothing; the next-page token reaches this executor only through OnPageEnd.
    /// </summary>
    public void OnNextPage(object nextPage) {
    }


    /// <see cref="EvdeFen.Sql.INextPageWatcher.OnPageEnd(EvdeFen.Sql.PageInfo)" />
    public void OnPageEnd(PageInfo nextPage) {
      this.nextPageToken = nextPage.GetPageToken();
    }
  }

  /// <summary>
  /// Adapts any object with public ReadToken, WriteToken, AcquireLock and ReleaseLock methods of
  /// these exact parameter types to IKeyValueStore. The four methods are bound once, and
  /// construction fails if the object is null or any method is missing.
  /// </summary>
  internal class ReflectedTokenStore : IKeyValueStore {
    private object store;
    private System.Reflection.MethodInfo readMethod = null;
    private System.Reflection.MethodInfo writeMethod = null;
    private System.Reflection.MethodInfo acquireMethod = null;
    private System.Reflection.MethodInfo releaseMethod = null;
    public ReflectedTokenStore(object tokenStore) {
      if (tokenStore == null) {
        throw new ArgumentNullException(MessageFormatter.v("ITokenStore implementation cannot return null token store"));
      }

      this.store = tokenStore;
      this.readMethod = tokenStore.GetType().GetMethod("ReadToken", new Type[] { typeof(string) });
      this.writeMethod = tokenStore.GetType().GetMethod("WriteToken", new Type[] { typeof(string), typeof(string) });
      this.acquireMethod = tokenStore.GetType().GetMethod("AcquireLock", new Type[] { typeof(string), typeof(int) });
      this.releaseMethod = tokenStore.GetType().GetMethod("ReleaseLock", new Type[] { typeof(string) });
      if (this.readMethod == null) {
        throw new Exception(MessageFormatter.v("Cannot bind method with signature ReadToken(string)"));
      }

      if (this.writeMethod == null) {
        throw new Exception(MessageFormatter.v("Cannot bind method with signature WriteToken(string, string)"));
      }

      if (this.acquireMethod == null) {
        throw new Exception(MessageFormatter.v("Cannot bind method with signature AcquireLock(string, int)"));
      }

      if (this.releaseMethod == null) {
        throw new Exception(MessageFormatter.v("Cannot bind method with signature ReleaseLock(string)"));
      }
    }

    /// <summary>
    /// Calls go through MethodInfo.Invoke, so an exception from the target arrives wrapped in a
    /// TargetInvocationException. ReadToken must return a string or null for the cast to succeed.
    /// </summary>
    public string ReadToken2(string what) {
      return (string) this.readMethod.Invoke(this.store, new object[] { what });
    }
    public void WriteToken2(string what, string with) {
      this.writeMethod.Invoke(this.store, new object[] { what, with });
    }
    public void AcquireLock2(string id, int timeout) {
      this.acquireMethod.Invoke(this.store, new object[] { id, timeout });
    }
    public void ReleaseLock2(string id) {
      this.releaseMethod.Invoke(this.store, new object[] { id });
    }
  }

  public class ReflectedStoreProvider {
    private object provider;
    private System.Reflection.MethodInfo getStoreMethod;

    /// <summary>
    /// The provider must be non-null, because GetType is called on it directly. Its public
    /// GetStore(string) is bound once.
    /// </summary>
    public ReflectedStoreProvider(object storeProvider) {
      provider = storeProvider;
      getStoreMethod = storeProvider.GetType().GetMethod("GetStore", new Type[] { typeof(string) });
      if (getStoreMethod == null) {
        throw new Exception(MessageFormatter.v("Cannot bind method with signature GetStore(string)"));
      }
    }

    /// <summary>
    /// Each call wraps the returned store in a new ReflectedTokenStore. A null store therefore
    /// raises that constructor's ArgumentNullException, and a store missing a method fails there as
    /// well.
    /// </summary>
    public IKeyValueStore GetStore2(string name) {
      object store = getStoreMethod.Invoke(provider, new object[] { name });

      IKeyValueStore result = new ReflectedTokenStore(store);

      return result;
    }
  }

  /// <summary>
  /// Keeps ids mapped to file paths in memory only. RememberValue must be called for an id before
  /// any other method, since every path, lock paths included, comes from this map.
  /// </summary>
  internal sealed class FileTokenStore : IKeyValueStore {
    private TypedHashtable<string, string> paths = new TypedHashtable<string, string>();

    public void RememberValue(string what, string with) {
      paths.Replace(what, with);
    }

    private string GetPath(string id) {
      return paths.Get(id);
    }

    /// <summary>
    /// The lock path is the stored path plus ".lock", e.g. "tokens/a.txt" gives
    /// "tokens/a.txt.lock".
    /// </summary>
    private string GetLockPath(string id) {
      return paths.Get(id) + ".lock";
    }

    private void EnsureDirectory(string id) {
      string path = GetPath(id);
      string directoryName = new FileSession(path).H();
      FileSession dirInfo = new FileSession(directoryName);
      if (!dirInfo.m()) {
        dirInfo.i();
      }
    }

    public string ReadToken2(string id) {
      string path = GetPath(id);

      if (!StringUtil.B(path)) {
        return null;
      }

      return StringUtil.a(path);
    }

    /// <summary>
    /// A single static object shared by every FileTokenStore; it is passed to StringUtil.k on each
    /// pass of AcquireLock2's loop.
    /// </summary>
    private static Object LockObject = new Object();

    public void AcquireLock2(string id, int timeout) {
      EnsureDirectory(id);

      string path = GetPath(id);
      string lockPath = GetLockPath(id);

      string content = StringUtil.w(null, path);
      long lastCheck = Clock.H();
      // The deadline is the current Clock.H value plus timeout, so timeout is in Clock.H's units.
      // For example, a timeout of 5000 with Clock.H at 100000 gives 105000.
      long deadline = Clock.H() + timeout;

      // remove the lock file if it has expired
      if (StringUtil.H(lockPath) < lastCheck - timeout) {
        StringUtil.n(lockPath);
      }

      // Repeats until a read of the path returns non-empty content. Each pass calls StringUtil.k
      // with 50 and then takes one of three steps. If the lock path's StringUtil.H value is newer
      // than the last check, the deadline is pushed out. Otherwise, once the deadline has passed,
      // StringUtil.n is called on the lock path. In all other cases the path is read again.
      while (content.Equals("")) {
        StringUtil.k(LockObject, 50, true);
        long now = Clock.H();
        // if someone else is using this resource and the lock is still alive,
        // wait until they're done
        if (StringUtil.H(lockPath) > lastCheck) {
          lastCheck = now;
          deadline = Clock.H() + timeout;
        } else if (now > deadline) {
          // if our lock has expired, yoink it
          StringUtil.n(lockPath);
          lastCheck = now;
          deadline = Clock.H() + timeout;
        } else {
          content = StringUtil.w(null, path);
        }
      }
    }

    /// <summary>
    /// When StringUtil.B accepts the path, StringUtil.cP is called on it before StringUtil.q
    /// receives the value and the path.
    /// </summary>
    public void WriteToken2(string id, string value) {
      string path = GetPath(id);
      EnsureDirectory(id);
      if (StringUtil.B(path)) {
        StringUtil.cP(path);
      }

      StringUtil.q(value, path);
    }

    /// <summary>
    /// Only the lock path is passed to StringUtil.n; the token file is left as it is.
    /// </summary>
    public void ReleaseLock2(string id) {
      string lockPath = GetLockPath(id);
      StringUtil.n(lockPath);
    }
  }
}
