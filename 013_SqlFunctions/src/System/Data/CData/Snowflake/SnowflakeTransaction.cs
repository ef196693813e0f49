/*
 * Tracks one pending transaction on a SnowflakeConnection with a single open flag. The
 * constructors set the flag, Commit or Rollback makes a connection call and then clears it, and
 * Dispose rolls back if the flag is still set. A second Commit or Rollback after either one throws
 * InvalidOperationException.
 */
using System;
using System.Data;
using System.Data.Common;
using SqlFunctions;

namespace System.Data.CData.Snowflake {
  public class SnowflakeTransaction : DbTransaction {
    private SnowflakeConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    public SnowflakeTransaction(SnowflakeConnection connection)
      : this(connection, IsolationLevel.ReadCommitted) {
    }

    /// <summary>
    /// There is no validation here: any IsolationLevel is stored and returned as given, and the
    /// one-argument constructor supplies ReadCommitted.
    /// </summary>
    public SnowflakeTransaction(SnowflakeConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    public override void Commit() {
      if (!open)
        throw new InvalidOperationException(ErrorFactory.Q("Transaction has already been committed or is not pending"));

      // With a null connection, nothing is sent and the transaction is simply marked finished.
      if (connection != null) {
          connection.ExecuteOnConnection();
      }
      // The flag is cleared only after the connection call returns, so if that call throws, the
      // transaction stays pending and Dispose will still attempt a rollback.
      open = false;
    }

    public override void Rollback() {
      if (!open)
        throw new InvalidOperationException(ErrorFactory.Q("Transaction has already been committed or is not pending"));

      if (connection != null) {
          connection.ExecuteCommandCore();
      }
      open = false;
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
    }

    public SnowflakeConnection Connection {
      get { return connection; }
    }

    /// <summary>
    /// Only an explicit Dispose acts, and a call after Commit or Rollback does nothing because open
    /// is already false.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (open && (null != Connection)) {
          Rollback();
        }
      }
    }
  }
}
