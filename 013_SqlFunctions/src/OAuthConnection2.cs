using System;

namespace SqlFunctions {
	/// <summary>
	///Represents a connection that authorizes through OAuth. These connections are used internally by data access components such as the SQLQuery.
	/// </summary>
	internal partial class OAuthConnection2 : DataAccessBase2, EvdeFen.Sql.INextPageWatcher {
		#region protected internal TypedHashtable<string, string> PersistedProperties;
		protected internal TypedHashtable<string, string> PersistedProperties;
		#endregion
		#region private string settingsLocation = null;
		private string settingsLocation = null;
		#endregion
		#region private bool throwOnSettingsError = true;
		private bool throwOnSettingsError = true;
		#endregion
		#region private bool authorizing = false;
		private bool authorizing = false;
		#endregion
		#region public OAuthConnection2(EvdeFen.Sql.IDataConnection d, EvdeFen.Sql.IDataAccess l) : base(d, l) {…}
		/// <summary>
		///Create a new connection with the specified IDataConnection and IDataAccess.
		///<param name="d">The IDataConnection to use.</param>
		///<param name="l">The IDataAccess implementation to use.</param>
		/// </summary>
		public OAuthConnection2(EvdeFen.Sql.IDataConnection d, EvdeFen.Sql.IDataAccess l) : base(d, l) {
			PersistedProperties = new TypedHashtable<string, string>();
			PersistedProperties.SetItem("_persist_oauthrefreshtoken", "oauthrefreshtoken");
			PersistedProperties.SetItem("_persist_oauthaccesstoken", "oauthaccesstoken");
			PersistedProperties.SetItem("_persist_oauthexpiresin", "expiresin");
			PersistedProperties.SetItem("_persist_oauthaccesstokensecret", "oauthaccesstokensecret");
			PersistedProperties.SetItem("_persist_token_timestamp", "_persist_token_timestamp");
			PersistedProperties.SetItem("_persist_companyid", "companyid");
			PersistedProperties.SetItem("_persist_instanceurl", "instanceurl");
			PersistedProperties.SetItem("_persist_oauthserverurl", "oauthserverurl");
		}
		#endregion 
		#region public override bool GetAutoCommit() {…}
		/// <summary>
		///Returns true if the Connection is in auto-commit mode. 
		/// </summary>
		public override bool GetAutoCommit() {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetAutoCommit();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetAutoCommit();
				}
				throw;
			}
			return true;
		}
		#endregion
		#region public override void SetAutoCommit(bool d) {…}
		/// <summary>
		///Used to turn Auto-Commit on or off. Off is recommended. 
		///<param name="d">The auto-commit value.</param>
		/// </summary>
		public override void SetAutoCommit(bool d) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.SetAutoCommit(d);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					SetAutoCommit(d);
				} else throw;
			}
		}
		#endregion
		#region public override void BeginTransaction() {…}
		/// <summary>
		///Begins a new Transactions. 
		/// </summary>
		public override void BeginTransaction() {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.BeginTransaction();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					BeginTransaction();
				} else
					throw;
			}
		}
		#endregion
		#region public override void CommitTransaction() {…}
		/// <summary>
		///Commits all changes since the start of the last Transaction. 
		/// </summary>
		public override void CommitTransaction() {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.CommitTransaction();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					CommitTransaction();
				} else throw;
			}
		}
		#endregion
		#region public override void RollbackTransaction() {…}
		/// <summary>
		///Rolls back any changes pending in the current Transaction. 
		/// </summary>
		public override void RollbackTransaction() {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.RollbackTransaction();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					RollbackTransaction();
				} else
					throw;
			}
		}
		#endregion
        #region public override int GetIsolationLevel() {…}
		/// <summary>
		///Returns the Isolation Level for the Connection. 
		/// </summary>
		public override int GetIsolationLevel() {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.RollbackTransaction();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetIsolationLevel();
				} else
					throw;
			}
			return -1;
		}
		#endregion
		#region public override void SetIsolationLevel(int d) {…}
		/// <summary>
		///Sets the Isolation Level for the Connection. 
		///<param name="d">The isolation level.</param>
		/// </summary>
		public override void SetIsolationLevel(int d) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					nextAccess.SetIsolationLevel(d);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					SetIsolationLevel(d);
				} else
					throw;
			}
		}
		#endregion
		#region public override void Reset() {}
		public override void Reset() {}
		#endregion
        #region public override string[] GetCatalogs() {…}
		/// <summary>
		///Returns a list of Databases available for the connection. 
		/// </summary>
		public override string[] GetCatalogs() {
			if (authorizing) {
				Authorize();
			}
			if (nextAccess != null) {
				return nextAccess.GetCatalogs();
			} else {
				return new string[0];
			}
		}
		#endregion
		#region public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string d) {…}
		/// <summary>
		///Returns a list of Schemas available for the Database. 
		///<param name="d">The name of the database.</param>
		/// </summary>
		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string d) {
			if (authorizing) {
				Authorize();
			}
			if (nextAccess != null) {
				return nextAccess.GetSchemas(d);
			} else {
				return new EvdeFen.Sql.SchemaInfo[0];
			}
		}
		#endregion
		#region public override EvdeFen.Sql.TableInfo[] GetTables(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Tables available for the Schema. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Tables in the specified Schema. Specifying the empty string will return Tables whose names are the empty string (no results for most providers).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Tables in the specified Database. Specifying the empty string will return Tables whose names are the empty string (most results).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Tables in the default Database. Specifying the empty string will return Tables whose names are the empty string (no results for most providers).</param>
		/// </summary>
		public override EvdeFen.Sql.TableInfo[] GetTables(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetTables(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetTables(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.TableInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.TableInfo[] GetViews(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Views available for the Schema. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Views in the specified Schema. Specifying the empty string will return Views whose names are the empty string (often no results).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Views in the specified Database. Specifying the empty string will return Views whose names are the empty string (often no results).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Views in the default Database. Specifying the empty string will return Views whose names are the empty string (often no results).</param>
		/// </summary>
		public override EvdeFen.Sql.TableInfo[] GetViews(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetViews(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetViews(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.TableInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.ColumnInfo[] GetColumns(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Columns available in the given Table. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return Columns for all Tables in the specified Schema. Specifying the empty string will return Columns whose names are the empty string (a common use case).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return Columns for all Tables in the specified Database. Specifying the empty string will return Columns whose names are the empty string (a common use case).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return Columns for all Tables in the default Database. Specifying the empty string will return Columns whose names are the empty string (a common use case).</param>
		/// </summary>
		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetColumns(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetColumns(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.ColumnInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.IndexInfo[] GetIndexes(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Indexes available in the given Table. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return Indexes for all Tables in the specified Schema. Specifying the empty string will return Indexes whose names are the empty string (often no results).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return Indexes for all Tables in the specified Database. Specifying the empty string will return Indexes whose names are the empty string (often no results).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return Indexes for all Tables in the default Database. Specifying the empty string will return Indexes whose names are the empty string (often no results).</param>
		/// </summary>
		public override EvdeFen.Sql.IndexInfo[] GetIndexes(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetIndexes(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetIndexes(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.IndexInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.SpInfo[] GetProcedures(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Stored Procedures available for the Schema. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Stored Procedures in the specified Schema. Specifying the empty string will return Stored Procedures whose names are the empty string (often no results).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Stored Procedures in the specified Database. Specifying the empty string will return Stored Procedures whose names are the empty string (often no results).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return all Stored Procedures in the default Database. Specifying the empty string will return Stored Procedures whose names are the empty string (often no results).</param>
		/// </summary>
		public override EvdeFen.Sql.SpInfo[] GetProcedures(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetProcedures(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetProcedures(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.SpInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string d, string l, string m) {…}
		/// <summary>
		///Returns a list of Parameters available for the given Stored Procedures. 
		///<param name="d">Alphabetic character or pattern value to restrict the results to. Specifying null will return Parameters for all Stored Procedures in the specified Schema. Specifying the empty string will return Parameters whose names are the empty string (often no results).</param>
		///<param name="l">Alphabetic character or pattern value to restrict the results to. Specifying null will return Parameters for all Stored Procedures in the specified Database. Specifying the empty string will return Parameters whose names are the empty string (often no results).</param>
		///<param name="m">Alphabetic character or pattern value to restrict the results to. Specifying null will return Parameters for all Stored Procedures in the default Database. Specifying the empty string will return Parameters whose names are the empty string (often no results).</param>
		/// </summary>
		public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string d, string l, string m) {
			EnsureAuthorized(AccessMode.Metadata);
			try {
				if (nextAccess != null) {
					return nextAccess.GetProcedureParameters(d, l, m);
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return GetProcedureParameters(d, l, m);
				}
				throw;
			}
			return new EvdeFen.Sql.SpParameterInfo[0];
		}
		#endregion
		#region public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery d, EvdeFen.Sql.QueryParameterCollection l, int m) {…}
		/// <summary>
		///Executes the query and registers this connection as a watcher of its pages. 
		///<param name="d">The SQLQuery to execute.</param>
		///<param name="l">The query parameters.</param>
		///<param name="m">The execution timeout.</param>
		/// </summary>
		public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery d, EvdeFen.Sql.QueryParameterCollection l, int m) {
			EnsureAuthorized(AccessMode.Execute);
			try {
				if (nextAccess != null) {
					EvdeFen.Sql.IResultSet irs = nextAccess.ExecuteQuery(d, l, m);
					irs.AddNextPageWatcher(this);
					return irs;
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					return ExecuteQuery(d, l, m);
				}
				throw;
			}
			return null;
		}
		#endregion
		#region public override void TestConnection() {…}
		/// <summary>
		///Makes a test connection to the service. 
		/// </summary>
		public override void TestConnection() {
			EnsureAuthorized(AccessMode.Execute);
			try {
				if (nextAccess != null) {
					nextAccess.TestConnection();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					// Retried once; a second failure reaches the caller.
					EnsureAuthorized(AccessMode.Execute);
					if (nextAccess != null) {
						nextAccess.TestConnection();
					}
				} else throw;
			}
		}
		#endregion
		#region public override void Connect() {…}
		/// <summary>
		///Makes a connection to the service if one does not already exist. 
		/// </summary>
		public override void Connect() {
			GetQueryBuilder();
			try {
				if (nextAccess != null) {
					nextAccess.Connect();
				}
			} catch (TransientException) {
				if (GetInitiateMode() != 0) {
					connection.e("expiresin", "1");
					Connect();
				} else throw;
			}
		}
		#endregion
        #region public override void Disconnect() {…}
		/// <summary>
		///Closes the connection to the service. 
		/// </summary>
		public override void Disconnect() {
			if (nextAccess != null) {
				nextAccess.Disconnect();
			}
		}
		#endregion
		#region public void GetQueryBuilder() {…}
		public void GetQueryBuilder() {
			if (NeedsAuthorization()) {
				Authorize();
			}
		}
		#endregion
		#region public void OnPageEnd(EvdeFen.Sql.PageInfo d) {}
		public void OnPageEnd(EvdeFen.Sql.PageInfo d) {}
		#endregion
		#region public void EnsureAuthorized(AccessMode d) {…}
		public void EnsureAuthorized(AccessMode d) {
			if (d != AccessMode.Internal && NeedsAuthorization()) {
				Authorize();                
			}
		}
		#endregion
		#region private bool NeedsAuthorization() {…}
		private bool NeedsAuthorization() {
			if (authorizing) {
				return false;
			}
			try {
				authorizing = true;
				String authScheme = connection.uo(EvdeFen.Sql.DbOptions.UseOAuth);
				if (!"*".Equals(authScheme) && !"Always".Equals(authScheme)) {
					return false;
				}
				int intAuthMode = GetInitiateMode();
				bool needTokens = false;      
				if (intAuthMode == 1 || intAuthMode == 2) {
					needTokens = true;  
				} else {
					needTokens = false;
				}
				if (needTokens && !"Always".Equals(authScheme)) {
					ObjectInfo rs = base.GetQueryBuilder().e("GetOAuthAccessToken.mirorel");
					if (rs == null) {
						needTokens = false;
					}
				}  
				return needTokens;
			} finally {
				authorizing = false;
			}
		}
		#endregion
		#region private void LoadSettings(String[] d) {…}
		private void LoadSettings(String[] d) {
			settingsLocation = GetSettingsLocation();
			if (IsMemoryLocation(settingsLocation)) {
				String storedValues = MemoryStore.GetItem(settingsLocation);
				if (!Utilities.IsNullOrEmpty(storedValues)) {
					TypedHashtable<string, string> properties = ParseSettings(storedValues);
					for (IObjectHolder i = properties.GetKeyList(); i.IsDirty();) 
					{
						String key = (String)i.GetObject();
						connection.e(key, properties.GetItem(key));
					}
				}
			} else {
			settingsLocation = Utilities.ResolveVirtualPath(settingsLocation);
			if (settingsLocation.Length > 0) {
				string filePath = settingsLocation;
				FileHandle fileName = new FileHandle(filePath);
				CipherBase aes = null;
				if (fileName.IsPresent()) {
					System.IO.TextReader tr = null;
					try{
						tr = new System.IO.StreamReader(filePath);
						String str = tr.ReadLine();
						// If the file is encrypted, unencrypt the content
						if (!Utilities.IsNullOrEmpty(str)) { 
							if (str.StartsWith("encrypted:AES256:")) {
								aes = CreateCipher("AES256");
								d[0] = "AES256";
							}
							else if (str.StartsWith("encrypted:AES256PK:")) {
								aes = CreateCipher("AES256PK");
								d[0] = "AES256PK";
							}
							else if (str.StartsWith("encrypted:AES256PKNEW:")) {
								aes = CreateCipher("AES256PKNEW");
								d[0] = "AES256PKNEW";
							}
							if (aes != null) {
								TextBuilder encrypted = new TextBuilder();
								do {
									encrypted.uS(str);
									str = tr.ReadLine();
								} while (str != null);
								try{
									tr.Close();
									tr = null;
								} catch (Exception ex) {}

								String encStr = encrypted.ToString().Substring("encrypted:".Length);
								int ix = encStr.IndexOf(":");
								if (ix > -1) {
									String iv = StringSlicer.g(encStr, 0, ix);
									if (StringSlicer.t(iv, aes.GetName())) {
										encStr = StringSlicer.c(encStr, ix + 1);
									}
								}
								String unencryptedStr = aes.Decrypt(encStr);
								if (!IsSettingsText(unencryptedStr)) {
									throw ErrorFactory.O("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
								}
								tr = new System.IO.StringReader(unencryptedStr);
								str = tr.ReadLine();
							}
							else {
								if (Utilities.StartsWithOption(str, "encrypted:", true)) {
									throw ErrorFactory.O("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
								}
							}
						}
						while ((str != null)) {
							String trimmedLine = str.Trim();
							// Check for the property separater, '='
							int i = trimmedLine.IndexOf("=");
							if (i != -1) {
								String key = StringSlicer.g(trimmedLine, 0, i);
								String val = StringSlicer.c(trimmedLine, i + 1);
								connection.e(key, val);
							}
							str = tr.ReadLine();
						}
					}catch (Exception ex) {
						if (throwOnSettingsError) {
							throw ErrorFactory.W("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]", ex, Utilities.GetExceptionMessage(ex));
						}
					} finally { 
						if (aes!=null) {
							aes.Release();
						}
						if (tr != null) {
							try {
								tr.Close();
							} catch (Exception ex) {}
						}
					}
				}
			}
			}
		}
		#endregion
		#region private void SaveSettings() {…}
		private void SaveSettings() {
			if (Utilities.IsNullOrEmpty(settingsLocation)) {
				return;
			}
			if (this.IsMemoryLocation(settingsLocation)) {
				MemoryStore.SetItem(settingsLocation, BuildSettings());
			} else {
				string filePath = settingsLocation;
				FileHandle fileName = new FileHandle(filePath);
				string folder = fileName.GetDirectoryName();
				FileHandle folderPath = new FileHandle(folder);
				if (!folderPath.IsPresent()) {
					folderPath.CreateDirectory();
				}
				// If the file already exists, delete it
				if (fileName.IsPresent()) {
					fileName.Delete();
				}
				CipherBase aes = CreateCipher("AES256PKNEW");
				{
					try{
						String settings = BuildSettings();
						// If an encryption key is configured, encrypt the content
						if (aes != null) {
							settings = "encrypted:" + aes.GetName() + ":" + aes.Encrypt(settings);
						}
						if (settings.Length > 0) {
							Utilities.WriteLine(settings, filePath);
						}
					}catch (Exception ex) {
						if (throwOnSettingsError) {
							throw ErrorFactory.W("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", ex, Utilities.GetExceptionMessage(ex));
						}
					} finally {
						if (aes!=null) {
							aes.Release();
						}
					}
				}
			}
		}
		#endregion
		#region public static TypedHashtable<string, string> ParseSettings(string d) {…}
		/// <summary>
		///This method will build a Hashtable from a properties String. 
		///<param name="d">a String with "\r\n" delimited key/value pair properties.</param>
		/// </summary>
		public static TypedHashtable<string, string> ParseSettings(string d) {
			String newLine = System.Environment.NewLine;
			TypedHashtable<string, string> ht = new TypedHashtable<string, string>();

			int start = 0;
			for (int stop = 0; ((stop = d.IndexOf(newLine, start)) != -1); start = stop + newLine.Length) {
				String trimmedLine = StringSlicer.g(d, start, stop).Trim();
				// Check for the property separater, '='
				int i = trimmedLine.IndexOf("=");
				if (i != -1) {
					String key = StringSlicer.g(trimmedLine, 0, i);
					String val = StringSlicer.c(trimmedLine, i + 1);
					ht.SetItem(key, val);
				}
			}
			return ht;
		}
		#endregion
		#region public static bool IsSettingsText(String d) {…}
		/// <summary>
		///Checks whether the given text looks like readable settings 
		///<param name="d">item to check</param>
		/// </summary>
		public static bool IsSettingsText(String d) {
			if (Utilities.IsNullOrEmpty(d)) {
				return true;
			}
			for (int i = 0; i < d.Length; i++) {
				// Random high order char 
				if (d[i] >= 128) {
					return (d.IndexOf("_persist_") > -1);
				}
			}
			return true;
		}
		#endregion
		#region private String BuildSettings() {…}
		private String BuildSettings()
		{
			String newLine = System.Environment.NewLine;
			TextBuilder sb = new TextBuilder();
			for(IObjectHolder enumerator = PersistedProperties.GetKeyList();enumerator.IsDirty();)
			{
				String key = (String) enumerator.GetObject();
				String val = GetProperty(key);
				if (!Utilities.IsNullOrEmpty(val))
				{
					sb.uS(key).uS("=").uS(val).uS(newLine);
				}
			}
			return sb.ToString();	
		}
		#endregion
		#region public void Authorize() {…}
		public void Authorize() {
			bool enforce = Utilities.ParseBoolStrict(GetProperty("EnforceOAuth"), false);
			if (!enforce && HasXAuthValues()) {
				return;
			}
			if (enforce) {
				connection.SetConnectionProperty("user", "");
				connection.SetConnectionProperty("password", "");
			}
			lock (authorizeLock) {
				String[] d = new String[1];
				LoadSettings(d);
				if (GetInitiateMode() == 0) {
					return;
				}
				String stringClientId = GetProperty("oauthclientid");
				String stringClientSecret = GetProperty("oauthclientsecret");
				bool hasEmbeddedOAuthToken = !Utilities.IsNullOrEmpty(GetProperty(""));
				bool isGrantTypePassword = GetProperty("oauthgranttype") != null && GetProperty("oauthgranttype").Equals("PASSWORD");
				bool hasEmbeddedOAuthTokenSecret = connection.uR(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
				if ((stringClientId.Length <= 0 || stringClientSecret.Length <= 0) && !hasEmbeddedOAuthTokenSecret &&
					!hasEmbeddedOAuthToken && !isGrantTypePassword) {
						bool xAuthProperties = HasNoXAuthProperties();
						if (xAuthProperties) {
							return;
					}
					throw ErrorFactory.O("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
				}
				TokenStatus status = GetTokenStatus();
				if (status != TokenStatus.Valid || NeedsReencryption(d)) {
					if (IsMemoryLocation(settingsLocation) || !(settingsLocation.Length > 0)) {
						RefreshTokens(status, hasEmbeddedOAuthToken, isGrantTypePassword);
					} else {
						String tempExistsValue = Utilities.TryAcquireLockFile((String)null, settingsLocation);
						try {
							long lockStartTime = SystemUtil.GetUnixTimeMilliseconds();
							long leaseTime = connection.La() * 1000;
							int tempLease = Utilities.ParseIntOrDefault(GetProperty("OAuthTokenLeaseTime"), 2000);
							if (tempLease < 2000) {
								tempLease = 2000;
							}
							if (leaseTime < tempLease) {
								leaseTime = tempLease;
							}
							if (Utilities.GetPathSize(settingsLocation + ".lock") < lockStartTime - leaseTime)
							{
								Utilities.RemoveIfExists(settingsLocation + ".lock");
							}
							while (tempExistsValue.Equals("")) {
								Utilities.PumpAndWait(waitLock, 50, true);
								if (! ( SystemUtil.GetUnixTimeMilliseconds() > lockStartTime + leaseTime)) {
								} else {
									if (! ( Utilities.GetPathSize(settingsLocation + ".lock") > lockStartTime)) { // lock is beyond lease, take the lock back
										Utilities.RemoveIfExists(settingsLocation + ".lock");   // will set it below
									} else {
										lockStartTime = SystemUtil.GetUnixTimeMilliseconds(); // lock is set, take it and wait on it again
									}
								}
								tempExistsValue = Utilities.TryAcquireLockFile((String)null, settingsLocation);
							}
							
							LoadSettings(d);
							if (status == TokenStatus.Valid && NeedsReencryption(d)) {
								SaveSettings();
							} else {
								status = GetTokenStatus();
								if ((status == TokenStatus.Expiring || status == TokenStatus.Unknown) && tempLease > 0) {
									long x = SystemUtil.GetUnixTimeMilliseconds();
									while (SystemUtil.GetUnixTimeMilliseconds() - x < tempLease) {
										Utilities.PumpAndWait(waitLock, 50, true);
									}                    
								}
								if (status != TokenStatus.Valid) {
									RefreshTokens(status, hasEmbeddedOAuthToken, isGrantTypePassword);    
								}
							}
						} finally {
							Utilities.RemoveIfExists(tempExistsValue);   // release the lock 
						}
					}
				}
				
				String at = GetProperty("_persist_oauthaccesstoken");
				if (at.Length > 0) {
					connection.e("oauthaccesstoken", at);
				}
				String ats = GetProperty("_persist_oauthaccesstokensecret");
				if (ats.Length > 0) {
					connection.e("oauthaccesstokensecret", ats);
				}
				String surl = GetProperty("_persist_oauthserverurl");
				if (surl.Length > 0) {
					connection.e("oauthserverurl", surl);
				}
				String cInd= GetProperty("_persist_companyid");
				if (cInd.Length > 0) {
					connection.e("companyid", cInd);
				}
				String iUrl= GetProperty("_persist_instanceurl");
				if (iUrl.Length > 0) {
					connection.e("instanceurl", iUrl);
				}
			}
		}
		#endregion
		#region private void RefreshTokens(TokenStatus d, bool l, bool m) {…}
		private void RefreshTokens(TokenStatus d, bool l, bool m)
		{
			int r = GetInitiateMode();
			String oauthRefreshToken = GetRefreshToken();
			if ((d == TokenStatus.Missing || d == TokenStatus.Unknown) && oauthRefreshToken.Length > 0 ) {
				TryRefresh(r);
			} else if ((d == TokenStatus.Missing && r == 1) || (r == 2 && !Utilities.IsNullOrEmpty(GetProperty("OAuthVerifier"))) ) {
				RequestNewToken((l ? true : m));
			} else if (d == TokenStatus.Expired || d == TokenStatus.Expiring) 
			{
				if ( l || m ) {
					RequestNewToken(true);
				} else if (oauthRefreshToken.Length > 0) {
					TryRefresh(r);
				} else if (r == 1){
					RequestNewToken(false);
				}
			} else if (d == TokenStatus.Unknown) {
				return;
			}
			SaveSettings();
		}
		#endregion
		#region private void TryRefresh(int d) {…}
		private void TryRefresh(int d)
		{
			try {
				RequestRefresh();
			} catch (System.Exception e) {
				if (d == 1) {
					connection.Xk(e, 1);
					connection.Xk("Failed refreshing access token, attempting to get a new token.", 1);
					RequestNewToken(false);
				}
			} 
		}
		#endregion
		#region private String GetSettingsLocation() {…}
		private String GetSettingsLocation() {
			String OAuthSettingsLocation = GetProperty("OAuthSettingsLocation");
			return OAuthSettingsLocation;
		}
		#endregion
		#region private String GetAccessToken() {…}
		private String GetAccessToken() {
			String oauthaccesstoken = GetProperty("oauthaccesstoken");
			if (oauthaccesstoken.Length <= 0) {
				oauthaccesstoken = GetProperty("_persist_oauthaccesstoken");
			}
			return oauthaccesstoken;
		}
		#endregion
		#region private String GetExpiresIn() {…}
		private String GetExpiresIn() {
			String expiresin = GetProperty("expiresin");
			if (expiresin.Length <= 0) {
				expiresin = GetProperty("_persist_oauthexpiresin");
				connection.e("expiresin", expiresin);
			}
			return expiresin;
		}
		#endregion
		#region private String GetRefreshToken() {…}
		private String GetRefreshToken() {
			String oauthrefreshtoken = GetProperty("oauthrefreshtoken");
			if (oauthrefreshtoken.Length <= 0) {
				oauthrefreshtoken = GetProperty("_persist_oauthrefreshtoken");
				connection.e("oauthrefreshtoken", oauthrefreshtoken);
			}
			return oauthrefreshtoken;
		}
		#endregion
		#region private int GetInitiateMode() {…}
		private int GetInitiateMode() {
			String iom = GetProperty("initiateoauth");
			if (Utilities.IsNullOrEmpty(iom) || StringSlicer.t(iom, "OFF")) {
				return 0;
			}
			if (StringSlicer.t(iom, "GETANDREFRESH"))
			{
				return 1;
			}
			if (StringSlicer.t(iom, "REFRESH"))
			{
				return 2;
			}
			if (DataHelper.ParseBoolean(iom)) {
				return 1;
			}
			return 0;
		}
		#endregion
		#region private String GetVerifier() {…}
		private String GetVerifier() {
			String verifier = GetProperty("oauthverifier");
			return verifier;        
		}
		#endregion
		#region private String GetProperty(String d) {…}
		private string GetProperty(string d) {
			string v = connection.GetConnectionProperty(d);
			string value = (v == null) ? "" : v;
			return value;
		}
		#endregion
		#region private bool HasNoXAuthProperties() {…}
		private bool HasNoXAuthProperties() {
			String xAuthProperties = connection.uo(EvdeFen.Sql.DbOptions.XAuthProperties);
			if (Utilities.IsNullOrEmpty(xAuthProperties)) {
				return true;
			}
			return false;
		}
		#endregion
		#region private bool HasXAuthValues() {…}
		private bool HasXAuthValues() {
			String xAuthProperties = connection.uo(EvdeFen.Sql.DbOptions.XAuthProperties);
			if (!Utilities.IsNullOrEmpty(xAuthProperties)) {
				String[] xAuthPropertiesArray = Utilities.SplitByCharOptions(xAuthProperties, true, ',');
				for (int i = 0; i < xAuthPropertiesArray.Length; i++) {
					String connProp = xAuthPropertiesArray[i];
					if (GetProperty(connProp).Trim().Length > 0) {
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		#region private void RequestNewToken(bool d) {…}
		private void RequestNewToken(bool d) {
			bool bp= connection.Xb("CheckPromptMode", true);
			string s = Utilities.FirstNonEmpty((String)connection.GetConnectionProperty("PromptMode"), "prompt");
			bool isPromptMode = ! bp ||  ! StringSlicer.t(s, "noprompt") || d;
			if (! isPromptMode) {
				throw ErrorFactory.O("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
			}
			FetchToken(1);
		}
		#endregion
		#region private void RequestRefresh() {…}
		private void RequestRefresh() {
			FetchToken(0);
		}
		#endregion
		#region private void FetchToken(int d) {…}
		private void FetchToken(int d) {
			PropertyMap parms = new PropertyMap();
			ItemList<ResultRow> resultRows = null;
			connection.SetConnectionProperty("_persist_token_timestamp", "" + SystemUtil.GetUnixTimeMilliseconds());
			switch (d) {
				case 1:
					if (!Utilities.IsNullOrEmpty(GetVerifier())) {
						parms.ReplaceValue("authmode", "WEB");
						parms.ReplaceValue("Verifier", GetVerifier() );
					} else {
						parms.ReplaceValue("authmode", "APP");
					}
					resultRows = this.CreateQueryResult((EvdeFen.Sql.SQLQuery)null, (EvdeFen.Sql.QueryParameterCollection)null, 0, (Object)"GetOAuthAccessToken.mirorel", parms, 0, AccessMode.Execute);
					break;
				case 0:
					parms.ReplaceValue("oauthrefreshtoken", GetRefreshToken());
					resultRows = this.CreateQueryResult((EvdeFen.Sql.SQLQuery)null, (EvdeFen.Sql.QueryParameterCollection)null, 0, (Object)"RefreshOAuthAccessToken.mirorel", parms, 0, AccessMode.Execute);
					break;
				}
			if (resultRows.CountItems() > 0) {
				StoreTokens(resultRows.GetItem(0));
			}
		}
		#endregion
		#region private void StoreTokens(ResultRow d) {…}
		private void StoreTokens(ResultRow d) {
			for(IObjectHolder i = PersistedProperties.GetKeyList();i.IsDirty();) {
				String key_z = (String)i.GetObject();
				String v = PersistedProperties.GetItem(key_z);
				String newValue = d.uT(v);
				if (!Utilities.IsNullOrEmpty(newValue)) {
					connection.e(key_z, newValue);
					connection.e(v, newValue);
				}
			}
		}
		#endregion
		#region private TokenStatus GetTokenStatus() {…}
		private TokenStatus GetTokenStatus() {
			if (GetAccessToken().Length <= 0) {
				return TokenStatus.Missing;
			}
			String expirein = GetExpiresIn();
			String oauthTokenTime = GetProperty("_persist_token_timestamp");
			if (expirein.Length <= 0 | oauthTokenTime.Length <= 0) {
				return TokenStatus.Unknown;
			}
			long expireinL = System.Int64.Parse(expirein);
			if (expireinL == -1) {
				return TokenStatus.Valid;
			}
			long oauthTokenTimeL = System.Int64.Parse(oauthTokenTime);
			long now = SystemUtil.GetUnixTimeMilliseconds();
			long timeCheck = now - oauthTokenTimeL;
			long expireinMs = expireinL*1000;
			if (timeCheck > expireinMs * 0.9 || (expireinMs - timeCheck < 10000) ) {
				if (timeCheck < expireinMs + 2000) {
					return TokenStatus.Expiring;
				}else {
					return TokenStatus.Expired;
				}
			}
			return TokenStatus.Valid;
		}
		#endregion
		#region private bool IsMemoryLocation(String d) {…}
		private bool IsMemoryLocation(String d) {
			return !Utilities.IsNullOrEmpty(d) && d.ToLower().StartsWith("memory://");
		}
		#endregion
		#region private bool NeedsReencryption(String[] d) {…}
		private bool NeedsReencryption(String[] d) {
			if (!Utilities.EqualsIgnoreCase("AES256PKNEW", d[0]) && !Utilities.IsNullOrEmpty(GetProperty("OAuthEncryptKey"))) {
				return true;
			}
			return false;
		}
		#endregion
		#region private CipherBase CreateCipher(String d) {…}
		private CipherBase CreateCipher(string d) {
			string encKey = GetProperty("OAuthEncryptKey");
			if (!Utilities.IsNullOrEmpty(encKey)) {
				return CipherBase.Create(d, encKey);
			}
			return null;
		}
		#endregion
		#region private static object waitLock = new Object();
		private static Object waitLock = new Object();
		#endregion
		#region public static TypedHashtable<string, string> MemoryStore = new TypedHashtable<string, string>();
		public static TypedHashtable<string, string> MemoryStore = new TypedHashtable<string, string>();
		#endregion
		#region private static object authorizeLock = new Object();
		private static Object authorizeLock = new Object();
		#endregion
	}
}
