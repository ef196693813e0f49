/*
 * Rewrites parsed SQL statements through three SqlModifier visitors and also holds function
 * argument bindings. SelectColumnRewriter replaces select-list formulas that the function resolver
 * does not accept as server-side with the columns they read. DefaultColumnInjector drops constant
 * columns and, if that empties the list, puts in a key column, the first column or a constant.
 * AliasColumnResolver maps unqualified names in HAVING, GROUP BY and ORDER BY to the select
 * columns that carry that alias. Each visitor checks the inherited _clause and _statuses state and
 * leaves items outside its clauses as they are. FunctionArgument pairs a column description with a
 * value.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Built once per parsed statement. The constructor captures the statement's table and the
	/// plain and constant columns of its select list, and extracted column references are later
	/// resolved against those columns.
	/// </summary>
	internal sealed class SelectColumnRewriter : SqlModifier
	{
		
		private readonly IFunctionResolver functionResolver;
		
		/// <summary>
		/// The statement's table, passed to the resolver when deciding whether a formula column
		/// runs on the server.
		/// </summary>
		private readonly SqlTable table;
		
		private readonly SqlParser parser;
		
		/// <summary>
		/// Filled only by CollectSourceColumns. Formulas and other kinds of select item are left
		/// out, so Normalizer resolves extracted columns only against plain and constant columns.
		/// </summary>
		private SqlCollection<SqlColumn> sourceColumns;
		
		/// <summary>
		/// When true, a column is appended to the rewritten list only if no general column already
		/// there matches it by alias, name and table.
		/// </summary>
		private readonly bool removeDuplicates;
		
		/// <summary>
		/// One comparer is shared across the whole Visit loop, and its candidate is replaced before
		/// each lookup, so lookups must not interleave.
		/// </summary>
		private readonly SelectColumnRewriter.ColumnIdentityComparer<SqlColumn> comparer = new SelectColumnRewriter.ColumnIdentityComparer<SqlColumn>();
		
		public SelectColumnRewriter(IFunctionResolver resolver, SqlParser sqlParser, bool distinctColumns)
		{
			this.functionResolver = resolver;
			this.parser = sqlParser;
			this.table = this.parser.GetStatement().GetTable();
			this.removeDuplicates = distinctColumns;
			this.CollectSourceColumns();
		}
		
		/// <summary>
		/// Defaults to removing duplicates.
		/// </summary>
		public SelectColumnRewriter(IFunctionResolver resolver, SqlParser sqlParser)
			: this(resolver, sqlParser, true)
		{
		}
		
		private void CollectSourceColumns()
		{
			this.sourceColumns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn SQLColumn in this.parser.GetStatement().GetColumns())
			{
				if (SQLColumn is SqlGeneralColumn)
				{
					this.sourceColumns.Add(SQLColumn);
				}
				else if (SQLColumn is SqlConstantColumn)
				{
					this.sourceColumns.Add(SQLColumn);
				}
			}
		}
		
		/// <summary>
		/// Returns false only when a formula column reached through operations, conditions,
		/// criteria or negations is rejected by the resolver. A formula's own parameters are not
		/// inspected, and any other expression kind counts as supported.
		/// </summary>
		private bool IsServerSupported(EvdeFen.Sql.SqlExpression expression, IFunctionResolver resolver)
		{
			bool flag;
			if (expression is SqlGeneralColumn)
			{
				flag = true;
			}
			else if (expression is SqlConstantColumn)
			{
				flag = true;
			}
			else if (expression is SqlValueExpression)
			{
				flag = true;
			}
			else if (expression is SqlOperationColumn)
			{
				SqlOperationColumn sqlOperationColumn = (SqlOperationColumn)expression;
				EvdeFen.Sql.SqlExpression expr = sqlOperationColumn.GetExpr();
				// The wrapped expression is treated as a binary operation, and both of its
				// operands must be supported.
				SqlOperationExpression sqlOperationExpression = (SqlOperationExpression)expr;
				flag = this.IsServerSupported(sqlOperationExpression.GetLeft(), resolver) && this.IsServerSupported(sqlOperationExpression.GetRight(), resolver);
			}
			else if (expression is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)expression;
				flag = this.IsServerSupported(sqlCondition.GetLeft(), resolver) && this.IsServerSupported(sqlCondition.GetRight(), resolver);
			}
			else if (expression is SqlConditionNot)
			{
				SqlConditionNot sqlConditionNot = (SqlConditionNot)expression;
				flag = this.IsServerSupported(sqlConditionNot.GetCondition(), resolver);
			}
			else if (expression is SqlCriteria)
			{
				SqlCriteria sqlCriteria = (SqlCriteria)expression;
				flag = this.IsServerSupported(sqlCriteria.GetLeft(), resolver) && this.IsServerSupported(sqlCriteria.GetRight(), resolver);
			}
			else if (!(expression is SqlFormulaColumn))
			{
				flag = true;
			}
			else
			{
				SqlFormulaColumn column = (SqlFormulaColumn)expression;
				if (!resolver.IsServerSideFunction(this.table, column))
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			return flag;
		}
		
		/// <summary>
		/// Example: for SELECT a, F(b, a), where F is rejected by the resolver, a is kept, F
		/// expands to b and a, and the second a is skipped as a duplicate, giving a, b.
		/// </summary>
		protected override SqlCollection<H> Visit<H>(SqlCollection<H> b)
		{
			if (this._clause != CLAUSE_TYPE.COLUMNS)
			{
				return b;
			}
			// The list passes through unchanged unless _statuses.U() holds or F() reports the
			// clause NONE.
			if (!this._statuses.U() && this._statuses.F().Clause != CLAUSE_TYPE.NONE)
			{
				return b;
			}
			SqlCollection<H> SQLCollection = new SqlCollection<H>();
			bool flag = false;
			SqlCollection<SqlColumn> SQLCollection2 = new SqlCollection<SqlColumn>();
			foreach (H current in b)
			{
				bool flag2 = false;
				// An item survives as it is when it is not a formula, when its name is a known
				// aggregation, or when the resolver accepts it on the server.
				if (!(current is SqlFormulaColumn))
				{
					flag2 = true;
				}
				if (!flag2 && current is SqlFormulaColumn && SqlUtilities.IsKnownAggragation(((SqlColumn)((object)current)).GetColumnName()))
				{
					flag2 = true;
				}
				if (!flag2 && this.IsServerSupported((EvdeFen.Sql.SqlExpression)((object)current), this.functionResolver))
				{
					flag2 = true;
				}
				if (!flag2)
				{
					// Otherwise the formula is dropped and the columns it reads take its place, in
					// order.
					SqlCollection<SqlColumn> SQLCollection3 = this.ExtractColumns((EvdeFen.Sql.SqlExpression)((object)current), this.sourceColumns, this.functionResolver);
					foreach (SqlColumn SQLColumn in SQLCollection3)
					{
						if (this.removeDuplicates)
						{
							this.comparer.SetCandidate(SQLColumn);
							SQLCollection2.Clear();
							// FetchElement receives the rewritten list so far and the cleared
							// scratch list. The column is appended only when nothing was fetched,
							// so the first occurrence keeps its position.
							SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)((object)SQLCollection), SQLCollection2, this.comparer);
							if (SQLCollection2.Size() == 0)
							{
								SQLCollection.Add((H)((object)SQLColumn));
							}
						}
						else
						{
							SQLCollection.Add((H)((object)SQLColumn));
						}
					}
					// Records that at least one formula was expanded.
					flag = true;
				}
				else if (this.removeDuplicates)
				{
					this.comparer.SetCandidate((SqlColumn)((object)current));
					SQLCollection2.Clear();
					SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)((object)SQLCollection), SQLCollection2, this.comparer);
					if (SQLCollection2.Size() == 0)
					{
						SQLCollection.Add(current);
					}
				}
				else
				{
					SQLCollection.Add(current);
				}
			}
			// Without any expansion the original list is returned, so duplicate removal has no
			// effect on lists whose items were all kept.
			if (flag)
			{
				return SQLCollection;
			}
			return b;
		}
		
		/// <summary>
		/// Example: for F(a, G(b)) with both F and G rejected, a is returned whole and G is opened
		/// up to b, giving a, b.
		/// </summary>
		private SqlCollection<SqlColumn> ExtractColumns(EvdeFen.Sql.SqlExpression expression, SqlCollection<SqlColumn> columns, IFunctionResolver resolver)
		{
			SqlCollection<SqlColumn> SQLCollection = new SqlCollection<SqlColumn>();
			// A supported column, including a server-side formula, is kept whole rather than
			// broken up.
			if (expression is SqlColumn && this.IsServerSupported(expression, resolver))
			{
				SQLCollection.Add((SqlColumn)((object)expression));
				return SQLCollection;
			}
			SqlCollection<SqlColumn> result;
			if (expression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)((object)expression);
				// Parameters of a rejected formula are collected in order, and columns found at
				// this level are not passed through Normalizer.
				foreach (EvdeFen.Sql.SqlExpression parameter in sqlFormulaColumn.GetParameters())
				{
					SqlCollection<SqlColumn> SQLCollection2 = this.ExtractColumns(parameter, columns, resolver);
					foreach (SqlColumn SQLColumn in SQLCollection2)
					{
						SQLCollection.Add(SQLColumn);
					}
				}
				result = SQLCollection;
			}
			else
			{
				// Unwrapping an operation column lets its expression fall into the binary case
				// below.
				if (expression is SqlOperationColumn)
				{
					SqlOperationColumn sqlOperationColumn = (SqlOperationColumn)expression;
					expression = sqlOperationColumn.GetExpr();
				}
				if (expression is SqlOperationExpression)
				{
					SqlOperationExpression sqlOperationExpression = (SqlOperationExpression)expression;
					EvdeFen.Sql.SqlExpression left = sqlOperationExpression.GetLeft();
					// Columns from both operands are resolved against the source columns.
					SqlCollection<SqlColumn> SQLCollection3 = this.ExtractColumns(sqlOperationExpression.GetLeft(), columns, resolver);
					foreach (SqlColumn SQLColumn2 in SQLCollection3)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn2, columns));
					}
					EvdeFen.Sql.SqlExpression right = sqlOperationExpression.GetRight();
					SqlCollection<SqlColumn> sqlCollection4 = this.ExtractColumns(right, columns, resolver);
					foreach (SqlColumn SQLColumn3 in sqlCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn3, columns));
					}
					result = SQLCollection;
				}
				else if (expression is SqlGeneralColumn)
				{
					SQLCollection.Add(Normalizer.ResolveColumn((SqlGeneralColumn)((object)expression), columns));
					result = SQLCollection;
				}
				else if (expression is SqlCriteria)
				{
					SqlCollection<SqlColumn> SQLCollection4 = this.ExtractColumns(((SqlCriteria)((object)expression)).GetLeft(), columns, resolver);
					foreach (SqlColumn SQLColumn4 in SQLCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn4, columns));
					}
					SQLCollection4 = this.ExtractColumns(((SqlCriteria)((object)expression)).GetRight(), columns, resolver);
					foreach (SqlColumn SQLColumn5 in SQLCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn5, columns));
					}
					result = SQLCollection;
				}
				else if (expression is SqlCondition)
				{
					SqlCollection<SqlColumn> SQLCollection4 = this.ExtractColumns(((SqlCondition)((object)expression)).GetLeft(), columns, resolver);
					foreach (SqlColumn SQLColumn6 in SQLCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn6, columns));
					}
					SQLCollection4 = this.ExtractColumns(((SqlCondition)((object)expression)).GetRight(), columns, resolver);
					foreach (SqlColumn SQLColumn7 in SQLCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn7, columns));
					}
					result = SQLCollection;
				}
				else if (expression is SqlConditionNot)
				{
					SqlConditionNot sqlConditionNot = (SqlConditionNot)((object)expression);
					SqlCollection<SqlColumn> SQLCollection4 = this.ExtractColumns(sqlConditionNot.GetCondition(), columns, resolver);
					foreach (SqlColumn SQLColumn8 in SQLCollection4)
					{
						SQLCollection.Add(Normalizer.ResolveColumn(SQLColumn8, columns));
					}
					result = SQLCollection;
				}
				else
				{
					// Values and other expression kinds contribute no columns.
					result = SQLCollection;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Fits SqlUtilities.FetchElement by comparing each list element against a candidate that
		/// is set beforehand instead of being passed in.
		/// </summary>
		private sealed class ColumnIdentityComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
		{
			
			private SqlColumn candidate;
			
			public void SetCandidate(SqlColumn column)
			{
				this.candidate = column;
			}
			
			/// <summary>
			/// Returns 0 only for a general column whose alias and name match the candidate under
			/// StringUtil.sx and whose table is absent on both sides or matches by alias and name.
			/// Every other case, including a null on either side, returns -1.
			/// </summary>
			public int CompareTo(TColumn other)
			{
				if (other == null || null == this.candidate)
				{
					return -1;
				}
				if (!(other is SqlGeneralColumn))
				{
					return -1;
				}
				if (!StringUtil.sx(this.candidate.GetAlias(), other.GetAlias()))
				{
					return -1;
				}
				if (!StringUtil.sx(this.candidate.GetColumnName(), other.GetColumnName()))
				{
					return -1;
				}
				if (this.candidate.GetTable() == null && other.GetTable() == null)
				{
					return 0;
				}
				if (this.candidate.GetTable() != null && other.GetTable() != null && StringUtil.sx(this.candidate.GetTable().GetAlias(), other.GetTable().GetAlias()) && StringUtil.sx(this.candidate.GetTable().GetName(), other.GetTable().GetName()))
				{
					return 0;
				}
				return -1;
			}
		}
	}

	/// <summary>
	/// Applies to the top-level column list only, with the same clause and _statuses checks as
	/// SelectColumnRewriter.
	/// </summary>
	internal sealed class DefaultColumnInjector : SqlModifier
	{
		
		private IDataConnection connection;
		
		private bool keepConstants;
		
		private SqlParser parser;
		
		/// <summary>
		/// When keepConstantColumns is true, no item is ever dropped, so the list is always
		/// returned unchanged.
		/// </summary>
		public DefaultColumnInjector(SqlParser sqlParser, bool keepConstantColumns, IDataConnection dataConnection)
		{
			this.parser = sqlParser;
			this.keepConstants = keepConstantColumns;
			this.connection = dataConnection;
		}
		
		protected override SqlCollection<G> Visit<G>(SqlCollection<G> a)
		{
			if (this._clause != CLAUSE_TYPE.COLUMNS)
			{
				return a;
			}
			if (!this._statuses.U() && this._statuses.F().Clause != CLAUSE_TYPE.NONE)
			{
				return a;
			}
			SqlCollection<G> SQLCollection = new SqlCollection<G>();
			bool flag = false;
			foreach (G current in a)
			{
				if (current is SqlConstantColumn && !this.keepConstants)
				{
					flag = true;
				}
				else
				{
					SQLCollection.Add(current);
				}
			}
			// The original list is returned when it was empty or when no constant was dropped, so
			// the default column is added only in the remaining case.
			if (!flag || a.Size() == 0)
			{
				return a;
			}
			// Some non-constant items remain, so the filtered list is enough.
			if (SQLCollection.Size() > 0)
			{
				return SQLCollection;
			}
			// Every item was a constant and was dropped, so a replacement column keeps the select
			// list from being empty.
			SqlTable table = this.parser.GetStatement().GetTable();
			if (this.connection == null)
			{
				SQLCollection.Add((G)((object)new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"))));
				return SQLCollection;
			}
			if (null == table)
			{
				// With a connection but no table, the empty list is returned.
				return SQLCollection;
			}
			// Example: for a table with columns name and id where id is the key, the loop picks
			// id. With no key it takes name, the first column, and with no columns at all it uses
			// the constant COLUMN0 with value 1.
			ColumnInfo[] columns = this.connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			SqlColumn sqlColumn = null;
			ColumnInfo[] array = columns;
			int i = 0;
			while (i < array.Length)
			{
				ColumnInfo ColumnInfo = array[i];
				if (ColumnInfo.GetIsKey())
				{
					sqlColumn = new SqlGeneralColumn(table, ColumnInfo.GetColumnName(), ColumnInfo.GetColumnName());
					break;
				}
				i++;
			}
			if (sqlColumn == null)
			{
				if (columns.Length > 0)
				{
					sqlColumn = new SqlGeneralColumn(table, columns[0].GetColumnName(), columns[0].GetColumnName());
				}
				else
				{
					sqlColumn = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
				}
			}
			SQLCollection.Add((G)((object)sqlColumn));
			return SQLCollection;
		}
	}

	/// <summary>
	/// Lets HAVING, GROUP BY and ORDER BY refer to a select-list alias by its bare name.
	/// </summary>
	internal sealed class AliasColumnResolver : SqlModifier
	{
		
		/// <summary>
		/// Stays null when no select column has an alias, which makes every Visit a pass-through.
		/// </summary>
		private SqlCollection<SqlColumn> aliasedColumns;
		
		private readonly SqlCollection<SqlColumn> columns;
		
		public AliasColumnResolver(SqlCollection<SqlColumn> selectColumns)
		{
			this.columns = selectColumns;
			foreach (SqlColumn SQLColumn in this.columns)
			{
				if (SQLColumn.HasAlias())
				{
					if (this.aliasedColumns == null)
					{
						this.aliasedColumns = new SqlCollection<SqlColumn>();
					}
					this.aliasedColumns.Add(SQLColumn);
				}
			}
		}
		
		protected override SqlColumn Visit(SqlColumn a)
		{
			if (this.aliasedColumns == null)
			{
				return a;
			}
			if (!this._statuses.U() && this._statuses.F().Clause != CLAUSE_TYPE.NONE)
			{
				return a;
			}
			if (this._clause != CLAUSE_TYPE.HAVING && this._clause != CLAUSE_TYPE.GROUPBY && this._clause != CLAUSE_TYPE.ORDERBY)
			{
				return a;
			}
			// Other column kinds go to the base visitor.
			if (!(a is SqlGeneralColumn))
			{
				return base.Visit(a);
			}
			// A table-qualified column names a real column, so it is never matched to an alias.
			if (a.GetTable() != null)
			{
				return a;
			}
			SqlColumn match = null;
			// The first select column whose alias matches wins. Example: with SELECT a + b AS
			// total, ORDER BY total resolves to the select column aliased total.
			foreach (SqlColumn sqlColumn in this.aliasedColumns)
			{
				if (StringUtil.sx(sqlColumn.GetAlias(), a.GetColumnName()))
				{
					match = sqlColumn;
					break;
				}
			}
			if (match != null)
			{
				// The replacement is what ColumnBuilder produces from the matched select column.
				a = (SqlColumn)((object)new ColumnBuilder().e(match).d());
			}
			return a;
		}
	}

	/// <summary>
	/// Holds a column description and a value, both fixed at construction and returned as given.
	/// The constructor does not check either for null.
	/// </summary>
	internal class FunctionArgument : IFunctionArg
	{
		
		private readonly ColumnInfo dynamicBinding;
		
		private readonly SqlValue staticBinding;
		
		public FunctionArgument(ColumnInfo column, SqlValue value)
		{
			this.dynamicBinding = column;
			this.staticBinding = value;
		}
		
		public ColumnInfo GetDynamicBinding()
		{
			return this.dynamicBinding;
		}

		public SqlValue GetStaticBinding()
		{
			return this.staticBinding;
		}
		
	}
}
