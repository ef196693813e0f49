/*
 * Runs CREATE, ALTER or DROP LOCAL VIEW by passing the parsed query to the data access layer. A
 * prepare-time capability check can refuse it first.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for creating, altering or dropping a local view.
    /// </summary>
    internal sealed class ViewCommand : QueryExecutor2
    {
        protected internal override void OnBeginPrepare()
        {
            base.OnBeginPrepare();

            if (this.AllowReuse && !this.Context.Lm(ProviderCapabilities.f)) {
                // The label only names the operation in the error message. It stays "Unknown" when
                // the parser holds no view statement, or when it holds a DROP whose target is not
                // LOCAL VIEW.
                string operationType = "Unknown";
                if (Parser.GetCreateView() != null) {
                    operationType = "CREATE LOCAL VIEW";
                }
                else if (Parser.GetAlterView() != null) {
                    operationType = "ALTER LOCAL VIEW";
                }
                else if (Parser.GetDrop() != null) {
                    var drop = Parser.GetDrop();
                    if (StringUtil.eq(drop.DropTargetType(), "LOCAL VIEW")) {
                        operationType = "DROP LOCAL VIEW";
                    }
                }
                // Once the capability check fails, the exception is always thrown, whatever label
                // was chosen.
                throw MessageFormatter.n("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new object[] { operationType });
            }
        }

        protected internal override IResultSet OpenResultSet()
        {
            var query = new SQLQuery(Parser, this.Variant, null, null);
            var connection = GetDataAccess();
            this.Statement = connection.CreateStatement(query);

            var result = connection.ExecuteQuery(this.Statement, Parameters, Mode);
            return result;
        }
    }
}
