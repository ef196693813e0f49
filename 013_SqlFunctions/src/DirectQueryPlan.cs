/*
 * Runs the statement's query straight through the connection's data access, passing its command
 * type, bound parameters and behavior flags, and returns that result set.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class DirectQueryPlan : SelectQueryResult {
        protected internal override IResultSet ExecuteQueryCore() {
            IDataAccess da = connection.GetDataAccess();
            SQLQuery sql = new SQLQuery(this.query, GetCommandType(), null, null);
            int commonBehavior = GetBehavior();
            return da.ExecuteQuery(sql, this.parameters, commonBehavior);
        }
    }
}
