/*
 * Abstract database command that holds a reader and leaves parameter derivation and SQL parser
 * creation to subclasses.
 */
namespace SqlFunctions {
	public abstract class QueryCommandBase : System.Data.Common.DbCommand {
		internal System.Data.Common.DbDataReader Reader;

		internal abstract EvdeFen.Sql.QueryParameterCollection DeriveParameters();

		internal abstract EvdeFen.Sql.SqlParser GetSqlParser(string sql);

		protected QueryCommandBase() {
		}
	}
}
