/*
 * Select plan that skips preparation entirely, executes the query as given through
 * ExecuteQueryCore, and returns the result set unchanged with no post-processing.
 */
using EvdeFen.Sql;
using Generic = System.Collections.Generic;

namespace SqlFunctions {
	internal sealed class PassThroughPlan : SelectQueryResult {
        protected internal override void PrepareStatement() { }

        /// <exception cref="Exception"/>
        protected internal override IResultSet CreateResultSet() {
            IResultSet result = ExecuteQueryCore();
            return result;
        }

        protected internal override IResultSet ProcessResults(IResultSet rs) {
            IResultSet result = rs;
            return result;
        }
    }
}
