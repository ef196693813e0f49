/*
 * Base for function resolvers that leaves resolution, lookup, registration and the server-side
 * check to subclasses. It holds the connection passed to SetConnection; subclasses read it
 * directly through the protected internal field, which is null until set.
 */
namespace SqlFunctions
{

internal abstract class FunctionResolverBase
  : EvdeFen.Sql.IFunctionResolver, EvdeFen.Sql.ISupportConnection
{
  protected internal EvdeFen.Sql.IDataConnection connection;
  
  protected FunctionResolverBase()
  {
  }
  
  public abstract EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn column);
  
  public abstract EvdeFen.Sql.IFunction Lookup(string name, int scope, string mode);
  
  public abstract void Register(EvdeFen.Sql.IFunction function);
  
  public abstract bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn column);
  
  public void SetConnection(EvdeFen.Sql.IDataConnection connection)
  {
    this.connection = connection;
  }
  
  public EvdeFen.Sql.IDataConnection GetConnection()
  {
    EvdeFen.Sql.IDataConnection current = this.connection;
    return current;
  }
}
}
