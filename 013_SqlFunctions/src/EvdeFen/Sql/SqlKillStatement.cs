/*
 * Parses verb QUERY id and keeps the id text. The statement has no table or conditions, so Accept
 * visits nothing.
 */
namespace EvdeFen.Sql
{
	public class SqlKillStatement : SqlStatement
	{
		private string _queryId;

		public SqlKillStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public string GetQueryId()
		{
			return this._queryId;
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
		}

		public SqlKillStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			// Skips the verb, requires QUERY, then takes the next token's value as the id without
			// checking it.
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("QUERY");
			this._queryId = tokenizer.NextToken().Value;
		}

		public override object Clone()
		{
			// Starts empty; Copy supplies the id.
			SqlKillStatement obj = new SqlKillStatement(null);
			obj.Copy(this);
			return obj;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			this._queryId = ((SqlKillStatement)obj)._queryId;
		}
	}
}
