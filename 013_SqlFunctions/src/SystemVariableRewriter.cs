/*
 * Turns a constant column whose value carries a parameter name beginning with @@ into a
 * SYSTEM_VARIABLE formula column. That name becomes the formula's single string argument, and any
 * alias is kept.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SystemVariableRewriter : IExpressionRewriter
	{
		public SqlExpression Rewrite(SqlColumn column)
		{
			// The cast relies on CanRewrite having already accepted the column as a constant whose
			// expression passed its checks.
			SqlValueExpression value = (SqlValueExpression)column.GetExpr();

			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();

			parameters.Add(new SqlValueExpression(SqlValueType.STRING, value.GetParameterName()));

			SqlExpression rewritten;
			if (column.HasAlias()) {
				rewritten = new SqlFormulaColumn("SYSTEM_VARIABLE", column.GetAlias(), parameters);
			} else {
				rewritten = new SqlFormulaColumn("SYSTEM_VARIABLE", parameters);
			}

			return rewritten;
		}

		public bool CanRewrite(SqlColumn column)
		{
			SqlConstantColumn constant;
			SqlValueExpression value;
			string parameterName;
			bool canRewrite;

			if (!(column is SqlConstantColumn)) {
				canRewrite = false;
			} else {
				constant = (SqlConstantColumn)column;

				if (!(TokenSkipper.r(constant.GetExpr()))) {
					canRewrite = false;
				} else { 
					value = (SqlValueExpression)constant.GetExpr();
					parameterName = value.GetParameterName();

					// For @@ROWCOUNT the rewrite yields SYSTEM_VARIABLE with the string argument
					// @@ROWCOUNT; a null name is rejected.
					if (null != parameterName && parameterName.StartsWith("@@")) {
						canRewrite = true;
					} else {
						canRewrite = false;
					}
				}
			}

			return canRewrite;
		}
	}
}
