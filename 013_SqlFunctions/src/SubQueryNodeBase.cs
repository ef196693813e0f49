/*
 * Executes a sub-query through the data session and exposes its result as a constant-like column
 * value. GetValueFrom drops the cached value unless result caching is on, and then RunSubQuery
 * takes over. RunSubQuery builds parameters via CopyParameters, executes the statement, checks the
 * result with HasRows and reads it with ReadValue; HasRows and ReadValue come from subclasses. The
 * result stays cached until it is cleared, and the result set is closed even when a step fails.
 * Resolve does nothing here, since the value exists only once the query runs.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	abstract class SubQueryNodeBase : ConstantNode
	{
		private SqlSubQueryExpression subQuery; //Sub-query expression

		/// <summary>
		/// Last sub-query result; null means the query has not run yet or GetValueFrom has cleared
		/// it.
		/// </summary>
		private IComparableItem cachedValue;

		private String name;
		private IDataSession session;
		/// <summary>
		/// When false, every GetValueFrom call reruns the query.
		/// </summary>
		private bool cacheResult;
		private EvdeFen.Sql.IDataConnection connection;

		private bool correlated;
		
		//Constructor
		internal SubQueryNodeBase(SqlSubQueryExpression subQuery, String name, ITreeNode parent, Boolean correlated, IDataSession session, IDataConnection connection, Boolean cacheResult) : base(subQuery, parent, name, name)
		{
			this.subQuery = subQuery;
			this.session = session;
			this.connection = connection;
			this.name = name;
			this.cacheResult = cacheResult;
			this.correlated = correlated;
		}

		private ColumnInfo CreateDefaultInfo(int ordinal)
		{
			// Uses this node's table alias for both table fields and its name for the column name
			// and alias; the numeric arguments are fixed.
			ColumnInfo result = new MetaInfo(ordinal, "", "", this.GetTableAlias(), this.GetTableAlias(), this.name, this.name, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return result;
		}

		protected abstract ExpressionNodeBase CloneWithSubQuery(SqlSubQueryExpression subQuery, String name, ITreeNode parent, bool correlated, IDataSession session, IDataConnection connection);

		protected abstract Boolean HasRows(IResultSet resultSet);

		protected abstract IComparableItem ReadValue(IResultSet resultSet);

		//Determine data type and other metadata
		protected virtual ColumnInfo GetFallbackColumn(int ordinal, int offset)
		{
			ColumnInfo result = this.CreateDefaultInfo(ordinal);
			return result;
		}

		//Construct parameter list
		protected virtual ValueCache CopyParameters(SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			// Every parameter of the statement is copied by name, type and value; the base returns
			// no value cache.
			foreach (var parameterExpression in statement.GetParameterList())
			{
				QueryParameter parameter = new QueryParameter(parameterExpression.GetParameterName(), parameterExpression.GetParameterDataType(), parameterExpression.GetParameterValue());
				parameters.Add(parameter);
			}

			ValueCache result = null;
			return result;
		}

		//Compute
		protected IComparableItem RunSubQuery()
		{
			IComparableItem result;
			Boolean cached = this.cachedValue != null;

			if (cached)
			{
				result = this.cachedValue;
			}
			else {
				QueryParameterCollection parameters = new QueryParameterCollection();
				ValueCache cache = this.BuildParameters(parameters);
				EvdeFen.Sql.IResultSet resultSet = null;
				Boolean flag;

				try {
					SqlQueryStatement statement = this.subQuery.GetQuery();
					flag = ExecModel.TraceEnabled;

					if (flag)
					{
						System.Console.Out.WriteLine("*** Executing correlated or scalar sub-query *** ");
					}

					// The value cache from CopyParameters is passed to the session together with
					// the parameters.
					resultSet = this.session.ExecuteStatement(statement, parameters, 0, cache, null);

					flag = this.CheckRows(resultSet);

					// A result set rejected by HasRows aborts the run, and the statement, rebuilt
					// as SQL text, goes into the message.
					if (!flag)
					{
						SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
						String sql = builder.Build(statement);
						throw new Exception("Sub-query is wrong or not supported: " + sql);
					}

					this.cachedValue = this.ReadResult(resultSet);
					result = this.cachedValue;
				}
				finally {
					// Runs on success and on failure, so the result set is closed whenever one was
					// opened.
					flag = resultSet == null;

					if (!flag)
					{
						resultSet.Close();
					}
				}
			}

			return result;
		}

		public override int GetDataType2()
		{
			// Returns -99 until the sub-query has run and cached a value.
			int result = this.cachedValue != null ? this.cachedValue.GetDataType2() : -99;
			return result;
		}

		public override bool IsCorrelated()
		{
			// Correlated if the parent chain is, or if the node was flagged at construction.
			bool result = base.GetParent() != null && base.GetParent().IsCorrelated() || this.correlated;
			return result;
		}

		public override void ReplaceChild(ISegment oldColumn, ISegment newColumn)
		{
		}

		public override ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result = null;
			return result;
		}

		public override bool HasExpression()
		{
			Boolean result = true;
			return result;
		}

		public override int CompareValue(IComparableItem other)
		{
			try
			{
				// Only another sub-query node built on the same expression object compares equal;
				// every other case, including an exception, gives -1.
				return other is SubQueryNodeBase && (System.Object)base.GetRightExpression() == (System.Object)((SubQueryNodeBase)other).GetRightExpression() ? 0 : -1;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// Replaces the base precompute with nothing; the value comes only from RunSubQuery.
		/// </summary>
		public override void Resolve(IQueryExecutor executor)
		{
		}

		public override IComparableItem GetValueFrom(IRowCollection rows)
		{
			IComparableItem result;
			Boolean keep = this.cacheResult;

			if (!keep)
			{
				// Clearing the cache forces RunSubQuery to execute the query again.
				this.cachedValue = null;
			}

			result = this.RunSubQuery();
			return result;
		}

		public override IComparableItem GetRowValue(IRowCollection rows)
		{
			IComparableItem result = this.GetValueFrom(rows);
			return result;
		}

		protected override ExpressionNodeBase CloneShell()
		{
			// Clones carry the same sub-query, session, connection and flags, and subclasses add
			// their own state.
			ExpressionNodeBase result = CloneWithSubQuery(this.subQuery, this.name, base.GetParent(), this.correlated, this.session, this.connection);
			return result;
		}

		public override ColumnInfo CreateColumnInfo(int columnOrdinal, int offset)
		{
			ColumnInfo columnInfo = null;

			try
			{
				// Failures from the override are ignored, and default metadata is used instead,
				// just as it is for a null result.
				columnInfo = this.GetFallbackColumn(columnOrdinal, offset);
			}
			catch (Exception)
			{
			}

			ColumnInfo result = columnInfo == null ? this.CreateDefaultInfo(columnOrdinal) : columnInfo;
			return result;
		}

		//Construct parameter list. Override me to modify
		private ValueCache BuildParameters(QueryParameterCollection parameters)
		{
			ValueCache result;

			try
			{
				result = this.CopyParameters(this.subQuery.GetQuery(), parameters);
			}
			catch (Exception e)
			{
				throw e;
			}

			return result;
		}

		//Check the result of the sub-query
		private Boolean CheckRows(IResultSet resultSet)
		{
			Boolean result;

			try
			{
				result = this.HasRows(resultSet);
			}
			catch (Exception e)
			{
				throw e;
			}

			return result;
		}

		//Read the value of the sub-query
		private IComparableItem ReadResult(IResultSet resultSet)
		{
			IComparableItem result;

			try
			{
				result = this.ReadValue(resultSet);
			}
			catch (Exception e)
			{
				throw e;
			}

			return result;
		}
	}
}
