/*
 * Evaluates a subquery that depends on outer columns. The outer columns become child nodes. Bind
 * builds column info for each child and checks that the outer plan provides it. For each row,
 * ResolveValue evaluates the children into a value cache. CollectParameters hands that cache to
 * the subquery's execution. The base class runs the query, and by default the result is True when
 * at least one row comes back.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class CorrelatedSubQuery : SubQueryOperand
	{
		#region Constructor
		
		/// <summary>
		/// Caching is allowed only when there are no correlated columns, because only then does the
		/// result not depend on the row.
		/// </summary>
		public CorrelatedSubQuery(RecordList<ISqlQueryNode> columns, SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, ExecutionContext context, ISqlStatementState statementState) : base(subQuery, name, parent, outerReference, columns == null || columns.CountItems() == 0, context, statementState)
		{
			children = new RecordList<IChildNode> ();
			if (columns != null)
			{
				// Sized to the column count and filled in Bind, one entry per child in the same
				// order.
				columnInfos = new ColumnInfo[columns.CountItems()];
				ItemEnumerator<ISqlQueryNode> enumerator = columns.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ISqlQueryNode column = enumerator.Current;
						column.SetParent(this);
						children.Add(column);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
			}
			// With no real children, a single dummy formula column stands in, so GetChildren still
			// returns a non-empty list.
			if (children.CountItems() == 0)
			{
				placeholderChildren = new RecordList<IChildNode> ();
				placeholderChildren.Add(new FormulaColumnPushdown(new SqlFormulaColumn("dummy", new SqlCollection<SqlExpression>()), this, new SqlTable("dummy")));
			}
		}
		#endregion

		/// <summary>
		/// Hides the base ExecuteSubQuery. It does not run anything; it lists the children as query
		/// nodes so that CreateOperand can hand the same columns to a copy.
		/// </summary>
		protected new RecordList<ISqlQueryNode> ExecuteSubQuery()
		{
			RecordList<ISqlQueryNode> columns = new RecordList<ISqlQueryNode>();
			if (this.children != null)
			{
				ItemEnumerator<IChildNode> enumerator = this.children.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IChildNode child = enumerator.Current;
						columns.Add((ISqlQueryNode) child);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
			}
			RecordList<ISqlQueryNode> result = columns;
			return result;
		}

		public override void ReplaceChild(IChildNode oldChild, IChildNode newChild)
		{
			// Only query nodes are accepted. Real children are searched before placeholders, and
			// only the first slot holding the same reference is replaced.
			if (!(newChild is ISqlQueryNode))
			{
				return;
			}
			for (int index = 0; index < this.children.CountItems(); index++)
			{
				if (oldChild == this.children.GetAt(index))
				{
					this.children.SetAt(index, newChild);
					return;
				}
			}
			if (this.placeholderChildren == null)
			{
				return;
			}
			for (int index = 0; index < this.placeholderChildren.CountItems(); index++)
			{
				if (oldChild == this.placeholderChildren.GetAt(index))
				{
					this.placeholderChildren.SetAt(index, newChild);
					return;
				}
			}
		}

		public override RecordList<IChildNode> GetChildren()
		{
			RecordList<IChildNode> result = this.children.CountItems() > 0 ? this.children : this.placeholderChildren;
			return result;
		}

		protected override ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, ExecutionContext context, ISqlStatementState statementState)
		{
			ColumnExpression copy = new CorrelatedSubQuery(this.ExecuteSubQuery(), subQuery, name, parent, outerReference, context, statementState);
			return copy;
		}

		public override bool IsMultiRow()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// The base Bind runs first; after that each child must match an outer column on both
		/// column alias and table alias.
		/// </summary>
		public override void Bind(IJoinPlan plan)
		{
			base.Bind(plan);
			int position = 0;
			for (int i = 0; i < this.children.CountItems(); i++)
			{
				INode child = this.children.GetAt(i);
				this.columnInfos[i] = child.CreateColumnInfo(-1, position);
				string columnAlias = child.GetColumnAlias();
				string tableAlias = child.GetTableAlias();
				bool found = false;
				// The plan supplies the outer columns, so Bind needs a non-null plan here. A child
				// with no match throws, naming the column as tableAlias.columnAlias.
				ItemEnumerator<ISqlQueryNode> enumerator = plan.GetColumns(null).CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ISqlQueryNode outerColumn = enumerator.Current;
						string outerColumnAlias = outerColumn.GetColumnAlias();
						string outerTableAlias = outerColumn.GetTableAlias();
						if (StringUtil2.AreEqual(columnAlias, outerColumnAlias) && StringUtil2.AreEqual(tableAlias, outerTableAlias))
						{
							found = true;
							this.columnInfos[i] = child.CreateColumnInfo(-1, position);
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
				if (!found)
				{
					throw new System.Exception("Unknown correlated column '" + tableAlias + "." + columnAlias + "'");
				}
			}
		}

		/// <summary>
		/// Returns column value in result set.
		/// </summary>
		public override ColumnDescriptor ResolveValue(IMapper row)
		{
			if (this.children != null)
			{
				// The cache is created on first use and reused. Each call stores a fresh value per
				// child, replacing the previous row's values.
				if (this.parameterCache == null)
				{
					this.parameterCache = new ValueCache();
				}
				for (int i = 0; i < this.children.CountItems(); i++)
				{
					INode child = this.children.GetAt(i);
					ColumnDescriptor childValue = child.ResolveValue(row);
					ColumnInfo info = this.columnInfos[i];
					// The child's value is typed with the data type from its column info, which
					// Bind set up.
					SqlValue sqlValue = new SqlValue(info.GetDataType(), childValue.GetValueObject(), (SourceDataTimeFormats) null);
					this.parameterCache.Store(child, sqlValue);
				}
			}
			// The base call runs the subquery, which picks up the cache filled above through
			// CollectParameters.
			ColumnDescriptor result = base.ResolveValue(row);
			return result;
		}

		protected override ValueCache CollectParameters(SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			// The base adds the statement's parameters; this override then returns the per-row
			// cache instead of null.
			base.CollectParameters(statement, parameters);
			ValueCache result = this.parameterCache;
			return result;
		}

		protected override bool HasRows(IResultSet resultSet)
		{
			// Only a null result set fails the check, so an empty result still passes and reads as
			// False.
			bool result = resultSet != null;
			return result;
		}

		protected override ColumnDescriptor ReadResult(IResultSet resultSet)
		{
			// Only the first row is tested: any row gives True, none gives False.
			ColumnDescriptor result = resultSet.Next() ? BooleanValue.True : BooleanValue.False;
			return result;
		}

		private RecordList<IChildNode> children;
		private ColumnInfo[] columnInfos;
		private RecordList<IChildNode> placeholderChildren;
		private ValueCache parameterCache;
	}
}
