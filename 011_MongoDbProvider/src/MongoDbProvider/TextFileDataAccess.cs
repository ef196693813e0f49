/*
 * Turns SQL statements into delimited text appended to a file instead of running them. CREATE
 * TABLE writes the declared column names, and INSERT through a prepared statement writes the
 * parameter values. Connect picks the file name and delimiter and opens a UTF-8 writer in append
 * mode; Disconnect closes it. Transaction, catalog, schema, table and procedure calls go to the
 * next data access d when it exists, and otherwise return defaults or empty arrays. Opening,
 * writing and closing share one static lock across all instances.
 */
using System;
using EvdeFen.Json;
using EvdeFen.Sql;
using System.Text;
using System.IO;

namespace MongoDbProvider
{
  internal class TextFileDataAccess : EvdeFen.Sql.IDataAccess
  {
    
    private MongoDbConnection2 connection;
    
    /// <summary>
    /// Next data access in the chain, returned by GetNext. It may be null, and then this class
    /// answers every call itself.
    /// </summary>
    private EvdeFen.Sql.IDataAccess d;
    
    /// <summary>
    /// Set by PrepareQuery only when d is null. Once set, ExecuteQuery parses this statement's
    /// query instead of the one passed in, and INSERT values are written.
    /// </summary>
    private EvdeFen.Sql.IDataStatement preparedStatement;
    
    private String delimiter;
    
    private TypedHashtable<string, PreparedStatement> statements = new TypedHashtable<string, PreparedStatement>();
    
    /// <summary>
    /// Static, so every instance shares one lock even though each holds its own writer.
    /// </summary>
    private static object SyncRoot = new object();
    
    private TextWriter writer = null;

    public TextFileDataAccess(EvdeFen.Sql.IDataConnection a, EvdeFen.Sql.IDataAccess b) {
      // The connection must be a MongoDbConnection2; any other type fails this cast at
      // construction.
      connection = (MongoDbConnection2)a;
      d = b;
    }

    public bool GetAutoCommit() {
      bool a;
      if (d != null)
      {
        a = d.GetAutoCommit();
      }
      else
      {
        // With no next data access, autocommit reads as on and the isolation level reads as 0.
        a = true;
      }
      return a;
    }

    public void SetAutoCommit(bool a) {
      if (d != null)
      {
        d.SetAutoCommit(a);
      }
    }

    public void BeginTransaction() {
      if (d != null)
      {
        d.BeginTransaction();
      }
    }

    public void CommitTransaction() {
      if (d != null)
      {
        d.CommitTransaction();
      }
    }

    public void RollbackTransaction() {
      if (d != null)
      {
        d.RollbackTransaction();
      }
    }

    public int GetIsolationLevel() {
      int a;
      if (d != null)
      {
        a = d.GetIsolationLevel();
      }
      else
      {
        a = 0;
      }
      return a;
    }

    public void SetIsolationLevel(int a) {
      if (d != null)
      {
        d.SetIsolationLevel(a);
      }
    }

    public void Reset() {
    }

    public CatalogInfo[] GetCatalogs() {
      EvdeFen.Sql.CatalogInfo[] a;
      if (d != null)
      {
        a = d.GetCatalogs();
      }
      else
      {
        a = new EvdeFen.Sql.CatalogInfo[0];
      }
      return a;
    }

    public SchemaInfo[] GetSchemas(string a) {
      EvdeFen.Sql.SchemaInfo[] b;
      if (d != null)
      {
        b = d.GetSchemas(a);
      }
      else
      {
        b = new EvdeFen.Sql.SchemaInfo[0];
      }
      return b;
    }

    public TableInfo[] GetTables(string a, string b, string c, string[] e) {
      EvdeFen.Sql.TableInfo[] f;
      if (d != null)
      {
        f = d.GetTables(a, b, c, e);
      }
      else
      {
        f = new EvdeFen.Sql.TableInfo[0];
      }
      return f;
    }

    public ColumnInfo[] GetColumns(string a, string b, string c) {
      // Column, foreign key and index lookups return empty arrays even when d is set.
      EvdeFen.Sql.ColumnInfo[] e = new EvdeFen.Sql.ColumnInfo[0];
      return e;
    }

    public ForeignKeyInfo[] GetForeignKeys(string a, string b, string c, int e) {
      EvdeFen.Sql.ForeignKeyInfo[] f = new EvdeFen.Sql.ForeignKeyInfo[0];
      return f;
    }

    public IndexInfo[] GetIndexes(string a, string b, string c) {
      EvdeFen.Sql.IndexInfo[] e = new EvdeFen.Sql.IndexInfo[0];
      return e;
    }

    public SpInfo[] GetProcedures(string a, string b, string c) {
      EvdeFen.Sql.SpInfo[] e;
      if (d != null)
      {
        e = d.GetProcedures(a, b, c);
      }
      else
      {
        e = new EvdeFen.Sql.SpInfo[0];
      }
      return e;
    }

    public SpParameterInfo[] GetProcedureParameters(string a, string b, string c) {
      EvdeFen.Sql.SpParameterInfo[] e;
      if (d != null)
      {
        e = d.GetProcedureParameters(a, b, c);
      }
      else
      {
        e = new EvdeFen.Sql.SpParameterInfo[0];
      }
      return e;
    }

    public IDataStatement CreateStatement(SQLQuery a) {
      EvdeFen.Sql.IDataStatement b = null;
      // Falls back to a DataStatement when there is no next data access or it returns null.
      if (d != null)
      {
        b = d.CreateStatement(a);
      }
      if (b == null)
      {
        b = new DataStatement(connection, a);
      }
      EvdeFen.Sql.IDataStatement c = b;
      return c;
    }

    public PreparedResult PrepareQuery(IDataStatement a) {
      EvdeFen.Sql.PreparedResult b;
      // With a next data access, the statement is not kept here, so INSERT parameters are never
      // written.
      if (d != null)
      {
        b = d.PrepareQuery(a);
      }
      else
      {
        preparedStatement = a;
        b = null;
      }
      return b;
    }

    public IResultSet ExecuteQuery(IDataStatement a, QueryParameterCollection b, int c) {
      EvdeFen.Sql.SQLQuery e = a.GetQuery();
      EvdeFen.Sql.SqlParser f;
      if (preparedStatement == null)
      {
        f = e.GetQuery();
      }
      else
      {
        f = preparedStatement.GetQuery().GetQuery();
      }
      EvdeFen.Sql.IResultSet g;
      // Statements other than CREATE TABLE and INSERT write nothing but still receive a freshly
      // built result set.
      if (f.GetCreateTable() != null)
      {
        WriteHeader(f.GetCreateTable());
      }
      else if (f.GetInsert() != null)
      {
        // An INSERT without a prepared statement writes nothing; b is read only on this path.
        if (preparedStatement != null)
        {
          WriteRow(b);
        }
      }
      g = new ResultSetBuilder(connection, null).T(1).k();
      return g;
    }

    public void TestConnection() {
    }

    public void Connect() {
      // A non-empty filename property takes precedence over _connection.
      string a = connection.GetConnectionProperty("filename");
      if (StringUtil.IsEmpty(a))
      {
        a = connection.GetConnectionProperty("_connection");
      }
      // The FileSession step runs under the shared lock, before the writer is opened.
      lock (SyncRoot) {
        FileSession b = new FileSession(a);
        if (b.m())
        {
          b.n();
        }
      }
      OpenWriter(a);
      // The default is a comma. The names tab, semicolon and comma, compared through
      // NameEquality.c, map to their characters, and any other value is used as given; for example
      // tab becomes a tab character and | stays |.
      string c = connection.GetConnectionProperty("delimiter");
      if (StringUtil.IsEmpty(c))
      {
        c = ",";
      }
      if (NameEquality.c(c, "tab"))
      {
        c = "\t";
      }
      if (NameEquality.c(c, "semicolon"))
      {
        c = ";";
      }
      if (NameEquality.c(c, "comma"))
      {
        c = ",";
      }
      delimiter = c;
    }

    public void Disconnect() {
      CloseWriter();
    }

    public IDataAccess GetNext() {
      EvdeFen.Sql.IDataAccess a = d;
      return a;
    }

    public void CancelQuery(IDataStatement a) {
    }

    /// <summary>
    /// Collects column names in declaration order and wraps that list as the only entry of an outer
    /// RowValues. It formats that with the delimiter and writes the text without a flush.
    /// </summary>
    private void WriteHeader(SqlCreateTableStatement a) {
      SqlCollection<SqlColumnDefinition> b = a.GetColumnDefinitions();
      RowValues c = new RowValues();
      for (int d = 0; d < b.Size(); d++) {
        EvdeFen.Sql.SqlColumnDefinition e = b.Get(d);
        c.Add((object)e.ColumnName);
      }
      RowValues f = new RowValues();
      f.Add((object)c);
      String g = StringUtil.ke(f, delimiter, false);
      Write(g, false);
    }

    /// <summary>
    /// Takes each parameter's original value in parameter order. It always reports 1, and
    /// ExecuteQuery ignores the count.
    /// </summary>
    private int WriteRow(QueryParameterCollection a) {
      RowValues b = new RowValues();
      for (int c = 0; c < a.Size(); c++) {
        b.Add(a.Get(c).GetOriginalValue());
      }
      RowValues d = new RowValues();
      d.Add((object)b);
      String e = StringUtil.ke(d, delimiter, false);
      Write(e, false);
      int f = 1;
      return f;
    }

    private void OpenWriter(string a) {
      lock (SyncRoot) {
        if (writer == null)
        {
          // The true argument opens in append mode, so a new connection adds to an existing file;
          // a call while writer is set does nothing.
          writer = new StreamWriter(a, true, System.Text.Encoding.UTF8);
        }
      }
    }

    /// <summary>
    /// A null writer, before Connect or after Disconnect, or null text makes this a no-op. Flushing
    /// happens only when b is true, and every caller here passes false.
    /// </summary>
    private void Write(string a, bool b) {
      lock (SyncRoot) {
        if (writer != null && a != null)
        {
          writer.Write(a);
          if (b)
          {
            writer.Flush();
          }
        }
      }
    }

    private void CloseWriter() {
      lock (SyncRoot) {
        if (writer != null)
        {
          writer.Close();
        }
        // Cleared even when it was already null, so a later Connect can open a new writer.
        writer = null;
      }
    }
  }
}
