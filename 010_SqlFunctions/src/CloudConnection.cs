using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A key-value store kept in a cloud storage object.
	/// </summary>
	internal class CloudConnection : IKeyValueStore, IArchiveWriter {

		/// <summary>
		/// The underlying cloud storage client.
		/// </summary>
		protected internal ConnectionSettings2 rpcClient;
		/// <summary>
		/// The containing <see cref="IDataConnection"/> for this object.
		/// </summary>
		protected internal IDataConnection dataConnection;
		/// <summary>
		/// The parsed storage location.
		/// </summary>
		private readonly CloudConnection.CloudUrl mapping;
		/// <summary>
		/// The <see cref="ILogger"/> of the connection.
		/// </summary>
		private ILogger logger;
		/// <summary>
		/// The logfile connection property.
		/// </summary>
		private string logFile;
		/// <summary>
		/// Flag indicating if the client has been initialized.
		/// </summary>
		protected internal bool initialized = false;

		/// <summary>
		/// Creates a new cloud store.
		/// </summary>
		/// <param name="conn">The <see cref="IDataConnection"/> object that owns this store.</param>
		/// <param name="uri">The source URI.</param>
		/// <param name="implicitPrefixes">An array of the prefixes supported by this object.</param>
		protected internal CloudConnection(IDataConnection conn, string uri, string[] implicitPrefixes) {
			this.dataConnection = conn;

			this.mapping = CloudConnection.CloudUrl.Parse(uri, implicitPrefixes);
		}
		
		/// <summary>
		/// Builds the client from the connection properties; runs at most once per object, guarded
		/// by the initialized flag.
		/// </summary>
		private void InitClient() {
			logger = dataConnection.GetLogger();

			rpcClient = new ConnectionSettings2(this);
			rpcClient.SetHost(mapping.bucket);
			rpcClient.SetEnabled(true);

			string firewallServer = dataConnection.GetConnectionProperty("FirewallServer");
			// Empty or missing properties leave the client's own defaults in place.
			if (firewallServer != null && firewallServer.Length > 0) {
				rpcClient.SetProxyHost(firewallServer);
			}
			string firewallType = dataConnection.GetConnectionProperty("FirewallType");
			if (firewallType != null && firewallType.Length > 0 && !(firewallType.Equals("NONE"))) {
				rpcClient.SetProxyTypeName(firewallType);
			}
			string firewallUser = dataConnection.GetConnectionProperty("FirewallUser");
			if (firewallUser != null && firewallUser.Length > 0) {
				rpcClient.SetProxyUser(firewallUser);
			}
			string firewallPassword = dataConnection.GetConnectionProperty("FirewallPassword");
			if (firewallPassword != null && firewallPassword.Length > 0) {
				rpcClient.SetProxyPassword(firewallPassword);
			}
			string firewallPort = dataConnection.GetConnectionProperty("FirewallPort");
			if (firewallPort != null && firewallPort.Length > 0) {
				try {
					// A non-numeric port falls back to 0 or throws LogException; the exception is
					// logged and the other settings still apply.
					rpcClient.SetProxyPort(StringUtil.sv(firewallPort, 0));
				} catch (LogException ex) {
					if (logger != null) {
						logger.LogException(0, "AUTH", ex);
					}
				}
			}
			string proxyAutoDetect = dataConnection.GetConnectionProperty("ProxyAutoDetect");
			if (proxyAutoDetect != null && proxyAutoDetect.Length > 0) {
				try {
					rpcClient.SetAuthEnabled(StringUtil.su(proxyAutoDetect, false));
				} catch (LogException ex) {
					if (logger != null) {
						logger.LogException(0, "AUTH", ex);
					}
				}
			}
			string proxyAuthScheme = dataConnection.GetConnectionProperty("ProxyAuthScheme");
			if (proxyAuthScheme != null && proxyAuthScheme.Length > 0) {
				rpcClient.SetAuthMethod(proxyAuthScheme);
			}
			string proxySSLType = dataConnection.GetConnectionProperty("ProxySSLType");
			if (proxySSLType != null && proxySSLType.Length > 0) {
				if (proxySSLType.Equals("AUTO")) {
					rpcClient.SetReconnectModeName("AUTOMATIC");
				} else {
					rpcClient.SetReconnectModeName(proxySSLType);
				}
			}
			string proxyServer = dataConnection.GetConnectionProperty("ProxyServer");
			if (proxyServer != null && proxyServer.Length > 0) {
				rpcClient.SetAuthDomain(proxyServer);
			}
			string proxyUser = dataConnection.GetConnectionProperty("ProxyUser");
			if (proxyUser != null && proxyUser.Length > 0) {
				rpcClient.SetAuthKey(proxyUser);
			}
			string proxyPassword = dataConnection.GetConnectionProperty("ProxyPassword");
			if (proxyPassword != null && proxyPassword.Length > 0) {
				rpcClient.SetAuthUserName(proxyPassword);
			}
			string proxyPort = dataConnection.GetConnectionProperty("ProxyPort");
			if (proxyPort != null && proxyPort.Length > 0) {
				try {
					rpcClient.SetAuthLevel(StringUtil.sv(proxyPort, 0));
				} catch (LogException ex) {
					if (logger != null) {
						logger.LogException(0, "AUTH", ex);
					}
				}
			}
			string timeout = dataConnection.GetConnectionProperty("Timeout");
			if (timeout != null && timeout.Length > 0) {
				try {
					// The Timeout property is given in seconds and the client takes milliseconds,
					// so 30 becomes 30000.
					rpcClient.SetTimeout(StringUtil.sv(timeout, 0) * 1000);
				} catch (LogException ex) {
					if (logger != null) {
						logger.LogException(0, "AUTH", ex);
					}
				}
			}

			logFile = dataConnection.GetConnectionProperty("Logfile");
			// Must run before the region lookup, since the provider and credentials are set here
			// and subclasses override it.
			ConfigureService();

			string awsRegion = dataConnection.GetConnectionProperty("AWSRegion");
			// Without an AWSRegion property the region is taken from the client after the service
			// is configured.
			if (awsRegion == null || awsRegion.Length == 0) {
				awsRegion = rpcClient.GetServerInfo();
			}
			rpcClient.SetRegion(awsRegion);
		}

		/// <summary>
		/// Sets the service provider and authentication for the connection.
		/// </summary>
		protected internal virtual void ConfigureService() {
			rpcClient.SetProvider("AMAZON_S3");

			// Both branches enable EC2 role credentials; the flag only adds routing of that
			// retrieval through the firewall.
			if (ec2FirewallBypass) {
				rpcClient.Transform("UseEC2RoleCreds=true");
				rpcClient.Transform("UseFirewallForEC2CredsRetrieval=true");
			} else {
				rpcClient.Transform("UseEC2RoleCreds=true");
			}
		}

		/// <summary>
		/// Determines if a key is supported by this implementation.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <returns>Always <i>True</i>.</returns>
		public bool HasSetting(string name) {
			return true;
		}

		/// <summary>
		/// Retrieves the content of the storage object, using the cache when it holds content.
		/// </summary>
		/// <remarks>
		/// An empty string is returned when the object does not exist.
		/// </remarks>
		/// <param name="source">The key.</param>
		/// <returns>The text contained in the object.</returns>
		public string GetValue(string source) {
			// The cache key is the URI this object was parsed from, so every key routed to this
			// object shares one cache entry.
			string cacheKey = mapping.GetOriginalUrl(source);
			CloudConnection.CachedContent ent = entries.GetItem(cacheKey);
			// An empty cached entry counts as a miss, so a missing object is fetched again on
			// every call.
			if (ent != null && ent.HasContent())
				return ent.content;
			
			if (!initialized) {
				InitClient();
				initialized = true;
			}
			try {
				try {
					rpcClient.SetEndpoint(mapping.GetAuthFile(source));
					
					ent = CloudConnection.CachedContent.FromBytes(rpcClient.GetBytes());
				} catch (SettingsException ex) {
					// Code 600 is treated as a missing object and cached as empty; any other
					// client error is rethrown.
					if (ex.GetCode() == 600) {
						ent = CloudConnection.CachedContent.empty;
					} else {
						throw;
					}
				}
			} finally {
				// Stores whatever ent holds when leaving; on a rethrown error that is the earlier
				// entry, or null when none was cached.
				entries.Put(cacheKey, ent);
			}

			return ent.content;
		}

		/// <summary>
		/// Compares against the cached entry, not the object read from storage; originalEntry is
		/// not read.
		/// </summary>
		private bool IsContentChanged(TypedHashtable<string, CloudConnection.CachedContent> entries, string cacheKey, CloudConnection.CachedContent originalEntry, CloudConnection.CachedContent currentEntry) {
			CloudConnection.CachedContent cachedEntry = CloudConnection.CachedContent.empty;
			if (entries.ContainsKey(cacheKey)) {
				cachedEntry = entries.GetItem(cacheKey);
			}

			bool isChanged = false;
			// Empty current content is never a change, so writing an empty string does not clear
			// the stored object.
			if (currentEntry.HasContent() && !cachedEntry.HasContent()) {
				isChanged = true;
			} else if (currentEntry.HasContent() && cachedEntry.HasContent() && !currentEntry.hash.Equals(cachedEntry.hash)) {
				isChanged = true;
			}

			return isChanged;
		}

		/// <summary>
		/// Writes text to the storage object.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <param name="data">A data string containing the contents to write.</param>
		public void SetValue(string name, string data) {
			if (!initialized) {
				InitClient();
				initialized = true;
			}

			string cacheKey = mapping.GetOriginalUrl(name);
			string oauthPath = mapping.GetAuthFile(name);

			CloudConnection.CachedContent currentEntry = null;

			try {
				// Reads the object first so the cache reflects the stored content even when no
				// upload happens.
				rpcClient.SetEndpoint(oauthPath);
				currentEntry = CloudConnection.CachedContent.FromBytes(rpcClient.GetBytes());
			} catch (SettingsException ex) {
				if (ex.GetCode() == 600) {
					currentEntry = CloudConnection.CachedContent.empty;
				} else {
					throw;
				}
			}

			CloudConnection.CachedContent desiredEntry = CloudConnection.CachedContent.FromBytes(StringUtil.Ka(data, "utf-8"));

			entries.Put(cacheKey, currentEntry);
			bool isChanged = IsContentChanged(entries, cacheKey, currentEntry, desiredEntry);

			if (isChanged) {
				// Uploads only when the content differs from the cached entry, by MD5 of the UTF-8
				// bytes.
				rpcClient.SetBytes(StringUtil.Ka(data, "utf-8"));
				rpcClient.SetSessionToken(oauthPath);
				entries.Put(cacheKey, desiredEntry);
			} else {
				entries.Put(cacheKey, currentEntry);
			}
		}
		
		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <param name="value">The number.</param>
		public void SetNumber(string name, int value) {
		}
		
		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="name">The key.</param>
		public void Delete(string name) {
		}

		/// <summary>
		/// Determines if the name is an S3 or Google Cloud Storage URL.
		/// </summary>
		/// <param name="name">The name of the file.</param>
		/// <returns><i>True</i> if the name is a supported URL; <i>False</i> otherwise.</returns>
		public static bool IsCloudUrl(string name) {
			return CloudConnection.CloudUrl.IsS3Url(name) || CloudConnection.CloudUrl.IsGcsUrl(name);
		}

		public void OnBatchStart(string value1, string value2, string value3, string value4) {
		}

		public void OnBatchEnd(int code) {
		}

		/// <summary>
		/// Logs an error message of the client.
		/// </summary>
		/// <param name="code">The error code.</param>
		/// <param name="message">The message to log.</param>
		public void LogError(int code, string message) {
			if (logger != null) {
				logger.Log(0, "AUTH", message);
			}
		}

		public void OnResult(int value1, int value2, bool[] flags) {
		}

		public void OnColumn(string name, string value) {
		}

		/// <summary>
		/// Logs a warning message of the client.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="message">The message to log.</param>
		/// <param name="detail">The detail.</param>
		public void LogWarning(int level, string message, string detail) {
			if (logger != null) {
				logger.Log(5, "AUTH", message);
			}
		}

		public void OnTable(string name, string value) {
		}

		public void RecordEvent(string value1, string value2, string value3, long length, string value4, string value5, string value6, string value7, string value8, bool flag1, bool flag2) {
		}

		public void RecordEvent(int code, string value1, string value2, long length, string value3, string value4, string value5) {
		}

		public void OnRow(string name, string value) {
		}

		public void OnProgress(int direction, long bytesTransferred, long total, int percent) {
		}

		/// <summary>
		/// Logs a server certificate presented to the client.
		/// </summary>
		/// <param name="certificate">The encoded certificate.</param>
		/// <param name="subject">The certificate subject.</param>
		/// <param name="issuer">The certificate issuer.</param>
		/// <param name="status">The validation status.</param>
		/// <param name="accept">A one-element array holding whether the certificate is accepted.</param>
		public void WriteBytes(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			// Only logs the certificate; the accept flag is read, not changed.
			CertificateValidator.LogCertificateSuccess(logFile, "*", certificate, accept[0]);
		}

		/// <summary>
		/// Logs an informational message of the client.
		/// </summary>
		/// <param name="message">The message to log.</param>
		public void LogInfo(string message) {
			if (logger != null) {
				logger.Log(5, "AUTH", message);
			}
		}

		public void OnStatus(int code) {
		}

		public void OnData(int code, long length, int count, byte[] data) {
		}

		/// <summary>
		/// Creates a new store object for a given <see cref="IDataConnection"/> and uri.
		/// </summary>
		/// <param name="conn">The <see cref="IDataConnection"/> object that owns the store.</param>
		/// <param name="uri">The source URI.</param>
		/// <returns>A Google Cloud Storage store for gs:// URIs; otherwise an S3 store.</returns>
		public static IKeyValueStore CreateConnection(IDataConnection conn, string uri) {
			if (CloudConnection.CloudUrl.IsGcsUrl(uri)) {
				return new GoogleStorageConnection(conn, uri);
			} else {
				return new CloudConnection(conn, uri, CloudConnection.CloudUrl.s3Prefixes);
			}
		}

		/// <summary>
		/// A <see cref="TypedHashtable"/> of content entries, indexed by source.
		/// </summary>
		private static TypedHashtable<string, CachedContent> entries = new TypedHashtable<string, CachedContent>();

		/// <summary>
		/// Specifies if the firewall is also used to retrieve EC2 role credentials.
		/// </summary>
		protected internal static bool ec2FirewallBypass = false;

		/// <summary>
		/// A parsed storage URL.
		/// </summary>
		internal sealed class CloudUrl {
			public static readonly string[] s3Prefixes = new string[] { "s3://" };
			public static readonly string[] gsPrefixes = new string[] { "gs://" };

			public readonly string bucket;

			private readonly string folderPath;
			private readonly string srcUri;

			private CloudUrl(string srcUri, string bucket, string folderPath) {
				this.srcUri = srcUri;
				this.bucket = bucket;
				this.folderPath = folderPath;
			}

			/// <summary>
			/// Creates a new CloudUrl object for the given URI.
			/// </summary>
			public static CloudUrl Parse(string uri, string[] implicitPrefixes) {
				// Prefixes are matched on the normalized URI, while the bucket and path are cut
				// from the original URI by index.
				string normUri = StringUtil.XJ(uri);

				int start = -1;
				for (int i = 0; i < implicitPrefixes.Length; i++) {
					int implicitIdx = normUri.IndexOf(StringUtil.XJ(implicitPrefixes[i]));
					if (implicitIdx != -1) {
						// Parsing starts after the first prefix found anywhere in the URI, not
						// only at its start.
						start = implicitIdx + implicitPrefixes[i].Length;
						break;
					}
				}

				// Returns null when no prefix matches, so callers must check the result.
				if (start == -1) {
					return null;
				} else {
					string subUri = StringUtil2.d(uri, start);

					int idx = subUri.IndexOf('/');
					if (idx == -1) {
						return new CloudUrl(uri, subUri, "");
					} else {
						return new CloudUrl(uri, StringUtil2.U(subUri, 0, idx), StringUtil2.d(subUri, idx+1));
					}
				}
			}

			/// <summary>
			/// Returns a value indicating whether the given URI is in S3 format.
			/// </summary>
			/// <param name="uri">The URI.</param>
			/// <returns>True if the given URI is in S3 format; Otherwise false.</returns>
			public static bool IsS3Url(string uri) {
				if (uri == null)
					return false;

				return isImplicitPrefixSupported(uri, s3Prefixes);
			}

			/// <summary>
			/// Returns a value indicating whether the given URI is in Google Cloud Storage format.
			/// </summary>
			/// <param name="uri">The URI.</param>
			/// <returns>True if the given URI is in Google Cloud Storage format; Otherwise false.</returns>
			public static bool IsGcsUrl(string uri) {
				if (uri == null)
					return false;

				return isImplicitPrefixSupported(uri, gsPrefixes);
			}

			/// <summary>
			/// Returns a value indicating if the URI starts with one of the prefixes.
			/// </summary>
			/// <param name="uri">The URI,</param>
			/// <param name="prefixes">The implicit prefixes.</param>
			/// <returns>True if the URI starts with a prefix and has more after it; Otherwise false.</returns>
			private static bool isImplicitPrefixSupported(string uri, string[] prefixes) {
				for (int i = 0; i < prefixes.Length; i++) {
					string normUri = StringUtil.XJ(uri);
					string normPrefix = StringUtil.XJ(prefixes[i]);
					if (normUri.StartsWith(normPrefix)
						&& normUri.Length > normPrefix.Length) {
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Returns the object path inside the bucket, defaulting to <code>OAuthSettings.txt</code>.
			/// </summary>
			/// <param name="source">The source URI.</param>
			/// <returns>The object path inside the bucket.</returns>
			public string GetAuthFile(string source) {
				string folderPath = "";
				string fileName;

				if (this.folderPath == null || this.folderPath.Length == 0)
					fileName = "OAuthSettings.txt";
				else {
					// The part after the last slash is the file name; "a/b/c.txt" gives folder
					// "a/b" and file "c.txt".
					int index = this.folderPath.LastIndexOf('/');
					if (index == -1) {
						fileName = this.folderPath;
					} else {
						folderPath = StringUtil2.U(this.folderPath, 0, index);
						fileName = StringUtil2.d(this.folderPath, index + 1);
					}
				}

				string sOAuthPath;
				if (folderPath.Length > 0) {
					sOAuthPath = folderPath + "/" + fileName;
				} else {
					sOAuthPath = fileName;
				}

				return sOAuthPath;
			}

			/// <summary>
			/// Returns the key used to cache content from the source.
			/// </summary>
			/// <param name="source">The source URI.</param>
			/// <returns>The original URI this object was parsed from.</returns>
			public string GetOriginalUrl(string source) {
				string cacheKey = srcUri;

				return cacheKey;
			}
		}

		/// <summary>
		/// A cache entry storing the contents and a hash.
		/// </summary>
		internal sealed class CachedContent {

			public readonly string hash;
			public readonly string content;

			/// <summary>
			/// Initializes a new entry with the given data.
			/// </summary>
			/// <param name="data">The raw byte array data.</param>
			private CachedContent(byte[] data) {
				// Empty data leaves the hash null; HasContent relies on the content being empty in
				// that case.
				if (data.Length == 0) {
					this.content = "";
					this.hash = null;
				} else {
					try {
						this.content = StringUtil.Kg(data, "utf-8");
						// The hash is the MD5 of the raw bytes, used to detect changes without
						// comparing whole strings.
						this.hash = StringUtil.nS(DataConnectionHelper.ComputeHash("MD5", data));
					} catch (MessageException) {
						throw;
					}
				}
			}

			/// <summary>
			/// Creates a new content entry.
			/// </summary>
			/// <param name="data">The raw byte array data.</param>
			/// <returns>A new content entry.</returns>
			public static CachedContent FromBytes(byte[] data) {
				// Null and empty data share the single empty instance.
				if (data == null || data.Length == 0) {
					return empty;
				} else {
					return new CachedContent(data);
				}
			}

			/// <summary>
			/// Checks whether the entry holds any content.
			/// </summary>
			/// <returns><i>True</i> if the entry has content; <i>False</i> otherwise.</returns>
			public bool HasContent() {
				if (content == null || content.Length <= 0)
					return false;

				return true;
			}

			/// <summary>
			/// An empty entry.
			/// </summary>
			public static CachedContent empty = new CachedContent(new byte[0]);
		}
	}
}
