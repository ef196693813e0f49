/*
 * Checks whether a query can run, with a separate CanExecuteCUD check, against a connection that
 * can be set.
 */
namespace EvdeFen.Sql
{
    public interface IQueryEvaluation
    {
        IQueryEvaluationResult CanExecute(SQLQuery query);

        IQueryEvaluationResult CanExecuteCUD(SQLQuery query);

        IDataConnection GetConnection();

        void SetConnection(IDataConnection connection);

    }
}
