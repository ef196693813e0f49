/*
 * Walks a parsed SQL tree and records whether it reads a cache or temp table, or whether a formula
 * column names a known aggregation. IsCacheable is true only when neither was seen, so it means
 * something only after the tree has been visited.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CacheableQueryChecker : SqlModifier
	{
		private bool usesCacheTable = false;
		private bool hasAggregation = false;
		
		public bool IsCacheable() 
		{
			bool result = !usesCacheTable && !hasAggregation;
			return result;
		}

	    protected override SqlTable Visit(SqlTable node)
	    {
			SqlTable result;
	    	if (node != null)
			{
				// Nested query and join tables are not checked by name; the base visit descends
				// into them instead. Returning a matched node early skips the base visit of that
				// node.
				if (!node.IsNestedQueryTable() && !node.IsNestedJoinTable())
				{
					string s = node.GetName();
					if (SqlUtilities.IsCacheTable(s) || SqlUtilities.IsTempTable(s))
					{
						usesCacheTable = true;
						result = node;
						return result;
					}
				}
			}
			result = base.Visit(node);
			return result;
	    }

	    protected override SqlColumn Visit(SqlColumn node)
	    {
			SqlColumn result;
			if (node is SqlFormulaColumn)
			{
				string s = ((SqlFormulaColumn)node).GetColumnName();
				if (SqlUtilities.IsKnownAggragation(s))
				{
					hasAggregation = true;
					result = node;
					return result;
				}
			}
			result = base.Visit(node);
			return result;
		}
	}
}
