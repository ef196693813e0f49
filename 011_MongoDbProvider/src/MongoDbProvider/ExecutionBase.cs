/*
 * Abstract base for running one statement. The constructor stores the executor, symbol table,
 * target object and parameter map that subclasses read in Execute and Query.
 */
using System.Security.Cryptography;
namespace MongoDbProvider
{
	internal abstract class ExecutionBase : PageReader
	{
		protected internal MongoDbConnection2 Logger;
		protected internal QueryExecutor Catalog;
		protected internal ISymbolTable Command;
		protected internal object Target;
		protected internal ParameterMap Parameters;
		public abstract void Execute();
		public abstract ItemList<ResultRow> Query();
		protected internal ExecutionBase(QueryExecutor b, ISymbolTable c, object d, ParameterMap e)
		{
			this.Command = c;
			this.Target = d;
			this.Parameters = e;
			this.Catalog = b;
			// The connection is taken from the executor once, here, so GetLogger returns that same
			// object unless the field is later reassigned.
			this.Logger = this.Catalog.GetConnection();
		}
		public MongoDbConnection2 GetLogger()
		{
			MongoDbConnection2 b = this.Logger;
			return b;
		}
	}
}
