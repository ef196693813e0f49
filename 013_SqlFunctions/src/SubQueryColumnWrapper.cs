namespace SqlFunctions {
	/// <summary>
	/// This visitor changes the expression of subquery into sub query column,
	/// which is sub query expression wrapped with new alias.
	/// </summary>
	internal sealed class SubQueryColumnWrapper : EvdeFen.Sql.SqlModifier {
		protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression) {
			EvdeFen.Sql.SqlExpression result;
			
			// Only subqueries in the select list are wrapped; subqueries in other clauses pass
			// through the base visit.
			if (expression is EvdeFen.Sql.SqlSubQueryExpression && EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS == _clause) 
			{
				EvdeFen.Sql.SqlSubQueryExpression subQuery = (EvdeFen.Sql.SqlSubQueryExpression) expression;
				// The column alias is the SQL text built from the subquery.
				result = new EvdeFen.Sql.SqlSubQueryColumn(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(subQuery.GetQuery()), subQuery);
			}
			else 
			{
				result = base.Visit(expression);
			}
			return result;
		}
	}
}
