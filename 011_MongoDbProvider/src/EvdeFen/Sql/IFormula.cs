/*
 * An expression formula evaluated against a result set within a context; it also reports its
 * result type and underlying function, and whether its result is constant.
 */
namespace EvdeFen.Sql
{
    public interface IFormula
        {
            object  Evaluate(FormulaEvaluationContext ctx, IResultSet rs);
            ResultDataType  GetResultDataType(FormulaEvaluationContext ctx);
            IFunction GetFunction(FormulaEvaluationContext ctx);

            bool ResultIsConstant();
        }
}
