/*
 * Tracks one pending transaction on a connection. Commit or Rollback forwards once to the
 * connection and then marks it finished, and a second call throws. Disposing a still-open
 * transaction rolls it back. The isolation level, ReadCommitted unless given, is only recorded and
 * reported.
 */
using System;
using System.Data;
using System.Data.Common;
using MongoDbProvider;

namespace System.Data.CData.MongoDB {
  /// <summary>
  /// Represents a transaction on a <see cref="MongoDBConnection"/>.
  /// </summary>
  public class MongoDBTransaction : DbTransaction {
    private MongoDBConnection connection;
    /// <summary>
    /// True from construction until Commit or Rollback completes.
    /// </summary>
    private bool open;
    private IsolationLevel isolationLevel;

    public MongoDBTransaction(MongoDBConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) {
    }

    public MongoDBTransaction(MongoDBConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
      }
      // With no connection the call only marks the transaction finished.
      if (connection != null) {
        connection.CommitTransaction();
      }
      // Cleared after the connection call, so if CommitTransaction throws the transaction stays
      // open and Dispose will try a rollback.
      open = false;
    }

    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }

    protected override DbConnection DbConnection {
      get { return connection; }
    }

    public new MongoDBConnection Connection {
      get { return connection; }
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Only explicit disposal rolls back; the finalizer path (disposing false) does nothing.
        if (open && null != Connection) {
          Rollback();
        }
      }
    }
  }
}
