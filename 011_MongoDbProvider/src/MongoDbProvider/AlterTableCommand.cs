/*
 * Runs an ALTER statement by passing the parsed query straight to the data access layer. The
 * prepare step runs first and can refuse the operation before anything is executed.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for altering an existing table.
    /// </summary>
    internal sealed class AlterTableCommand : QueryExecutor2
    {
        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            // The refusal applies only when AllowReuse is set and the context's Lm check with
            // ProviderCapabilities.n fails. MessageFormatter.n builds the exception that is thrown
            // here.
            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.n)) {
                throw MessageFormatter.n("AlterTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "ALTER" });
            }
        }

        protected internal override IResultSet OpenResultSet()
        {
            var query = new SQLQuery(Parser, Variant, null, null);
            var connection = GetDataAccess();
            this.Statement = connection.CreateStatement(query);

            var result = connection.ExecuteQuery(this.Statement, Parameters, Mode);
            return result;
        }
    }
}
