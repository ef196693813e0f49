/*
 * Models a statement that carries a single query string, built either directly from text or by
 * reading it from a tokenizer. The tokenizer path consumes tokens in a fixed order before handing
 * the rest of the stream to a shared parser. Cloning goes through a private constructor with no
 * dialect, and Copy then fills in the fields.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public class SqlMetaQueryStatement
        : SqlStatement
    {
        private string Query;

        public SqlMetaQueryStatement(string text, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            Query = text;
        }

        public SqlMetaQueryStatement (SqlTokenizer tokenizer, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            tokenizer.NextToken(); //META or METAQUERY
            // The query is the token right after the leading keyword, so Parse below sees the
            // stream already positioned past both tokens.
            Query = tokenizer.NextToken().Value;

            SqlFunctions.SqlTokenizerHelper.Parse(this, tokenizer);
        }

        private SqlMetaQueryStatement (Dialect dialectProcessor)
            : base(dialectProcessor)
        {
        }

        public string GetQuery()
        {
            return Query;
        }

        public override void Accept(ISqlQueryVisitor visitor) { }

        public override object Clone()
        {
            SqlMetaQueryStatement obj = new SqlMetaQueryStatement(null);
            obj.Copy(this);
            return obj;
        }

        protected override void Copy(SqlStatement obj)
        {
            base.Copy(obj);

            SqlMetaQueryStatement stmt = (SqlMetaQueryStatement)obj;

            Query = stmt.Query;
        }

    }
}
