/*
 * Evaluates an IN subquery whose result has one column, collecting its non-null values into a
 * SortedValueSet keyed by that column's data type. ExecuteSubQuery from the base class supplies
 * that set. BuildText renders the set as an IN (...) list of quoted literals, and BuildRows
 * renders it as one single-item row per value. Both return null when there is nothing to list.
 */
using System;
using System.Data;
using EvdeFen.Sql;
#pragma warning disable 1591

namespace SqlFunctions
{
	internal class InListSubQuery : SubQueryOperand
	{
		internal InListSubQuery(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state) : base(subQuery, name, parent, negated, true, context, state)
		{
		}

		protected override ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state)
		{
			return new InListSubQuery(subQuery, name, parent, negated, context, state);
		}

		/// <summary>
		/// A result qualifies only when it has exactly one column.
		/// </summary>
		protected override bool HasRows(IResultSet result)
		{
			bool singleColumn = result.GetColumnCount() == 1;
			return singleColumn;
		}

		protected override ColumnDescriptor ReadResult(IResultSet result)
		{
			ColumnInfo[] columns = result.GetMetadata();
			int dataType = columns[0].GetDataType();
			SortedValueSet values = new SortedValueSet(dataType);
			// Null values are dropped here, so they never enter the set.
			while (result.Next())
			{
				object obj = result.GetValue(0);
				bool notNull = obj != null;
				if (notNull)
				{
					ColumnDescriptor value = new ValueWrapper(obj, dataType);
					values.AddValue(value);
				}
			}
			return values;
		}

		public string GetText()
		{
			return this.BuildText();
		}

		public RecordList<RecordList<SqlExpression>> GetRows()
		{
			return this.BuildRows();
		}

		/// <summary>
		/// Each value becomes a STRING literal of the parser's qX text, one row per value, in the
		/// set's sorted order.
		/// </summary>
		protected virtual RecordList<RecordList<SqlExpression>> BuildRows()
		{
			SortedValueSet values = (SortedValueSet)this.ExecuteSubQuery();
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
					bool isNull = value.IsNull();
					if (!isNull)
					{
						string text = StatementContext.GetParser(false).qX(value.GetRawValue());
						RecordList<SqlExpression> row = new RecordList<SqlExpression>();
						row.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
						rows.Add(row);
					}
				}
				result = rows;
			}
			return result;
		}

		/// <summary>
		/// Example: the values 3 and O'Brien give IN ('3', 'O''Brien'), with embedded single quotes
		/// doubled. Returns null when the set is empty or every value in it is null.
		/// </summary>
		protected virtual string BuildText()
		{
			SortedValueSet values = (SortedValueSet)this.ExecuteSubQuery();
			bool empty = values.GetCount() == 0;
			string result;
			if (empty)
			{
				result = null;
			}
			else
			{
				SqlTextBuilder builder = new SqlTextBuilder();
				builder.Ym("IN (");
				bool any = false;
				foreach (ColumnDescriptor value in values.Keys)
				{
					bool isNull = value.IsNull();
					if (!isNull)
					{
						if (any)
						{
							builder.Ym(", ");
						}
						string text = StatementContext.GetParser(false).qX(value.GetRawValue());
						if (text != null)
						{
							builder.Ym("'").Ym(text.Replace("'", "''")).Ym("'");
						}
						any = true;
					}
				}
				if (!any)
				{
					result = null;
				}
				else
				{
					builder.Ym(")");
					result = builder.ToString();
				}
			}
			return result;
		}
	}
}
#pragma warning restore 1591
