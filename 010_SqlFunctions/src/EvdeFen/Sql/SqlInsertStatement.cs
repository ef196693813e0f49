/*
 * Represents an INSERT statement on the shared SqlXsertStatement base, differing only by setting
 * Verb to INSERT when built empty or parsed from a tokenizer.
 */
using EvdeFen.Sql;
namespace EvdeFen.Sql
{
    public class SqlInsertStatement : SqlXsertStatement
    {
        public SqlInsertStatement(Dialect dialectProcessor) : base(dialectProcessor) {
            Verb = "INSERT";
        }

        public SqlInsertStatement(SqlTokenizer tokenizer, Dialect dialectProcessor)
            : base(tokenizer, dialectProcessor)
        {
            Verb = "INSERT";
        }

        public override object Clone()
        {
            // Clone starts from an instance with a null dialect and lets Copy take over this
            // statement's state.
            SqlInsertStatement iCopy = new SqlInsertStatement(null);
            iCopy.Copy(this);
            return iCopy;
        }
    }
}
