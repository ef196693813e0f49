/*
 * Forwards IDataAccess calls to the inner IDataAccess held in e, and adds OAuthManager
 * authentication ahead of TestConnection and Connect. When e is null, the metadata, statement,
 * result and setting getters throw LogException "Feature is not supported.", while calls with no
 * result do nothing. Reset never forwards, and GetNext hands out e itself.
 */
using System.Data.Common;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class DataAccessProxy : OAuthManager, IDataAccess
  {
    /// <summary>
    /// Without e there is no local fallback value, so reading auto-commit fails instead of
    /// returning a default.
    /// </summary>
    public bool GetAutoCommit()
    {
      bool result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetAutoCommit();
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    /// <summary>
    /// With no e the value is dropped, so a following GetAutoCommit still throws rather than
    /// returning it.
    /// </summary>
    public void SetAutoCommit(bool autoCommit)
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.SetAutoCommit(autoCommit);
      }
    }
    /// <summary>
    /// Begin, commit and rollback are silent no-ops without e, so a caller gets no signal that no
    /// transaction exists.
    /// </summary>
    public void BeginTransaction()
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.BeginTransaction();
      }
    }

    public void CommitTransaction()
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.CommitTransaction();
      }
    }

    public void RollbackTransaction()
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.RollbackTransaction();
      }
    }

    /// <summary>
    /// Returns null when no inner layer is set; this is the only getter here that does not throw in
    /// that case.
    /// </summary>
    public IDataAccess GetNext()
    {
      IDataAccess result = this.e;
      return result;
    }
    /// <summary>
    /// Returns the next layer's isolation level, and throws when there is no next layer.
    /// </summary>
    public int GetIsolationLevel()
    {
      bool flag = this.e == null;
      if (!flag)
      {
        return this.e.GetIsolationLevel();
      }
      throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
    }

    /// <summary>
    /// Like SetAutoCommit, the level is lost without e, and GetIsolationLevel then throws.
    /// </summary>
    public void SetIsolationLevel(int isolationLevel)
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.SetIsolationLevel(isolationLevel);
      }
    }

    /// <summary>
    /// The statement is passed on as given.
    /// </summary>
    public void CancelQuery(IDataStatement cmd)
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.CancelQuery(cmd);
      }
    }

    /// <summary>
    /// Reset does not reach e, so any state in the inner layer is left as it is.
    /// </summary>
    public void Reset()
    {
    }

    /// <summary>
    /// The metadata calls through GetProcedureParameters pass every filter argument unchanged and
    /// return the inner layer's arrays without filtering them here.
    /// </summary>
    public CatalogInfo[] GetCatalogs()
    {
      CatalogInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetCatalogs();
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public SchemaInfo[] GetSchemas(string catalog)
    {
      SchemaInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetSchemas(catalog);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
    {
      TableInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetTables(catalog, schema, table, tableTypes);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      ColumnInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetColumns(catalog, schema, table);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
    {
      ForeignKeyInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetForeignKeys(catalog, schema, table, direction);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      IndexInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetIndexes(catalog, schema, table);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }
    public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      SpInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetProcedures(catalog, schema, procedure);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      SpParameterInfo[] result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.GetProcedureParameters(catalog, schema, procedure);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }
    /// <summary>
    /// Statements come from e, so PrepareQuery, ExecuteQuery and CancelQuery on them are also
    /// answered by e as long as e is unchanged.
    /// </summary>
    public IDataStatement CreateStatement(SQLQuery query)
    {
      IDataStatement result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.CreateStatement(query);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public PreparedResult PrepareQuery(IDataStatement cmd)
    {
      PreparedResult result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.PrepareQuery(cmd);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    /// <summary>
    /// actualParams and buflen are passed through untouched; this layer does not check them.
    /// </summary>
    public IResultSet ExecuteQuery(IDataStatement cmd, QueryParameterCollection actualParams, int buflen)
    {
      IResultSet result;
      bool flag = this.e == null;
      if (!flag)
      {
        result = this.e.ExecuteQuery(cmd, actualParams, buflen);
      }
      else
      {
        throw new LogException("", ErrorFactory.W("Feature is not supported.", new object[0]));
      }
      return result;
    }

    public void TestConnection()
    {
      // Authentication runs before the try block, so a failure there reaches the caller at once
      // and is never retried.
      this.Authenticate(AccessMode.Test);
      try
      {
        bool flag = this.e == null;
        if (!flag)
        {
          this.e.TestConnection();
        }
      }
      catch (LogException condition)
      {
        // A retry happens only when StringUtil.OJ(condition, typeof(OAuthExpiredException)) is
        // true and GetInitiateMode() is non-zero; anything else is rethrown unchanged.
        if (StringUtil.OJ(condition, typeof(OAuthExpiredException)) && this.GetInitiateMode() != 0)
        {
          // Sets "oauthexpiresin" to "1" so the next authentication treats the token as nearly
          // expired and gets a new one. The retry is made once; a second failure reaches the
          // caller.
          this.connection.q("oauthexpiresin", (object)"1");
          this.Authenticate(AccessMode.Test);
          // e is not null here: with e null nothing in the try block can throw, so this branch
          // follows only a failed inner TestConnection.
          this.e.TestConnection();
        }
        else
        {
          throw;
        }
      }
    }

    public void Connect()
    {
      // RequestAuthentication runs even when e is null, so Connect can authenticate with no inner
      // layer to connect.
      this.RequestAuthentication();
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.Connect();
      }
    }

    /// <summary>
    /// Unlike Connect, Disconnect has no authentication step.
    /// </summary>
    public void Disconnect()
    {
      bool flag = this.e == null;
      if (!flag)
      {
        this.e.Disconnect();
      }
    }
  }

}
