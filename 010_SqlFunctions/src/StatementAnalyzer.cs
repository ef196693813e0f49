/*
 * Resolves column metadata for a parsed SQL statement and passes each resolved column to a binder.
 * AnalyzeColumn takes tables from the leftmost select of any union plus its joins, reads table
 * columns through a cache that falls back to the connection, types formula-like columns through a
 * formula context, and analyzes sub-queries and derived tables with child analyzers that share the
 * connection and the cache. Name lookups use SearchableList subclasses whose mode chooses one or
 * two search passes. The table list, formula context and meta reader are each built once on first
 * use.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// ステートメントに対する解析操作を行います。
	/// </summary>
	internal sealed class StatementAnalyzer {
	
		/// <summary>
		/// 解析時の検索モードを表すフラグです。
		/// </summary>
		public static class LookupFlags {
		
			/// <summary>
			/// 大文字と小文字を区別しない検索モードを表す定数です。
			/// </summary>
			public static readonly int IgnoreCase = 1;
		
			/// <summary>
			/// 大文字と小文字の区別を考慮する検索モードを表す定数です。
			/// </summary>
			public static readonly int ExactCase = 2;
		}
	
		/// <summary>
		/// テーブルごとの列情報のキャッシュを表します。
		/// </summary>
		internal sealed class ColumnCache {
		
			/// <summary>
			/// キャッシュされたエントリのリストです。
			/// </summary>
			private StatementAnalyzer.TableCacheList entries;
		
			/// <summary>
			/// 大文字と小文字を区別せずに検索するかどうかを表す値です。
			/// </summary>
			private bool ignoreCase;
		
			/// <summary>
			/// ColumnCache クラスのインスタンスを初期化します。
			/// </summary>
			public ColumnCache() {
				// Stays false, so the entry list is created in ExactCase mode.
				ignoreCase = false;
			}
	
			/// <summary>
			/// 指定したメタ情報を追加します。
			/// </summary>
			/// <param name="table">テーブル</param>
			/// <param name="columns">メタ情報</param>
			public void Store(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns) {
				StatementAnalyzer.ColumnCacheEntry entry;
				// The entry list is created on the first Store; until then Fetch reports a miss.
				if (entries == null) {
					entries = new TableCacheList(ignoreCase ? StatementAnalyzer.LookupFlags.IgnoreCase : StatementAnalyzer.LookupFlags.ExactCase);
				}
				entry = new ColumnCacheEntry();
				entry.Table = table;
				entry.Columns = columns;
				// No check for an existing entry is made; FindFirst returns the earliest match, so
				// a later entry that an earlier one also matches is never returned.
				entries.Add(entry);
			}
	
			/// <summary>
			/// 指定したテーブルのメタ情報を返します。
			/// </summary>
			/// <param name="table">テーブル</param>
			/// <returns>メタ情報</returns>
			public EvdeFen.Sql.ColumnInfo[] Fetch(EvdeFen.Sql.SqlTable table) {
				// Returns null both before any Store and when no cached table matches, and
				// GetColumnInfos treats either case as a miss.
				ColumnCacheEntry entry;
				if (entries == null) {
					return null;
				}
				entry = entries.FindFirst(table);
				if (entry == null) {
					return null;
				} else {
					return entry.Columns;
				}
			}
	
		}
		/// <summary>
		/// テーブルとその列情報の組を格納します。
		/// </summary>
		internal sealed class ColumnCacheEntry {
		
			/// <summary>
			/// ターゲットテーブルを取得します。
			/// </summary>
			public EvdeFen.Sql.SqlTable Table;
		
			/// <summary>
			/// 列情報を取得します。
			/// </summary>
			public EvdeFen.Sql.ColumnInfo[] Columns;
		}
	
		/// <summary>
		/// 式の評価に使用するコンテキストの実装を提供します。
		/// </summary>
		internal sealed class FormulaContext : FormulaEvaluationContext {
		
			/// <summary>
			/// 親オブジェクトのインスタンスを取得します。
			/// </summary>
			private StatementAnalyzer parent;
		
			/// <summary>
			/// 処理を委譲するコンテキストを取得します。
			/// </summary>
			private SqlFormulaContext context;
		
			/// <summary>
			/// FormulaContext クラスのインスタンスを初期化します。
			/// </summary>
			/// <param name="owner">親オブジェクト</param>
			/// <param name="session">データセッション</param>
			/// <param name="table">テーブル</param>
			/// <param name="columns">列のコレクション</param>
			public FormulaContext(StatementAnalyzer owner, IDataSession session, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
				// Everything except metadata and the date-time flag is delegated to a
				// SqlFormulaContext over the same session, table and columns.
				parent = owner;
				context = new SqlFormulaContext(session, table, columns, null);
			}
	
			/// <summary>
			/// データベース接続を取得します。
			/// </summary>
			/// <returns>データベース接続</returns>
			public override EvdeFen.Sql.IDataConnection GetConnection() {
				// Connection, converters, comparer and function lookup all come from the delegated
				// context.
				return context.GetConnection();
			}
	
			/// <summary>
			/// 値の変換方法を提供するオブジェクトを取得します。
			/// </summary>
			/// <returns>変換方法を提供するオブジェクト</returns>
			public override EvdeFen.Sql.IValueConverter GetConverter() {
				return context.GetConverter();
			}
	
			/// <summary>
			/// クライアント値の変換方法を提供するオブジェクトを取得します。
			/// </summary>
			/// <returns>クライアント値の変換方法を提供するオブジェクト</returns>
			public override EvdeFen.Sql.IValueConverter GetClientConverter() {
				return context.GetClientConverter();
			}
	
			/// <summary>
			/// 列値の比較方法を提供するオブジェクトを取得します。
			/// </summary>
			/// <returns>列値の比較方法を提供するオブジェクト</returns>
			public override EvdeFen.Sql.IValueComparer GetComparer() {
				return context.GetComparer();
			}
	
			/// <summary>
			/// 指定した列のメタ情報を返します。
			/// </summary>
			/// <param name="column">列</param>
			/// <returns>メタ情報</returns>
			public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn column) {
				// Metadata comes from the owning analyzer's meta reader rather than from the
				// delegated context.
				return parent.GetMetaReader().GetMetaInfo(column);
			}
	
			/// <summary>
			/// 列の定義された関数を返します。
			/// </summary>
			/// <param name="column">列</param>
			/// <returns>関数</returns>
			public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn column) {
				return context.GetFunction(column);
			}
	
			/// <summary>
			/// DATETIME 文字列を送信データソースの形式に変換するかどうかを表す値を返します。
			/// </summary>
			/// <returns>変換フラグ</returns>
			public override bool GetAcceptSourceDateTimeString() {
				// Reads the _acceptSourceDateTimeString field instead of asking the delegated
				// context.
				return _acceptSourceDateTimeString;
			}
		}
		/// <summary>
		/// 格納したオブジェクトを条件値と一致させる検索メソッドを持つコレクションを提供します。
		/// </summary>
		/// <typeparam name="TItem">格納するオブジェクトの型</typeparam>
		/// <typeparam name="TKey">一致判定メソッドで利用される変数の型</typeparam>
		internal abstract class SearchableList<TItem, TKey> : RecordList<TItem> where TItem : class {
		
			#region Fields
		
			/// <summary>
			/// オブジェクトを保持するためのフィールドです。
			/// </summary>
			protected RecordList<TItem> items;
		
			/// <summary>
			/// 指定したオブジェクトの検索モードを表すフィールドです。
			/// </summary>
			protected int mode;
		
			#endregion
		
		
			#region Constructors
		
			/// <summary>
			/// SearchableList クラスのインスタンスを初期化します。
			/// </summary>
			/// <param name="mode">検索モード</param>
			protected SearchableList(int mode) {
				// FindFirst tests this value bitwise against IgnoreCase.
				this.mode = mode;
				items = new RecordList<TItem>();
			}
		
			#endregion
		
		
			#region Methods
		
			/// <summary>
			/// 指定したオブジェクトが条件値と一致するかどうかを返します。
			/// </summary>
			/// <param name="item">オブジェクト</param>
			/// <param name="key">条件値</param>
			/// <param name="strict">厳密に大文字と小文字を区別するかどうかのフラグ</param>
			/// <returns>一致したとき true</returns>
			protected abstract bool Matches(TItem item, TKey key, bool strict);
		
			/// <summary>
			/// 条件値と一致する最初のオブジェクトを返します。
			/// </summary>
			/// <param name="key">条件値</param>
			/// <returns>オブジェクト。見つからないときは null</returns>
			public TItem FindFirst(TKey key) {
				int index;
				TItem item;
				// Only bit 1 (IgnoreCase) matters; with it, every item is tried once with strict
				// false. Any other mode, including 0 from StatementAnalyzer and ExactCase 2 (2 & 1
				// = 0), tries every item with strict false and then every item again with strict
				// true, returning the first hit of either pass or null when both miss.
				if ((this.mode & StatementAnalyzer.LookupFlags.IgnoreCase) > 0) {
					for (index = 0; index < GetCount(); index++) {
						item = GetAt3(index);
						if (Matches(item, key, false)) {
							return item;
						}
					}
				} else {
					for (index = 0; index < GetCount(); index++) {
						item = GetAt3(index);
						if (Matches(item, key, false)) {
							return item;
						}
					}
					for (index = 0; index < GetCount(); index++) {
						item = GetAt3(index);
						if (Matches(item, key, true)) {
							return item;
						}
					}
				}
				return null;
			}
		
			/// <summary>
			/// 指定された配列のオブジェクトを順番にコレクションへ追加します。
			/// </summary>
			/// <param name="values">オブジェクト</param>
			public void AddRange(TItem[] values) {
				// A null array adds nothing; otherwise items are appended in array order through
				// the inherited Add.
				int index;
				if (values != null) {
					for (index = 0; index < values.Length; index++) {
						Add(values[index]);
					}
				}
			}
		
			/// <summary>
			/// コレクション内に格納されている要素数を返します。
			/// </summary>
			/// <returns>要素数</returns>
			public int GetCount() {
				return this.Count;
			}
		
			/// <summary>
			/// 指定のインデックス位置にあるオブジェクトを返します。
			/// </summary>
			/// <param name="index">オブジェクトが格納されているインデックス</param>
			/// <returns>オブジェクト</returns>
			public TItem GetAt3(int index) {
				// Indexes the inherited list, so an index outside 0 to Count - 1 throws
				// ArgumentOutOfRangeException from List<T>.
				return this[index];
			}
		
			#endregion
		
		}
	
		/// <summary>
		/// 格納したテーブルを、別名と一致させるメソッドを提供します。
		/// </summary>
		internal sealed class TableAliasList : StatementAnalyzer.SearchableList<EvdeFen.Sql.SqlTable, string> {
		
			/// <summary>
			/// TableAliasList クラスのインスタンスを初期化します。
			/// </summary>
			/// <param name="mode">検索モード</param>
			public TableAliasList(int mode) : base(mode) {
			}
		
			#region Methods
		
			/// <summary>
			/// テーブルの別名を文字列と比較します。
			/// </summary>
			/// <param name="table">テーブル</param>
			/// <param name="alias">条件値</param>
			/// <param name="strict">厳密に大文字と小文字を区別するかどうかのフラグ</param>
			/// <returns>一致したとき true</returns>
			protected override bool Matches(EvdeFen.Sql.SqlTable table, string alias, bool strict) {
				string name;
				bool result;
				// A table wrapping a nested join is known by the nested join's alias, not its own.
				if (table.GetNestedJoin() != null) {
					name = table.GetNestedJoin().GetAlias();
				} else {
					name = table.GetAlias();
				}
				if (strict) {
					result = StringUtil.sx(name, alias);
				} else {
					result = StringUtil.sc(name, alias);
				}
				return result;
			}
		
			#endregion
		
		}
	
		/// <summary>
		/// 格納した列情報を、列名と一致させるメソッドを提供します。
		/// </summary>
		internal sealed class ColumnInfoList : StatementAnalyzer.SearchableList<EvdeFen.Sql.ColumnInfo, string> {
		
			/// <summary>
			/// ColumnInfoList クラスのインスタンスを初期化します。
			/// </summary>
			/// <param name="mode">検索モード</param>
			public ColumnInfoList(int mode) : base(mode) {
			}
		
			/// <summary>
			/// 列情報の列名を文字列と比較します。
			/// </summary>
			/// <param name="column">列情報</param>
			/// <param name="name">条件値</param>
			/// <param name="strict">厳密に大文字と小文字を区別するかどうかのフラグ</param>
			/// <returns>一致したとき true</returns>
			protected override bool Matches(EvdeFen.Sql.ColumnInfo column, string name, bool strict) {
				bool result;
				// Compares the stored column name with the key; the strict flag picks which
				// StringUtil comparison is used.
				if (strict) {
					result = StringUtil.sx(column.GetColumnName(), name);
				} else {
					result = StringUtil.sc(column.GetColumnName(), name);
				}
				return result;
			}
		}
	
		/// <summary>
		/// 格納したキャッシュエントリを、テーブルと一致させるメソッドを提供します。
		/// </summary>
		internal sealed class TableCacheList : StatementAnalyzer.SearchableList<StatementAnalyzer.ColumnCacheEntry, EvdeFen.Sql.SqlTable> {
		
			/// <summary>
			/// TableCacheList クラスのインスタンスを初期化します。
			/// </summary>
			/// <param name="mode">検索モード</param>
			public TableCacheList(int mode) : base(mode) {
			}
		
			/// <summary>
			/// キャッシュエントリのテーブルのカタログ、スキーマ、名前を指定したテーブルと比較します。
			/// </summary>
			/// <param name="entry">キャッシュエントリ</param>
			/// <param name="table">条件値</param>
			/// <param name="strict">厳密に大文字と小文字を区別するかどうかのフラグ</param>
			/// <returns>一致したとき true</returns>
			protected override bool Matches(StatementAnalyzer.ColumnCacheEntry entry, EvdeFen.Sql.SqlTable table, bool strict) {
				// Catalog and schema are compared only when the cached table has them, so a cached
				// table with a null catalog and schema is matched by name alone, and the name
				// comparison decides the result. Both branches follow the same steps and differ
				// only in which comparison the strict flag selects.
				if (strict) {
					if (entry.Table.GetCatalog() != null) {
						if (!StringUtil.sx(entry.Table.GetCatalog(), table.GetCatalog())) {
							return false;
						}
					}
					if (entry.Table.GetSchema() != null) {
						if (!StringUtil.sx(entry.Table.GetSchema(), table.GetSchema())) {
							return false;
						}
					}
					if (StringUtil.sx(entry.Table.GetName(), table.GetName())) {
						return true;
					}
				} else {
					if (entry.Table.GetCatalog() != null) {
						if (!StringUtil.sc(entry.Table.GetCatalog(), table.GetCatalog())) {
							return false;
						}
					}
					if (entry.Table.GetSchema() != null) {
						if (!StringUtil.sc(entry.Table.GetSchema(), table.GetSchema())) {
							return false;
						}
					}
					if (StringUtil.sc(entry.Table.GetName(), table.GetName())) {
						return true;
					}
				}
				return false;
			}
		}
	
		#region Fields
	
		/// <summary>
		/// データベース接続を取得します。
		/// </summary>
		private EvdeFen.Sql.IDataConnection connection;
	
		/// <summary>
		/// 解析の対象となるステートメントを取得します。
		/// </summary>
		private EvdeFen.Sql.SqlStatement statement;
	
		/// <summary>
		/// 解析時の検索モードを取得します。
		/// </summary>
		private int mode;
	
		/// <summary>
		/// 列のメタ情報を読み取るオブジェクトを取得します。
		/// </summary>
		private ColumnMetaReader metaReader;
	
		/// <summary>
		/// 式の評価コンテキストを取得します。
		/// </summary>
		private EvdeFen.Sql.FormulaEvaluationContext formulaContext;
	
		/// <summary>
		/// 列情報のキャッシュを取得します。
		/// </summary>
		private ColumnCache columnCache;
	
		/// <summary>
		/// ステートメントが参照するテーブルの一覧を取得します。
		/// </summary>
		private TableAliasList tableAliases;
	
		#endregion
	
	
		#region Constructors
	
		/// <summary>
		/// StatementAnalyzer クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="dataConnection">データベース</param>
		/// <param name="sqlStatement">ステートメント</param>
		public StatementAnalyzer(IDataConnection dataConnection, SqlStatement sqlStatement) {
			// Mode 0 has no IgnoreCase bit, so every lookup list built by this analyzer uses the
			// two-pass search.
			connection = dataConnection;
			statement = sqlStatement;
			columnCache = new ColumnCache();
			mode = 0;
		}
	
		/// <summary>
		/// StatementAnalyzer クラスのインスタンスを初期化します。
		/// </summary>
		private StatementAnalyzer() {
			// Used only by CreateChild, which sets the connection and the shared cache; the
			// statement stays null until the caller assigns it.
			columnCache = new ColumnCache();
			mode = 0;
		}
	
		#endregion
	
		#region Methods
	
		/// <summary>
		/// 解析対象のステートメントを返します。
		/// </summary>
		/// <returns>ステートメント</returns>
		public SqlStatement GetStatement() {
			SqlStatement result;
	
			result = statement;
			return result;
		}
	
		/// <summary>
		/// 指定した列のメタ情報を解決し、バインダに登録します。
		/// </summary>
		/// <param name="column">列</param>
		/// <param name="binder">列情報を受け取るオブジェクト</param>
		public void AnalyzeColumn(SqlColumn column, IColumnBinder binder) {
			SqlTable table;
			TableAliasList tables;
			int index;
			SqlTable target;
			ColumnInfoList columns;
			ColumnInfo info;
			IFormula formula;
			FormulaEvaluationContext context;
			ResultDataType resultType;
			SqlSubQueryExpression subQuery;
			StatementAnalyzer child;
			RecordList<MetaInfo> metaInfos;
	
			// A wildcard without a table prefix expands to the columns of every table in the alias
			// list, in list order; a prefixed wildcard expands only the table found by that
			// prefix's alias.
			if (column is SqlWildcardColumn) {
				table = column.GetTable();
				if (table == null) {
					tables = GetTableAliases();
					for (index = 0; index < tables.GetCount(); index++) {
						target = tables.GetAt3(index);
						columns = GetColumnList(target);
						foreach (ColumnInfo item in columns) {
							// The wildcard column itself is passed along with each expanded column
							// info.
							binder.AddColumn(GetMetaReader(), target, column, item);
						}
					}
				} else {
					tables = GetTableAliases();
					target = tables.FindFirst(table.GetAlias());
					columns = GetColumnList(target);
					foreach (ColumnInfo item in columns) {
						binder.AddColumn(GetMetaReader(), target, column, item);
					}
				}
			} else {
				if (column is SqlGeneralColumn) {
					// An unprefixed column passes a null alias, which FindTable resolves to the
					// statement's own table rather than searching the alias list.
					target = FindTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
					columns = GetColumnList(target);
					info = columns.FindFirst(column.GetColumnName());
					// A name missing from the table's columns is an error that names both the
					// column and the table's full name.
					if (info == null) {
						throw ErrorFactory.o("StatementAnalyze", "Unable to find the column '{0}' in the table '{1}'.", column.GetColumnName(), target.GetFullName());
					}
					binder.AddColumn(GetMetaReader(), target, column, info);
				} else {
					// Formula, constant and operation columns need the connection to be a
					// DataConnection for its formula builder; their info is synthesized from the
					// formula's result type, size, precision and scale plus the column's name and
					// alias, and is bound with a null table.
					if (column is SqlFormulaColumn || column is SqlConstantColumn || column is SqlOperationColumn) {
						formula = ((DataConnection)connection).GetFormulaBuilder().Build(column);
						context = GetFormulaContext();
						resultType = formula.GetResultDataType(context);
						info = new ColumnInfo(-1, null, null, null, null, column.GetColumnName(), column.GetAlias(), resultType.DataType, -1, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
						binder.AddColumn(GetMetaReader(), null, column, info);
					} else {
						// A sub-query column is analyzed by a child analyzer over the sub-query's
						// statement and must produce exactly one column; zero, several or a null
						// result all throw.
						if (column is SqlSubQueryColumn) {
							subQuery = (SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr();
							child = CreateChild();
							child.statement = subQuery.GetQuery();
							metaInfos = child.GetMetaReader().GetAllMetaInfo();
							if (metaInfos != null && metaInfos.CountItems() == 1) {
								info = metaInfos.GetAt(0);
							} else {
								throw ErrorFactory.o("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", column.GetColumnName());
							}
							binder.AddColumn(GetMetaReader(), null, column, info);
						} else {
							throw ErrorFactory.o("StatementAnalyze", "Not Support the column type.");
						}
					}
				}
			}
		}
	
		/// <summary>
		/// 指定したステートメントが参照するテーブルを走査します。
		/// </summary>
		/// <param name="sqlStatement">ステートメント</param>
		/// <param name="joiner">テーブルを受け取るオブジェクト</param>
		public void AnalyzeStatement(SqlStatement sqlStatement, ITableJoiner joiner) {
			TableVisitor visitor;
	
			// Table traversal is delegated to a TableVisitor; none of this analyzer's fields are
			// used, so the statement passed in need not be the analyzed one.
			visitor = new TableVisitor(joiner);
			visitor.Walk(sqlStatement);
		}
	
		/// <summary>
		/// ステートメントが参照するテーブルの一覧を返します。
		/// </summary>
		/// <returns>テーブルの一覧</returns>
		private TableAliasList GetTableAliases() {
			SqlStatement current;
			SqlCollection<SqlJoin> joins;
			int index;
	
			// Built on the first call and cached for the analyzer's lifetime.
			if (tableAliases == null) {
				tableAliases = new TableAliasList(mode);
				current = statement;
				if (statement is SqlSelectUnionStatement) {
					// Follows GetLeft through nested unions, so only the leftmost select's tables
					// are used; for (A UNION B) UNION C the loop stops at A.
					while (current is SqlSelectUnionStatement) {
						current = ((SqlSelectUnionStatement)current).GetLeft();
					}
				}
				if (current is SqlSelectStatement) {
					// The cast selects the inherited AddRange(ICollection<T>) overload rather than
					// the array overload. FROM tables are added before joined tables, so when two
					// tables share an alias FindFirst returns the FROM table.
					tableAliases.AddRange((ICollection<SqlTable>)((SqlSelectStatement)current).GetTables());
				} else {
					// Only select statements and unions of selects are supported.
					throw ErrorFactory.o("StatementAnalyze", "Not Support.");
				}
				if (current.IsJoinQuery()) {
					joins = ((SqlQueryStatement)current).GetJoins();
					for (index = 0; index < joins.Size(); index++) {
						// Each join contributes its table, so joined tables become searchable by
						// alias.
						tableAliases.Add(joins.Get(index).GetTable());
					}
				}
			}
			return tableAliases;
		}
	
		/// <summary>
		/// 指定したテーブルの列情報の配列を返します。
		/// </summary>
		/// <param name="table">テーブル</param>
		/// <returns>列情報の配列</returns>
		private ColumnInfo[] GetColumnInfos(SqlTable table) {
			ColumnInfo[] columns;
	
			// The shared cache is checked first, so a table's columns are requested from the
			// connection only when the cache has no entry for it.
			columns = columnCache.Fetch(table);
			if (columns == null) {
				columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				columnCache.Store(table, columns);
			}
			return columns;
		}
	
		/// <summary>
		/// 指定したテーブルの列情報のリストを返します。
		/// </summary>
		/// <param name="table">テーブル</param>
		/// <returns>列情報のリスト</returns>
		private ColumnInfoList GetColumnList(SqlTable table) {
			ColumnInfoList columns;
			SqlStatement query;
			SqlQueryStatement subQuery;
			StatementAnalyzer child;
			RecordList<MetaInfo> metaInfos;
			int index;
			MetaInfo meta;
			// A new list is built on every call, using this analyzer's mode.
			columns = new ColumnInfoList(mode);
			query = table.GetQuery();
			// A derived table's columns come from a child analyzer over its query; each meta info
			// becomes a column info carrying the outer table's alias and the column alias.
			if (query != null) {
				subQuery = table.GetQuery();
				child = CreateChild();
				child.statement = subQuery;
				metaInfos = child.GetMetaReader().GetAllMetaInfo();
				for (index = 0; index < metaInfos.Count; index++) {
					meta = metaInfos[index];
					columns.Add(new ColumnInfo(-1, null, null, table.GetAlias(), meta.GetColumnAlias(), meta.GetDataType(), meta.GetBinaryDataType(), meta.GetColumnSize(), meta.GetPrecision(), meta.GetScale(), false, false, false, true, true, false, false, meta.GetDescription(), meta.GetReference(), null));
				}
			} else {
				// A table wrapping a nested join takes the nested join table's columns; a plain
				// table takes its own.
				if (table.GetNestedJoin() != null) {
					columns.AddRange(GetColumnInfos(table.GetNestedJoin()));
				} else {
					columns.AddRange(GetColumnInfos(table));
				}
			}
			return columns;
		}
	
		/// <summary>
		/// 指定した別名のテーブルを返します。
		/// </summary>
		/// <param name="alias">エイリアス</param>
		/// <returns>テーブル</returns>
		private SqlTable FindTable(string alias) {
			if (alias == null) {
				// Returns the statement's primary table; the alias list is not consulted.
				return statement.GetTable();
			} else {
				return GetTableAliases().FindFirst(alias);
			}
		}
	
		/// <summary>
		/// 式の評価コンテキストを返します。
		/// </summary>
		/// <returns>評価コンテキスト</returns>
		private FormulaEvaluationContext GetFormulaContext() {
			SqlTable table;
			SqlCollection<SqlColumn> columns;
			// Built once from the statement's table and columns; the connection must also be an
			// IDataSession for the cast to succeed.
			if (formulaContext == null) {
				table = statement.GetTable();
				columns = statement.GetColumns();
				formulaContext = new FormulaContext(this, (IDataSession)connection, table, columns);
			}
			return formulaContext;
		}
	
		/// <summary>
		/// 列のメタ情報を読み取るオブジェクトを返します。
		/// </summary>
		/// <returns>メタ情報を読み取るオブジェクト</returns>
		private ColumnMetaReader GetMetaReader() {
			if (metaReader == null) {
				// Created on first use and bound to this analyzer.
				metaReader = new ColumnMetaReader(this);
			}
			return metaReader;
		}
	
		/// <summary>
		/// 接続とキャッシュを共有する新しい解析オブジェクトを作成します。
		/// </summary>
		/// <returns>解析オブジェクト</returns>
		private StatementAnalyzer CreateChild() {
			StatementAnalyzer child;
	
			child = new StatementAnalyzer();
			child.connection = connection;
			// Sharing the cache lets sub-query and derived-table analysis reuse column lists
			// already fetched; the mode, table list, formula context and meta reader are the
			// child's own.
			child.columnCache = columnCache;
			return child;
		}
	
		#endregion
	
	}
}
