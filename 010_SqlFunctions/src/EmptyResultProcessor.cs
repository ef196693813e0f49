/*
 * Answers a statement without touching the data source. ReadResult builds a single row with no
 * columns and applies node sorting for the parsed statement. The empty ApplyRewrites leaves the
 * statement unrewritten.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class EmptyResultProcessor : DataQueryBase
	{
		protected internal override void ApplyRewrites()
		{
		}

		protected internal override IResultSet ReadResult()
		{
			ResultSetChain chain = new ResultSetChain(context, null);
			ColumnInfo[] columns = new ColumnInfo[0];
			ValueList values = new ValueList();
			ColumnResolverBase resolver = null;
			SqlStatement sqlStatement = parser.GetStatement();
			IResultSet result = chain.WithSingleRow(columns, values).WithNodeSorting(new FormulaBuilder(), resolver, sqlStatement, true).GetResultSet();
			return result;
		}
	}
}
