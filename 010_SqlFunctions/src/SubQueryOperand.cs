/*
 * Base for operands whose value comes from running a subquery. ResolveValue calls ExecuteSubQuery,
 * which returns the cached value if there is one. Otherwise it collects parameters, wraps and
 * executes the statement through the context, checks the result with HasRows and reads it with
 * ReadResult. The result set is always closed afterwards. Subclasses supply CreateOperand, HasRows
 * and ReadResult. Bind does nothing, and HasSqlExpression is always true, so the value always
 * comes from execution.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class SubQueryOperand : ParameterReference
	{
		#region Constructor
		
		/// <summary>
		/// The subquery is both the base and the value expression, and the name serves as both the
		/// column name and the alias.
		/// </summary>
		internal SubQueryOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, bool cacheable, ExecutionContext context, ISqlStatementState statementState) : base((SqlExpression) subQuery, parent, name, name)
		{
			this.subQuery = subQuery;
			this.context = context;
			this.statementState = statementState;
			this.columnName = name;
			this.cacheable = cacheable;
			this.outerReference = outerReference;
		}
		
		private ColumnInfo CreateDefaultColumnInfo(int ordinal)
		{
			// Fallback metadata built from the table alias and the column name.
			ColumnInfo mi = new MetaInfo(ordinal, "", "", this.GetTableAlias(), this.GetTableAlias(), this.columnName, this.columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return mi;
		}
		
		/// <summary>
		/// This returns the meta data of output column,
		/// but we don't recommend to implement this.
		/// Meta data is defined based on input column and defined on table meta data.
		/// </summary>
		protected virtual ColumnInfo ResolveColumnInfo(int ordinal, int position)
		{
			ColumnInfo info = this.CreateDefaultColumnInfo(ordinal);
			return info;
		}

		protected virtual ValueCache CollectParameters(SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			// Each parameter placeholder in the subquery becomes a QueryParameter with its name,
			// data type and value.
			SqlCollectionEnum<SqlValueExpression> enumerator = statement.GetParameterList().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					SqlValueExpression expression = enumerator.Current;
					QueryParameter parameter = new QueryParameter(expression.GetParameterName(), expression.GetParameterDataType(), expression.GetParameterValue());
					parameters.Add(parameter);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
			ValueCache cache = null;
			return cache;
		}

		protected ColumnDescriptor ExecuteSubQuery()
		{
			ColumnDescriptor result;
			// A cached value skips execution. ResolveValue clears it first when the operand is not
			// cacheable.
			if (this.cachedValue != null)
			{
				result = this.cachedValue;
			}
			else
			{
				QueryParameterCollection parameters = new QueryParameterCollection();
				ValueCache cache = this.PrepareParameters(parameters);
				IResultSet resultSet = null;
				try
				{
					SqlQueryStatement query = this.subQuery.GetQuery();
					if (ExecutionModel.TracingEnabled)
					{
						ExecutionModel.TraceMessage("*** Executing correlated or scalar sub-query *** ->\n\t" + query);
					}
					IDataStatement statement = this.context.WrapStatement(this.statementState.GetStatement(), new SqlParser(query));
					resultSet = this.context.ExecuteWithChain(statement, parameters, 0, false, cache, null);
					// When the subclass check fails, the query is rebuilt as SQL text and included
					// in the exception.
					if (!this.CheckResult(resultSet))
					{
						SqlBuilder builder = SqlBuilder.CreateBuilder();
						string sql = builder.Build(query);
						throw new System.Exception("Sub-query is wrong or not supported: " + sql);
					}
					this.cachedValue = this.ReadValue(resultSet);
					result = this.cachedValue;
				}
				finally
				{
					// Closes the result set even when the check or the read throws.
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
			}
			return result;
		}

		public override int GetRank()
		{
			// -99 until the subquery has run and cached a value.
			int rank = this.cachedValue != null ? this.cachedValue.GetRank() : -99;
			return rank;
		}

		public override bool IsOuterReference()
		{
			// True when the parent chain reports an outer reference or when this node was created
			// as one.
			bool result = this.GetParent() != null && this.GetParent().IsOuterReference() || this.outerReference;
			return result;
		}

		public override void ReplaceChild(IChildNode oldChild, IChildNode newChild)
		{
		}

		public override RecordList<IChildNode> GetChildren()
		{
			RecordList<IChildNode> children = null;
			return children;
		}

		public override bool HasSqlExpression()
		{
			bool result = true;
			return result;
		}

		public override int CompareTo(ColumnDescriptor other)
		{
			try
			{
				// Equal only to another operand holding the same subquery expression object;
				// everything else, including a failure, gives -1.
				return other is SubQueryOperand && (object) this.GetBaseExpression() == ((SubQueryOperand) other).GetBaseExpression() ? 0 : -1;
			}
			catch (Exception)
			{
			}
			return -1;
		}

		public override void Bind(IJoinPlan plan)
		{
		}

		/// <summary>
		/// Returns column value in result set.
		/// </summary>
		public override ColumnDescriptor ResolveValue(IMapper row)
		{
			// A non-cacheable operand runs the subquery on every call; a cacheable one runs it
			// once for the life of the instance.
			if (!this.cacheable)
			{
				this.cachedValue = null;
			}
			ColumnDescriptor result = this.ExecuteSubQuery();
			return result;
		}

		public override ColumnDescriptor GetValueByIndex(IMapper row)
		{
			ColumnDescriptor result = this.ResolveValue(row);
			return result;
		}

		protected override ColumnExpression CreateInstance()
		{
			// The copy gets the same subquery, context and statement state. CloneWith then copies
			// the indexes.
			ColumnExpression copy = this.CreateOperand(this.subQuery, this.columnName, this.GetParent(), this.outerReference, this.context, this.statementState);
			return copy;
		}

		public override ColumnInfo CreateColumnInfo(int ordinal, int position)
		{
			// Any failure, or a null result, from ResolveColumnInfo falls back to the default
			// metadata.
			ColumnInfo mi = null;
			try
			{
				mi = this.ResolveColumnInfo(ordinal, position);
			}
			catch (Exception)
			{
			}
			ColumnInfo result = mi == null ? this.CreateDefaultColumnInfo(ordinal) : mi;
			return result;
		}
		#endregion

		protected abstract ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, ExecutionContext context, ISqlStatementState statementState);

		#region Private members
		/// <summary>
		/// These wrappers pass exceptions through unchanged.
		/// </summary>
		private ValueCache PrepareParameters(QueryParameterCollection parameters)
		{
			try
			{
				return this.CollectParameters(this.subQuery.GetQuery(), parameters);
			}
			catch (Exception)
			{
				throw;
			}
		}

		private bool CheckResult(IResultSet resultSet)
		{
			try
			{
				return this.HasRows(resultSet);
			}
			catch (Exception)
			{
				throw;
			}
		}

		private ColumnDescriptor ReadValue(IResultSet resultSet)
		{
			try
			{
				return this.ReadResult(resultSet);
			}
			catch (Exception)
			{
				throw;
			}
		}
		#endregion

		protected abstract bool HasRows(IResultSet resultSet);
		protected abstract ColumnDescriptor ReadResult(IResultSet resultSet);
		private SqlSubQueryExpression subQuery;
		private ExecutionContext context;
		private ISqlStatementState statementState;
		private ColumnDescriptor cachedValue;
		private string columnName;
		private bool cacheable;
		private bool outerReference;
	}
}
