/*
 * Evaluates a sub-query that may depend on columns of the enclosing query and reports whether it
 * returned any row. The constructor adopts the outer columns as children. Resolve must run before
 * GetValueFrom, because it fills the per-column metadata that GetValueFrom uses to type each outer
 * value. Each evaluation copies the current outer values into a ValueCache, which CopyParameters
 * hands to the session when SubQueryNodeBase runs the statement. Result caching in the base is
 * turned on only when there are no correlated columns, so a correlated node reruns its query on
 * every call.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	class CorrelatedSubQueryNode : SubQueryNodeBase
	{
		/// <summary>
		/// Outer columns the sub-query depends on; they are re-parented to this node and swapped by
		/// ReplaceChild.
		/// </summary>
		private ItemList<ISegment> correlatedColumns;

		private ColumnInfo[] columnInfos; //Correlated column metadata

		/// <summary>
		/// Holds a single dummy formula column, created only when there are no correlated columns,
		/// so GetChildren still returns a non-empty list.
		/// </summary>
		private ItemList<ISegment> placeholderColumns;

		/// <summary>
		/// Created on the first GetValueFrom and then reused; each call overwrites the stored value
		/// for every column.
		/// </summary>
		private ValueCache valueCache;

		//Constructor
		public CorrelatedSubQueryNode(ItemList<IColumnNode> columns, SqlSubQueryExpression subQuery, String name, ITreeNode parent, Boolean correlated, IDataSession session, IDataConnection connection) : base(subQuery, name, parent, correlated, session, connection, columns == null || columns.CountItems() == 0)
		{
			this.correlatedColumns = new ItemList<ISegment>();

			if (columns != null)
			{
				// Sized to match the columns; Resolve fills each entry by index.
				this.columnInfos = new ColumnInfo[columns.CountItems()];

				foreach (var column in columns) {
					column.SetParent(this);
					this.correlatedColumns.Add(column);
				}
			}

			Boolean hasColumns = !(this.correlatedColumns.CountItems() == 0);

			if (!hasColumns)
			{
				this.placeholderColumns = new ItemList<ISegment>();
				this.placeholderColumns.Add(new FormulaColumnAdapter(new SqlFormulaColumn("dummy", new SqlCollection<SqlExpression>()), this, new SqlTable("dummy")));
			}
		}

		protected ItemList<IColumnNode> CopyChildren()
		{
			ItemList<IColumnNode> copy = new ItemList<IColumnNode>();
			ItemList<IColumnNode> result;
			Boolean noColumns = this.correlatedColumns == null;

			if (!noColumns)
			{
				foreach (var column in this.correlatedColumns)
				{
					copy.Add((IColumnNode)column);
				}
			}

			result = copy;
			return result;
		}

		public override void ReplaceChild(ISegment oldColumn, ISegment newColumn)
		{
			int index;
			Boolean isColumn = newColumn is IColumnNode;

			if (!isColumn)
			{
			}
			else {
				Boolean replaced = false;

				// Matching is by reference and stops at the first hit. Placeholders are searched
				// only when no correlated column matched, and a newColumn that is not an
				// IColumnNode is ignored.
				for (index = 0; index < this.correlatedColumns.CountItems(); index++)
				{
					Boolean same = oldColumn == this.correlatedColumns.GetItem(index);

					if (same)
					{
						this.correlatedColumns.SetItem(index, newColumn);
						replaced = true;
						break;
					}
				}

				Boolean checkPlaceholders = !replaced && this.placeholderColumns != null;

				if (checkPlaceholders)
				{
					for (index = 0; index < this.placeholderColumns.CountItems(); index++)
					{
						Boolean same = oldColumn == this.placeholderColumns.GetItem(index);

						if (same)
						{
							this.placeholderColumns.SetItem(index, newColumn);
							break;
						}
					}
				}
			}
		}

		public override ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result = this.correlatedColumns.CountItems() > 0 ? this.correlatedColumns : this.placeholderColumns;
			return result;
		}

		protected override ExpressionNodeBase CloneWithSubQuery(SqlSubQueryExpression subQuery, String name, ITreeNode parent, Boolean correlated, IDataSession session, IDataConnection connection)
		{
			ExpressionNodeBase result = new CorrelatedSubQueryNode(this.CopyChildren(), subQuery, name, parent, correlated, session, connection);
			return result;
		}

		public override Boolean IsFlattened()
		{
			Boolean result = true;
			return result;
		}

		public override void Resolve(IQueryExecutor executor)
		{
			base.Resolve(executor);
			int offset = 0;

			for (int index = 0; index < this.correlatedColumns.CountItems(); index++)
			{
				ITreeNode column = this.correlatedColumns.GetItem(index);
				this.columnInfos[index] = column.CreateColumnInfo(-1, offset);
				String columnName = column.GetDisplayName();
				String tableAlias = column.GetTableAlias();
				Boolean found = false;

				// Each correlated column must match a result item of the executor by display name
				// and table alias, compared with StringSlicer.t; otherwise resolution fails with
				// an exception naming alias.column.
				foreach (var item in executor.GetResultItemsFor(null)) {
					String itemName = item.GetDisplayName();
					String itemAlias = item.GetTableAlias();
					Boolean matches = StringSlicer.t(columnName, itemName) && StringSlicer.t(tableAlias, itemAlias);

					if (matches)
					{
						found = true;
						this.columnInfos[index] = column.CreateColumnInfo(-1, offset);
						break;
					}
				}

				if (!found)
				{
					throw new Exception("Unknown correlated column '" + tableAlias + "." + columnName + "'");
				}
			}
		}

		public override IComparableItem GetValueFrom(IRowCollection rows)
		{
			int index;
			ITreeNode column;
			IComparableItem item;
			ColumnInfo columnInfo;
			SqlValue value;
			IComparableItem result;
			Boolean hasColumns = this.correlatedColumns != null;

			if (hasColumns)
			{
				Boolean noCache = this.valueCache == null;

				if (noCache)
				{
					this.valueCache = new ValueCache();
				}

				for (index = 0; index < this.correlatedColumns.CountItems(); index++)
				{
					column = this.correlatedColumns.GetItem(index);
					item = column.GetValueFrom(rows);
					columnInfo = this.columnInfos[index];
					// The value is re-typed with the data type recorded by Resolve, so a call made
					// before Resolve finds no metadata to read.
					value = new SqlValue(columnInfo.GetDataType(), item.GetItem(), (String)null);
					this.valueCache.Store(column, value);
				}
			}

			// The base then runs the sub-query, and the cache filled above reaches the session
			// through CopyParameters.
			result = base.GetValueFrom(rows);
			return result;
		}

		protected override ValueCache CopyParameters(SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			base.CopyParameters(statement, parameters);
			ValueCache result = this.valueCache;
			return result;
		}

		protected override Boolean HasRows(IResultSet resultSet)
		{
			// Any non-null result set counts as valid; whether it is empty is decided by
			// ReadValue.
			Boolean result = resultSet != null;
			return result;
		}

		protected override IComparableItem ReadValue(IResultSet resultSet)
		{
			IComparableItem result;
			// Only the first row is fetched: one row is enough for True, and no row gives False.
			Boolean hasRow = resultSet.Next();

			if (hasRow)
			{
				result = TriState.True;
			}
			else {
				result = TriState.False;
			}

			return result;
		}
	}
}
