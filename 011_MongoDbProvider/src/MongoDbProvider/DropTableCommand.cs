/*
 * Runs a DROP TABLE statement by passing the parsed query straight to the data access layer. It
 * first applies the same prepare-time capability check as ALTER and CREATE.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for dropping an existing table.
    /// </summary>
    internal sealed class DropTableCommand : QueryExecutor2
    {

        protected internal override IResultSet OpenResultSet()
        {
            var query = new SQLQuery(Parser, Variant, null, null);

            this.Statement = GetDataAccess().CreateStatement(query);
            return GetDataAccess().ExecuteQuery(this.Statement, Parameters, Mode);
        }

        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            // The refusal applies only when AllowReuse is set and the Lm check with
            // ProviderCapabilities.n fails.
            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.n)) {
                throw MessageFormatter.n("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DROP" });
            }
        }
    }
}
