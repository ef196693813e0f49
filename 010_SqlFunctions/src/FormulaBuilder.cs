/*
 * Turns a parsed SQL expression tree into a tree of formula objects by recursing through it and
 * branching on each node's runtime type. Build handles values, arithmetic, comparisons, logical
 * conditions, NOT, columns and subqueries, building every operand before wrapping it.
 * Function-call columns go through the virtual BuildFormulaColumn, which a subclass can override
 * to add names before falling back here. BuildCaseFormula reads CASE parameters as an optional
 * input expression followed by WHEN/THEN pairs and an optional trailing ELSE.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    internal class FormulaBuilder : IFormulaBuilder {
        /// <summary>
        /// Shared instance; the builder holds no state, so one instance can serve every call.
        /// </summary>
        public static FormulaBuilder Default = new FormulaBuilder();
        public IFormula Build(SqlExpression expr) {
            // The first matching type test wins, so the order of these checks decides how an
            // expression that fits several types is handled.
            if ((expr is SqlValueExpression)) {
                return new ConstantValueFormula(expr.Evaluate());
            }
            if ((expr is SqlOperationExpression)) {
SqlOperationExpression op = ((SqlOperationExpression)(expr));
IFormula formula = this.Build(op.GetLeft());
SqlOperationType oper = op.GetOperator();
IFormula iformula = this.Build(op.GetRight());
                return new ArithmeticFormula(formula, oper, iformula);
            }
            if ((expr is SqlCriteria)) {
SqlCriteria criteria = ((SqlCriteria)(expr));
                // A FALSE comparison becomes a constant boolean false, and its operands are never
                // built.
                if ((criteria.GetOperator() == ComparisonType.FALSE)) {
                    return new ConstantValueFormula(new SqlValue(SqlValueType.BOOLEAN, "FALSE"));
                }
IFormula formula = this.Build(criteria.GetLeft());
ComparisonType cmp = criteria.GetOperator();
                // A list on the right side is built element by element, so the comparison gets one
                // formula per listed value.
                if ((criteria.GetRight() is SqlExpressionList)) {
SqlExpression[] args = ((SqlExpressionList)(criteria.GetRight())).GetExprList();
RecordList<IFormula> bqg = new RecordList<IFormula>(args.Length);
                    for (int i = 0; (i < args.Length); i = (i + 1)) {
                        bqg.Add(this.Build(args[i]));
                    }
                    return new ComparisonFormula(formula, cmp, bqg);
                }
IFormula iformula = this.Build(criteria.GetRight());
                return new ComparisonFormula(formula, cmp, iformula);
            }
            if ((expr is SqlFormulaColumn)) {
                return this.BuildFormulaColumn(((SqlFormulaColumn)(expr)));
            }
            if ((expr is SqlGeneralColumn)) {
SqlGeneralColumn ccol = ((SqlGeneralColumn)(expr));
                return new ColumnFormula(ccol);
            }
            if ((expr is SqlConstantColumn)) {
                return this.BuildConstantColumn(((SqlConstantColumn)(expr)));
            }
            if ((expr is SqlOperationColumn)) {
                // An operation column adds no formula of its own; its inner expression is built in
                // its place.
                return this.Build(((SqlOperationColumn)(expr)).GetExpr());
            }
            if ((expr is SqlConditionNot)) {
                return new NotFormula(this.Build(((SqlConditionNot)(expr)).GetCondition()));
            }
            if ((expr is SqlCondition)) {
SqlCondition cond = ((SqlCondition)(expr));
IFormula formula = this.Build(cond.GetLeft());
SqlLogicalOperator oper = cond.GetLogicOp();
IFormula iformula = this.Build(cond.GetRight());
                return new LogicalFormula(formula, oper, iformula);
            }
            if ((expr is SqlSubQueryColumn)) {
                return new SubQueryColumnFormula(((SqlSubQueryColumn)(expr)));
            }
            // Any expression type not matched above is rejected here.
            throw ErrorFactory.CreateException("Formula", "Unsupported expression.");
        }
        protected internal IFormula BuildCaseFormula(SqlFormulaColumn fcol) {
SqlCollection<SqlExpression> pars = fcol.GetParameters();
IFormula of = null;
// The capacity (size − 1) / 2 is the number of WHEN/THEN pairs: 6 parameters give 2, and 0
// parameters give 0 because integer division truncates.
RecordList<IfFormula> bqg = new RecordList<IfFormula>(((pars.Size() - 1) 
                            / 2));
            if ((pars.Size() == 0)) {
                throw ErrorFactory.CreateException("Formula", "Invalid CASE clause.");
            }
SqlExpression iexpr = pars.Get(0);
            // A null first parameter means there is no input value, and the input formula stays
            // null.
            if ((iexpr != null)) {
                of = this.Build(iexpr);
            }
IFormula cIf = null;
int idx = 1;
            // Pairs are read while at least two parameters remain. For [input, w1, t1, w2, t2,
            // else], idx moves 1 → 3 → 5 and stops, which leaves index 5 as the ELSE.
            for (; ((idx + 1) 
                        < pars.Size()); ) {
                iexpr = pars.Get(idx++);
IFormula when = this.Build(iexpr);
                if ((idx < pars.Size())) {
IFormula then = this.Build(pars.Get(idx++));
                    bqg.Add(new IfFormula(when, then));
                }
                else {
                    throw ErrorFactory.CreateException("Formula", "It expects the THEN clause.");
                }
            }
            // A single leftover parameter is the ELSE, stored as an IfFormula whose condition is
            // always true.
            if ((idx < pars.Size())) {
IFormula then = this.Build(pars.Get(idx));
                cIf = new IfFormula(ConstantValueFormula.TrueConstant, then);
            }
            return new CaseFormula(fcol, of, bqg, cIf);
        }
        protected internal virtual IFormula BuildConstantColumn(SqlConstantColumn ccol) {
            return new ConstantValueFormula(ccol.Evaluate());
        }
        protected internal virtual IFormula BuildFormulaColumn(SqlFormulaColumn fcol) {
string fname = fcol.GetColumnName();
            // CASE is dispatched before the arguments are built, because BuildCaseFormula reads
            // the raw parameters itself.
            if (StringUtil.EqualsIgnoreCase("CASE", fname)) {
                return this.BuildCaseFormula(fcol);
            }
SqlCollection<SqlExpression> pars = fcol.GetParameters();
RecordList<IFormula> bqg = new RecordList<IFormula>(pars.Size());
            // Every argument is built in order before the function name picks the formula type;
            // names are compared case-insensitively.
            for (int i = 0; (i < pars.Size()); i = (i + 1)) {
                bqg.Add(this.Build(pars.Get(i)));
            }
            if (StringUtil.EqualsIgnoreCase("CAST", fname)) {
                return new CastFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("GREATEST", fname)) {
                return new GreatestFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("LEAST", fname)) {
                return new LeastFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("EXPR", fname)) {
                return new ExpressionFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("ISNULL", fname)) {
                return new IsNullFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("SUM", fname)) {
                return new SumFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("AVG", fname)) {
                return new AvgFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("NEGATE", fname)) {
                return new NegateFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("_ROW_NUMBER_", fname)) {
                return new RowNumberFormula(fcol, bqg);
            }
            if (StringUtil.EqualsIgnoreCase("MOD", fname)) {
                return new ModFormula(fcol, bqg);
            }
            // The five JSON names share one formula type, which keeps the name to tell them apart.
            if ((StringUtil.EqualsIgnoreCase("JSON_EXTRACT", fname) 
                        || (StringUtil.EqualsIgnoreCase("JSON_COUNT", fname) 
                        || (StringUtil.EqualsIgnoreCase("JSON_SUM", fname) 
                        || (StringUtil.EqualsIgnoreCase("JSON_MIN", fname) 
                        || StringUtil.EqualsIgnoreCase("JSON_MAX", fname)))))) {
                return new CachedFunctionFormula(fcol, fname, bqg);
            }
            // An unrecognized name becomes a generic function formula carrying that name and its
            // built arguments.
            return new FunctionFormula(fcol, fcol.GetColumnName(), bqg);
        }
    }
}
