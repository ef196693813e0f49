/*
 * Wraps a SELECT in an outer query that selects * from it as a uniquely aliased derived table and
 * applies the LIMIT there. OFFSET stays in the inner query when the translator reports no Offset
 * elements; otherwise it moves to the outer query beside the LIMIT.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class LimitOffsetRewriter : OrderByRewriter
	{
		public LimitOffsetRewriter(QueryTranslator translator) : base (translator)
		{
		}

		public override bool CanCache()
		{
			bool result = false;
			return result;
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlStatement statement = translator.GetStatement();
			SqlSelectStatement inner, outer;
			SqlExpression offset, limit;
			bool pushOffset;
			string alias;
			SqlTable derivedTable;
			SqlColumn wildcard;
			SqlCollection<SqlColumn> columns;
			SqlQueryStatement result;
			bool flag = (statement is SqlSelectStatement);
			if (!flag)
			{
				result = null;
			}
			else
			{
				// Works on a clone, so the translator's statement is not modified.
				inner = (SqlSelectStatement) (translator.GetStatement()).Clone();
				offset = inner.GetOffsetExpr();
				limit = inner.GetLimitExpr();
				// Example: LIMIT 10 OFFSET 5 with no Offset elements gives an inner query with
				// OFFSET 5 and an outer one with LIMIT 10. With Offset elements present, the outer
				// query gets both.
				pushOffset = offset != null && translator.GetElements(OperationRank.Offset) == null;
				inner.SetLimitExpr((SqlValueExpression) (null));
				flag = pushOffset;
				if (!flag)
				{
					inner.SetOffsetExpr((SqlValueExpression) (null));
				}

				alias = QueryStage.MakeUnique("mq1234567890");
				derivedTable = new SqlTable(inner, alias);
				wildcard = new SqlWildcardColumn((SqlTable) (derivedTable.Clone()));
				columns = new SqlCollection<SqlColumn>();
				columns.Add(wildcard);
				// The new outer statement uses the inner one's dialect processor.
				outer = new SqlSelectStatement(inner.GetDialectProcessor());
				outer.SetColumns(columns);
				outer.SetTable(derivedTable);
				outer.SetLimitExpr(limit);
				flag = pushOffset;
				if (!flag)
				{
					outer.SetOffsetExpr(offset);
				}

				result = outer;
			}

			return result;
		}
	}
}
