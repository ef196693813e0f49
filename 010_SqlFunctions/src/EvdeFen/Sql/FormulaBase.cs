/*
 * Supplies do-nothing defaults for formulas so subclasses override only what they need: no
 * function, no result type, a null value and a result that is never constant.
 */
namespace EvdeFen.Sql {
  public abstract class FormulaBase: IFormula {
    protected FormulaBase() {
    }

    public virtual object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
      // derived classes should override this
      return null;
    }

    public virtual ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
      // derived classes should override this
      return null;
    }

    public virtual IFunction GetFunction(FormulaEvaluationContext ctx) {
      return null;
    }

    public virtual bool ResultIsConstant() {
      return false;
    }
  }
}
