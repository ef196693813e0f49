/*
 * Abstract DbCommand base that keeps the current data reader and makes subclasses supply parameter
 * derivation and an SQL parser.
 */
using System.Data.Common;

namespace SqlFunctions
{
    public abstract class SqlCommandBase : DbCommand
    {
        internal DbDataReader currentReader;
        internal abstract EvdeFen.Sql.QueryParameterCollection DeriveParameters();
        internal abstract EvdeFen.Sql.SqlParser GetSqlParser(string sqlText);
        protected SqlCommandBase()
        {
        }
    }
}
