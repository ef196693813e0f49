/*
 * Executes the query through the connection's data access with the statement's command type,
 * parameters and behavior, and returns that result set directly.
 */
using EvdeFen.Sql;
using Generic = System.Collections.Generic;

namespace SqlFunctions {
	internal sealed class SelectQueryPlan : DataStatementBase {
        /// <exception cref="Exception"/>
        protected internal override IResultSet CreateResultSet() {
            SQLQuery sql = new SQLQuery(query, commandType, null, null);
            return connection.GetDataAccess().ExecuteQuery(sql, this.parameters, this.behavior);
        }
    }
}
