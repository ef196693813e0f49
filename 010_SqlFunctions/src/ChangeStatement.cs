/*
 * Holds the before and after column bindings of one change and turns them into a DELETE, INSERT,
 * UPSERT or UPDATE through an SqlBuilder. BuildSql picks the kind, and the chosen Get method fills
 * an SqlStatement while it appends each value to parameters. Placeholders are named "@_n", where n
 * is the count of parameters at the moment the value is added. BuildSql never clears parameters,
 * so a second call continues numbering from where the first stopped.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Holds the before and after columns of one change and builds its SQL statement.
	/// </summary>
	/// <hidden/>
	internal class ChangeStatement {

		public ChangeStatement() {
		}

		/// <summary>
		/// Gets the SQL text of the change.
		/// </summary>
		/// <returns>The SQL text.</returns>
		public string ToSql() {
			return BuildSql(null);
		}

		/// <summary>
		/// Gets the SQL text of the change.
		/// </summary>
		/// <param name="builder">The builder to use, or null for a default one.</param>
		/// <returns>The SQL text.</returns>
		public string BuildSql(SqlBuilder builder) {
			// An empty change has no table data to act on, so it is rejected rather than building
			// an empty statement.
			if (this.afterBindings.CountItems() == 0 && this.beforeBindings.CountItems() == 0) {
				throw new System.Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}

			SqlStatement statement;
			// No after columns gives a DELETE. Either useUpsert or no before columns gives an
			// INSERT or UPSERT, even when before columns exist. Having both gives an UPDATE.
			if (this.afterBindings.CountItems() == 0) {
				statement = GetDeleteUpsert();
			} else if (this.useUpsert || this.beforeBindings.CountItems() == 0) {
				statement = GetInsertUpsert();
			} else {
				statement = GetUpdateUpsert();
			}

			if (builder == null) {
				builder = SqlBuilder.CreateBuilder();
			}

			return builder.Build(statement);
		}

		private EvdeFen.Sql.SqlStatement GetUpdateUpsert() {
			SqlTable table;
			SqlCollection<EvdeFen.Sql.SqlColumn> colBuilder = new SqlCollection<EvdeFen.Sql.SqlColumn>();
			int num;
			// This records the starting count, so the check after the loop can tell whether this
			// call added any SET column.
			int first = parameters.CountItems();
			using (ItemEnumerator<ColumnBinding> afterItems = this.afterBindings.CreateEnumerator()) {
				while (afterItems.MoveNext()) {
					ColumnBinding ub = afterItems.Current;
					string setValue = ub.ColumnValue;

					// An after column is skipped when the first before column with the same name
					// (case-sensitive) has an equal value. For example, with before a=1,b=2 and
					// after a=1,b=3, only b is set as @_0, and the WHERE becomes a=@_1 AND b=@_2.
					bool blz = false;
					using (ItemEnumerator<ColumnBinding> beforeItems = this.beforeBindings.CreateEnumerator()) {
						while (beforeItems.MoveNext()) {
							ColumnBinding ab = beforeItems.Current;
							if (ab.ColumnName.Equals(ub.ColumnName)) {
								string val = ab.ColumnValue;
								if (val.Equals(setValue)) {
									blz = true;
								}
								break;
							}
						}
					}

					if (blz) {
						continue;
					}

					num = parameters.CountItems();
					colBuilder.Add(new SqlGeneralColumn(Unquote(ub.ColumnName), new SqlValueExpression("@_" + num)));
					// The parameter name has no "@", while the placeholder in the SQL text does.
					parameters.Add(new ColumnBinding("_" + num, Unquote(ub.ColumnValue), ub.ColumnType));
				}
			}

			// When no column differs, every after column is set so the SET list is not empty.
			if (parameters.CountItems() == first) {
				using (ItemEnumerator<ColumnBinding> allItems = this.afterBindings.CreateEnumerator()) {
					while (allItems.MoveNext()) {
						ColumnBinding ub = allItems.Current;
						num = parameters.CountItems();
						colBuilder.Add(new SqlGeneralColumn(Unquote(ub.ColumnName), new SqlValueExpression("@_" + num)));
						parameters.Add(new ColumnBinding("_" + num, Unquote(ub.ColumnValue), ub.ColumnType));
					}
				}
			}

			// Each part is passed as null when StringUtil.Xh returns true for it.
			if (qualifiedName) {
				table = new SqlTable(StringUtil.Xh(this.catalog) ? null : this.catalog, StringUtil.Xh(this.schema) ? null : this.schema, StringUtil.Xh(this.tableName) ? null : this.tableName);
			} else {
				table = new SqlTable(this.tableName);
			}

			EvdeFen.Sql.SqlUpdateStatement upsert = new EvdeFen.Sql.SqlUpdateStatement(null);
			upsert.SetTable(table);
			// CreateCriteria runs after the SET loop, so WHERE parameters are numbered after the
			// SET ones.
			upsert.SetCriteria(CreateCriteria());
			upsert.SetColumns(colBuilder);
			return upsert;
		}

		/// <summary>
		/// Removes the surrounding double quotes from a value.
		/// </summary>
		/// <param name="name">The value to transform.</param>
		/// <returns>The value without surrounding double quotes.</returns>
		protected internal static String Unquote(String name) {
			String value;
			// The length must be over two, so a value made of only two quote characters is
			// returned unchanged.
			if (name.Length > 2 && name.StartsWith("\"") && name.EndsWith("\"")) {
				value = StringUtil2.U(name, 1, name.Length - 1);
			} else {
				value = name;
			}
			return value;
		}

		private SqlStatement GetDeleteUpsert() {
			SqlTable table;
			var upsert = new SqlDeleteStatement(null);
			if (qualifiedName) {
				table = new SqlTable(StringUtil.Xh(this.catalog) ? null : this.catalog, StringUtil.Xh(this.schema) ? null : this.schema, StringUtil.Xh(this.tableName) ? null : this.tableName);
			} else {
				table = new SqlTable(this.tableName);
			}
			upsert.SetTable(table);
			upsert.SetCriteria(this.CreateCriteria());
			return upsert;
		}

		/// <summary>
		/// No WHERE clause is built here, so any before columns are ignored for inserts and
		/// upserts.
		/// </summary>
		private SqlStatement GetInsertUpsert() {
			SqlTable table;
			SqlCollection<EvdeFen.Sql.SqlColumn> colBuilder = new SqlCollection<EvdeFen.Sql.SqlColumn>();
			using (ItemEnumerator<ColumnBinding> afterItems = this.afterBindings.CreateEnumerator()) {
				while (afterItems.MoveNext()) {
					ColumnBinding ub = afterItems.Current;
					int num;
					colBuilder.Add(new SqlGeneralColumn(Unquote(ub.ColumnName), new SqlValueExpression("@_" + (num = parameters.CountItems()))));
					parameters.Add(new ColumnBinding("_" + num, Unquote(ub.ColumnValue), ub.ColumnType));
				}
			}

			if (qualifiedName) {
				table = new SqlTable(StringUtil.Xh(this.catalog) ? null : this.catalog, StringUtil.Xh(this.schema) ? null : this.schema, StringUtil.Xh(this.tableName) ? null : this.tableName);
			} else {
				table = new SqlTable(this.tableName);
			}

			SqlStatement upsert;
			if (this.useUpsert) {
				upsert = new SqlUpsertStatement(null);
			} else {
				upsert = new SqlInsertStatement(null);
			}

			upsert.SetTable(table);
			upsert.SetColumns(colBuilder);
			return upsert;
		}

		private SqlConditionNode CreateCriteria() {
			// The first before column becomes a single comparison, and each later one is ANDed
			// onto the chain so far. With no before columns this returns null.
			SqlConditionNode criteria = null;
			using (ItemEnumerator<ColumnBinding> beforeItems = this.beforeBindings.CreateEnumerator()) {
				while (beforeItems.MoveNext()) {
					ColumnBinding loc = beforeItems.Current;
					int num = parameters.CountItems();
					if (criteria == null) {
						criteria = new SqlCriteria(new SqlGeneralColumn(Unquote(loc.ColumnName)), ComparisonType.EQUAL, new SqlValueExpression("@_" + num));
					} else {
						criteria = new SqlCondition(criteria, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(Unquote(loc.ColumnName)), ComparisonType.EQUAL, new SqlValueExpression("@_" + num)));
					}
					parameters.Add(new ColumnBinding("_" + num, Unquote(loc.ColumnValue), loc.ColumnType));
				}
			}
			return criteria;
		}


		/// <summary>
		/// These stay empty unless the parser fills them from a qualified table element or from the
		/// element name.
		/// </summary>
		public string catalog = "";
		public string schema = "";
		public string tableName = "";

		public RecordList<ColumnBinding> beforeBindings = new RecordList<ColumnBinding>();
		public RecordList<ColumnBinding> afterBindings = new RecordList<ColumnBinding>();
		public RecordList<ColumnBinding> parameters = new RecordList<ColumnBinding>();

		/// <summary>
		/// ChangeSetParser sets this from an "isupsert" attribute on an after element.
		/// </summary>
		public bool useUpsert = false;
		/// <summary>
		/// ChangeSetParser sets this when a table element carries exactly the catalog, schema and
		/// name attributes.
		/// </summary>
		public bool qualifiedName = false;
	}
}
