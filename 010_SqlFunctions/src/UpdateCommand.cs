/*
 * Runs an SQL UPDATE against a provider by choosing one of three result modes while the statement
 * is prepared. ApplyRewrites sets ResultMode through ResolveBatchMode. Mode 0 is used when the
 * criteria name only key and flagged columns joined by AND and equality, or when the checks do not
 * apply. Mode 1 stages rows in a temporary table and updates from it with one UPDATE ... (SELECT
 * ...). Mode 2 issues one keyed UPDATE per row. For modes 1 and 2, ReadResult first fetches the
 * key values of the affected rows, from a literal IN list when possible or else by selecting key
 * columns with the original WHERE.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions{
	internal class UpdateCommand : TableInsertCommand {
		
		/// <summary>
		/// The key-row result g is closed in the finally block even when an update throws; neither
		/// update method closes the result it reads.
		/// </summary>
		protected internal override IResultSet ReadResult() {
			IResultSet k;

			// Mode 0 takes its result from IsCancelled and fetches no key rows.
			if (this.ResultMode == 0)
				k = this.IsCancelled();
			else {
				
				IResultSet g = null;
				
				try {
					g = this.FetchKeyRows();
					
					if (this.ResultMode == 1)
						k = this.UpdateThroughTempTable(g);
					else
						k = this.UpdateRowByRow(g, null);
				} finally {
					if (g != null) g.Close();
				}
			}
			
			return k;
		}
		
		
		protected internal override void OnPrepared() {
			base.OnPrepared();
			// The check runs only on the first run and throws only when the statement parses as an
			// UPDATE and the connection lacks the update permission flag.
			if (!isFirstRun || context.HasProviderPermission(OperationFlags.UpdateFlag) || parser.GetUpdate() == null)
				return;

			throw ErrorFactory.o("UpdateStatement", "The provider does not allow the \"{0}\" operation.", "UPDATE");
		}

		protected internal override void ApplyRewrites() {
			// Passthrough queries skip binding, column checks and mode selection, so ResultMode
			// keeps whatever value it already had.
			if (context.IsQueryPassthrough()) {
				return;
			}
			
			BindParameters();
			
			// When the rewrites report a change, tableInfo is resolved again because the target
			// table may now differ.
			if (ApplyQueryRewrites())
				tableInfo = this.ResolveTableInfo();
			
			CheckWritableColumns(context, parser.GetUpdate(), columnRules);
			
			// With this option off, a ColumnFilterVisitor may rewrite the parser and ResultMode is
			// not recomputed; only with the default of true is the mode chosen from metadata.
			if (!context.GetBoolProperty("AllowNonKeyColumnInWhereClause", true)) {
				if (columnRules == null)
					columnRules = context.GetStatementSources(parser.GetStatement());
				
				if (new ColumnFilterVisitor(columnRules, this.ResolveTableInfo(), true).Modify(parser))
					this.ReplaceParser(parser);
				
			} else {
				ResultMode = this.ResolveBatchMode(this.GetMetadata(), parser.GetStatement());
			}
		}
		
		
		public override bool ApplyQueryRewrites() {
			// columnRules is loaded lazily here and reused by the checks in ApplyRewrites and
			// ResolveBatchMode.
			if (null == columnRules)
				columnRules = context.GetStatementSources(parser.GetStatement());
			
			this.Normalize(parser);
			
			return base.ApplyQueryRewrites();
		}
		
		public override void Normalize(SqlParser k) {
			base.Normalize(k);
		}
		
		
		protected internal override bool HasInsertSelect() {
			return parser != null && parser.GetUpdate() != null && parser.GetUpdate().GetSelect() != null;
		}
		
		
		protected internal override SqlTable GetSelectSourceTable() {
			
			if (parser == null || parser.GetUpdate() == null || parser.GetUpdate().GetSelect() == null) return null;
			SqlQueryStatement g = parser.GetUpdate().GetSelect(); 
					return g.GetTable();
		}
		
		
		protected internal override bool IsBulkInsertMode() {
			// Bulk mode holds when StringUtil.sx matches the BatchOperationMode option against
			// "General", or when StringUtil.sb finds "BULK_UPDATE" among the statement's bulk
			// targets.
			return StringUtil.sx("General", context.GetStringDbOption(EvdeFen.Sql.DbOptions.BatchOperationMode)) || StringUtil.sb(context.GetBulkOperationTargets(parser.GetStatement()), "BULK_UPDATE");
		}
		
		
		/// <summary>
		/// Builds the single statement used in mode 1. The SET column list, followed by each result
		/// (key) column in brackets, serves both as the target list and as the SELECT list over the
		/// temporary table. For SET columns Name and Qty with key Id, both lists hold Name, Qty and
		/// then Id, so values line up by position with the staged rows.
		/// </summary>
		protected internal override String BuildInsertSelectSql(SqlCollection<SqlColumn> k, ColumnInfo[] g) {
			SqlBuilder b = SqlBuilder.CreateBuilder();
			string a = b.BuildColumns(k);

			StringBuilder stInSelect = new StringBuilder(a);
			foreach (ColumnInfo col in g) {
				stInSelect.Append(", [").Append(BracketQuoter.F(col.GetColumnName(), "[", "]")).Append("]");
			}
			a = stInSelect.ToString();		
			stInSelect.Length = 0;

				string cN;

				cN = b.BuildTable(tableInfo);

			stInSelect.Append("UPDATE ").Append(cN).Append(" (").Append(a).Append(") ")
				.Append("(SELECT ").Append(a).Append(" FROM ").Append(b.BuildTable(EvdeFen.Sql.SqlUtilities.BuildTempTable(tableInfo)))
				.Append(")")
			;
			
			String cs;

				cs = stInSelect.ToString();

			return cs;
		}


		protected internal override int ResolveBatchMode(IDataMetadata k, SqlStatement m) {
			// Mode selection applies only when tableInfo is non-null and fails the StringUtil.Xh
			// test on its name, the UPDATE has no SELECT, AllowUpdatesWithoutKey is off, and query
			// evaluation does not report Complete. Otherwise the UPDATE runs as given (mode 0).
			if(tableInfo != null && !StringUtil.Xh(tableInfo.GetName()) && !this.HasInsertSelect() && !context.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdatesWithoutKey, false) && !EvdeFen.Sql.ResultInfo.Complete.Equals(context.GetQueryEvaluation().CanExecuteCUD(new EvdeFen.Sql.SQLQuery(parser, fetchSize, null, null)).GetResultInfo())) {
				
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> y = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				// Key columns go to g; non-key columns whose extra info is flagged with
				// ValidInWhereMarker go to y and may appear in the WHERE alongside keys.
				ColumnInfo[] s = this.GetColumnMetadata(k);
				foreach (ColumnInfo f in s) {
					
					string i = f.GetColumnName();
					
					bool j = StringUtil.su(f.GetExtraInfo(ValidInWhereMarker), false);
					
					if (f.GetIsKey()) {
						g.Add(new SqlGeneralColumn(i, i) as SqlColumn);
					}
					else if (j) {
						y.Add(new SqlGeneralColumn(i, i) as SqlColumn);
					}
				}

				SqlConditionNode c = m.GetCriteria();
				// A WHERE made only of AND-joined equalities over exactly the keys, plus any
				// flagged columns, runs directly after VerifyKeyCriteria; any other WHERE is
				// handled per key row.
				if (this.CriteriaMatchesKeys(c, g, y))
				{
						if (columnRules == null)
							columnRules = context.GetStatementSources(parser.GetStatement());

						VerifyKeyCriteria(parser.GetUpdate(), columnRules);
						
						return 0;
				} else if (StringUtil.sx("General", context.GetStringDbOption(EvdeFen.Sql.DbOptions.BatchOperationMode)))
					return 2;
				else if (this.IsBulkInsertMode() && this.AreColumnValuesEvaluatable(m)) {
						// Mode 1 is reached only when bulk mode comes from the BULK_UPDATE target,
						// because the General option has already returned 2 above.
						return 1;
				} else {
					return 2;
				}
			}
			return 0;
		}


		/// <summary>
		/// Criteria are cleared so that UpdateRowByRow can append its own WHERE for each key row.
		/// </summary>
		protected internal virtual String BuildUpdateSql(SqlCollection<SqlColumn> g) {
			EvdeFen.Sql.SqlUpdateStatement a = GetParser().GetUpdate();
			SqlBuilder b = SqlBuilder.CreateBuilder();
			b.SetUpdateStatement(a);
			b.SetUpdateColumns(g);
			b.SetCriteria(null);
			
			String cs;

				cs = b.Build();

			return cs;
		}		
		
		protected internal virtual string BuildKeySelectSql(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g) {
				// Without key columns there is nothing to identify rows by, so the statement is
				// refused before any SELECT is built.
				if (g.Size() == 0) {
					throw new Exception("This update, delete or upsert operation requires a primary key.");
				}
				// The original WHERE is copied unchanged, so the SELECT returns the keys of the
				// rows the UPDATE targets; with no WHERE it returns the keys of every row.
				EvdeFen.Sql.SqlConditionNode k = GetParser().GetStatement().GetCriteria();
				EvdeFen.Sql.SqlSelectStatement y = new EvdeFen.Sql.SqlSelectStatement(null);
				y.SetColumns(g);
				y.SetTable(tableInfo);
				if (k != null) {
					y.SetCriteria(k);
				}
				SqlBuilder e = SqlBuilder.CreateBuilder();
				e.SetStatement(y);
				String cs;

				cs = e.Build();

				return cs;
		}		
		
		/// <summary>
		/// Returns false as soon as any SET column has no value expression or one that cannot be
		/// evaluated; a null statement or column list counts as evaluatable.
		/// </summary>
		private bool AreColumnValuesEvaluatable(EvdeFen.Sql.SqlStatement g) {
			if (g != null) {
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> c = g.GetColumns();
				if (c != null) {
					foreach (EvdeFen.Sql.SqlColumn y in c) {
						EvdeFen.Sql.SqlExpression n = y.GetValueExpr();
						if (n == null || !n.IsEvaluatable()) {
							return false;
						}
					}
				}
			}
			return true;
		}
		
		
		
		
		private IResultSet FetchKeyRows()
		{
			// A null result means the IN-list shortcut did not apply, so the keys are read from
			// the database instead.
			IResultSet k = this.BuildInListKeyRows(parser.GetStatement());
			
			if (k != null)
				return k;
			else
				return base.ExecuteParsedQuery(this.CreateKeySelectParser(), parameters);
		}

		/// <summary>
		/// Builds the key rows in memory, without a query, when the WHERE is exactly one "column IN
		/// (...)" test. The table must have one key column whose name is equal, case-sensitively,
		/// to the tested column. For WHERE Id IN (1, 2, 3) this yields three rows each holding an
		/// Id value; any other shape returns null.
		/// </summary>
		private IResultSet BuildInListKeyRows(SqlStatement k) {
			ColumnInfoCollection u = new ColumnInfoCollection();
			
			ColumnInfo[] f = this.GetColumnMetadata(this.GetMetadata());
			foreach (ColumnInfo q in f) {
				if (q.GetIsKey())
					u.AddItem(q);
			}
		
			MemoryResultSet s = null;
			
			RecordList<IValueNode> n = new RecordList<IValueNode>();

				SqlConditionNode g;
				
				g = k.GetCriteria();
				if (g != null && g is SqlCriteria && ((SqlCriteria)g).GetLeft() is SqlGeneralColumn && ((SqlCriteria)g).GetOperator() == ComparisonType.IN) {
					SqlCriteria r = (SqlCriteria)g;
					SqlGeneralColumn b = (SqlGeneralColumn)r.GetLeft();
					if (u.Count() == 1 && b.GetColumnName().Equals(u.GetAt(0).GetColumnName())) {
						SqlExpression e = r.GetRight();
						if (e is SqlExpressionList) {
							SqlExpressionList p = (SqlExpressionList)e;
							foreach (SqlExpression j in p.GetExprList()) {
								// Any item in the IN list that is not a value expression means
								// the shortcut does not apply.
								SqlValueExpression h = j as SqlValueExpression;
								// Clearing the list makes the count test below fail, so a list
								// with any item that is not a value expression falls back to the
								// key SELECT instead of using part of the list.
								if (h == null) {
									n.Clear();
									break;
								}
								IValueNode l = OptionsFactory.Create();
								l.SetValue(b.GetColumnName(), h.GetParameterValueAsString());
								n.Add(l);
							}
						}
					}
				}
			

			// An empty IN list also leaves n empty and falls back to querying.
			if (n.CountItems() > 0) {
				// The in-memory set gets metadata for all table columns under the name "dummy" and
				// a SELECT of the single key column from that name, so it exposes only key values.
				TypedHashtable<String, ColumnInfoCollection> v = new TypedHashtable<String, ColumnInfoCollection>();
				v.Put("dummy", new ColumnInfoCollection(f));
				ColumnInfo t = u.ColumnAt(0);
				
				EvdeFen.Sql.SqlStatement c = new EvdeFen.Sql.SqlSelectStatement(null);
				SqlTable l = new SqlTable("dummy");
				c.SetTable(l);
				SqlCollection<SqlColumn> m = new SqlCollection<SqlColumn>();
				SqlGeneralColumn i = new SqlGeneralColumn(l, t.GetColumnName());
				m.Add(i);
				c.SetColumns(m);
				s = new MemoryResultSet(context, c, n);
				s.Initialize(v);
			}
			
			return s;
		}
		
		
		private SqlParser CreateKeySelectParser() {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			
			ColumnInfo[] k = this.GetColumnMetadata(this.GetMetadata());
			foreach (ColumnInfo r in k) {
				string n = r.GetColumnName();
				
				if (r.GetIsKey()) {
					g.Add(new SqlGeneralColumn(n, n) as SqlColumn);
				}
			}

			String cs;

				cs = BuildKeySelectSql(g);

			EvdeFen.Sql.SqlParser play; 

				play = EvdeFen.Sql.SqlParser.Parse(cs);

			return play;
		}


		/// <summary>
		/// Applies only to an UPDATE or DELETE without a SELECT. It throws error 405 when there is
		/// no WHERE, or when the column collection for the lower-cased table name has no key
		/// columns.
		/// </summary>
		private static void VerifyKeyCriteria(SqlStatement k, TypedHashtable<String, ColumnInfoCollection> m) {
			if (k == null || m == null)
				return;
			
			if ((!(k is SqlUpdateStatement) || ((SqlUpdateStatement)k).GetSelect() == null) && (!(k is SqlDeleteStatement) || ((SqlDeleteStatement)k).GetSelect() == null)
					&& (k is SqlUpdateStatement || k is SqlDeleteStatement)) {
				
				ColumnInfoCollection p = m.GetItem(k.GetTableName().ToLower());
				
				if (k.GetCriteria() != null) {
					int a = 0;
					
					bool u = true;
					
					for (int d = 0; d < p.Count(); d++) {
						if (p.IsKeyAt(d)) {
							a++;
							
							string c = p.ColumnNameAt(d);
							if (!p.ContainsName(c)) {
								u = false;
								break;
							}
						}
					}
					
					if (a == 0 || !u)
						throw ErrorMessages3.CreateException(405);
					
				} else {
					throw ErrorMessages3.CreateException(405);
				}
			}
		}
		
		
		/// <summary>
		/// Each SET column is checked with DataQueryBase.CheckWritable against the rules for the
		/// lower-cased table name; an UPDATE ... SELECT or a table missing from the rules goes
		/// unchecked.
		/// </summary>
		private static void CheckWritableColumns(DataConnection r, SqlUpdateStatement s, TypedHashtable<String, ColumnInfoCollection> q) {
			if (s == null || q == null)
				return;
			if (s.GetSelect() != null) {
				return;
			}
			ColumnInfoCollection u = q.GetItem(s.GetTableName().ToLower());
				
			if (u != null) {
				foreach (SqlColumn k in s.GetColumns()) {
					DataQueryBase.CheckWritable(r, k, u);
				}
			}
		}
		
		
		/// <summary>
		/// Non-condition nodes are leaves and pass, so a lone comparison yields true while "a=1 AND
		/// (b=2 OR c=3)" yields false because of the inner OR.
		/// </summary>
		private static bool UsesOnlyLogicOp(SqlExpression r, SqlLogicalOperator q) {
			if (r is SqlCondition) {
				SqlCondition k = (SqlCondition)r;
				if (k.GetLogicOp() != q) {
					return false;
				} else if (!(UsesOnlyLogicOp(k.GetLeft(), q) && UsesOnlyLogicOp(k.GetRight(), q)))
					return false;
			}
			return true;
		}
		
		
		/// <summary>
		/// Only SqlCriteria leaves are compared with k and other leaf kinds pass, so "a=1 AND
		/// b&gt;2" fails while "a=1 AND b=2" passes.
		/// </summary>
		private static bool UsesOnlyComparison(SqlExpression m, ComparisonType k) {
			if (m is SqlCondition)
			{
				SqlCondition y = (SqlCondition)m;
					if (!(UsesOnlyComparison(y.GetLeft(), k) && UsesOnlyComparison(y.GetRight(), k))){
					return false;					
				}
			} else if (m is SqlCriteria) {
				SqlCriteria g = (SqlCriteria)m;
				if (g.GetOperator() != k) {
					return false;
				}
			}
			return true;
		}
		
		
		/// <summary>
		/// Referenced names are lower-cased into a map, so repeats count once, and every key column
		/// must be among them. With key Id and flagged Region, "Id=1 AND Region='x'" gives 1+1 == 2
		/// and passes, while "Id=1 AND Name='a'" gives 1+0 != 2 and fails.
		/// </summary>
		private bool CriteriaMatchesKeys(EvdeFen.Sql.SqlConditionNode r, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> u, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> s) {
			if (!(UsesOnlyLogicOp(r, SqlLogicalOperator.And)))
				return false;
	
			
			if(!(UsesOnlyComparison((SqlExpression)r, ComparisonType.EQUAL))) return false;
			
			
			if (u.Size() == 0) 
				return true;

			RecordList<EvdeFen.Sql.SqlColumn> m = ColumnCollector.Collect(r);
			
			if (m == null || m.CountItems() == 0) {
				return false;
			} else {
				TypedHashtable<String, EvdeFen.Sql.SqlColumn> p = new TypedHashtable<String, EvdeFen.Sql.SqlColumn>();
				
					for (int i = 0; i < m.CountItems(); i++) {
						SqlColumn g = m.GetAt(i);
						string v = g.GetColumnName();
						p.Put(v.ToLower(), g);
					}

				foreach (SqlColumn q in u) {
					if (!p.ContainsKey(q.GetColumnName().ToLower())) {
						return false;
					}
				}
				
				int b = 0;
					foreach (SqlColumn t in s) {
						if (p.ContainsKey(t.GetColumnName().ToLower()))
							b++;
					}

				return u.Size() + b == p.GetCount();
			}
		}
		
		/// <summary>
		/// The result lists non-key columns that StringUtil2.J matches to a SET column, in table
		/// order, followed by all key columns.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo[] GetTargetColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g, EvdeFen.Sql.ColumnInfo[] y) {
			RecordList<EvdeFen.Sql.ColumnInfo> n = new RecordList<EvdeFen.Sql.ColumnInfo>();
			RecordList<EvdeFen.Sql.ColumnInfo> k = new RecordList<EvdeFen.Sql.ColumnInfo>();
			
			foreach (EvdeFen.Sql.ColumnInfo d in y) {
				if (d.GetIsKey()) {
					
					k.Add(d);
				} else if (g != null) {
					
					foreach (EvdeFen.Sql.SqlColumn m in g) {
						string a = m.GetColumnName();

						if (StringUtil2.J(a, d.GetColumnName())) {
							n.Add(d);
							break;
						}
					}
				
				}
			}
			
			n.AddRange(k);
			
			return n.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)) as ColumnInfo[];
		}
		
		
		/// <summary>
		/// Each SET value is evaluated once and formatted by the parameter type map, or given as
		/// the text NULL, and registered in s at the next position. The result columns take the
		/// following positions, and their values are appended per row later. For SET Name, Qty with
		/// key Id, the positions are name 0, qty 1 and Id 2.
		/// </summary>
		private void MapColumnValues(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g, EvdeFen.Sql.ColumnInfo[] t, ColumnCollection s, ValueList m) {
			int q = 0;
			
			DataValueConverter a = null;
			
			if (g != null) {
				a = context.GetParameterTypeMap();
				foreach (EvdeFen.Sql.SqlColumn v in g) {
					EvdeFen.Sql.SqlValue k = v.EvaluateValue();
					string u = k == null ? "NULL" : a.FormatValue(k.GetOriginalValue());
					s.o(v.GetColumnName().ToLower(), q++);
					
					m.Add(u);
				}
				
			}
			
			if (t != null) {
				foreach (EvdeFen.Sql.ColumnInfo mt in t) {
					s.o(mt.GetColumnName(), q++);
				}
			}
		}
		
		
		/// <summary>
		/// Drops SET columns that StringUtil2.J matches to a result column, so key columns are not
		/// rewritten unless AllowUpdateKeys is on; returns null rather than an empty collection.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ExcludeResultColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> k, EvdeFen.Sql.ColumnInfo[] r) {
			if (k == null)
				return null;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> m = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			foreach (EvdeFen.Sql.SqlColumn g in k) {
				string q = g.GetColumnName();
				
				bool f = false;
				foreach (EvdeFen.Sql.ColumnInfo p in r) {
					f = StringUtil2.J(q,  p.GetColumnName());
					if (f)
						break;
				}
				
				if (f)
					continue;
				m.Add(g);
			}
			return m.Size() == 0 ? null : m;
		}
		
		
		private IResultSet UpdateThroughTempTable(IResultSet q)
		{
			BulkRowsManager A = context.GetQueryCache();
			
			try {
				ColumnInfo[] u = q.GetMetadata();
				
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> q2;
				
						if (context.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
							q2 = GetParser().GetStatement().GetColumns();
						else
							q2 = this.ExcludeResultColumns(GetParser().GetStatement().GetColumns(), u);
		
				ColumnInfo[] z = GetTargetColumns(q2, context.GetColumns(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName()));
					
				SqlBuilder g = SqlBuilder.CreateBuilder();
				
				A.CreateTable(tableInfo, z);
				
				DataValueConverter m = context.GetParameterTypeMap();
				
				ColumnCollection f = new ColumnCollection();
				// List of values, strings where quotes were added, or NULL is there is no value
				ValueList r = new ValueList();
				
				// Utility method to keep things tidy, mapping the Sql parser output to our internal structure
				MapColumnValues(q2, u, f, r);
				
				RecordList<object> l = new RecordList<object>();

				// Read all records from select/delete statement.
				int k = 0;
					
					while (q.Next()) {
						l.Clear();
						
						IValueNode b = OptionsFactory.Create();
						b.SetFlag(true);
						// Each row starts from a copy of the SET values, so the shared template is
						// not extended by the key values added below.
						ValueList j = r.Clone() as ValueList;
						// Record pkeys
						for (int h = 0; h < q.GetColumnCount(); h++) {
							object e = q.GetValue(h);
							// After the loop, l holds only the last row's raw values, which the
							// single-row path passes on because q has already been read to its
							// end.
							l.Add(e);
							string p = m.FormatValue(e);
							j.Add(p);
						}
						b.SetHashtable(f);
						
						b.SetValueRows(j);
						A.InsertRows(tableInfo, b);
						// Row count
						k++;
					}
					
				// No key rows means nothing to update, so an empty result with limit 0 is
				// returned.
				if (k == 0) {
					return new ResultSetChain(context, null).WithLimit(0).GetResultSet();
				} else {
					// If there is only one result, there is no need for a secondary query
					if (k == 1) {
						// With one row, the staging table is dropped and a keyed UPDATE with that
						// row's values is used instead of the UPDATE ... SELECT.
						A.DropTable(tableInfo);
						return this.UpdateRowByRow(q, l);
					} else {
						// Create a secondary query to run on the database
						string str = BuildInsertSelectSql(q2, u);
						ClearStateFlag();
						return base.ExecuteParsedQuery(EvdeFen.Sql.SqlParser.Parse(str), null);
					}
				}
			} finally {
				// Runs on every exit, including the early returns and errors, so the staging table
				// and cache never outlive the call.
				A.DropTable(tableInfo);
				A.Reset();
			}
		}
		
		
		/// <summary>
		/// Runs the SET-only UPDATE once per key row with a WHERE built from that row, sums the
		/// affected counts, and passes the total to WithLimit on a ResultSetChain.
		/// </summary>
		private IResultSet UpdateRowByRow(IResultSet k, RecordList<object> g) {
			ColumnInfo[] u = k.GetMetadata();
			
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> q;
			
					if (context.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
						q = parser.GetStatement().GetColumns();
					else
						q = this.ExcludeResultColumns(GetParser().GetStatement().GetColumns(), u);

			string o = BuildUpdateSql(q);
			
			int l = 0;
			
			QueryParameterCollection m = parameters;
			RecordList<object[]> y = new RecordList<object[]>();
			// A row passed in g is handled first, followed by any rows k still yields.
			if (g != null && g.CountItems() > 0) {
				y.Add(g.ToArray());
			}
			while(k.Next()){
				object[] j = new object[u.Length];
				for (int x = 0; x < u.Length; x++) {
					j[x] = k.GetValue(x);
				}
				y.Add(j);
			}
			int n = 0;
			for (n = 0; n < y.CountItems(); n++) {
				SqlTextBuilder d = new SqlTextBuilder(o);
				d.Ym(" WHERE ");
				QueryParameterCollection pc = new QueryParameterCollection();
				// New parameters are numbered from one past the existing count. With two bound
				// parameters and a row Id=5, Region=null, Id is tested against @3, Region uses IS
				// NULL, and only parameter 3 is added.
				int v = m.Size() + 1;
				// Each statement gets its own collection that starts with the original parameters,
				// since the SET values may refer to them.
				foreach (QueryParameter z in m)
					pc.Add(z);
				
				object[] r = y.GetAt(n);
				for (int j = 0; j < k.GetColumnCount(); j++) {
					object s = r[j];
					if (j > 0) d.Ym(" AND ");
					// A column is qualified with its table name unless StringUtil.Xh holds for
					// that name.
					if (!StringUtil.Xh(u[j].GetTableName())) {
						d.Ym("[").Ym(BracketQuoter.F(u[j].GetTableName(), "[", "]")).Ym("].");
					}
					d.Ym("[").Ym(BracketQuoter.F(u[j].GetColumnName(), "[", "]")).Ym("]");
					if(s == null) {
						d.Ym(" IS NULL");
					}else{
						String q0 = "" + v++;
						QueryParameter p = new QueryParameter(q0, u[j].GetDataType(), s);
						pc.Add(p);
						d.Ym("=").Ym("@" + q0);
					}
				}
				string q1 = d.ToString();
				
				IResultSet x1 = null; 
					// Each per-row result is closed right after its affected count is added, even
					// if reading the count throws.
					try {
						x1 = base.ExecuteParsedQuery(EvdeFen.Sql.SqlParser.Parse(q1), pc);
						l += x1.GetRowsAffected();
					}
					finally {if(x1 != null) x1.Close();}
				
			}
			
			IResultSet q2 = new ResultSetChain(context, null).WithLimit(l).GetResultSet();

			return q2;
		}
		
			  /// <summary>
			  /// Key into a column's extra info; columns whose value StringUtil.su reads as true
			  /// (default false) may join key columns in a direct-mode WHERE.
			  /// </summary>
			  public static String ValidInWhereMarker = "IsValidInWhere";
	}
}
