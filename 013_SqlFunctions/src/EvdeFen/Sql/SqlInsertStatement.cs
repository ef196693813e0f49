/*
 * Inherits parsing and copying from SqlXsertStatement and only sets Verb to INSERT.
 */
namespace EvdeFen.Sql
{
	public class SqlInsertStatement : SqlXsertStatement
	{
		public SqlInsertStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
			this.Verb = "INSERT";
		}

		public SqlInsertStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(tokenizer, dialectProcessor)
		{
			this.Verb = "INSERT";
		}

		public override object Clone()
		{
			// Starts empty; the inherited Copy supplies the content.
			SqlInsertStatement obj = new SqlInsertStatement(null);
			obj.Copy(this);
			return obj;
		}
	}
}
