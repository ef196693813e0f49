/*
 * Binds a table name to a query text. When parsed, the statement is verb, then an identifier, then
 * one token, and nothing after that. Both public constructors build the SqlTable from the name.
 * Clone fills an empty instance through Copy, and Accept visits nothing, not even the table.
 */
namespace EvdeFen.Sql
{
	public class SqlMemoryQueryStatement : SqlStatement
	{
		private string Query;

		public SqlMemoryQueryStatement(string table, string text, Dialect dialectProcessor) : base(dialectProcessor)
		{
			this.tableName = table;
			this.table = new SqlTable(this.tableName);
			this.Query = text;
		}

		public SqlMemoryQueryStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			tokenizer.NextToken();
			// The name comes from NextIdentifier and the query from the following token, so the
			// query text must be a single token.
			this.tableName = tokenizer.NextIdentifier().Value;
			this.table = new SqlTable(this.tableName);
			this.Query = tokenizer.NextToken().Value;
			SqlFunctions.TokenSkipper.EnsureEndOfStatement(this, tokenizer);
		}

		/// <summary>
		/// Used only by Clone; Query stays null until Copy sets it.
		/// </summary>
		private SqlMemoryQueryStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public string GetQuery()
		{
			return this.Query;
		}

		public override object Clone()
		{
			SqlMemoryQueryStatement obj = new SqlMemoryQueryStatement(null);
			obj.Copy(this);
			return obj;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			this.Query = ((SqlMemoryQueryStatement)obj).Query;
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
		}
	}
}
