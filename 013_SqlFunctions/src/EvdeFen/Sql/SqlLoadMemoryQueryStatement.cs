/*
 * Holds a query string, either passed in directly or read from the single token after the verb.
 * When it is parsed, nothing may follow that token. Accept visits nothing.
 */
namespace EvdeFen.Sql
{
	public class SqlLoadMemoryQueryStatement : SqlStatement
	{
		private string query;

		public SqlLoadMemoryQueryStatement(string text, Dialect dialectProcessor) : base(dialectProcessor)
		{
			this.query = text;
		}

		public SqlLoadMemoryQueryStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			tokenizer.NextToken();
			// The whole query must arrive as one token, since only this token's value is kept.
			this.query = tokenizer.NextToken().Value;
			SqlFunctions.TokenSkipper.EnsureEndOfStatement(this, tokenizer);
		}

		/// <summary>
		/// Used only by Clone; query stays null until Copy sets it.
		/// </summary>
		private SqlLoadMemoryQueryStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
		}

		public string GetQuery()
		{
			return this.query;
		}

		public override object Clone()
		{
			SqlLoadMemoryQueryStatement obj = new SqlLoadMemoryQueryStatement(null);
			obj.Copy(this);
			return obj;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			this.query = ((SqlLoadMemoryQueryStatement)obj).query;
		}
	}
}
