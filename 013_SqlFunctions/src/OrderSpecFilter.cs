namespace SqlFunctions {
	/// <summary>
	/// This modifier is used to remove the sort spec whose expression
	/// evaluates to a string constant. A sort spec naming a select column
	/// by alias is checked against that column's expression.
	/// </summary>
	internal sealed class OrderSpecFilter : EvdeFen.Sql.SqlModifier {
		protected override EvdeFen.Sql.SqlOrderSpec Visit(EvdeFen.Sql.SqlOrderSpec orderSpec) {
			EvdeFen.Sql.SqlExpression expr = orderSpec.GetExpr();
			
			if (expr is EvdeFen.Sql.SqlGeneralColumn) 
			{
				string alias = ((EvdeFen.Sql.SqlGeneralColumn) expr).GetAlias();
				// A comparer holds its alias as state, so each call creates its own; a shared one
				// under concurrent use could mix up aliases.
				OrderSpecFilter.AliasComparer<EvdeFen.Sql.SqlColumn> callComparer = new OrderSpecFilter.AliasComparer<EvdeFen.Sql.SqlColumn>();
				callComparer.SetAlias(alias);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> matches = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.SqlUtilities.FetchElement(_statement.GetColumns(), matches, callComparer);

				// An alias is resolved only when exactly one select column matches and it can be
				// evaluated. Otherwise the sort term is kept.
				if (matches.Size() == 1 && matches.Get(0).IsEvaluatable()) 
				{
					expr = matches.Get(0).GetExpr();
				}
				else 
				{
					EvdeFen.Sql.SqlOrderSpec unchanged = orderSpec;
					return unchanged;
				}
			}
			
			if (expr.IsEvaluatable() && expr.Evaluate().GetValueType() == EvdeFen.Sql.SqlValueType.STRING) 
			{
				// Returning null removes this sort term, since ordering by a string constant has
				// no effect.
				return null;
			}
			
			return orderSpec;
		}
		private sealed class AliasComparer<TColumn> : EvdeFen.Sql.ISqlElementComparable<TColumn> where TColumn : EvdeFen.Sql.SqlColumn {

				private string alias;

				public void SetAlias(string alias) {
					this.alias = alias;
				}

				public int CompareTo(TColumn column) {
					if (null == (object) column) 
					{
						return -1;
					}
					if (Utilities.EqualsIgnoreCase(alias, column.GetAlias())) 
					{
						return 0;
					}
					// A wildcard column counts as a match, so a select list with * plus the
					// aliased column gives two matches and the term is kept.
					if (column is EvdeFen.Sql.SqlWildcardColumn) 
					{
						return 0;
					}
					return -1;
				}
		}
	}
}
