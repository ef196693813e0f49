/*
 * Represents a statement that stops a query and carries only that query's id. Parsing reads the id
 * from the token stream; Clone creates an empty instance, and Copy transfers the base state and
 * then the id.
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
            string retVal = _queryId;
            return retVal;
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public SqlKillStatement(SqlTokenizer tokenizer, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            // Skips the leading keyword, requires QUERY next, and takes the following token's
            // value as the id; the tokens KILL QUERY q1, for example, give the id q1.
            tokenizer.NextToken();
            tokenizer.EnsureNextToken("QUERY");
            _queryId = tokenizer.NextToken().Value;
        }

        public override object Clone()
        {
            SqlKillStatement iCopy = new SqlKillStatement(null);
            iCopy.Copy(this);
            return iCopy;
        }

        protected override void Copy(SqlStatement obj)
        {
            base.Copy(obj);
            SqlKillStatement copy = (SqlKillStatement)obj;
            _queryId = copy._queryId;
        }
    }
}
