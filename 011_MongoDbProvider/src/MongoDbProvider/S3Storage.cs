using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MongoDbProvider {
	internal class S3Storage : IKeyValueStore, IBinaryWriterA {

		/// <summary>
		/// Records a held lock: the caller's key, the object path holding its value and the derived
		/// lock path.
		/// </summary>
		internal sealed class LockEntry {
			public readonly String path;
			public readonly String handle;
			public readonly String lockPath;

			public LockEntry(String key, String scope, String file) {
				this.path = key;
				handle = scope;
				lockPath = file;
			}
		}

		internal sealed class StorageLocation {
			public static readonly String[] S3Prefixes = new String[] { "s3://" };
			public static readonly String[] GsPrefixes = new String[] { "gs://" };

			public readonly String bucket;
			private readonly String objectPath;

			private StorageLocation(String u, String r) {
				bucket = u;
				objectPath = r;
			}

			public static StorageLocation Parse(String a, String[] b) {

				String stringA = StringUtil.ca(a);
				int stringPos = -1;
				for (int i = 0; i < b.Length; i++) {
					int pos = stringA.IndexOf(StringUtil.ca(b[i]));
					if (pos != -1) {
						// The prefix's own length is added, so the split starts right after it.
						stringPos = pos + b[i].Length;
						break;
					}
				}

                StorageLocation rz;
                if (stringPos == -1) {
					rz = null;
				}
				else {
					String uuid = a.Substring(stringPos);

					int slashPos = uuid.IndexOf('/');
					if (slashPos == -1) {
						rz = new StorageLocation(uuid, "");
					}
					else {
						rz = new StorageLocation(uuid.Substring(0, slashPos), uuid.Substring(slashPos + 1));
					}
				}
				StorageLocation result = rz;
				return result;
			}

			public static bool HasS3Prefix(String st) {
				bool result;
				if (st == null) {
					result = false;
				} else {
					result = StartsWithAny(st, S3Prefixes);
				}
				return result;
			}

			public static bool HasGoogleStoragePrefix(String st) {
				bool result;
				if (st == null) {
					result = false;
				}
				else {
					result = StartsWithAny(st, GsPrefixes);
				}
				return result;
			}

			private static bool StartsWithAny(String st, String[] checks) {
				for (int i = 0; i < checks.Length; i++) {
					String stLower = StringUtil.ca(st);
					String checkLower = StringUtil.ca(checks[i]);
					if (stLower.StartsWith(checkLower) && stLower.Length > checkLower.Length) {
						return true;
					}
				}
				return false;
			}


			/// <summary>
			/// Rebuilds objectPath from its last directory and file name: an empty path gives
			/// OAuthSettings.txt, dir/t.txt stays dir/t.txt and /t.txt becomes t.txt.
			/// </summary>
			public String GetOAuthSettingsPath(String uuid) {
                String file;
                String dir = "";

				if (objectPath == null || objectPath.Length == 0) {
					file = "OAuthSettings.txt";
				}
				else {
					int slashPos = objectPath.LastIndexOf('/');
					if (slashPos == -1) {
						file = objectPath;
					}
					else {
						dir = objectPath.Substring(0, slashPos);
						file = objectPath.Substring(slashPos + 1);
					}
				}

				String result;
				if (dir.Length > 0) {
					result = dir + "/" + file;
				}
				else {
					result = file;
				}
				return result;
			}

			/// <summary>
			/// Swaps the extension after the last dot for .lock: dir/t.txt gives dir/t.lock, and t
			/// gives t.lock.
			/// </summary>
			public String GetLockFilePath(String uuid) {
				String file = GetOAuthSettingsPath(uuid);

				int dotPos = file.LastIndexOf('.');

				String result;
				if (dotPos != -1) {
					result = file.Substring(0, dotPos) + ".lock";
				}
				else {
					result = file + ".lock";
				}
				return result;
			}
		}

		/// <summary>
		/// Shared by every instance and read each time ConfigureS3Auth runs.
		/// </summary>
		protected internal static bool UseFirewallForEc2 = false;

		protected internal readonly S3Client settings;
		protected internal IDataConnection connection;
		private readonly StorageLocation location;
		private readonly ILogger logger;

		private readonly String logFile;

		/// <summary>
		/// Locks this instance holds, searched by exact key match.
		/// </summary>
		private ItemList<LockEntry> locks = new ItemList<LockEntry>();

		protected internal S3Storage(IDataConnection connection, String uuid, String[] storages) {
			this.connection = connection;
			logger = connection.GetLogger();

			// The location must carry one of the given prefixes, because Parse returns null
			// otherwise and location.bucket is read just below.
			location = StorageLocation.Parse(uuid, storages);

			// The client receives this instance, whose On* methods pass some of its messages to
			// the logger.
			settings = new S3Client(this);
			settings.SetAccessKeyId(location.bucket);
			settings.SetVerifyCertificate(true);
			// Each connection property below is applied only when present and non-empty, so unset
			// properties keep the client's defaults.
			String firewallServer = connection.GetConnectionProperty("FirewallServer");
			if (firewallServer != null && firewallServer.Length > 0) 
				settings.SetProxyHost(firewallServer);

			String firewallType = connection.GetConnectionProperty("FirewallType");
			if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE")) 
				settings.SetProxyTypeByName(firewallType);

			String firewallUser = connection.GetConnectionProperty("FirewallUser");
			if (firewallUser != null && firewallUser.Length > 0) 
				settings.SetProxyUser(firewallUser);

			String firewallPassword = connection.GetConnectionProperty("FirewallPassword");
			if (firewallPassword != null && firewallPassword.Length > 0) 
				settings.SetProxyPassword(firewallPassword);

			String firewallPort = connection.GetConnectionProperty("FirewallPort");
			if (firewallPort != null && firewallPort.Length > 0) {
				// Here and in the other numeric properties, a ResolverException is logged when a
				// logger exists and leaves the setting unapplied instead of failing the
				// constructor.
				try {
					settings.SetProxyPort(StringUtil.eD(firewallPort, 0));
				} catch (ResolverException ex) {
					if (logger != null) {
						logger.LogException(0, "S3", ex);
                    }
				}
			}

			String proxyAutoDetect = connection.GetConnectionProperty("ProxyAutoDetect");
			if (proxyAutoDetect != null && proxyAutoDetect.Length > 0) {
				try {
					settings.SetPathStyle(StringUtil.ev(proxyAutoDetect, false));
				} catch (ResolverException ex) {
					if (logger != null) {
						logger.LogException(0, "S3", ex);
                    }
				}
			}

			String proxyAuthScheme = connection.GetConnectionProperty("ProxyAuthScheme");
			if (proxyAuthScheme != null && proxyAuthScheme.Length > 0) 
				settings.SetAuthTypeByName(proxyAuthScheme);

			String proxySSLType = connection.GetConnectionProperty("ProxySSLType");
			if (proxySSLType != null && proxySSLType.Length > 0) {
				// AUTO is translated to the client's AUTOMATIC; any other value is passed by name
				// unchanged.
				if (proxySSLType.Equals("AUTO")) {
					settings.SetSigningModeByName("AUTOMATIC");
				} else {
					settings.SetSigningModeByName(proxySSLType);
				}
			}

			String proxyServer = connection.GetConnectionProperty("ProxyServer");
			if (proxyServer != null && proxyServer.Length > 0) 
				settings.SetRegionName(proxyServer);

			String proxyUser = connection.GetConnectionProperty("ProxyUser");
			if (proxyUser != null && proxyUser.Length > 0) 
				settings.SetEncryptionType(proxyUser);

			String proxyPassword = connection.GetConnectionProperty("ProxyPassword");
			if (proxyPassword != null && proxyPassword.Length > 0) 
				settings.SetCustomEndpoint(proxyPassword);

			String proxyPort = connection.GetConnectionProperty("ProxyPort");
			if (proxyPort != null && proxyPort.Length > 0) {
				try {
					settings.SetRetryCount(StringUtil.eD(proxyPort, 0));
				} catch (ResolverException ex) {
					if (logger != null) {
						logger.LogException(0, "S3", ex);
                    }
				}
			}

			String firewallTimeout = connection.GetConnectionProperty("Timeout");
			if (firewallTimeout != null && firewallTimeout.Length > 0) {
				try {
					// The property is read in seconds and passed as is, so "30" passes
					// 30.
					settings.SetTimeoutSeconds(StringUtil.eD(firewallTimeout, 0));
				} catch (ResolverException ex) {
					if (logger != null) {
						logger.LogException(0, "S3", ex);
                    }
				}
			}

			logFile = connection.GetConnectionProperty("Logfile");
			
			// Runs after all connection settings are applied and before the region, so overrides
			// such as GoogleStorage.ConfigureS3Auth see a configured client.
			ConfigureS3Auth();

			// Set optional region parameter
			String region = connection.GetConnectionProperty("AWSRegion");
			// Without AWSRegion, the client's last message is used as the region.
			if (region == null || region.Length == 0) {
				region = settings.GetLastMessage();
			}
			settings.SetRegion(region);
		}

		/// <summary>
		/// EC2 role credentials are turned on in both branches; UseFirewallForEc2 only adds the
		/// firewall option for retrieving them.
		/// </summary>
		protected internal virtual void ConfigureS3Auth() {
			settings.SetProviderTypeByName("AMAZON_S3");
			if (UseFirewallForEc2) {
				settings.Invoke("UseEC2RoleCreds=true");
				settings.Invoke("UseFirewallForEC2CredsRetrieval=true");
			}
			else {
				settings.Invoke("UseEC2RoleCreds=true");
			}
		}

		/// <summary>
		/// Reuses a lock taken earlier through AcquireLock2 and leaves it held. Otherwise it takes
		/// one with a 120000 ms timeout and releases it in finally, even when reading throws.
		/// </summary>
		public String ReadToken2(String key) {
			bool isNew = false;
			LockEntry rh = FindLock(key);
			if (null == rh) {
				rh = AcquireLock(key, 120000);
				isNew = true;
			}

			String value;
			try {
				settings.SetObjectKey(rh.handle);
				value = System.Text.Encoding.UTF8.GetString(settings.GetContent());
            }
			catch (S3ClientException obj) {
				// Error code 600 yields an empty string instead of an exception; every other
				// client error reaches the caller.
				if (obj.GetErrorCode() != 600) {
					throw obj;
                }
				value = "";
			}
			finally {
				if (isNew) {
					ReleaseLock2(key);
				}
            }
			return value;
		}

		/// <summary>
		/// Follows the same lock pattern as ReadToken2: only a lock taken here is released here.
		/// </summary>
		public void WriteToken2(String key, String value) {
			bool isNew = false;
			LockEntry rh = FindLock(key);
			if (null == rh) {
				rh = AcquireLock(key, 120000);
				isNew = true;
			}
			try {

				settings.SetContent(StringUtil.tY(value, "utf-8"));                	
				settings.SetBucket(rh.handle);

				// PURGE!
				settings.SetContent(new byte[] { });
			}
			finally {
				if (isNew) {
					ReleaseLock2(key);
				}
			}
		}

		/// <summary>
		/// The lock stays in the list until ReleaseLock2, so ReadToken2 and WriteToken2 calls in
		/// between neither take nor release it.
		/// </summary>
		public void AcquireLock2(String key, int timeout) {
			AcquireLock(key, timeout);
		}

		/// <summary>
		/// An unknown key returns quietly. The entry is removed before the remote call, so it is
		/// gone from the list even when all five attempts fail and the exception is thrown.
		/// </summary>
		public void ReleaseLock2(String key) {
			LockEntry rh = FindLock(key);
			if (null == rh) {
				return;
			}

			locks.Remove(rh);

			string msg;
			int tryCount = 0;
			// Each failed attempt is logged, and success on any attempt stops the loop.
			while (tryCount < 5) {
				try {
					settings.SetKeyPrefix(rh.lockPath);
					break;
				}
				catch (Exception ex) {
					++tryCount;
					if (logger != null) {
						logger.LogException(0, "S3", ex);
                    }
				}
			}

			if (tryCount >= 5) {
				msg = StringUtil.th("It failed to release lock {0}.", new string[] { rh.lockPath });
				throw new Exception(msg);
			}
		}

		public static bool IsS3Path(String location) {
			bool result = StorageLocation.HasS3Prefix(location) || StorageLocation.HasGoogleStoragePrefix(location);
			return result;
		}

		private LockEntry FindLock(String key) {
			int count;
			LockEntry rh = null;
			for (count = 0; count < locks.MW(); ++count) {
				rh = locks.sV(count);
				if (rh.path.Equals(key)) {
					break;
				}
			}

			// When no entry matched, rh still holds the last entry scanned, so it is reset to null
			// here.
			if (count == locks.MW()) {
				rh = null;
			}

			return rh;
		}

		/// <summary>
		/// A key already held returns its existing entry without touching the client.
		/// </summary>
		private LockEntry AcquireLock(String key, int it) {
			LockEntry rh = FindLock(key);
			if (null == rh) {
				rh = new LockEntry(key, location.GetOAuthSettingsPath(key), location.GetLockFilePath(key));

				int total = 0;
				int retry = 0;
				// Two error-600 results in a row end the loop. Any pass without that error resets
				// the count and adds 100 to total, so with it at 120000 the loop times out after
				// 1200 such passes. The outcomes 600, ok, 600, 600 move retry through 1, 0, 1, 2
				// and leave the loop.
				while (retry < 2) {
					try {
						settings.SetObjectKey(rh.lockPath);
					}
					catch (S3ClientException obj) {
						if (obj.GetErrorCode() == 600) {
							++retry;
							continue;
						}
						// Errors other than 600 leave the method without recording the lock.
						throw obj;
					}
					retry = 0;

					StringUtil.v(this, 100);
					total += 100;
					if (total >= it) {
						break;
					}
				}

				if (retry < 2) {
					// retry below 2 here means the loop ended by timeout; only a log entry is
					// written, when a logger is set.
					if (logger != null) {
						logger.Log(1, "S3", StringUtil.th("It has timed out to acquire lock {0} for S3 storage.", new string[] { rh.lockPath }));
					}
				}
				else {
					settings.SetBucket(rh.lockPath);
				}

				// The entry is recorded after a timeout too, so it counts as held until
				// ReleaseLock2.
				locks.Add(rh);
			}

			return rh;
		}

		public void OnProgress(String provId, String err, String errClass, String extInfo) {
		}

		public void OnRetry(int switching) {
		}

		/// <summary>
		/// The level argument is not used; every info message is logged at level 0.
		/// </summary>
		public void OnInfo(int level, String msg) {
			if (logger != null) {
				logger.Log(0, "S3", msg);
			}
		}

		public void OnBlockStatus(int old, int n, bool[] flagged) {
		}

		public void OnStatusText(String key, String value) {
		}

		/// <summary>
		/// Only failingFunction reaches the log, at level 2.
		/// </summary>
		public void OnWarning(int stackSize, String failingFunction, String Message) {
			if (logger != null) {
				logger.Log(2, "S3", failingFunction);
			}
		}

		public void OnHeader(String key, String value) {
		}

		public void OnTrace(String key, String param, String value, long slotNumber, String minimumOsBuild, String minimumOsVersion, String minimumOsServicePack, String microsoftKnowledgeBaseArticle, String port, bool minimumOsWorkstation, bool minimumOsSoftwareEnterprise) {
		}

		public void OnTrace(int key, String param, String value, long slotNumber, String minimumOsBuild, String minimumOsVersion, String minimumOsServicePack) {
		}

		public void OnNotice(String cmd, String method) {
		}

		public void OnTransfer(int sequence, long start, long end, int status) {
		}

		/// <summary>
		/// processed needs at least one element; it is set to true and passed on together with the
		/// Logfile connection property.
		/// </summary>
		public void WriteLogFile(byte[] data, String resource, String filename, String disposition, bool[] processed) {
			processed[0] = true;

			CertificateValidator.LogVerification(logFile, "*", data, processed[0]);
		}

		public void OnError(String message) {
			if (logger != null) {
				logger.Log(2, "S3", message);
			}
		}

		public void OnCode(int sequence) {
		}

		public void OnData(int seq, long bits, int numBits, byte[] data) {
		}

		public static IKeyValueStore Create(IDataConnection connection, String location) {
			IKeyValueStore result;
			if (StorageLocation.HasGoogleStoragePrefix(location)) {
				result = new GoogleStorage(connection, location);
			} 
			else {
				result = new S3Storage(connection, location, StorageLocation.S3Prefixes);
			}
			return result;
		}
	}
}
