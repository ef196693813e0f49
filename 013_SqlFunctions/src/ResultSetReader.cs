/*
 * Forward-only IResultSet over a join plan. Execute builds the plan in a fixed order. A translator
 * for a select or union statement is forwarded to a ConnectionStateInitializer to obtain an
 * executor, which receives the context and value cache. The translator is then forwarded to a join
 * builder, a paging one for unions, whose result is the plan. Next walks the rows buffered at the
 * plan root and asks the plan for another page when they run out; GetValue converts the current
 * row's values to a requested type code.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ResultSetReader : IResultSet
	{
		/// <summary>
		/// Null before Execute and after Close; the metadata, count and watcher accessors
		/// dereference it and so need an open plan.
		/// </summary>
		private IJoinPlan plan;
		private IDataConnection connection;
		private IDataSession session;
		private string datePattern;
		/// <summary>
		/// Index into the plan root's buffered rows; Rewind sets it to BeforeFirstRow, so the first
		/// Next lands on 0.
		/// </summary>
		private int rowIndex = 0;
		/// <summary>
		/// True until the first page fetch after a rewind, and passed to TryFetchAll on that fetch.
		/// </summary>
		private bool firstPage = true;
		
		internal ResultSetReader( IDataConnection connection, IDataSession session )
		{
			this.connection = connection;
			this.session = session;
		}
		
		private ConnectionStateInitializer CreateStateInitializer()
		{
			ConnectionStateInitializer initializer = new ConnectionStateInitializer( connection );
			
			return initializer;
		}

		private JoinQueryBuilder CreateJoinBuilder( IQueryExecutor executor, bool isUnion )
		{
			JoinQueryBuilder builder = isUnion ? new UnionPagingTranslator( connection, session, executor ) : new JoinQueryBuilder( connection, session, executor );
			
			return builder;
		}

		private SelectTranslator CreateSelectTranslator( SqlQueryStatement statement, IQueryContext context )
		{
			SelectTranslator translator = new SelectTranslator( connection, session, (SqlSelectStatement) statement, null, context );
			
			return translator;
		}

		private UnionQueryTranslator CreateUnionTranslator( SqlQueryStatement statement, IQueryContext context )
		{
			UnionQueryTranslator translator = new UnionQueryTranslator( connection, session, (SqlSelectUnionStatement) statement, null, context );
			
			return translator;
		}

		private object GetCurrentValue( int index )
		{
			// Reads column index of the current buffered row; null when no plan is open.
			object value = plan == null ? null : plan.GetPlanRoot().GetRows()[rowIndex].GetItem( index ).GetItem();
			
			return value;
		}

		private string GetDatePattern()
		{
			// Short date pattern of the primary converter's culture, computed on first use and
			// then cached.
			if ( datePattern == null )
			{
				datePattern = QueryExecutionContext.GetConverter( true ).GetCulture().DateTimeFormat.ShortDatePattern;
			}
			
			return datePattern;
		}

		private void PrepareExecution()
		{
		}

		private void ReleasePlan()
		{
			bool hasPlan = plan != null;
			
			if ( hasPlan )
			{
				plan.ResetPage( true );
			}

			plan = null;
		}

		internal void Execute( SqlQueryStatement statement, QueryParameterCollection parameters, int options, PushdownAnalyzer analyzer, ValueCache cache, SqlTable targetTable )
		{
			try
			{
				// The plan is opened and the cursor is placed before the first row before any row
				// is read.
				plan = OpenReader( statement, parameters, analyzer, cache, targetTable, options );
				Rewind();
			}
			catch ( Exception ex )
			{
				throw ex;
			}
		}

		protected virtual IJoinPlan OpenReader( SqlQueryStatement statement, QueryParameterCollection parameters, PushdownAnalyzer analyzer, ValueCache cache, SqlTable targetTable, int options )
		{
			PrepareExecution();

			ConnectionStateInitializer initializer = CreateStateInitializer();

			IQueryContext context = new QueryExecutionContext( parameters, options, targetTable, analyzer );

			TreeNodeBase<IDataConnection> translator = CreateTranslator( statement, context );
			
			// Forwarding to the initializer produces the executor, which is given context and
			// cache before it is handed to the join builder below.
			translator.Forward<IQueryExecutor>( initializer );
			
			initializer.GetResult().SetContext( context, cache );

			// Union statements get a UnionPagingTranslator; all other statements get a plain
			// JoinQueryBuilder.
			JoinQueryBuilder builder = CreateJoinBuilder( initializer.GetResult(), statement is SqlSelectUnionStatement );
			
			translator.Forward<IJoinPlan>( builder );
			
			IJoinPlan result = builder.GetResult();
			
			return result;
		}
		
		private TreeNodeBase<IDataConnection> CreateTranslator( SqlQueryStatement statement, IQueryContext context )
		{
			TreeNodeBase<IDataConnection> translator = statement is SqlSelectUnionStatement ? (TreeNodeBase<IDataConnection>) CreateUnionTranslator( statement, context ) : (TreeNodeBase<IDataConnection>) CreateSelectTranslator( statement, context );
			
			return translator;
		}

		private bool Rewind()
		{
			bool result;
			
			if ( plan == null )
			{
				result = false;
			}
			else
			{
				rowIndex = BeforeFirstRow;
				
				firstPage = true;
				
				result = true;
			}
			
			return result;
		}

		private int GetBufferedRowCount()
		{
			IResultSource source = plan == null ? null : plan.GetPlanRoot();
			
			int count = source == null ? 0 : source.GetRows().Count;
			
			return count;
		}
		
		/// <summary>
		/// Sets rowIndex to 0, the first row of the page about to be loaded, and passes true only
		/// on the first fetch after a rewind.
		/// </summary>
		private bool FetchNextPage()
		{
			rowIndex = BeforeFirstRow + 1;
			
			bool isFirst = firstPage;
			
			firstPage = false;
			
			bool fetched = plan.TryFetchAll( isFirst );
			
			return fetched;
		}

		public bool Next()
		{
			bool logging = QueryExecutionContext.IsLoggingEnabled();
			
			if ( logging )
			{
				// Logged before the plan check, so a reader with no plan still logs its cursor as
				// index+1 of 0.
				var cursor = new { Index = rowIndex + 1, EntryCount = GetBufferedRowCount() };

				QueryExecutionContext.LogMessage( "ExecRS.Cursor: " + cursor.Index + " of " + cursor.EntryCount );
			}

			if ( plan == null )
			{
				return false;
			}
			
			int rowCount = plan.GetPlanRoot().GetRows().Count;
			
			// Advances within the buffered rows and fetches once past the end. Example: with 3
			// buffered rows, calls reach indexes 0, 1 and 2; the fourth sees 3 >= 3, fetches and
			// restarts at 0, and the fetch result is returned.
			rowIndex++;
			
			bool hasRow = ( rowIndex < rowCount ) ? true : FetchNextPage();
			
			return hasRow;
		}
		
		/// <summary>
		/// Backward movement is not supported; always returns false.
		/// </summary>
		public bool Previous()
		{
			bool result = false;

			return result;
		}

		public ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] columns = plan.GetColumns();

			return columns;
		}
		
		public void Close()
		{
			ReleasePlan();
		}
		
		public int GetRowsAffected()
		{
			int count = plan.GetJoinCount();
			
			return count;
		}
		
		/// <summary>
		/// Only BeforeFirstRow (-1) is honored, by rewinding; any other row returns false.
		/// </summary>
		public bool Absolute( int row )
		{
			bool result;
			
			if ( row == BeforeFirstRow )
			{
				result = Rewind();
			}
			else
			{
				result = false;
			}
			
			return result;
		}
		
		public int GetColumnCount()
		{
			int count = plan.GetOrderCount();

			return count;
		}
		
		/// <summary>
		/// Requests the column's own type, so apart from time-mode tagging the value comes back
		/// unconverted.
		/// </summary>
		public object GetValue( int index )
		{
			object value = GetValue( index, GetMetadata()[index].GetDataType() );

			return value;
		}
		
		/// <summary>
		/// Nulls pass through, and DateTime values are wrapped in FlexibleDateTime and tagged by
		/// column type. A request of -99, or one equal to the column type, returns the value as is.
		/// Otherwise the value is formatted to text; unless 16 is requested, that text is converted
		/// to the requested type using the column's scale.
		/// </summary>
		public object GetValue( int index, int dataType )
		{
			object value = GetCurrentValue( index );
			bool isDateTime;

			bool check = value != null;
			
			if ( !check )
			{
				return value;
			}
			
			ColumnInfo[] columns;
			int columnType;

			string text, pattern;
			int scale;
			object result;

			isDateTime = value is DateTime;
			
			if ( isDateTime )
			{
				value = new FlexibleDateTime( (DateTime) value );
			}
			
			check = dataType == -99;
			if ( check )
			{
				if ( isDateTime )
				{
					QueryExecutionContext.ApplyTimeMode( (FlexibleDateTime) value, GetMetadata()[index].GetDataType() );
				}

				result = value;
				return result;
			}

			columns = GetMetadata();
			columnType = columns[index].GetDataType();
			
			if ( isDateTime )
			{
				QueryExecutionContext.ApplyTimeMode( (FlexibleDateTime) value, columnType );
			}
			
			check = dataType == columnType;
			
			if ( check )
			{
				result = value;
				return result;
			}

			check = columnType == 17;
			if ( check )
			{
				// Values of column type 17 are cast to FlexibleDateTime; milliseconds are printed
				// only when nonzero, so 250 ms selects HH:mm:ss.fff.
				pattern = ( (FlexibleDateTime) value ).Millisecond() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
				text = QueryExecutionContext.GetConverter( true ).FormatWithPattern( value, pattern );
			}
			else
			{
				check = columnType == 5;
				// Column type 5 uses the culture's short date pattern; other types use the
				// converter's general formatting.
				text = check ? QueryExecutionContext.GetConverter( true ).FormatWithPattern( value, GetDatePattern() ) : QueryExecutionContext.GetConverter( true ).FormatValue( value );
			}
			
			check = dataType == 16;
			if ( check )
			{
				result = text;
				return result;
			}
			
			scale = columns[index].GetScale();
			
			result = QueryExecutionContext.GetConverter( true ).ConvertValue( text, dataType, scale );
			
			return result;
		}
		
		public void AddNextPageWatcher( INextPageWatcher watcher )
		{
			plan.RegisterPageWatcher( watcher );
		}

		/// <summary>
		/// Row index meaning before the first row, used by Rewind and Absolute.
		/// </summary>
		public static int BeforeFirstRow = -1;
	}
}
