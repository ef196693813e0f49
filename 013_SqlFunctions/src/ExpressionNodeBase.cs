/*
 * Supplies the shared state and evaluation logic for nodes that act as result columns: text, table
 * and alias, a value expression, slot indices and a cached value. A node's value comes either from
 * a row, at the ordinal assigned by BindColumn, or from its value expression. Resolve evaluates
 * that expression once and keeps the result along with generated metadata. Flags such as grouped,
 * ordered, aggregate and literal come from the parent chain, so a node without a parent reports
 * false. Subclasses supply CloneShell, which CloneWithSlot builds on to copy evaluation state into
 * a new slot, plus CopyFrom and AppendSql.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	abstract class ExpressionNodeBase : IColumnNode, ISegment, ITreeNode, IValueHolder, IComparableItem
	{
		/// <summary>
		/// Index into the row collection used by GetValueFrom; it stays -1 until BindColumn or
		/// SetOrdinal assigns it.
		/// </summary>
		private int ordinal;
		/// <summary>
		/// Index used by GetRowValue; a negative value means no row value is available.
		/// </summary>
		private int position;
		private int outputIndex;
		/// <summary>
		/// Set by Resolve so that evaluation and metadata creation happen only once per node.
		/// </summary>
		private bool resolved;

		private bool pseudo;
		private ITreeNode parent;
		/// <summary>
		/// Slot assigned by CloneWithSlot or SetGroupIndex; CopyFrom in ColumnNode compares it to
		/// detect ambiguous columns.
		/// </summary>
		private int depth;
		/// <summary>
		/// Current value, set by Resolve for computed columns or by GetValueFrom from the row for
		/// plain ones; CompareValue, IsEmpty and GetItem read it.
		/// </summary>
		private IComparableItem value;
		private SqlExpression valueExpression;
		private String text;
		private String displayName;
		private String tableAlias;
		private SqlTable table;
		/// <summary>
		/// Stays null until Resolve evaluates an expression or BindColumn runs; CreateColumnInfo
		/// needs it to be set.
		/// </summary>
		private ColumnInfo info; // Column metadata

		private SqlExpression expression;
		private SelectTranslator.ColumnMap.ColumnBucket bucket;

		//Constructor
		protected ExpressionNodeBase(SqlExpression expression, SqlExpression valueExpression, String text, SqlTable table, String displayName, String tableAlias, ITreeNode parent) : base()
		{
			ordinal = -1;
			position = -1;
			outputIndex = -1;
			resolved = false;
			this.pseudo = false;
			this.depth = -1;

			this.valueExpression = valueExpression;

			this.expression = expression;
			this.text = text;
			this.table = table;

			this.displayName = displayName;
			// An explicit alias wins; otherwise the table's alias is used, and with no table the
			// alias stays null.
			this.tableAlias = tableAlias == null ? table == null ? null : table.GetAlias() : tableAlias;
			this.parent = parent;
		}

		//Create a copy of this column that occupies the given slot
		public IColumnNode CloneWithSlot(int slot, SelectTranslator.ColumnMap.ColumnBucket columnBucket)
		{
			// CloneShell yields a fresh node of the same concrete type. The lines below carry over
			// the evaluated value and indices, while depth and bucket take the new slot.
			ExpressionNodeBase copy = this.CloneShell();
			copy.value = this.value;
			copy.position = this.position;
			copy.outputIndex = this.outputIndex;
			copy.ordinal = this.ordinal;
			copy.expression = this.expression;
			copy.depth = slot;
			copy.bucket = columnBucket;
			IColumnNode result = copy;
			return result;
		}

		//Define column metadata
		private ColumnInfo CreateMetadata(String columnName, int dataType, int size)
		{
			// Passes the given name, type and size plus this node's display name; the remaining
			// arguments are fixed.
			ColumnInfo result = new MetaInfo(-1, "", "", "", "", columnName, this.GetDisplayName(), dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return result;
		}

		public void SetValue(System.Object item)
		{
		}

		//Test whether the given object is the expression of this column
		public bool ReferencesExpression(System.Object item)
		{
			// Compares identity, not equality: only the very same expression object counts, and
			// null never matches.
			bool result = item != null && (System.Object)this.expression == item;
			return result;
		}

		//Test whether any of the given objects is the expression of this column
		public bool ReferencesAny(ItemList<System.Object> items)
		{
			bool result = false;

			if (items != null)
			{
				foreach (var item in items)
				{
					if (this.ReferencesExpression(item))
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		public bool IsNull()
		{
			// Resolve and IsEquivalentTo treat a true result as a parameter reference and cast the
			// value expression to SqlValueExpression.
			bool result = TokenSkipper.r(this.valueExpression);
			return result;
		}

		//Return the expression
		public SqlExpression GetRightExpression()
		{
			SqlExpression result = this.expression;
			return result;
		}

		//Set parent
		public void SetParent(ITreeNode node)
		{
			this.parent = node;
		}

		//Set expression name
		protected void SetName(String name)
		{
			this.text = name;
		}

		//Set the associated table
		public void SetTable(SqlTable sqlTable)
		{
			this.table = sqlTable;
			// A null table, or one with a missing or empty alias, leaves the previous alias in
			// place while the table itself is still replaced.
			Boolean noAlias = sqlTable == null || sqlTable.GetAlias() == null || !(sqlTable.GetAlias().Length > 0);

			if (!noAlias)
			{
				this.tableAlias = sqlTable.GetAlias();
			}
		}

		//Get expression name
		public String GetText()
		{
			String result = this.text;
			return result;
		}

		//Get the associated table
		public SqlTable GetTable()
		{
			SqlTable result = this.table;
			return result;
		}

		//Get the column name
		public String GetDisplayName()
		{
			String result = this.displayName;
			return result;
		}

		//Get the table alias
		public String GetTableAlias()
		{
			String result = this.tableAlias;
			return result;
		}

		public virtual Boolean IsFlattened()
		{
			// Delegates to the parent, and the answer is false without one; the Is* methods below
			// follow the same rule.
			Boolean result = this.GetParent() != null && this.GetParent().IsFlattened();
			return result;
		}

		public virtual Boolean IsCorrelated()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsCorrelated();
			return result;
		}

		public Boolean IsDerived()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsDerived();
			return result;
		}

		//Determine whether evaluation of column involves calculating expression in memory, as opposed to obtaining the value from data source.
		public virtual Boolean HasExpression()
		{
			// A node without a value expression is read from the row at its ordinal instead.
			Boolean result = this.valueExpression != null;
			return result;
		}

		//Determine whether the column is used in groupby clause
		public Boolean IsGrouped()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsGrouped();
			return result;
		}

		//Determine whether the column is used in order by
		public Boolean IsOrdered()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsOrdered();
			return result;
		}

		public Boolean IsAggregate()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsAggregate();
			return result;
		}

		public void ApplyOptions(IApplyOptions options)
		{
		}

		public Boolean IsLiteral()
		{
			Boolean result = this.GetParent() != null && this.GetParent().IsLiteral();
			return result;
		}

		//Get parent
		public ITreeNode GetParent()
		{
			ITreeNode result = this.parent;
			return result;
		}

		//Get evaluation object
		public System.Object GetItem()
		{
			// Requires a value, set by Resolve or GetValueFrom; before that the field is null.
			System.Object result = this.value.GetItem();
			return result;
		}

		public void SetRawValue(System.Object item)
		{
		}

		public void SetTag(System.Object item)
		{
		}

		//Precompute the value if the column is not built of another column
		public virtual void Resolve(IQueryExecutor executor)
		{
			// Guards against rework, so repeated calls, such as those from IsEquivalentTo, keep
			// the first result.
			if (this.resolved)
			{
			}
			else
			{
				if (this.HasExpression())
				{
					Boolean isParameter = this.IsNull();

					if (isParameter)
					{
						// Parameter path: the value comes from the resolver's parameter with that
						// name, and the size recorded in the metadata is the length of the
						// constant's text.
						SqlValueExpression parameterExpression = (SqlValueExpression)this.valueExpression;
						String parameterName = parameterExpression.GetParameterName();
						EvdeFen.Sql.QueryParameter parameter = executor.GetResolver().Hl(parameterName);
						ConstantOperand constant = new ConstantOperand(parameter.GetOriginalValue(), parameter.GetValueAsString(), parameter.GetDataType());
						this.value = constant;
						String constantText = (String)constant.ToString();
						this.info = this.CreateMetadata(parameter.GetName(), parameter.GetDataType(), constantText.Length);
					}
					else
					{
						// Constant path: the expression is evaluated now, and the result becomes
						// the fixed value that GetValueFrom returns.
						SqlValue evaluated = this.valueExpression.Evaluate();
						String valueText = evaluated.GetValueAsString("<null>");
						this.value = ExpressionNodeBase.ToValue(evaluated, valueText, -99);
						String columnName = this.GetDisplayName();

						if (columnName == null || columnName.Length == 0)
						{
							// Without a display name, the value text names the column; for the
							// value text "42" the name becomes "42" and the size 2.
							columnName = valueText;
						}

						this.info = this.CreateMetadata(columnName, evaluated.GetDataType(), valueText.Length);
					}
				}

				// An existing pseudo flag is kept; otherwise it is taken from the ISPSEUDOCOLUMN
				// extra info, compared case-insensitively with "true".
				this.pseudo = this.pseudo || this.info != null && StringHelper.EqualsIgnoreCase(this.info.GetExtraInfo("ISPSEUDOCOLUMN"), "true");
				this.resolved = true;
			}
		}

		//Create from SqlValue object
		public static IComparableItem ToValue(SqlValue sqlValue, String valueText, int dataType)
		{
			// Maps the SQL value type to a typed operand. For BOOLEAN, DATETIME and NUMBER, a null
			// original value yields an operand holding null, while the NULL type returns the
			// shared ConstantOperand.Null.
			SqlValueType valueType = sqlValue.GetValueType();
			IComparableItem result;

			if (valueType == SqlValueType.BOOLEAN)
			{
				result = new ConstantOperand(sqlValue.GetOriginalValue() == null ? null : (System.Boolean?)sqlValue.GetValueAsBool(false), valueText, dataType);
			}
			else {
				if (valueType == SqlValueType.DATETIME)
				{
					result = new ConstantOperand(sqlValue.GetOriginalValue() == null ? null : sqlValue.GetValueAsDate(null), valueText, dataType);
				}
				else {
					if (valueType == SqlValueType.NUMBER)
					{
						result = new ConstantOperand(sqlValue.GetOriginalValue() == null ? null : sqlValue.GetValueAsNumber(0.0), valueText, dataType);
					}
					else {
						if (valueType == SqlValueType.NULL)
						{
							result = ConstantOperand.Null;
						}
						else {
							if (valueType == SqlValueType.STRING)
							{
								result = new ConstantOperand(sqlValue.GetValueAsString(null), valueText, dataType);
							}
							else {
								// Any other value type keeps the original object as it is.
								result = new ConstantOperand(sqlValue.GetOriginalValue(), valueText, dataType);
							}
						}
					}
				}
			}

			return result;
		}

		//Get column value
		public virtual IComparableItem GetValueFrom(IRowCollection rows)
		{
			IComparableItem result;
			// A pseudocolumn with no assigned ordinal has nothing to read and yields Null.
			Boolean available = !this.IsPseudo() || this.ordinal >= 0;

			if (!available)
			{
				result = ConstantOperand.Null;
			}
			else {
				available = this.HasExpression();

				// A plain column needs an ordinal; with ordinal -1 it yields Null rather than
				// reading the rows.
				if (!available && this.ordinal < 0)
				{
					result = ConstantOperand.Null;
				}
				else {
					if (!available)
					{
						// The row value is stored, so later CompareValue and IsEmpty calls see the
						// most recently read row; for ordinal 3 this is rows.GetItem(3).
						this.value = rows.GetItem(this.ordinal);
					}

					result = this.value;
				}
			}

			return result;
		}

		//Evaluate the column, given the records that it depends on
		public virtual IComparableItem GetRowValue(IRowCollection rows)
		{
			// An out-of-range position returns null, not ConstantOperand.Null; with position 2 and
			// a collection of 2 items, the result is null.
			IComparableItem result = this.position < 0 || rows == null || rows.Count <= this.position ? null : rows.GetItem(this.position);
			return result;
		}

		//Compare this column to another
		public virtual int CompareValue(IComparableItem other)
		{
			int result;

			// A missing value sorts before any present one, and two missing values are equal;
			// otherwise the comparison is delegated to the stored value.
			if (this.value == null)
			{
				if (other == null)
				{
					result = 0;
				}
				else
				{
					result = -Int32.MaxValue;
				}
			}
			else {
				if (other == null)
				{
					result = Int32.MaxValue;
				}
				else {
					result = this.value.CompareValue(other);
				}
			}

			return result;
		}

		//Set column position
		public void SetOrdinal(int columnOrdinal)
		{
			this.ordinal = columnOrdinal;
		}

		//Get column position
		public int GetPosition2()
		{
			int result = this.ordinal;
			return result;
		}

		//Set position in aggregation layout
		public void SetPosition(int index)
		{
			this.position = index;
		}

		//Get position in aggregation layout
		public int GetPosition()
		{
			int result = this.position;
			return result;
		}

		//Set position in sorting layout
		public void SetOutputIndex(int index)
		{
			Boolean hasParent = this.GetParent() != null;

			// With a parent, the index is pushed up the chain and this node's own field is left as
			// it was, so GetOutputIndex here still returns its earlier value.
			if (hasParent)
			{
				this.GetParent().SetOutputIndex(index);
			}
			else {
				this.outputIndex = index;
			}
		}

		//Get position in sorting layout
		public int GetOutputIndex()
		{
			int result = this.outputIndex;
			return result;
		}

		//Test if the column has not yet accumulated any records
		public Boolean IsEmpty()
		{
			// A node with no value yet counts as empty.
			Boolean result = this.value == null || this.value.IsEmpty();
			return result;
		}

		public int GetOrdinal()
		{
			int result = this.value == null ? Arithmetic.AP.t.h() : this.value.GetOrdinal();
			return result;
		}

		//Get the data type
		public virtual int GetDataType2()
		{
			// Before a value exists the data type is -99, the same code that Resolve passes to
			// ToValue.
			int result = this.value == null ? -99 : this.value.GetDataType2();
			return result;
		}

		//Replace subsequent reference to one column (overCol) by reference to another (byCol)
		public virtual void ReplaceChild(ISegment oldColumn, ISegment newColumn)
		{
		}

		public virtual ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result = null;
			return result;
		}

		//Test if is equal to the given column
		public bool IsEquivalentTo(ITreeNode node)
		{
			Boolean result;

			if (node is IColumnNode)
			{
				IColumnNode other = (IColumnNode)node;

				// Parameters are equivalent only to other parameters, matched by parameter name
				// case-insensitively.
				if (this.IsNull() || other.IsNull())
				{
					if (this.IsNull() && other.IsNull())
					{
						SqlValueExpression thisExpression = (SqlValueExpression)this.GetLeftExpression();
						SqlValueExpression otherExpression = (SqlValueExpression)other.GetLeftExpression();
						Boolean sameParameter = StringHelper.EqualsIgnoreCase(thisExpression.GetParameterName(), otherExpression.GetParameterName());
						result = sameParameter;
					}
					else {
						result = false;
					}
				}
				else {
					// A computed node is never equivalent to a row-read node.
					Boolean differ = this.HasExpression() ^ other.HasExpression();

					if (differ)
					{
						result = false;
					}
					else {
						Boolean computed = this.HasExpression();

						if (computed)
						{
							// For this node, Resolve(null) needs the executor only on the
							// parameter path, which the branch above has already excluded.
							this.Resolve(null);
							other.Resolve(null);
							Boolean equal = this.CompareValue(other) == 0;
							result = equal;
						}
						else {
							// Row-read columns must share their text and table alias, both
							// compared case-insensitively, before the general equivalence check
							// runs.
							Boolean sameSource = StringHelper.EqualsIgnoreCase(this.GetText(), other.GetText()) && StringHelper.EqualsIgnoreCase(this.GetTable().GetAlias(), other.GetTable().GetAlias());

							if (sameSource)
							{
								result = ExpressionBase.AreEquivalent(this, node);
							}
							else {
								result = false;
							}
						}
					}
				}
			}
			else {
				// Nodes that are not columns are matched by name first.
				Boolean sameName = StringHelper.EqualsIgnoreCase(this.GetName2(), node.GetName2());

				if (sameName)
				{
					result = ExpressionBase.AreEquivalent(this, node);
				}
				else {
					result = false;
				}
			}

			return result;
		}

		public void SetValue(IComparableItem item)
		{
		}

		public IComparableItem GetBaseValue()
		{
			IComparableItem result = null;
			return result;
		}

		//Get name of the expression as query element
		public String GetName2()
		{
			String result = this.GetText();
			return result;
		}

		//Get value expression
		public SqlExpression GetLeftExpression()
		{
			SqlExpression result = valueExpression;
			return result;
		}

		//Get elements used to evaluate the column
		public ITreeNode[] GetBranches()
		{
			ITreeNode[] result;
			ITreeNode[] branches = new ITreeNode[1];
			branches[0] = this;
			result = branches;
			return result;
		}

		//Get metadata of the column as it would seem in front-end query result
		public virtual ColumnInfo CreateColumnInfo(int columnOrdinal, int offset)
		{
			// Depends on the info built by Resolve or BindColumn, and passes the given ordinal
			// along with info's table and column names.
			ColumnInfo result = MetaInfo.CreateFrom(columnOrdinal, info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info);
			return result;
		}

		//Finalize schema derivation with the known column meta
		public void BindColumn(int columnOrdinal, ColumnInfo columnInfo)
		{
			// A star is replaced by the concrete column name and alias taken from the bound
			// metadata.
			Boolean notStar = !StringHelper.EqualsIgnoreCase(this.GetText(), "*");

			if (!notStar)
			{
				this.text = columnInfo.GetColumnName();
				this.displayName = columnInfo.GetColumnAlias();
			}

			this.ordinal = columnOrdinal;
			String tableName;
			String alias;
			// Union placeholder nodes take their table name and alias from the bound metadata; all
			// other nodes keep their own table and alias.
			Boolean notPlaceholder = !(this is UnionQueryTranslator.UnionPlaceholderQuery);

			if (!notPlaceholder)
			{
				tableName = columnInfo.GetTableName();
				alias = columnInfo.GetTableAlias();
			}
			else {
				tableName = this.GetTable().GetName();
				alias = this.GetTableAlias();
			}

			// Uses the ordinal from columnInfo, which may differ from the columnOrdinal stored
			// above.
			this.info = MetaInfo.CreateFrom(columnInfo.GetOrdinal(), tableName, alias, this.GetName2(), this.GetDisplayName(), columnInfo);
		}

		//Determine whether value is a pseudocolumn
		public virtual Boolean IsPseudo()
		{
			Boolean result = this.pseudo;
			return result;
		}

		//Set pseudocolumn flag
		protected void SetPseudo(Boolean isPseudo)
		{
			this.pseudo = isPseudo;
		}

		public virtual Boolean HasDeferredValue()
		{
			Boolean result = false;
			return result;
		}

		//Get position in DB Row
		public int GetDepth()
		{
			int result = this.depth;
			return result;
		}

		//Set position in DB Row
		protected void SetGroupIndex(int index)
		{
			this.depth = index;
		}

		public SelectTranslator.ColumnMap.ColumnBucket GetOperator()
		{
			SelectTranslator.ColumnMap.ColumnBucket result = this.bucket;
			return result;
		}

		//Special value alias
		public static String ConstantMarker = "@Const@";

		public abstract void CopyFrom(IColumnNode other);

		/// <summary>
		/// Must return a new node of the concrete type; CloneWithSlot fills in its state
		/// afterwards.
		/// </summary>
		protected abstract ExpressionNodeBase CloneShell();

		public abstract TextBuilder AppendSql(TextBuilder builder);
	}
}
