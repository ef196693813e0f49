namespace SqlFunctions {
	using EvdeFen.Sql;

	internal class TableTypeProvider : ITableTypeExtension, ISupportConnection {
	
		/// <summary>
		/// データベース接続を取得します。
		/// </summary>
		private IDataConnection connection;
	
		
		#region ISupportConnection 実装
	
		/// <summary>
		/// データベース接続を設定します。
		/// </summary>
		/// <param name="dataConnection">データベース接続</param>
		public void SetConnection(IDataConnection dataConnection) {
			connection = dataConnection;
		}
	
		/// <summary>
		/// 最後に設定したデータベース接続を返します。
		/// </summary>
		/// <returns>データベース接続</returns>
		public IDataConnection GetConnection() {
			return connection;
		}
	
		#endregion
		
		#region ITableTypeExtension 実装
	
		/// <summary>
		/// テーブル種別定義を返します。
		/// </summary>
		/// <returns>テーブル種別定義</returns>
		public virtual string[] GetTableTypes() {
			// Returns a new array on each call, so callers may modify it.
			return new string[] { "TABLE" };
		}
	
		/// <summary>
		/// ビュー種別定義を返します。
		/// </summary>
		/// <returns>ビュー種別定義</returns>
		public virtual string[] GetViewTypes() {
			return new string[] { "VIEW" };
		}
		#endregion
	}
}
