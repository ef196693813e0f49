/*
 * Wraps the first batch manager found in the connection's data-access chain. It adds three things:
 * one-time validation of each query text, verbose tracing of queries and parameters, and
 * transaction handling around execution. The constructor finds the inner manager and reads the
 * auto-commit option. AddBatch calls collect work, ExecuteBatch runs it, and ClearBatch resets
 * both the inner batch and the set of validated queries. If no inner manager is found, or the
 * search throws, each operation does nothing and returns an empty array, zero or null.
 */
using System;

namespace SqlFunctions
{

internal class BatchOperationWrapper : EvdeFen.Sql.IBatchOperationMgr
{
  public BatchOperationWrapper(DataConnection connection)
  {
    this.connection = connection;
    this.validatedQueries = new TypedHashtable<string, string>();
    // A failure while searching the chain is swallowed and leaves inner null, so the wrapper is
    // still constructed.
    try
    {
      this.inner = FindBatchManager(connection);
    }
    catch (Exception) {}
    // The connection property DisableAutoCommitInBatch wins; the DbOptions setting, which defaults
    // to true, is only its fallback.
    this.disableAutoCommit = this.connection.GetBoolProperty("DisableAutoCommitInBatch", this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.DisableAutoCommitInBatch, true));
    this.verbosity = this.connection.GetVerbosity();
    this.logger = this.connection.GetLogger();
  }
  
  private static EvdeFen.Sql.QueryParameterCollection emptyParameters = new EvdeFen.Sql.QueryParameterCollection();
  private DataConnection connection;
  private EvdeFen.Sql.IBatchOperationMgr inner;
  /// <summary>
  /// Holds the original query texts already passed to BatchValidator in the current batch; only the
  /// keys are consulted.
  /// </summary>
  private TypedHashtable<string, string> validatedQueries;
  private readonly bool disableAutoCommit;
  /// <summary>
  /// Starts at 1 and grows by one after every ExecuteBatch call, whether the call succeeds or
  /// throws.
  /// </summary>
  internal int executionCount = 1;
  private EvdeFen.Sql.ILogger logger;
  private int verbosity;
  
  public void AddBatch(EvdeFen.Sql.SqlParser parser)
  {
    AddBatch(parser, emptyParameters);
  }
  
  public void AddBatch(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters)
  {
    if (this.inner != null)
    {
      // Validation runs before tracing and delegation, so an exception from BatchValidator keeps
      // the row out of the inner batch.
      ValidateOnce(parser);
      SqlTextBuilder builder;
      if ((this.logger != null) && (this.verbosity >= 4))
      {
        builder = new SqlTextBuilder();
        builder.Ym("Executing general addbatch operation.");
        builder.Ym(" Query:");
        builder.Ym(parser.GetStatement().ToString());
        builder.Ym(".");
        this.connection.SetIntProperty(builder.ToString(), 4);
      }
      this.inner.AddBatch(parser, parameters);
      if ((this.logger != null) && (this.verbosity >= 4))
      {
        builder = new SqlTextBuilder();
        builder.Ym("Inserted data. Parameters:");
        for (int index = 0; index < parameters.Size(); index++)
        {
          if (index != 0) {
            builder.Ym(",");
          }
          EvdeFen.Sql.QueryParameter parameter = parameters.Get(index);
          object value = parameter.GetOriginalValue();
          // A plain null and the NullValues.o marker are traced with different text, so the two
          // stay distinguishable in the log.
          if (value == null) {
            builder.Ym("[null]");
          } else if (object.ReferenceEquals(value, NullValues.o)) {
            builder.Ym("EXPLICIT_NULL");
          } else {
            builder.Ym(value);
          }
        }
        builder.Ym(".");
        this.connection.SetIntProperty(builder.ToString(), 4);
      }
    }
  }
  
  public void ClearBatch()
  {
    this.validatedQueries.Clear();
    if (this.inner != null) {
      this.inner.ClearBatch();
    }
  }
  
  public int[] ExecuteBatch()
  {
    bool autoCommitDisabled = false;
    try
    {
      // Auto-commit is turned off only when the option asks for it and it is currently on. If this
      // step fails, the failure is logged and execution continues without a wrapping transaction.
      if ((this.disableAutoCommit) && (IsAutoCommit())) {
        // SetAutoCommit returns true whenever the call did not throw, so this flag records that
        // this method took over the transaction.
        autoCommitDisabled = SetAutoCommit(false);
      }
    }
    catch (Exception ex)
    {
      this.connection.WriteLog(ex.Message, 2, "SQL ", "Bulk  ");
    }
    try
    {
      int[] results = new int[0];
      if (this.inner != null)
      {
        results = this.inner.ExecuteBatch();
        if (autoCommitDisabled) {
          this.connection.CommitTransaction();
        }
      }
      return results;
    }
    catch (Exception ex)
    {
      // Rollback runs only when this call turned auto-commit off.
      if (autoCommitDisabled) {
        this.connection.RollbackTransaction();
      }
      // The original exception is kept as the inner exception of the LogException.
      throw new LogException("Batch", ExceptionFormatter.T(ex), ex);
    }
    finally
    {
      this.executionCount += 1;
      // Auto-commit is restored on success and failure alike, after the commit or rollback has
      // run.
      if (autoCommitDisabled) {
        SetAutoCommit(true);
      }
    }
  }
  
  public int GetBatchAffectedRows(int index)
  {
    if (this.inner != null) {
      return this.inner.GetBatchAffectedRows(index);
    }
    return 0;
  }
  
  public Exception GetBatchError(int index)
  {
    if (this.inner != null) {
      return this.inner.GetBatchError(index);
    }
    return null;
  }
  
  public int GetBatchCount()
  {
    if (this.inner != null) {
      return this.inner.GetBatchCount();
    }
    return 0;
  }
  
  private static EvdeFen.Sql.IBatchOperationMgr FindBatchManager(DataConnection connection)
  {
    for (EvdeFen.Sql.IDataAccess access = connection.GetDataAccess(); access != null; access = access.GetNext()) {
      // The first element in the GetNext chain that implements the interface is used; any later
      // ones are ignored.
      if (access is EvdeFen.Sql.IBatchOperationMgr) {
        return (EvdeFen.Sql.IBatchOperationMgr)access;
      }
    }
    return null;
  }
  
  private bool IsAutoCommit()
  {
    bool autoCommit = this.connection.GetAutoCommit();
    return autoCommit;
  }
  
  private bool SetAutoCommit(bool autoCommit)
  {
    this.connection.SetAutoCommit(autoCommit);
    bool result = true;
    return result;
  }
  
  private void ValidateOnce(EvdeFen.Sql.SqlParser parser)
  {
    // Keyed by the original SQL text, so repeated rows of the same statement are validated once
    // per batch. A null parser or a null text skips validation.
    if ((parser != null) && (parser.GetOriginal() != null) && 
      (!this.validatedQueries.ContainsKey(parser.GetOriginal())))
    {
      BatchValidator.ValidateUpdateFilter(parser, this.connection);
      this.validatedQueries.Put(parser.GetOriginal(), "true");
    }
  }
}
}
