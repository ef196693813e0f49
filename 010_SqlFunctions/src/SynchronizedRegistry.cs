namespace SqlFunctions {
	using EvdeFen.Sql;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// キーごとに解放可能なオブジェクトを排他制御付きで管理します。
	/// </summary>
	internal class SynchronizedRegistry : IScopeRegistry {
	
		#region Fields
	
		/// <summary>
		/// 登録オブジェクトを保持するためのフィールドです。
		/// </summary>
		private TypedHashtable<string, ICleanable> entries;
	
		/// <summary>
		/// ログの出力先を取得します。
		/// </summary>
		private ILogger logger;
	
		/// <summary>
		/// ロックに使用するオブジェクトです。
		/// </summary>
		private readonly object syncRoot = new object();
	
		#endregion
	
	
		#region Constructors
	
		/// <summary>
		/// SynchronizedRegistry クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="log">ログの出力先</param>
		public SynchronizedRegistry(ILogger log) {
			entries = new TypedHashtable<string, ICleanable>();
			this.logger = log;
		}
	
		#endregion
	
	
	
		#region Methods
	
		/// <summary>
		/// 指定したオブジェクトを登録します。
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="value">登録するオブジェクト</param>
		public void Register(string key, ICleanable value) {
			lock (syncRoot) {
				entries.Put(key, value);
			}
		}
	
		/// <summary>
		/// 指定したキーのオブジェクトを返します。
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>登録されたオブジェクト。存在しないときは null</returns>
		public ICleanable Find(string key) {
			lock (syncRoot) {
				if (entries.ContainsKey(key)) {
					return entries.GetItem(key);
				}
				return null;
			}
		}
	
		/// <summary>
		/// 指定したキーのオブジェクトを削除します。
		/// </summary>
		/// <param name="key">キー</param>
		public void Remove(string key) {
			lock (syncRoot) {
				entries.Remove(key);
			}
		}
	
		/// <summary>
		/// 登録されたすべてのオブジェクトを解放し、登録を消去します。
		/// </summary>
		public void StartAll() {
			lock (syncRoot) {
				IValueSource keys = entries.GetKeyList();
				while (keys.YO()) {
					ICleanable value = entries.GetItem((string)keys.Yi());
					// A failing Release is logged, or ignored when there is no logger, so the
					// remaining entries are still released and the registry is still cleared.
					try {
						value.Release();
					} catch (Exception ex) {
						if (this.logger != null) {
							this.logger.Log(LogLevel.ERROR, "", ExceptionFormatter.T(ex));
						}
					}
				}
				entries.Clear();
			}
		}
	
		#endregion
	
	}
}
