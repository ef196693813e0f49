/*
 * Serves as the base for the statement builders used by PushdownAnalyzer.Resolve: CreateBuilder
 * picks a concrete subclass from the analyzer's highestRank, and GetStatement has that subclass
 * build its statement from the analyzer once and then caches it. A static helper turns a
 * table-less single-column select into a constant result set, and MakeUniqueName makes names from
 * a counter shared by all builders.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class QueryStatementBuilder
	{
		private PushdownAnalyzer analyzer;
		private EvdeFen.Sql.SqlQueryStatement statement = null;

		public QueryStatementBuilder( PushdownAnalyzer iumOp )
		{
			analyzer = iumOp;
		}

		protected abstract EvdeFen.Sql.SqlQueryStatement BuildStatement( PushdownAnalyzer iumOp );

		protected abstract ColumnMap CreateColumnMap( PushdownAnalyzer iumOp );

		/// <summary>
		/// Only a select with no table and exactly one column qualifies; anything else returns
		/// null.
		/// </summary>
		public static EvdeFen.Sql.IResultSet BuildSingleColumnResult( EvdeFen.Sql.SqlParser sql )
		{
			// first check to see if this is a select value statement at all

			EvdeFen.Sql.SqlQueryStatement firstStmt = sql.GetSelect();

			if ( ( firstStmt == null ) || ( firstStmt.GetTable() != null ) )
			{
				return null;
			}

			// check for a single select list item

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> colList = firstStmt.GetColumns();

			if ( colList.Size() != 1 )
			{
				return null;
			}

			// try to evaluate the value expression

			return JoinPushdownRewriter.TryCreateConstantResultSet( colList.Get( 0 ) );
		}

		public EvdeFen.Sql.SqlQueryStatement GetStatement()
		{
			// Built on the first call and reused afterwards, so later changes in the analyzer do
			// not alter the returned statement.
			if ( this.statement == null )
			{
				this.statement = CreateStatement();
			}

			EvdeFen.Sql.SqlQueryStatement retval = this.statement;
			return retval;
		}

		private EvdeFen.Sql.SqlQueryStatement CreateStatement()
		{
			EvdeFen.Sql.SqlQueryStatement retval = BuildStatement( this.analyzer );
			return retval;
		}

		public static QueryStatementBuilder CreateBuilder( PushdownAnalyzer iumOp )
		{
			switch( iumOp.GetHighestRank() )
			{
				case EvdeFen.Sql.OperationRank.Where:
				{
					return new BaseSelectRewriter( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Join:
				{
					return new JoinPushdownRewriter( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Grouping:
				{
					return new DerivedJoinRewriter( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Having:
				{
					return new HavingClauseRewriter( iumOp );
				}

				case EvdeFen.Sql.OperationRank.OrderBy:
				{
					return new NoOpRewriter( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Offset:
				{
					return new RewriterStage2( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Limit:
				{
					return new RewriterStage3( iumOp );
				}

				case EvdeFen.Sql.OperationRank.SubSelect:
				{
					return new RewriterStage4( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Union:
				{
					return new RewriterStage5( iumOp );
				}

				case EvdeFen.Sql.OperationRank.SelectListItem:
				{
					return new RewriterStage6( iumOp );
				}

				case EvdeFen.Sql.OperationRank.Full:
				{
					return new RewriterStage7( iumOp );
				}

				// Ranks not listed, such as None, fall through to SelectRewriter.
				default:
				{
					return new SelectRewriter( iumOp );
				}
			}
		}

		private static int nameCounter = 1000;

		/// <summary>
		/// Appends the shared counter and advances it on every call, so names are distinct across
		/// builders; for example "col" gives col1000, then col1001.
		/// </summary>
		public static string MakeUniqueName( string a )
		{
			string retval = a + nameCounter++;
			return retval;
		}

		/// <summary>
		/// Associates each expression key with a collection of columns.
		/// </summary>
		public sealed class ColumnMap
		{
			private TypedHashtable<EvdeFen.Sql.SqlExpression , EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> columns = new TypedHashtable<EvdeFen.Sql.SqlExpression , EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();

			public void Add( EvdeFen.Sql.SqlExpression x , EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> Y )
			{
				columns.SetItem( x , Y );
			}
		}
	}
}
