/*
 * Runs a select statement through a resolver and dispatcher pipeline to get a join-stage reader,
 * then exposes that reader as a forward-only cursor over its current page of rows. Execute builds
 * the reader with CreateReader and places the cursor before the first row. Next walks rowIndex
 * through the rows of reader.kX().kP() and, once past the last of them, asks the reader for the
 * next page through FetchNextPage. GetValue reads the raw value at rowIndex and can convert it to
 * another type through the statement parser. These members share the reader, rowIndex and
 * firstPage fields, and Close nulls the reader so that later calls see a closed cursor.
 */
using System;
using System.Data;
using EvdeFen.Sql;
#pragma warning disable 1591

namespace SqlFunctions
{
	internal class CursorResultSet : IResultSet
	{
		/// <summary>
		/// Returns false once the reader is closed. Example with a 3-row page after a reset:
		/// rowIndex goes from -1 to 0, 1 and 2, returning true each time. At 3, FetchNextPage runs,
		/// restarts rowIndex at 0 and returns whatever reader.ku reports for the new page.
		/// </summary>
		public bool Next()
		{
			bool quiet = !StatementContext.IsLoggingEnabled();
			if (!quiet)
			{
				int total = this.GetRowCount();
				// The logged position is taken before rowIndex is incremented.
				string message = "ExecRS.Cursor: " + (this.rowIndex + 1) + " of " + total;
				StatementContext.LogMessage(message);
			}
			bool closed = this.reader == null;
			if (closed)
			{
				bool none = false;
				return none;
			}
			int count = this.reader.kX().kP().Count;
			this.rowIndex++;
			// Short-circuit: a new page is requested only after rowIndex has passed every row of
			// the current one.
			bool hasRow = this.rowIndex < count || this.FetchNextPage();
			return hasRow;
		}

		/// <summary>
		/// Backward movement is not offered, so this always returns false.
		/// </summary>
		public bool Previous()
		{
			bool result = false;
			return result;
		}

		public ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] columns = this.reader.uD();
			return columns;
		}

		public void Close()
		{
			this.CloseReader();
		}

		public int GetRowsAffected()
		{
			int affected = -1;
			return affected;
		}

		/// <summary>
		/// Only BeforeFirst is accepted, and it rewinds the cursor; any other row returns false
		/// without moving it.
		/// </summary>
		public bool Absolute(int row)
		{
			bool result;
			bool isStart = row == CursorResultSet.BeforeFirst;
			if (!isStart)
			{
				result = false;
			}
			else
			{
				result = this.ResetCursor();
			}
			return result;
		}

		public int GetColumnCount()
		{
			int count = this.reader.uA();
			return count;
		}

		/// <summary>
		/// Uses the column's own data type as the target, so the value is not converted into
		/// another type.
		/// </summary>
		public object GetValue(int index)
		{
			object result = this.GetValue(index, this.GetMetadata()[index].GetDataType());
			return result;
		}

		/// <summary>
		/// A null value passes through unchanged, and a DateTime is first wrapped in
		/// FlexibleDateTime. If targetType is -99 or equals the column's type, the wrapped value is
		/// returned. Otherwise the value is written as text, which is returned when targetType is
		/// 16 and is otherwise parsed into targetType using the column's scale.
		/// </summary>
		public object GetValue(int index, int targetType)
		{
			object value = this.GetCurrentValue(index);
			bool notNull = !(value == null);
			object result;
			if (!notNull)
			{
				result = value;
			}
			else
			{
				bool isDate = value is DateTime;
				if (isDate)
				{
					value = new FlexibleDateTime((DateTime)value);
				}
				bool converting = targetType != -99;
				if (!converting)
				{
					if (isDate)
					{
						StatementContext.ApplyLogLevel((FlexibleDateTime)value, this.GetMetadata()[index].GetDataType());
					}
					result = value;
				}
				else
				{
					ColumnInfo[] columns = this.GetMetadata();
					int dataType = columns[index].GetDataType();
					if (isDate)
					{
						StatementContext.ApplyLogLevel((FlexibleDateTime)value, dataType);
					}
					bool sameType = targetType == dataType;
					if (sameType)
					{
						result = value;
					}
					else
					{
						string text;
						if (dataType == 17)
						{
							// For type 17, milliseconds appear only when they are non-zero:
							// 09:05:00.250 keeps .fff, while 09:05:00.000 is written as 09:05:00.
							string format = ((FlexibleDateTime)value).GetMillisecond() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
							text = StatementContext.GetParser(true).W(value, format);
						}
						else if (dataType == 5)
						{
							// Type 5 values are written with the cached short date pattern from
							// GetDateFormat.
							text = StatementContext.GetParser(true).W(value, this.GetDateFormat());
						}
						else
						{
							text = StatementContext.GetParser(true).qX(value);
						}
						bool asString = targetType == 16;
						if (asString)
						{
							result = text;
						}
						else
						{
							int scale = columns[index].GetScale();
							result = StatementContext.GetParser(true).r(text, targetType, scale);
						}
					}
				}
			}
			return result;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			this.reader.km(watcher);
		}

		internal CursorResultSet(IDataSession session, ExecutionContext context)
		{
			this.session = session;
			this.context = context;
		}

		private SimpleDispatcher CreateDispatcher()
		{
			SimpleDispatcher dispatcher = new SimpleDispatcher(this.session);
			return dispatcher;
		}

		private JoinTreeDispatcher CreateJoinDispatcher(IJoinPlan plan, bool union)
		{
			return union ? new UnionLimitPlanner(this.session, this.context, plan) : new JoinTreeDispatcher(this.session, this.context, plan);
		}

		private ColumnResolver2 CreateSelectResolver(SqlQueryStatement query, ISqlStatementState state)
		{
			ColumnResolver2 resolver = new ColumnResolver2(this.session, this.context, (SqlSelectStatement)query, null, state);
			return resolver;
		}

		private UnionSelectPlanner CreateUnionResolver(SqlQueryStatement query, ISqlStatementState state)
		{
			UnionSelectPlanner resolver = new UnionSelectPlanner(this.session, this.context, (SqlSelectUnionStatement)query, null, state);
			return resolver;
		}

		/// <summary>
		/// Reads from the current page at rowIndex; with the reader closed it returns null instead
		/// of dereferencing it.
		/// </summary>
		private object GetCurrentValue(int index)
		{
			object value = (this.reader == null) ? null : this.reader.kX().kP()[this.rowIndex].GetAt(index).GetRawValue();
			return value;
		}

		/// <summary>
		/// The ShortDatePattern is read once through the parser's e() and kept in dateFormat for
		/// later calls.
		/// </summary>
		private string GetDateFormat()
		{
			bool cached = this.dateFormat != null;
			string format;
			if (cached)
			{
				format = this.dateFormat;
			}
			else
			{
				this.dateFormat = StatementContext.GetParser(true).e().DateTimeFormat.ShortDatePattern;
				format = this.dateFormat;
			}
			return format;
		}

		private void Prepare()
		{
		}

		/// <summary>
		/// A second call finds reader already null and only assigns null again, so Close may be
		/// called more than once.
		/// </summary>
		private void CloseReader()
		{
			bool open = this.reader != null;
			if (open)
			{
				this.reader.kO(true);
			}
			this.reader = null;
		}

		/// <summary>
		/// The reader has to be assigned before ResetCursor, which returns false and leaves the
		/// position as it was while reader is null.
		/// </summary>
		internal void Execute(IDataStatement statement, QueryParameterCollection parameters, int maxRows, QueryTranslator translator, ValueCache cache, SqlTable table)
		{
			try
			{
				this.reader = this.CreateReader(statement, parameters, maxRows, translator, cache, table);
				this.ResetCursor();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// The resolver runs twice over the same query. The first pass fills a SimpleDispatcher,
		/// and the resulting plan receives the state and cache, plus the columns when the query is
		/// a ColumnSelectStatement. The second pass fills a join dispatcher built from that plan,
		/// and its result is the reader. The join dispatcher has to be created after the first pass
		/// because it takes dispatcher.GetResult().
		/// </summary>
		protected virtual IJoinStage CreateReader(IDataStatement statement, QueryParameterCollection parameters, int maxRows, QueryTranslator translator, ValueCache cache, SqlTable table)
		{
			IJoinStage stage = null;
			this.Prepare();
			SimpleDispatcher dispatcher = this.CreateDispatcher();
			ISqlStatementState state = new StatementContext(statement, parameters, maxRows, table, translator);
			SqlQueryStatement query = statement.GetQuery().GetQuery().GetSelect();
			BaseResolver<IDataSession> resolver = this.CreateResolver(query, state);
			resolver.kc<IJoinPlan>(dispatcher);
			dispatcher.GetResult().BO(state, cache);
			bool columnSelect = query is ColumnSelectStatement;
			if (columnSelect)
			{
				IJoinPlan plan = dispatcher.GetResult();
				plan.kL(((ColumnSelectStatement)query).GetColumns());
			}
			JoinTreeDispatcher joinDispatcher = this.CreateJoinDispatcher(dispatcher.GetResult(), query is SqlSelectUnionStatement);
			resolver.kc<IJoinStage>(joinDispatcher);
			stage = joinDispatcher.GetResult();
			return stage;
		}

		/// <summary>
		/// Union queries get a UnionSelectPlanner; every other query is cast to SqlSelectStatement
		/// for ColumnResolver2.
		/// </summary>
		private BaseResolver<IDataSession> CreateResolver(SqlQueryStatement query, ISqlStatementState state)
		{
			BaseResolver<IDataSession> resolver;
			if (query is SqlSelectUnionStatement)
			{
				resolver = this.CreateUnionResolver(query, state);
			}
			else
			{
				resolver = this.CreateSelectResolver(query, state);
			}
			return resolver;
		}

		/// <summary>
		/// Moves to before the first row and marks the next page fetch as the first one; returns
		/// false only when no reader is open.
		/// </summary>
		private bool ResetCursor()
		{
			bool result;
			if (this.reader == null)
			{
				result = false;
			}
			else
			{
				this.rowIndex = CursorResultSet.BeforeFirst;
				this.firstPage = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Used only for the log message in Next; gives 0 when the reader or its kX() is null.
		/// </summary>
		private int GetRowCount()
		{
			CursorBase data = (this.reader == null) ? null : this.reader.kX();
			int count = (data == null) ? 0 : data.kP().Count;
			return count;
		}

		/// <summary>
		/// The new page starts at row 0 because Next has already moved past the old page's last
		/// row. After each reset, firstPage is passed to reader.ku once as true, and later fetches
		/// pass false.
		/// </summary>
		private bool FetchNextPage()
		{
			this.rowIndex = CursorResultSet.BeforeFirst + 1;
			bool first = this.firstPage;
			this.firstPage = false;
			bool hasRows = this.reader.ku(first);
			return hasRows;
		}

		/// <summary>
		/// Position before the first row; Next increments from it to 0.
		/// </summary>
		public static int BeforeFirst = -1;

		private IJoinStage reader;

		private IDataSession session;

		private ExecutionContext context;

		/// <summary>
		/// Index into the rows of the current page.
		/// </summary>
		private int rowIndex = 0;

		private string dateFormat = null;

		private bool firstPage = true;
	}
}
#pragma warning restore 1591
