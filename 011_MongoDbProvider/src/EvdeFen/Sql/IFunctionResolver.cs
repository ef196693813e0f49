/*
 * Finds the IFunction behind a formula column, or by name with search options. It registers new
 * functions and says whether a formula on a table runs server-side.
 */
namespace EvdeFen.Sql
{
    public interface IFunctionResolver
    {
        IFunction ResolveFunction(SqlFormulaColumn formula);

        IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior);

        void Register(IFunction function);

        bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula);
    }
}
