/*
 * Ties a connection's settings to a shared on-disk session store. The constructor picks a folder
 * and derives a key with ComputeSessionKey, so connections with identical settings get the same
 * key and folder. It then opens a SharedStorageSession under that key. FetchResponse and
 * SendRequest read and write named ResultRow entries, each bracketed by calls on that storage.
 * ParseLoginResponse turns a login reply into a row of underscore-prefixed session keys.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class SessionConnection {
    	private String sessionKey;
    	private SharedStorageSession storage;
    	public SessionConnection(IDataConnection connection) {
    		String location = connection.GetConnectionProperty("Location");
            // Without a Location property, the folder is a "Snowflake" subfolder of the system
            // temp path. EnsureDirectory runs for either choice before the store opens.
            if ((Utilities.IsNullOrEmpty(location))) {
    			location = Utilities.CombinePath(Path.GetTempPath(), "Snowflake");
    		}
    		Utilities.EnsureDirectory(location);

    		String key = ComputeSessionKey(connection);
    		// sessionKey is the key's full path in the folder, while the store is opened with the
    		// bare key, the folder and 30.
    		sessionKey = Utilities.CombinePath(location, key);
    		storage = SharedStorageSession.Open(key, location, 30);
    	}
    	public virtual String GetSessionKey() {
    		String key = sessionKey;
    		return key;
    	}
    	public virtual ResultRow FetchResponse(String name) {
    		try {
    			// ReleaseLock is in finally, so it runs whether Get returns or throws.
    			storage.AcquireLock();
    			return storage.Get(name);
    		} finally {
    			storage.ReleaseLock();
    		}
    	}
    	public virtual void SendRequest(String name, ResultRow value) {
    		try {
    			// ReleaseStorage is in finally, so it runs even when Put throws.
    			storage.ExtendLock();
    			storage.Put(name, value);
    		} finally {
    			storage.ReleaseStorage();
    		}
    	}
    	public static ResultRow ParseLoginResponse(ResultRow response) {
    		ResultRow session = RecordFactory.CreateEmpty();
    		// A "success" value that does not parse strictly as true, with false as the fallback,
    		// takes the error branch.
    		if ((Utilities.ParseBoolStrict(response.uT("success"), false))) {
    			session.Tn("_sessiontoken", response.uT("data.token"));
    			session.Tn("_mastertoken", response.uT("data.mastertoken"));
    			// The login time is taken locally as the current Unix time in milliseconds, not
    			// from the reply.
    			session.Tn("_sessionlogintime", Utilities.LongToString(SystemUtil.GetUnixTimeMilliseconds()));
    			session.Tn("_validityinseconds", response.uT("data.validityinseconds"));
    			session.Tn("_mastervalidityinseconds", response.uT("data.masterValidityInSeconds"));
    			session.Tn("_sessionwarehouse", response.uT("data.sessioninfo.warehousename"));
    			session.Tn("_sessiondatabase", response.uT("data.sessioninfo.databasename"));
    			session.Tn("_sessionschema", response.uT("data.sessioninfo.schemaname"));
    			session.Tn("_sessionid", response.uT("data.sessionId"));
    			
    			// Names and values are paired by index: entry i of "data.parameters.name" decides
    			// which key entry i of "data.parameters.value" is stored under. Names are matched
    			// case-insensitively, and any other name is skipped.
    			Int32 parameterCount = response.uF("data.parameters.name");
    			for (Int32 index = 0; index < parameterCount; index++) {
    				String name = response.TX("data.parameters.name", index);
    				if ((Utilities.EqualsIgnoreCase(name, "JDBC_TREAT_DECIMAL_AS_INT"))) {
    					session.Tn("_jdbc_treat_decimal_as_int", response.TX("data.parameters.value", index));
    				}else if ((Utilities.EqualsIgnoreCase(name, "CLIENT_TIMESTAMP_TYPE_MAPPING"))) {
    					session.Tn("_client_timestamp_mapping", response.TX("data.parameters.value", index));
    				}else if ((Utilities.EqualsIgnoreCase(name, "CLIENT_STAGE_ARRAY_BINDING_THRESHOLD"))) {
    					session.Tn("_client_binding_threshold", response.TX("data.parameters.value", index));
    				}
    			}
    		}else {
    			String errorCode = "CoreException";
    			String format = "[{0}] {1}";
    			// Example: code "12" and message "Bad login" give "[12] Bad login".
    			String[] args = {response.uT("code"), response.uT("message")};
    			throw new DetailedException(errorCode, Utilities.FormatWithArgs(format, args));
    		}
    		return session;
    	}
    	/// <summary>
    	/// url, user and authscheme are each followed by ";". password and ssoidp get a ";" only
    	/// when non-empty. privatekey, warehouse, database, schema and ignorecase are appended
    	/// without separators when non-empty. The UTF-8 bytes go to CryptoHelper.r with "SHA256",
    	/// and the result is hex-encoded. Any exception becomes the DetailedException below.
    	/// </summary>
    	private static String ComputeSessionKey(IDataConnection connection) {
    		try {
    			TextBuilder keySource = new TextBuilder();
    			keySource.uS(connection.GetConnectionProperty("url")).uS(";");
    			keySource.uS(connection.GetConnectionProperty("user")).uS(";");
    			keySource.uS(connection.GetConnectionProperty("authscheme")).uS(";");
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("password")))) {
    				keySource.uS(connection.GetConnectionProperty("password")).uS(";");
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ssoidp")))) {
    				keySource.uS(connection.GetConnectionProperty("ssoidp")).uS(";");
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("privatekey")))) {
    				keySource.uS(connection.GetConnectionProperty("privatekey"));
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("warehouse")))) {
    				keySource.uS(connection.GetConnectionProperty("warehouse"));
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("database")))) {
    				keySource.uS(connection.GetConnectionProperty("database"));
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("schema")))) {
    				keySource.uS(connection.GetConnectionProperty("schema"));
    			}
    			if ((!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ignorecase")))) {
    				keySource.uS(connection.GetConnectionProperty("ignorecase"));
    			}
    			Byte[] hash = CryptoHelper.r("SHA256", Utilities.GetUtf8Bytes(keySource.ToString()));
    			String key = Utilities.ToUtf8StringOrNull(Utilities.EncodeHex(hash, true));
    			return key;
    		}catch (Exception) {
    			throw new DetailedException("CoreException", "Specify the url, user, password and auth scheme to authenticate to Snowflake.");
    		}
    	}
    }
}
