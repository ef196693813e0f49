/*
 * Gives a generated alias to constant, operation and sub-query select columns that have none. Each
 * such column is rebuilt from its own expression with the new alias. Aliased columns and other
 * column kinds go to base.Visit. One counter per instance numbers the generated names in visit
 * order across all three kinds.
 */
namespace SqlFunctions {
	/// <summary>
	/// This visitor gives the constant, operation and sub query columns
	/// without an alias a generated one.
	/// </summary>
	internal sealed class ColumnAliasAssigner : EvdeFen.Sql.SqlModifier {
		/// <summary>
		/// Next number for a "Column" alias; a fresh instance starts at zero, so the first
		/// generated aliases are Column0, Column1 and Column2.
		/// </summary>
		private int columnIndex = 0;
		
		protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
			if (column is EvdeFen.Sql.SqlConstantColumn) {
				
				if (null == column.GetAlias()) 
				{
					SystemVariableRewriter rewriter = new SystemVariableRewriter();
					string alias = null;

					// A constant that the SystemVariableRewriter accepts takes its alias from its
					// value's parameter name, and the counter does not advance.
					if (rewriter.CanRewrite((EvdeFen.Sql.SqlConstantColumn) column)) 
					{
						EvdeFen.Sql.SqlValueExpression value = (EvdeFen.Sql.SqlValueExpression) column.GetExpr();
						string parameterName = value.GetParameterName();
						alias = StringSlicer.c(parameterName, 2);
					}
					else 
					{
						alias = "Column" + columnIndex++;
					}
					EvdeFen.Sql.SqlConstantColumn constant = (EvdeFen.Sql.SqlConstantColumn) column;
					return new EvdeFen.Sql.SqlConstantColumn(alias, (EvdeFen.Sql.SqlValueExpression) constant.GetExpr());
				}
			}
			
			if (column is EvdeFen.Sql.SqlOperationColumn) 
			{
				if (null == column.GetAlias()) 
				{
					string alias = "Column" + columnIndex++;
					EvdeFen.Sql.SqlOperationColumn operation = (EvdeFen.Sql.SqlOperationColumn) column;
					return new EvdeFen.Sql.SqlOperationColumn(alias, (EvdeFen.Sql.SqlOperationExpression) operation.GetExpr());
				}
			}

			
			if (column is EvdeFen.Sql.SqlSubQueryColumn) 
			{
				if (null == column.GetAlias()) 
				{
					string alias = "Column" + columnIndex++;
					EvdeFen.Sql.SqlSubQueryColumn subQuery = (EvdeFen.Sql.SqlSubQueryColumn) column;
					return new EvdeFen.Sql.SqlSubQueryColumn(alias, (EvdeFen.Sql.SqlSubQueryExpression) subQuery.GetExpr());
				}
			}
			
			return base.Visit(column);
		}


	}
}
