/*
 * Models one column of a SQL query tree: a reference to a table column, a constant or parameter,
 * or a computed value. The node carries its name, source table, aliases and several position
 * indexes. Bind turns a value expression into a cached literal and column metadata once.
 * ResolveValue returns that literal, or, when there is no expression, reads the current row at the
 * column index. Tree questions such as grouping, ordering and negation are answered by walking up
 * the parent chain. Subclasses supply CreateInstance, and CloneWith then copies the shared state
 * onto the new instance.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Abstract base for column-like nodes; concrete subclasses decide how the node is copied
	/// (CopyStateFrom, CreateInstance) and how it renders into SQL text (AppendTo).
	/// </summary>
	internal abstract class ColumnExpression : ISqlQueryNode, IChildNode, INode, IMatchable, ColumnDescriptor
	{
		protected ColumnExpression(SqlExpression baseExpression, SqlExpression valueExpression, string name, SqlTable table, string columnAlias, string tableAlias, INode parent)
		{
			this.valueExpression = valueExpression;
			this.baseExpression = baseExpression;
			this.name = name;
			this.table = table;
			this.columnAlias = columnAlias;
			// An explicit table alias wins; otherwise the table's own alias is used, and with no
			// table the alias stays null.
			this.tableAlias = tableAlias == null ? table == null ? null : table.GetAlias() : tableAlias;
			this.parent = parent;
		}

		public abstract void CopyStateFrom(ISqlQueryNode source);

		public abstract SqlTextBuilder AppendTo(SqlTextBuilder builder);

		protected abstract ColumnExpression CreateInstance();
		
		public ISqlQueryNode CloneCurrent()
		{
			// Keeps the current result index and lookup entry, so the copy occupies the same
			// result slot as this node.
			ISqlQueryNode clone = this.CloneWith(this.resultIndex, this.columnEntry);
			return clone;
		}
		
		/// <summary>
		/// Clone this column generation function.
		/// </summary>
		public ISqlQueryNode CloneWith(int newResultIndex, ColumnResolver2.ColumnMap.ColumnEntry entry)
		{
			// The subclass builds the instance, which sets name, table and aliases. The fields
			// below then overwrite the indexes and share the same value object. The metadata and
			// the bound flag are not copied, so the copy binds again on its first Bind.
			ColumnExpression copy = this.CreateInstance();
			copy.value = this.value;
			copy.listIndex = this.listIndex;
			// Assigned directly rather than through SetOwnIndex, so the value is not forwarded to
			// a parent.
			copy.ownIndex = this.ownIndex;
			copy.columnIndex = this.columnIndex;
			copy.baseExpression = this.baseExpression;
			copy.resultIndex = newResultIndex;
			copy.columnEntry = entry;
			ISqlQueryNode result = copy;
			return result;
		}
		
		private ColumnInfo CreateMetaInfo(string columnName, int dataType, int length)
		{
			// Create constant or runtime-parameter's meta-data.
			ColumnInfo mi = new MetaInfo(-1, "", "", "", "", columnName, this.GetColumnAlias(), dataType, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return mi;
		}

		public void ReceiveValue(object received)
		{
		}

		#region ISqlQueryNode
		
		/// <summary>
		/// Confirms if equal to given value object.
		/// </summary>
		public bool IsBaseExpression(object candidate)
		{
			// Reference identity only: a different expression object with the same text does not
			// match, and a null candidate is always false.
			bool isBase = candidate != null && (object) baseExpression == candidate;
			return isBase;
		}
		
		/// <summary>
		/// Confirms if contained in or equal to given value object's any element.
		/// </summary>
		public bool IsBaseExpression(RecordList<object> candidates)
		{
			if (candidates == null)
			{
				return false;
			}
			// The enumerator is disposed in the finally block even when a match returns early.
			ItemEnumerator<object> enumerator = candidates.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object candidate = enumerator.Current;
					if (this.IsBaseExpression(candidate))
					{
						return true;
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
			return false;
		}
		
		/// <summary>
		/// Returns if value expression is a constant.
		/// </summary>
		public bool IsConstantExpression()
		{
			bool isConstant = SqlTokenizerHelper.IsConstant(this.valueExpression);
			return isConstant;
		}
		
		public SqlExpression GetBaseExpression()
		{
			SqlExpression expression = this.baseExpression;
			return expression;
		}
		
		public void SetParent(INode newParent)
		{
			this.parent = newParent;
		}
		
		protected void SetName(string newName)
		{
			this.name = newName;
		}
		
		public void SetTable(SqlTable newTable)
		{
			this.table = newTable;
			bool noAlias = newTable == null || newTable.GetAlias() == null || !(newTable.GetAlias().Length > 0);
			if (!noAlias)
			{
				this.tableAlias = newTable.GetAlias();
			}
		}
		
		public string GetName2()
		{
			string result = this.name;
			return result;
		}
		
		public SqlTable GetTable2()
		{
			SqlTable result = this.table;
			return result;
		}
		
		/// <summary>
		/// Returns column's alias.
		/// </summary>
		public string GetColumnAlias()
		{
			string result = this.columnAlias;
			return result;
		}
		
		/// <summary>
		/// Returns table's alias the column belongs to.
		/// </summary>
		public string GetTableAlias()
		{
			string result = this.tableAlias;
			return result;
		}
		
		public virtual bool IsMultiRow()
		{
			// Like the other parent queries below, this is true only when a parent exists and
			// reports it; a node with no parent answers false.
			bool result = this.GetParent() != null && this.GetParent().IsMultiRow();
			return result;
		}

        public virtual bool IsOuterReference()
        {
            bool result = this.GetParent() != null && this.GetParent().IsOuterReference();
            return result;
        }
		
		public bool HasNegatedParent()
		{
			bool result = this.GetParent() != null && this.GetParent().HasNegatedParent();
			return result;
		}
		
		public virtual bool HasSqlExpression()
		{
			bool result = this.valueExpression != null;
			return result;
		}
		
		public bool HasParentGroup()
		{
			bool result = this.GetParent() != null && this.GetParent().HasParentGroup();
			return result;
		}
		
		public bool HasParentOrder()
		{
			bool result = this.GetParent() != null && this.GetParent().HasParentOrder();
			return result;
		}
		
		public bool HasParentFilter()
		{
			bool result = this.GetParent() != null && this.GetParent().HasParentFilter();
			return result;
		}
		
		public void OnAttached(ISqlSourceMap sourceMap)
		{
		}
		
		public bool HasParentSort()
		{
			bool result = this.GetParent() != null && this.GetParent().HasParentSort();
			return result;
		}
		#endregion

		#region INode
		
		public INode GetParent()
		{
			INode result = this.parent;
			return result;
		}
		#endregion

		public object GetValueObject()
		{
			object result = this.value.GetValueObject();
			return result;
		}

		public void ClearValue(object ignored)
		{
		}

		public void SetValueObject(object newValue)
		{
			if (this.value != null)
			{
				this.value.SetValueObject(newValue);
			}
		}

		public virtual void Bind(IJoinPlan plan)
		{
			// The bound flag makes Bind run once; IsEquivalentTo depends on this when it calls
			// Bind(null) repeatedly.
			if (this.bound)
			{
				return;
			}
			if (this.HasSqlExpression())
			{
				// The constant branch treats the value expression as a parameter placeholder and
				// looks it up by name in the plan's statement state, so the plan must not be null
				// here.
				if (this.IsConstantExpression())
				{
					SqlValueExpression parameterExpression = (SqlValueExpression) this.valueExpression;
					string parameterName = parameterExpression.GetParameterName();
					QueryParameter parameter = plan.GetStatementState().FindParameter(parameterName);
					LiteralValue literal = new LiteralValue(parameter.GetOriginalValue(), parameter.GetValueAsString(), parameter.GetDataType());
					this.value = literal;
					string text = literal.ToString();
					// The metadata length is the literal's text length; for example, a parameter
					// whose literal text is "abc" gives length 3.
					this.metaInfo = this.CreateMetaInfo(parameter.GetName(), parameter.GetDataType(), text.Length);
				}
				else
				{
					// Evaluated once, with no row, so the value is fixed for every row. A null
					// result renders as "<null>".
					SqlValue sqlValue = this.valueExpression.Evaluate();
					string text = sqlValue.GetValueAsString("<null>");
					this.value = CreateFromSqlValue(sqlValue, text);
					string alias = this.GetColumnAlias();
					if (alias == null || alias.Length == 0)
					{
						// With no alias, the value's text becomes the column name; for example, a
						// value whose text is 42 is named "42".
						alias = text;
					}
					this.metaInfo = this.CreateMetaInfo(alias, sqlValue.GetDataType(), text.Length);
				}
			}
			// Once the node is a pseudo-column it stays one. Otherwise it becomes one when the
			// metadata's IsPseudoColumn extra info equals "true", ignoring case.
			this.isPseudoColumn = this.isPseudoColumn || this.metaInfo != null && TextUtil.EqualsIgnoreCase(this.metaInfo.GetExtraInfo("IsPseudoColumn"), "true");
			this.bound = true;
		}

		/// <summary>
		/// Maps the value by type. A null original value yields a null object, but the text and
		/// data type are kept. The NULL type yields the shared null literal. A DateTime original is
		/// wrapped directly and not converted.
		/// </summary>
		public static ColumnDescriptor CreateFromSqlValue(SqlValue sqlValue, string text)
		{
			SqlValueType valueType = sqlValue.GetValueType();
			int dataType = sqlValue.GetDataType();
			if (valueType == SqlValueType.BOOLEAN)
			{
				return new LiteralValue(sqlValue.GetOriginalValue() == null ? null : (object) sqlValue.GetValueAsBool(false), text, dataType);
			}
			if (valueType == SqlValueType.DATETIME)
			{
				object original = sqlValue.GetOriginalValue();
				if (original is DateTime)
				{
					return new LiteralValue(new FlexibleDateTime((DateTime) original), text, dataType);
				}
				return new LiteralValue(sqlValue.GetOriginalValue() == null ? null : (object) sqlValue.GetValueAsDate((FlexibleDateTime) null), text, dataType);
			}
			if (valueType == SqlValueType.NUMBER)
			{
				return new LiteralValue(sqlValue.GetOriginalValue() == null ? null : (object) sqlValue.GetValueAsNumber(0d), text, dataType);
			}
			if (valueType == SqlValueType.NULL)
			{
				return LiteralValue.NullValue;
			}
			if (valueType == SqlValueType.STRING)
			{
				return new LiteralValue(sqlValue.GetValueAsString((string) null), text, dataType);
			}
			return new LiteralValue(sqlValue.GetOriginalValue(), text, dataType);
		}

		public virtual ColumnDescriptor ResolveValue(IMapper row)
		{
			// A pseudo-column with no assigned column index resolves to the null literal.
			if (this.IsPseudoColumn() && this.columnIndex < 0)
			{
				return LiteralValue.NullValue;
			}
			// With no expression, the row value at the column index is read and also kept in
			// value. With an expression, the value fixed by Bind is returned.
			if (!this.HasSqlExpression())
			{
				if (this.columnIndex < 0)
				{
					return LiteralValue.NullValue;
				}
				this.value = row.GetAt(this.columnIndex);
			}
			return this.value;
		}

		public virtual ColumnDescriptor GetValueByIndex(IMapper row)
		{
			// Returns null when the index is unassigned, the row is null, or the index is past the
			// end; for example, with Count 3 and listIndex 3 the result is null.
			ColumnDescriptor result = this.listIndex < 0 || row == null || row.Count <= this.listIndex ? null : row.GetAt(this.listIndex);
			return result;
		}

		public virtual int CompareTo(ColumnDescriptor other)
		{
			// Null ordering: two nulls give 0, a null value here gives -int.MaxValue, and a null
			// other gives int.MaxValue.
			int result = this.value == null ? other == null ? 0 : -int.MaxValue : other == null ? int.MaxValue : this.value.CompareTo(other);
			return result;
		}

		public void SetColumnIndex(int index)
		{
			this.columnIndex = index;
		}

		public int GetColumnIndex()
		{
			int result = this.columnIndex;
			return result;
		}

		public void SetListIndex(int index)
		{
			this.listIndex = index;
		}

		public int GetListIndex()
		{
			int result = this.listIndex;
			return result;
		}

		public void SetOwnIndex(int index)
		{
			// Forwards to the parent when there is one, so the ownIndex field is set only on nodes
			// without a parent.
			if (this.GetParent() != null)
			{
				this.GetParent().SetOwnIndex(index);
			}
			else
			{
				this.ownIndex = index;
			}
		}

		public int GetOwnIndex()
		{
			int result = this.ownIndex;
			return result;
		}

		public bool IsNullValue()
		{
			bool result = this.value == null || this.value.IsNullValue();
			return result;
		}

		public int GetLength()
		{
			// With no value, the result is the ordinal of the Null type code, not a real length.
			int result = this.value == null ? ValueOperations.ValueTypeCode.Null.GetOrdinal() : this.value.GetLength();
			return result;
		}

		public virtual int GetRank()
		{
			// -99 is the rank used when no value is held.
			int result = this.value == null ? -99 : this.value.GetRank();
			return result;
		}

		public virtual void ReplaceChild(IChildNode oldChild, IChildNode newChild)
		{
		}

		public virtual RecordList<IChildNode> GetChildren()
		{
			RecordList<IChildNode> result = null;
			return result;
		}

		public bool IsEquivalentTo(INode other)
		{
			// Order of checks: constants match only other constants with the same parameter name,
			// ignoring case. Nodes differing in having an expression never match. Expression nodes
			// are bound and then compared by value. Plain columns compare the name and the table's
			// alias. Each path that gets through ends with the shared ExpressionBase check.
			if (other is ISqlQueryNode)
			{
				ISqlQueryNode node = (ISqlQueryNode) other;
				if (this.IsConstantExpression() || node.IsConstantExpression())
				{
					if (this.IsConstantExpression() && node.IsConstantExpression())
					{
						SqlValueExpression left = (SqlValueExpression) this.GetExpressionValue();
						SqlValueExpression right = (SqlValueExpression) node.GetExpressionValue();
						return TextUtil.EqualsIgnoreCase(left.GetParameterName(), right.GetParameterName());
					}
					return false;
				}
				if (this.HasSqlExpression() ^ node.HasSqlExpression())
				{
					return false;
				}
				if (this.HasSqlExpression())
				{
					// A null plan is passed. The constant branch, the only branch of this class's
					// Bind that reads the plan, was already ruled out above.
					this.Bind(null);
					((INode) node).Bind(null);
					return this.CompareTo(node) == 0;
				}
				// Uses the alias of the SqlTable object, not the tableAlias field, on both sides.
				bool sameColumn = TextUtil.EqualsIgnoreCase(this.GetName2(), node.GetName2()) && TextUtil.EqualsIgnoreCase(this.GetTable2() == null ? null : this.GetTable2().GetAlias(), node.GetTable2() == null ? null : node.GetTable2().GetAlias());
				if (!sameColumn)
				{
					return false;
				}
			}
			else
			{
				if (!TextUtil.EqualsIgnoreCase(this.GetNameText(), other.GetNameText()))
				{
					return false;
				}
			}
			return ExpressionBase.AreEquivalent(this, other);
		}

		public void SetValueNode(ColumnDescriptor node)
		{
		}

		public ColumnDescriptor GetDefaultValue()
		{
			ColumnDescriptor result = null;
			return result;
		}

		public string GetNameText()
		{
			string result = this.GetName2();
			return result;
		}

		public SqlExpression GetExpressionValue()
		{
			SqlExpression result = this.valueExpression;
			return result;
		}

		public INode[] GetSelfArray()
		{
			INode[] result = new INode[1];
			result[0] = this;
			return result;
		}

		public virtual ColumnInfo CreateColumnInfo(int ordinal, int position)
		{
			// Requires metaInfo to be set first, by Bind or by ApplyColumnInfo.
			ColumnInfo result = MetaInfo.CreateFrom(ordinal, this.metaInfo.GetTableName(), this.metaInfo.GetTableAlias(), this.metaInfo.GetColumnName(), this.metaInfo.GetColumnAlias(), this.metaInfo);
			return result;
		}

		public void ApplyColumnInfo(int index, ColumnInfo info)
		{
			// A star column takes the real column's alias as both its name and its alias.
			if (TextUtil.EqualsIgnoreCase(this.GetName2(), "*"))
			{
				this.name = info.GetColumnAlias();
				this.columnAlias = info.GetColumnAlias();
			}
			this.columnIndex = index;
			string aliasOfTable = this.GetTableAlias();
			string tableName;
			// Positional columns, and aliases with this prefix, take their name, table and table
			// alias from the supplied info. All other columns keep their own table, which must not
			// be null.
			bool useSourceInfo = this is ColumnResolver2.PositionalColumn || !TextUtil.IsNullOrEmpty(aliasOfTable) && aliasOfTable.StartsWith("mq1234567890");
			if (useSourceInfo)
			{
				this.name = info.GetColumnName();
				tableName = info.GetTableName();
				aliasOfTable = info.GetTableAlias();
			}
			else
			{
				tableName = this.GetTable2().GetName();
				aliasOfTable = this.GetTableAlias();
			}
			this.metaInfo = MetaInfo.CreateFrom(info.GetOrdinal(), tableName, aliasOfTable, this.GetNameText(), this.GetColumnAlias(), info);
		}

		public virtual bool IsPseudoColumn()
		{
			bool result = this.isPseudoColumn;
			return result;
		}

		protected void SetPseudoColumn(bool pseudoColumn)
		{
			this.isPseudoColumn = pseudoColumn;
		}

		public virtual bool IsScalar()
		{
			bool result = false;
			return result;
		}

		public int GetResultIndex()
		{
			int result = this.resultIndex;
			return result;
		}

		protected void SetResultIndex(int index)
		{
			this.resultIndex = index;
		}

		public ColumnResolver2.ColumnMap.ColumnEntry GetLookupKey()
		{
			ColumnResolver2.ColumnMap.ColumnEntry result = this.columnEntry;
			return result;
		}

		/// <summary>
		/// Used as the table alias, and as the name of the shared table, for parameter and constant
		/// nodes.
		/// </summary>
		public static string ConstantMarker = "@Const@";
		private INode parent;
		private ColumnDescriptor value;
		private SqlExpression valueExpression;
		private string name;
		private string columnAlias;
		private string tableAlias;
		private SqlTable table;
		private ColumnInfo metaInfo;
		private SqlExpression baseExpression;
		private ColumnResolver2.ColumnMap.ColumnEntry columnEntry;
		/// <summary>
		/// -1 means the index has not been assigned yet.
		/// </summary>
		private int columnIndex = -1;
		private int listIndex = -1;
		private int ownIndex = -1;
		private bool bound = false;
		private bool isPseudoColumn = false;
		private int resultIndex = -1;
	}
}
