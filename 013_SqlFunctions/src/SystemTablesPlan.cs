/*
 * Executes the query through the connection's data access with the command type, parameters and
 * behavior, and returns the result set unchanged.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class SystemTablesPlan : DataStatementBase {
        /// <exception cref="Exception"/>
        protected internal override IResultSet CreateResultSet() {
            SQLQuery sql = new SQLQuery(query, commandType, null, null);
            return connection.GetDataAccess().ExecuteQuery(sql, this.parameters, this.behavior);
        }
    }
}
