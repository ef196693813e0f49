/*
 * Turns a parsed SQL expression into an IFormula that can be evaluated.
 */
namespace EvdeFen.Sql
{
    public interface IFormulaBuilder
    {
        IFormula Build(SqlExpression expr);
    }
}
