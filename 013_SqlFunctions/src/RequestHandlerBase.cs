using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class RequestHandlerBase : IQueryRunner
	{
		protected internal ConnectionBase ConnectionContext;
		protected internal ObjectCache Context;
		protected internal ISchemaEditor Host;        //query
		protected internal object Target;		        //sql query, select statement or insert/update/delete statement, etc..
		protected internal PropertyMap Parameters;       //query parameters   

		protected internal RequestHandlerBase(ObjectCache client, ISchemaEditor cmd, object sq, PropertyMap parameters)
		{
			this.Host = cmd;
			this.Target = sq;
			this.Parameters = parameters;
			this.Context = client;
			// client must not be null, since the connection is taken from it here.
			ConnectionContext = this.Context.GetConnection();
		}

		public abstract void Reset();

		/// <summary>
		/// Gets the table fetched by executing by the query
		/// </summary>
		/// <returns></returns>
		public abstract ItemList<ResultRow> GetResults();

		public ConnectionBase GetConnectionContext()
		{
			return this.ConnectionContext;
		}

	}
}
