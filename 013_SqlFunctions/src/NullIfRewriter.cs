/*
 * Rewrites a two-argument NULLIF formula column into a CASE formula that returns the first
 * argument when the two differ and NULL otherwise. CanRewrite checks the name and the argument
 * count. Rewrite casts without checking, so it should run only on columns CanRewrite has accepted.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class NullIfRewriter : IExpressionRewriter
	{
		public SqlExpression Rewrite(SqlColumn column)
		{
			SqlExpression rewritten;

			if (!Utilities.EqualsIgnoreCase("NULLIF", column.GetColumnName())) {
				rewritten = column;
			} else {
				SqlFormulaColumn formula = (SqlFormulaColumn)column;
				SqlCollection<SqlExpression> caseParameters = new SqlCollection<SqlExpression>();

				caseParameters.Add(null);

				/**
				 * Create the WHEN statement - Example: WHEN expr1 <> expr2 THEN expr1 ELSE NULL
				 * */
				SqlCriteria criteria = new SqlCriteria(formula.GetParameters().Get(0), ComparisonType.NOT_EQUAL, formula.GetParameters().Get(1));

				// For NULLIF(a, b) the list is [null, a <> b, a, NULL]. The same first-argument
				// object appears both in the criteria and as the THEN value.
				caseParameters.Add(criteria);
				caseParameters.Add(formula.GetParameters().Get(0));
				caseParameters.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));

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
				canRewrite = (Utilities.EqualsIgnoreCase("NULLIF", formula.GetColumnName()) && 2 == formula.GetParameters().Size());
			}

			return canRewrite;
		}
	}
}
