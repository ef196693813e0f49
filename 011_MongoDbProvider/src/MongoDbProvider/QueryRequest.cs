/*
 * Read-only holder for one request's statement, parsed query, parameters, mode, extra state,
 * HTTP-method code, command behavior and options, which QueryExecutor.ExecuteRequest reads.
 */
namespace MongoDbProvider {
internal class QueryRequest
{
	private readonly EvdeFen.Sql.IDataStatement statement;
	private readonly EvdeFen.Sql.SQLQuery query;
	private readonly EvdeFen.Sql.QueryParameterCollection parameters;
	private readonly int mode;
	private readonly object state;
	private readonly int httpMethod;
	private readonly CommandBehavior2 commandBehavior;
	private readonly ParameterMap options;

	public QueryRequest(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior, object data, int fobjtype, CommandBehavior2 commandBehavior, ParameterMap headers)
	{
		this.statement = statement;
		this.query = query;
		this.parameters = parameters;
		// The behavior argument becomes the mode that ExecuteRequest stores as the request
		// behavior, and fobjtype becomes the HTTP-method code.
		this.mode = behavior;
		this.state = data;
		this.httpMethod = fobjtype;
		this.commandBehavior = commandBehavior;
		this.options = headers;
	}

	public static QueryRequest Create(string filePath, ParameterMap headers)
	{
		// Builds a request with no statement, query or parameters. It has mode 0, keeps the path
		// only as state, and uses method code -1, so ExecuteRequest adds no @x-http-method header.
		QueryRequest head = new QueryRequest(null, null, null, 0, filePath, -1, default(CommandBehavior2), headers);
		return head;
	}

	public EvdeFen.Sql.SQLQuery GetQuery()
	{
		EvdeFen.Sql.SQLQuery b = query;
		return b;
	}

	public EvdeFen.Sql.IDataStatement GetStatement()
	{
		EvdeFen.Sql.IDataStatement b = statement;
		return b;
	}

	public EvdeFen.Sql.QueryParameterCollection GetParameters()
	{
		EvdeFen.Sql.QueryParameterCollection b = parameters;
		return b;
	}

	public int GetMode()
	{
		int b = mode;
		return b;
	}

	public object GetState()
	{
		object b = state;
		return b;
	}

	public int GetHttpMethod()
	{
		int b = httpMethod;
		return b;
	}

	public ParameterMap GetOptions()
	{
		ParameterMap b = options;
		return b;
	}
}
}
