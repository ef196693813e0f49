/*
 * Buffers a page of rows for a join step. The rows are kept either as a plain list or, when the
 * ConditionPlan has key columns, grouped by join key in a KeyGroupIndex. AddRow stores rows until
 * the page size is reached; SetRows then selects the rows that belong to a given parent row, and
 * NextRow reads them one at a time. In grouped mode each group is a CursorRowList whose items form
 * the key and whose rows share that key, and groups are looked up by the key's hash code.
 * BuildInClause renders the buffered keys as an IN criterion, and Clear empties both the list and
 * the groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;
#pragma warning disable 1591

namespace SqlFunctions
{
	internal class PagedRowCache : RecordList<IMapper>
	{
		public override void Clear()
		{
			if (index != null)
			{
				index.ClearGroups();
			}
			base.Clear();
		}

		/// <summary>
		/// With no plan, or when the plan's T() is not above 0, no index is built and every method
		/// works on the plain list.
		/// </summary>
		public PagedRowCache(ConditionPlan plan, ColumnInfo[] rowColumns, ColumnInfo[] parentColumns)
		{
			bool noKeys = plan == null || !(plan.T() > 0);
			if (!noKeys)
			{
				index = new KeyGroupIndex(plan, rowColumns, parentColumns);
			}
		}

		/// <summary>
		/// Returns null when there is no index.
		/// </summary>
		public string BuildInClause(int maxGroups)
		{
			string clause = index != null ? ((KeyGroupIndex)index).BuildInClause(maxGroups) : null;
			return clause;
		}

		/// <summary>
		/// In plain mode the row argument is ignored and reading restarts at the first buffered
		/// row. With an index, the group matching the row's boundary key becomes current.
		/// </summary>
		public void SetRows(IMapper row)
		{
			bool noIndex = index == null;
			if (!noIndex)
			{
				index.SetCurrentGroup(row);
			}
			position = 0;
		}

		/// <summary>
		/// Returns null when the buffered rows or the current group run out, or when no group
		/// matched.
		/// </summary>
		public IMapper NextRow()
		{
			IMapper row;
			bool noIndex = index == null;
			if (!noIndex)
			{
				row = index.ReadNext();
			}
			else
			{
				bool hasRow = position + 1 <= this.CountItems();
				if (!hasRow)
				{
					row = null;
				}
				else
				{
					int current;
					position = (current = position) + 1;
					row = GetAt(current);
				}
			}
			return row;
		}

		/// <summary>
		/// Returns whether more rows fit in the page. Example in plain mode with page size 3: after
		/// the third row, CountItems() is 3, and 3 &lt; 3 is false. With an index, the comparison
		/// uses GetGroupCount, which counts the rows added, not the distinct keys. A null row is
		/// not stored and returns false.
		/// </summary>
		public bool AddRow(IMapper row)
		{
			bool hasRoom;
			bool notNull = !(row == null);
			if (!notNull)
			{
				hasRoom = false;
			}
			else
			{
				bool noIndex = index == null;
				if (!noIndex)
				{
					index.AddToGroup(row);
					hasRoom = index.GetGroupCount() < this.pageSize;
				}
				else
				{
					Add(row);
					hasRoom = this.CountItems() < this.pageSize;
				}
			}
			return hasRoom;
		}

		/// <summary>
		/// Sizes of zero or below are ignored and the previous size is kept; the initial size is 1.
		/// </summary>
		public void SetPageSize(int size)
		{
			bool invalid = size <= 0;
			if (!invalid)
			{
				this.pageSize = size;
			}
		}

		/// <summary>
		/// Total buffered rows in either mode.
		/// </summary>
		public int Count2()
		{
			int count = index != null ? index.GetGroupCount() : this.CountItems();
			return count;
		}

		private int position = 0;

		private int pageSize = 1;

		private IBatchIndex index = null;

		/// <summary>
		/// Holds the key values of one group as its own list items, together with the rows sharing
		/// that key, which NextItem returns in insertion order.
		/// </summary>
		private sealed class CursorRowList : ExpressionList, ISqlColumnList, IMapper, IList<ColumnDescriptor>, ICollection<ColumnDescriptor>, IEnumerable<ColumnDescriptor>, IEnumerable
		{
			public CursorRowList(int capacity) : base(capacity)
			{
			}

			/// <summary>
			/// Sets the cursor to -1 so that the next NextItem reads row 0. SetCurrentGroup calls
			/// this before each read pass.
			/// </summary>
			public void ResetCursor()
			{
				cursor = -1;
			}

			public IMapper NextItem()
			{
				cursor++;
				IMapper row;
				bool atEnd = cursor >= rows.CountItems();
				if (!atEnd)
				{
					row = rows.GetAt(cursor);
				}
				else
				{
					row = null;
				}
				return row;
			}

			public void AddItem(IMapper row)
			{
				rows.Add(row);
			}

			public void AddValue(ColumnDescriptor value)
			{
				this.AddFlattened(value);
			}

			/// <summary>
			/// KeyGroupIndex stores and finds groups under this hash.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			private int cursor;

			private RecordList<IMapper> rows = new RecordList<IMapper>();
		}

		/// <summary>
		/// Maps the hash code of each row key to the group holding that key and its rows. plan.Keys
		/// gives the key columns, and for each of them the plan's criteria give the parent-side
		/// boundary expressions in the same order. As a result, a parent row's boundary key and a
		/// buffered row's key hash alike when their values are equal.
		/// </summary>
		private sealed class KeyGroupIndex : TypedHashtable<int, ISqlColumnList>, IBatchIndex
		{
			public KeyGroupIndex(ConditionPlan plan, ColumnInfo[] rowColumns, ColumnInfo[] parentColumns)
			{
				RecordList<TableAliasKey> keys = new RecordList<TableAliasKey>();
				foreach (TableAliasKey key in plan.Keys)
				{
					keys.Add(key);
				}
				this.aliasKeys = keys;
				this.plan = plan;
				// Runs while keyTypes and boundaryTypes are still null, so the keys built from the
				// default rows are not converted.
				this.InitConversions(rowColumns, parentColumns);
			}

			/// <summary>
			/// Builds both keys from rows of default values so each key position has a known type
			/// and scale. Those are then used to convert both sides to the row key's types, so parent
			/// keys and row keys hash alike.
			/// </summary>
			private void InitConversions(ColumnInfo[] rowColumns, ColumnInfo[] parentColumns)
			{
				IMapper parentDefaults = this.CreateDefaultRow(parentColumns);
				IMapper rowDefaults = this.CreateDefaultRow(rowColumns);
				ISqlColumnList boundaryKey = this.BuildBoundaryKey(parentDefaults);
				ISqlColumnList rowKey = this.BuildRowKey(rowDefaults);
				// Each row key position needs a boundary value at the same position; if the counts
				// differ, this assertion fails.
				Assertions.Assert(boundaryKey.Count == rowKey.Count);
				int count = boundaryKey.Count;
				this.keyTypes = new int[count];
				this.keyScales = new int[count];
				this.boundaryTypes = new int[count];
				this.boundaryScales = new int[count];
				for (int i = 0; i < count; i++)
				{
					ColumnDescriptor boundary = boundaryKey.GetAt(i);
					this.boundaryTypes[i] = boundary.GetOrdinal();
					this.boundaryScales[i] = boundary.GetNullKey();
					ColumnDescriptor key = rowKey.GetAt(i);
					this.keyTypes[i] = key.GetOrdinal();
					this.keyScales[i] = key.GetNullKey();
				}
			}

			private IMapper CreateDefaultRow(ColumnInfo[] columns)
			{
				IMapper row = new ExpressionList(0);
				foreach (ColumnInfo column in columns)
				{
					ColumnDescriptor value = ValueOperations.DefaultValueFor(column.GetDataType());
					row.AddFlattened(value);
				}
				IMapper result = row;
				return result;
			}

			/// <summary>
			/// Resolves one value per criterion, walking alias keys, then their criterion sets,
			/// then the criteria, in that order. position therefore counts criteria across all
			/// aliases and indexes keyTypes and keyScales.
			/// </summary>
			private ISqlColumnList BuildBoundaryKey(IMapper row)
			{
				PagedRowCache.CursorRowList key = new PagedRowCache.CursorRowList(0);
				int position = 0;
				using (ItemEnumerator<TableAliasKey> aliases = this.aliasKeys.CreateEnumerator())
				{
					while (aliases.MoveNext())
					{
						CriterionGroup group = this.plan.ki(aliases.Current);
						using (ItemEnumerator<CriterionSet> sets = group.CreateEnumerator())
						{
							while (sets.MoveNext())
							{
								using (ItemEnumerator<Criterion> criteria = sets.Current.CreateEnumerator())
								{
									while (criteria.MoveNext())
									{
										ISqlQueryNode node = ((ValueHolder<ISqlQueryNode>)criteria.Current.GetTable()).GetValue();
										Assertions.AssertWithMessage(node != null && (node.HasSqlExpression() || node.GetColumnIndex() >= 0), "Incorrect boundaries");
										ColumnDescriptor value = ((INode)node).ResolveValue(row);
										bool convert = this.keyTypes != null;
										if (convert)
										{
											value = ValueOperations.ConvertValue(value, this.keyTypes[position], this.keyScales[position]);
											position++;
										}
										key.AddValue(value);
									}
								}
							}
						}
					}
				}
				ISqlColumnList result = key;
				return result;
			}

			/// <summary>
			/// Resolves one value per alias key from the alias node's column.
			/// </summary>
			private ISqlColumnList BuildRowKey(IMapper row)
			{
				PagedRowCache.CursorRowList key = new PagedRowCache.CursorRowList(0);
				int position = 0;
				using (ItemEnumerator<TableAliasKey> aliases = this.aliasKeys.CreateEnumerator())
				{
					while (aliases.MoveNext())
					{
						TableAliasKey alias = aliases.Current;
						ISqlQueryNode node = ((ValueHolder<ISqlQueryNode>)alias).GetValue();
						Assertions.AssertWithMessage(node != null && node.GetColumnIndex() >= 0, "Incorrect keys");
						ColumnDescriptor value = ((INode)((ValueHolder<ISqlQueryNode>)alias).GetValue()).ResolveValue(row);
						bool convert = this.boundaryTypes != null;
						if (convert)
						{
							// Row key values are converted to the row key's types, matching
							// BuildBoundaryKey.
							value = ValueOperations.ConvertValue(value, this.keyTypes[position], this.keyScales[position]);
							position++;
						}
						key.AddValue(value);
					}
				}
				ISqlColumnList result = key;
				return result;
			}

			/// <summary>
			/// rowCount grows with each row, including rows that join an existing group. Keys with
			/// equal hash codes share one entry.
			/// </summary>
			public void AddToGroup(IMapper row)
			{
				ISqlColumnList group = this.BuildRowKey(row);
				int hash = group.GetHashCode();
				bool known = this.ContainsKey(hash);
				if (!known)
				{
					this.Put(hash, group);
				}
				else
				{
					group = this.GetItem(hash);
				}
				group.AddItem(row);
				this.rowCount++;
			}

			public void SetCurrentGroup(IMapper row)
			{
				// With no cached rows, currentGroup is set to null.
				bool hasGroups = !(this.GetGroupCount() == 0);
				if (!hasGroups)
				{
					this.currentGroup = null;
					return;
				}
				// Later ReadNext calls return the rows of the group stored under this key's hash.
				ISqlColumnList key = this.BuildBoundaryKey(row);
				int hash = key.GetHashCode();
				bool missing = !this.ContainsKey(hash);
				if (!missing)
				{
					this.currentGroup = this.GetItem(hash);
					this.currentGroup.ResetCursor();
				}
				else
				{
					this.currentGroup = null;
				}
			}

			public IMapper ReadNext()
			{
				IMapper row;
				bool hasGroup = !(this.currentGroup == null);
				if (!hasGroup)
				{
					row = null;
				}
				else
				{
					row = this.currentGroup.NextItem();
				}
				return row;
			}

			/// <summary>
			/// Each group's contents are cleared before the table itself, and rowCount returns to
			/// 0.
			/// </summary>
			public void ClearGroups()
			{
				foreach (ISqlColumnList group in this.Values)
				{
					group.Clear();
				}
				this.Clear();
				this.rowCount = 0;
			}

			public int GetGroupCount()
			{
				int count = this.rowCount;
				return count;
			}

			/// <summary>
			/// A maxGroups below 0 means no limit; otherwise more entries than maxGroups gives null
			/// (for example, 120 groups with maxGroups 100). The targets are the base expressions
			/// of criteria nodes that have no SQL expression of their own, and selected marks the
			/// alias positions that supplied one.
			/// </summary>
			public string BuildInClause(int maxGroups)
			{
				bool withinLimit = maxGroups < 0 || !(this.GetCount() > maxGroups);
				if (!withinLimit)
				{
					string none = null;
					return none;
				}
				RecordList<SqlExpression> targets = new RecordList<SqlExpression>();
				int[] selected = new int[this.aliasKeys.CountItems()];
				int keyIndex = 0;
				using (ItemEnumerator<TableAliasKey> aliases = this.aliasKeys.CreateEnumerator())
				{
					while (aliases.MoveNext())
					{
						CriterionGroup group = this.plan.ki(aliases.Current);
						using (ItemEnumerator<CriterionSet> sets = group.CreateEnumerator())
						{
							while (sets.MoveNext())
							{
								using (ItemEnumerator<Criterion> criteria = sets.Current.CreateEnumerator())
								{
									while (criteria.MoveNext())
									{
										ISqlQueryNode node = ((ValueHolder<ISqlQueryNode>)criteria.Current.GetTable()).GetValue();
										Assertions.AssertWithMessage(node != null && (node.HasSqlExpression() || node.GetColumnIndex() >= 0), "Incorrect boundaries");
										bool hasExpression = node.HasSqlExpression();
										if (!hasExpression)
										{
											targets.Add(node.GetBaseExpression());
											selected[keyIndex] = 1;
										}
									}
								}
							}
						}
						keyIndex++;
					}
				}
				SqlExpression[] targetArray = targets.ToTypedArray(typeof(SqlExpression));
				RecordList<RecordList<SqlExpression>> valueRows = new RecordList<RecordList<SqlExpression>>();
				// For each group, the selected key values are converted with boundaryTypes and
				// boundaryScales and written as STRING literals of the parser's qX text, giving
				// one value row per group.
				foreach (ISqlColumnList group in this.Values)
				{
					RecordList<SqlExpression> valueRow = new RecordList<SqlExpression>();
					for (int i = 0; i < group.CountItems(); i++)
					{
						bool skip = selected[i] == 0;
						if (!skip)
						{
							ColumnDescriptor value = group.GetAt(i);
							bool convert = this.boundaryTypes != null;
							if (convert)
							{
								value = ValueOperations.ConvertValue(value, this.boundaryTypes[i], this.boundaryScales[i]);
							}
							string text = StatementContext.GetParser(false).qX(value.GetRawValue());
							SqlExpression expression = new SqlValueExpression(new SqlValue(SqlValueType.STRING, text));
							valueRow.Add(expression);
						}
					}
					valueRows.Add(valueRow);
				}
				SqlExpressionList[] rows = new SqlExpressionList[valueRows.CountItems()];
				for (int i = 0; i < valueRows.CountItems(); i++)
				{
					RecordList<SqlExpression> valueRow = valueRows.GetAt(i);
					SqlExpression[] items = valueRow.ToTypedArray(typeof(SqlExpression));
					rows[i] = new SqlExpressionList(items);
				}
				SqlExpressionList values = new SqlExpressionList(rows);
				SqlExpressionList targetList = new SqlExpressionList(targetArray);
				SqlCriteria criteriaExpression = new SqlCriteria(targetList, ComparisonType.IN, values);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				string clause = builder.BuildCriteria(criteriaExpression);
				// SqlBuilder renders targets IN (rows), and the parentheses let the result be
				// joined into a larger condition.
				return "(" + clause + ")";
			}

			private ConditionPlan plan;

			/// <summary>
			/// Rows added since the last ClearGroups; GetGroupCount returns it.
			/// </summary>
			private int rowCount;

			private RecordList<TableAliasKey> aliasKeys;

			private int[] boundaryScales;

			private int[] keyTypes;

			private int[] boundaryTypes;

			private int[] keyScales;

			/// <summary>
			/// The group that ReadNext reads from; null when SetCurrentGroup found no match.
			/// </summary>
			private ISqlColumnList currentGroup;
		}
	}
}
#pragma warning restore 1591
