/*
 * Holds a single query text, given directly or read from the tokenizer. Parsing skips the leading
 * keyword, takes the next token's value as the query and then requires the statement to end there.
 * Cloning uses the private dialect-only constructor with a null dialect, after which Copy carries
 * over the base state and then the query.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
    public class SqlLoadMemoryQueryStatement : SqlStatement
    {
        private String query;
        public SqlLoadMemoryQueryStatement(String text, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            this.query = text;
        }

        public SqlLoadMemoryQueryStatement(SqlTokenizer tokenizer,
                Dialect dialectProcessor) : base(dialectProcessor)
        {
                tokenizer.NextToken();
                this.query = tokenizer.NextToken().Value;
                SqlTokenizerHelper.CheckStatementEnd(this, tokenizer);
        }


        private SqlLoadMemoryQueryStatement(Dialect dialectProcessor) : base(dialectProcessor)
        {
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public string GetQuery()
        {
            string query = this.query;
            return query;
        }

        public override object Clone()
        {
            SqlLoadMemoryQueryStatement iCopy = new SqlLoadMemoryQueryStatement((Dialect)null);
            iCopy.Copy(this);
            return iCopy;
        }

        protected override void Copy(SqlStatement obj)
        {
            base.Copy(obj);
            SqlLoadMemoryQueryStatement copy = (SqlLoadMemoryQueryStatement)obj;
            this.query = copy.query;
        }
    }
}
