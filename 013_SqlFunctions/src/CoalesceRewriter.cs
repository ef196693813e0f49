/*
 * Turns a COALESCE formula column into an equivalent CASE formula that tests each argument in turn
 * for IS NOT NULL. CanRewrite decides whether a column qualifies, and Rewrite does the conversion
 * while keeping any alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CoalesceRewriter : IExpressionRewriter
	{
		public SqlExpression Rewrite(SqlColumn column)
		{
			SqlExpression rewritten;

			if (!Utilities.EqualsIgnoreCase("COALESCE", column.GetColumnName())) {
				rewritten = column;
			} else {
				SqlCollection<SqlExpression> caseParameters = new SqlCollection<SqlExpression>();

				caseParameters.Add(null);

				// The cast assumes CanRewrite has already accepted the column, so a non-formula
				// column named COALESCE would fail here.
				SqlFormulaColumn formula = (SqlFormulaColumn)column;

				// Every argument except the last gets a WHEN/THEN pair. For COALESCE(a, b, c) the
				// list becomes [null, a IS NOT NULL, a, b IS NOT NULL, b, c], with c as the ELSE.
				for (int index = 0; index < formula.GetParameters().Size() - 1; index++) {
					SqlExpression parameter = formula.GetParameters().Get(index);

					SqlCriteria criteria = new SqlCriteria(parameter, ComparisonType.IS_NOT, new SqlValueExpression(SqlValue.GetNullValueInstance()));

					caseParameters.Add(criteria);
					caseParameters.Add(parameter);
				}

				caseParameters.Add(formula.GetParameters().Get(formula.GetParameters().Size() - 1));

				/**
				 * Create the WHEN statement - Example: WHEN <expression_1_n> IS NOT NULL THEN <expression_1_n>
				 * */

				if (formula.HasAlias()) {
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
				canRewrite = (Utilities.EqualsIgnoreCase("COALESCE", formula.GetColumnName()) && formula.GetParameters().Size() > 1);
			}

			return canRewrite;
		}
	}
}
