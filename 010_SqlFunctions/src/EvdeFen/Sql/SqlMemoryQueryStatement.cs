/*
 * Holds a memory-query statement made of a table name and a query text. Both public constructors
 * set the inherited tableName and table fields, the table being a new SqlTable of that name.
 * Parsing skips the leading keyword, reads the table identifier, takes the next token's value as
 * the query and checks that the statement ends. Clone goes through the private constructor and
 * Copy, which sets the query after the base state.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
    public class SqlMemoryQueryStatement : SqlStatement
    {
        private String Query;

       public SqlMemoryQueryStatement(String table, String text, Dialect dialectProcessor) : base(dialectProcessor)
        {
            tableName = table;
            this.table = new SqlTable(tableName);
            this.Query = text;
        }

        public SqlMemoryQueryStatement(SqlTokenizer tokenizer, Dialect dialectProcessor): base(dialectProcessor)
        {
            tokenizer.NextToken();
            tableName = tokenizer.NextIdentifier().Value;
            table = new SqlTable(tableName);
            this.Query = tokenizer.NextToken().Value;
            SqlTokenizerHelper.CheckStatementEnd(this, tokenizer);
        }

        private SqlMemoryQueryStatement(Dialect dialectProcessor): base(dialectProcessor) {
        }
        public String GetQuery() {
            String query = this.Query;
            return query;
        }

        public override object Clone()
        {
            SqlMemoryQueryStatement iCopy = new SqlMemoryQueryStatement((Dialect)null);
            iCopy.Copy(this);
            return iCopy;
        }

        protected override void Copy(SqlStatement obj)
        {
            base.Copy(obj);
            SqlMemoryQueryStatement copy = (SqlMemoryQueryStatement)obj;
            this.Query = copy.Query;
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }
    }
}
