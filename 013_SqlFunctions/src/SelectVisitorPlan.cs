/*
 * Binds a select to a formula registry built from the connection, then answers it from stored last
 * results instead of executing it.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class SelectVisitorPlan : DataStatementBase {
        private FormulaRegistry formulas;

        protected internal override void PrepareStatement() {
            // The base preparation runs before the formulas are loaded, so they are read from the
            // prepared query.
            base.PrepareStatement();

            // qualify column names
            formulas = new FormulaRegistry(connection);
            formulas.LoadFrom(this.query, null);
            SqlQueryStatement query = this.query.GetSelect();
            SqlQueryBinder visitor = new SqlQueryBinder(connection, formulas, null, null, null, null);
            query.Accept(visitor);
        }

        /// <exception cref="Exception"/>
        protected internal override IResultSet CreateResultSet() {
            ResultState dm = connection.GetSettings();
            // Without connection settings there are no stored rows, so an empty result set is
            // returned.
            if (dm == null)
                return new EmptyResultSet2();
            else {
                // Rows from LoadLastResults are paged against the bound statement.
                ItemList<ResultRow> rows = dm.LoadLastResults();
                IResultSet result = new PagedResultSet(rows, this.query.GetStatement(), connection, this);
                return result;
            }
        }
    }
}
