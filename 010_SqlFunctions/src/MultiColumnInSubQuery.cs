/*
 * Handles IN subqueries that compare several columns at once. Each result row becomes an IndexNode
 * of wrapped values, one per column, with every weight set to 1. The rows are gathered into an
 * UnkeyedValueSet, and BuildRows turns them into rows of literals; rendering as text is not
 * supported.
 */
using System.Data;
using EvdeFen.Sql;
#pragma warning disable 1591

namespace SqlFunctions
{
	internal class MultiColumnInSubQuery : InListSubQuery
	{
		internal MultiColumnInSubQuery(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state, int columnCount) : base(subQuery, name, parent, negated, context, state)
		{
			// columnCount is kept so that CreateOperand builds copies of the same width.
			this.columnCount = columnCount;
			this.weights = new int[columnCount];
			for (int i = 0; i < columnCount; i++)
			{
				this.weights[i] = 1;
			}
		}

		protected override ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state)
		{
			return new MultiColumnInSubQuery(subQuery, name, parent, negated, context, state, this.columnCount);
		}

		protected override bool HasRows(IResultSet result)
		{
			// The subquery must return exactly columnCount columns.
			bool matches = result.GetColumnCount() == this.columnCount;
			return matches;
		}

		protected override ColumnDescriptor ReadResult(IResultSet result)
		{
			ColumnInfo[] columns = result.GetMetadata();
			ColumnAliasMap2 rows = new ColumnAliasMap2();
			while (result.Next())
			{
				// Unlike the single-column case, null values are kept as items of the row.
				INodeSet row = new IndexNode(this.weights);
				for (int i = 0; i < columns.Length; i++)
				{
					object value = result.GetValue(i);
					row.AddFlattened(new ValueWrapper(value, columns[i].GetDataType()));
				}
				// Rows are first gathered as keys of a ColumnAliasMap2 and only then copied into
				// the value set.
				rows.TryAddEntry(row, null);
			}
			UnkeyedValueSet values = new UnkeyedValueSet();
			foreach (INodeSet row in rows.GetKeys())
			{
				values.AddValue(row);
			}
			return values;
		}

		protected override string BuildText()
		{
			throw new EvdeFenProviderException("Method not supported");
		}

		/// <summary>
		/// Each row keeps its column order, so positions stay aligned with the target columns. A
		/// null item becomes a NULL literal, and any other item becomes a STRING literal of the
		/// parser's qX text. Returns null when the subquery gave no rows.
		/// </summary>
		protected override RecordList<RecordList<SqlExpression>> BuildRows()
		{
			UnkeyedValueSet values = (UnkeyedValueSet)this.ExecuteSubQuery();
			bool empty = values.GetCount() == 0;
			RecordList<RecordList<SqlExpression>> result;
			if (empty)
			{
				result = null;
			}
			else
			{
				RecordList<RecordList<SqlExpression>> rows = new RecordList<RecordList<SqlExpression>>();
				foreach (ColumnDescriptor value in values.Keys)
				{
					GroupNode group = (GroupNode)value;
					RecordList<SqlExpression> row = new RecordList<SqlExpression>();
					using (ItemEnumerator<ColumnDescriptor> items = group.CreateEnumerator())
					{
						while (items.MoveNext())
						{
							ColumnDescriptor item = items.Current;
							bool isNull = item.IsNull();
							if (isNull)
							{
								row.Add(new SqlValueExpression(new SqlValue(SqlValueType.NULL, "NULL")));
							}
							else
							{
								string text = StatementContext.GetParser(false).qX(item.GetRawValue());
								row.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
							}
						}
					}
					rows.Add(row);
				}
				result = rows;
			}
			return result;
		}

		private int columnCount;

		private int[] weights;
	}
}
#pragma warning restore 1591
