/*
 * Rewrites a three-argument IIF formula column into a CASE formula column with one WHEN branch and
 * an ELSE, keeping any alias. CanRewrite must accept the column before Rewrite runs, because
 * Rewrite casts it to a formula.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class IifRewriter : IExpressionRewriter
	{
		public SqlExpression Rewrite(SqlColumn column)
		{
			SqlExpression rewritten;

			if (!Utilities.EqualsIgnoreCase("IIF", column.GetColumnName())) {
				rewritten = column;
			} else {
				SqlFormulaColumn formula = (SqlFormulaColumn)column;
				SqlCollection<SqlExpression> caseParameters = new SqlCollection<SqlExpression>();

				// For IIF(c, t, f) the list becomes [null, c, t, f]: a null first slot, then the
				// condition, the true value, and the false value as the ELSE.
				caseParameters.Add(null);
				caseParameters.Add(formula.GetParameters().Get(0));
				caseParameters.Add(formula.GetParameters().Get(1));
				caseParameters.Add(formula.GetParameters().Get(2));

				/**
				 * Create the case expression - Example: WHEN (`<test_condition>`) THEN `<true_value>`
				 * */

				if (column.HasAlias()) {
					rewritten = new SqlFormulaColumn("CASE", formula.GetAlias(), caseParameters);
				} else {
					rewritten = new SqlFormulaColumn("CASE", caseParameters);
				}
			}

			return rewritten;
		}

		public bool CanRewrite(SqlColumn column)
		{
			SqlFormulaColumn formula;
			bool canRewrite;

			if (!(column is SqlFormulaColumn)) {
				canRewrite = false;
			} else {
				formula = (SqlFormulaColumn)column;
				canRewrite = (Utilities.EqualsIgnoreCase("IIF", formula.GetColumnName()) && 3 == formula.GetParameters().Size());
			}

			return canRewrite;
		}
	}
}
