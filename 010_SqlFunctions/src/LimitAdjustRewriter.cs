/*
 * Post-processes LimitOffsetRewriter's result. When the outer query keeps a literal LIMIT and a
 * positive OFFSET, the inner derived query gets a limit equal to their sum.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class LimitAdjustRewriter : LimitOffsetRewriter
	{
		public LimitAdjustRewriter(QueryTranslator translator) : base (translator)
		{
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlSelectStatement outer = (SqlSelectStatement) (base.BuildStatement(translator));
			SqlExpression limitExpression;
			bool limitIsValue;
			int offset, limit;
			SqlValueExpression newLimit;
			SqlSelectStatement inner;
			SqlQueryStatement result;
			bool flag = !(outer == null);
			if (!flag)
			{
				result = null;
			}
			else
			{
				limitExpression = outer.GetLimitExpr();
				// Only a literal limit is adjusted, and only when the translator reports no Limit
				// elements.
				limitIsValue = limitExpression is SqlValueExpression && translator.GetElements(OperationRank.Limit) == null;
				flag = !limitIsValue;
				if (!flag)
				{
					offset = outer.GetOffset();
					limit = outer.GetLimit();
					// Example: LIMIT 10 OFFSET 5 gives the inner query LIMIT 15, enough rows to
					// skip 5 and return 10. A limit of -1 or less, or an offset of 0, leaves the
					// inner query unchanged.
					flag = limit <= -1 || !(offset > 0);
					if (!flag)
					{
						limit += offset;
						newLimit = new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, (object) limit, (SourceDataTimeFormats)null));
						inner = (SqlSelectStatement) (outer.GetTable().GetQuery());
						inner.SetLimitExpr(newLimit);
					}
				}

				result = outer;
			}

			return result;
		}
	}
}
