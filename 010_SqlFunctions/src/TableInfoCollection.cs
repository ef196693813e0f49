namespace SqlFunctions {
	using EvdeFen.Sql;
	using System;

	/// <summary>
	/// TableInfo のリストを表します。
	/// </summary>
	internal class TableInfoCollection : NamedItemCollection<TableInfo> {
	
		/// <summary>
		/// 指定したテーブル情報で TableInfoCollection クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="tables">テーブル情報の配列</param>
		public TableInfoCollection(TableInfo[] tables) : base(tables) {
		}
	
		/// <summary>
		/// 空の TableInfoCollection クラスの新しいインスタンスを初期化します。
		/// </summary>
		public TableInfoCollection() : base(new TableInfo[0]) {
		}
	
		/// <summary>
		/// 指定した位置にあるテーブル情報を返します。
		/// </summary>
		/// <param name="index">配列にある位置</param>
		/// <returns>テーブル情報</returns>
		public TableInfo GetByIndex(int index) {
			return GetAt(index);
		}
	
		/// <summary>
		/// 指定した名前のテーブル情報を返します。
		/// </summary>
		/// <param name="name">テーブル名</param>
		/// <returns>テーブル情報</returns>
		public TableInfo GetByName2(string name) {
			return GetByName(name);
		}
	
		/// <summary>
		/// 格納しているテーブル情報を配列に変換して返します。
		/// </summary>
		/// <returns>テーブル情報の配列</returns>
		public TableInfo[] GetAll() {
			return items.ToArray();
		}
	
		/// <summary>
		/// catalog、schema とテーブル名が一致する最初のテーブルのインデックスを返します。
		/// </summary>
		/// <param name="catalog">catalog</param>
		/// <param name="schema">schema</param>
		/// <param name="tableName">テーブル名</param>
		/// <returns>インデックス。見つからないときは -1</returns>
		public int IndexOfTable(string catalog, string schema, string tableName) {
			int count = Count();
			// A probe TableInfo is built only to hold the three names, so CompareItems applies the
			// usual matching rules.
			TableInfo target = new TableInfo(catalog, schema, tableName, null, null, null, false, null);
			for (int index = 0; index < count; index++) {
				TableInfo current;
				try {
					current = GetByIndex(index);
					if (CompareItems(target, current) == 0) {
						return index;
					}
				} catch (Exception) {
				}
			}
			return -1;
		}
	
		/// <summary>
		/// テーブル情報から指定したプロパティ名の値を取り込みます。
		/// </summary>
		/// <param name="index">テーブルのインデックス</param>
		/// <param name="name">プロパティ名称</param>
		/// <returns>プロパティの値</returns>
		public override string GetExtraInfo3(int index, string name) {
			return GetAt(index).GetExtraInfo(name);
		}
	
		/// <summary>
		/// テーブル情報から指定したプロパティ名の値を取り込みます。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="name">プロパティ名称</param>
		/// <returns>プロパティの値</returns>
		public override string GetExtraInfo2(string tableName, string name) {
			return GetByName(tableName).GetExtraInfo(name);
		}
	
		/// <summary>
		/// テーブル情報のプロパティ名一覧を取得します。
		/// </summary>
		/// <param name="index">テーブルのインデックス</param>
		/// <param name="name">プロパティ名称</param>
		/// <returns>プロパティ名の一覧</returns>
		public override string[] GetExtraInfoList(int index, string name) {
			return GetAt(index).ListExtraInfoNames();
		}
	
		/// <summary>
		/// テーブル情報のプロパティ名一覧を取得します。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <returns>プロパティ名の一覧</returns>
		public override string[] GetExtraInfoArray(string tableName) {
			return GetByName(tableName).ListExtraInfoNames();
		}
	
		/// <summary>
		/// ２つのテーブル情報をカタログ、スキーマ、テーブル名の順に比較します。
		/// </summary>
		/// <param name="left">テーブル情報</param>
		/// <param name="right">テーブル情報</param>
		/// <returns>比較結果。等しいときは 0</returns>
		public override int CompareItems(TableInfo left, TableInfo right) {
			int result;
			// Treats null on either side as equal, so a null probe matches at index 0.
			if (left != null && right != null) {
				result = CompareNames(left.GetCatalogName(), right.GetCatalogName());
				if (result != 0) {
					return result;
				}
				result = CompareNames(left.GetSchemaName(), right.GetSchemaName());
				if (result != 0) {
					return result;
				}
				return CompareNames(left.GetTableName(), right.GetTableName());
			} else {
				return 0;
			}
		}
	
		/// <summary>
		/// TableInfo オブジェクトを解釈し、比較可能な文字列を返却する
		/// </summary>
		/// <param name="table">テーブル情報</param>
		/// <returns>テーブル名</returns>
		protected internal override string GetKeyName(TableInfo table) {
			return table.GetTableName();
		}
	
		/// <summary>
		/// TableInfo オブジェクトを解釈し、指定した列名に該当する値を返却する
		/// </summary>
		/// <param name="table">テーブル情報</param>
		/// <param name="columnName">列名</param>
		/// <returns>列の値</returns>
		protected internal override string GetColumnKey(TableInfo table, string columnName) {
			if (StringUtil.sx("CatalogName", columnName)) {
				return table.GetCatalogName();
			} else if (StringUtil.sx("SchemaName", columnName)) {
				return table.GetSchemaName();
			} else if (StringUtil.sx("TableName", columnName)) {
				return table.GetTableName();
			} else if (StringUtil.sx("InternalTableName", columnName)) {
				// 内部で保持しているTableNameを返却
				return table.GetExtraInfo("InternalTableName");
			} else if (StringUtil.sx("TableType", columnName)) {
				return table.GetTableType();
			}
			// An unrecognized column name falls back to the table name.
			return table.GetTableName();
		}
	
		/// <summary>
		/// テーブルフィルターを行います。
		/// </summary>
		/// <param name="table">テーブル情報</param>
		/// <param name="metaType">メタ情報の種別</param>
		/// <param name="pattern">検索値</param>
		/// <param name="columnName">列名</param>
		/// <returns>条件に該当するか</returns>
		protected internal override bool MatchesFilter(TableInfo table, int metaType, string pattern, string columnName) {
			string internalName;
			// Metadata type 1001 filters only on visibility and ignores the pattern.
			if (metaType == 1001) {
				if (!table.GetIsHidden()) {
					return true;
				} else {
					return false;
				}
			} else {
				if (columnName != null && columnName.Equals("TableName")) {
					internalName = table.GetExtraInfo("InternalTableName");
					// When a table has an internal name that matches the pattern, the table is
					// accepted; otherwise its display name is checked.
					if (internalName != null && internalName.Length > 0) {
						if (base.MatchesFilter(table, metaType, pattern, "InternalTableName")) {
							return true;
						}
					}
				}
				return base.MatchesFilter(table, metaType, pattern, columnName);
			}
		}
	
		/// <summary>
		/// 指定したインデックスが不正である旨の例外を送出します。
		/// </summary>
		/// <param name="index">無効となったインデックス</param>
		protected internal override void ThrowIndexOutOfRange(int index) {
			throw new LogException("SqlException", ErrorFactory.W("Invalid table index [{0}].", index));
		}
	
		/// <summary>
		/// 指定した名前が不正である旨の例外を送出します。
		/// </summary>
		/// <param name="name">無効となった名前</param>
		protected internal override void ThrowKeyNotFound(string name) {
			throw new LogException("SqlException", ErrorFactory.W("Invalid table name '{0}'", name));
		}
	}
}
