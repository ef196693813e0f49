/*
 * Immutable bundle of a query, its parameters, behavior, state, mode, access mode and headers,
 * read back through the getters by ObjectCache.CreateRequest. The mode selects the HTTP method
 * written into the headers.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class QueryRequest {
    private readonly SQLQuery query;
    private readonly QueryParameterCollection parameters;
    private readonly int behavior;
    private readonly object state;
    private readonly int mode;
    private readonly AccessMode accessMode;
    private readonly PropertyMap headers;

    public QueryRequest(SQLQuery query, QueryParameterCollection parameters, int behavior, object state, int mode, AccessMode accessMode, PropertyMap headers) {
      this.query = query;
      this.parameters = parameters;
      this.behavior = behavior;
      this.state = state;
      this.mode = mode;
      this.accessMode = accessMode;
      this.headers = headers;
    }

    /// <summary>
    /// Creates a request with no query or parameters, behavior 0, access mode 0 and mode -1, so
    /// CreateRequest sets no HTTP method; Describe uses it to pass only headers.
    /// </summary>
    public static QueryRequest CreateWithState(string state, PropertyMap headers) {
      QueryRequest request = new QueryRequest(null, null, 0, state, -1, 0, headers);
      return request;
    }

    public SQLQuery GetQuery() {
      SQLQuery result = this.query;
      return result;
    }
    public QueryParameterCollection GetParameters() {
      QueryParameterCollection result = parameters;
      return result;
    }
    public int GetBehavior() {
      int result = behavior;
      return result;
    }
    public object GetState() {
      object result = state;
      return result;
    }
    public int GetMode() {
      int result = mode;
      return result;
    }
    public PropertyMap GetHeaders() {
      PropertyMap result = headers;
      return result;
    }
  }
}
