/*
 * Hands out database connections, keeping one ConnectionPool per pool name in a static map when
 * the connection properties enable pooling and opening a fresh unpooled connection otherwise.
 * Acquire derives the pool name from the driver string and optional client info, parses pool
 * settings, and creates the pool on first use under syncRoot; ReleaseConn returns a connection to
 * its pool or closes it. A static timer calls CleanupPools every CheckInterval milliseconds to
 * prune expired connections, and ClearPool or ClearAll shut pools down and drop them. All
 * instances share the static map, lock and timer.
 */
using System;
using System.Collections;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions {

	internal class ConnectionPoolManager : IConnectionPool {
		public static readonly string UseConnectionPoolingKey = "useconnectionpooling";
		public static readonly string PoolMaxSizeKey = "poolmaxsize";
		public static readonly string PoolMinSizeKey = "poolminsize";
		public static readonly string PoolWaitTimeKey = "poolwaittime";
		public static readonly string ConnectionLifetimeKey = "connectionlifetime";
		public static readonly string PoolIdleTimeoutKey = "poolidletimeout";
		
		/// <summary>
		/// Milliseconds used as both the first delay and the period of the cleanup timer.
		/// </summary>
		private static readonly int CheckInterval = 3000;
		
		private static ConnectionPoolManager instance;
		private static object syncRoot = new object();
		private static System.Threading.Timer poolKeeper;
		private static TypedHashtable<string, ConnectionPool> pools = new TypedHashtable<string, ConnectionPool>();

		/// <summary>
		/// The timer starts when the type is first used, independent of any instance.
		/// </summary>
		static ConnectionPoolManager() {
			poolKeeper = new System.Threading.Timer(new TimerCallback(CleanupPools), null, CheckInterval, CheckInterval);
		}

		private IRecordSource connectionSource = null;

		public ConnectionPoolManager() {
		}

		/// <summary>
		/// Double-checked creation: the unlocked test skips the lock once the instance exists, and
		/// the second test under syncRoot stops two threads from both creating one.
		/// </summary>
		public static ConnectionPoolManager GetInstance() {
			if(instance == null){
				lock(syncRoot) {
					if(instance == null){
						instance = new ConnectionPoolManager();
					}
				}
			}
			return instance;
		}
		
		public ConnectionPool FindPool(string poolName) {
			ConnectionPool ret = null;

			// Returns null for a null name or an unregistered one, so callers must check the
			// result.
			if(poolName != null && pools.ContainsKey(poolName)) {
				ret = pools.GetItem(poolName);
			}

			return ret;
		}

		public IDataConnection Acquire(string connString, string driverClassName) {
			return this.Acquire(connString, driverClassName, (PropertyMap)null);
		}
		
		public IDataConnection Acquire(string connString, string driverClassName, PropertyMap clientInfo) {
			string poolName = MakePoolName(driverClassName, clientInfo);
			ConnectionPool pool = null;
			// The first lookup is done without the lock; the repeated lookup under syncRoot
			// catches a pool another thread registered in the meantime.
			if(pools.ContainsKey(poolName)) {
				pool = pools.GetItem(poolName);
			} else {
				lock(syncRoot) {
					if(pools.ContainsKey(poolName)){
						pool = pools.GetItem(poolName);
					} else {
						PropertyMap connectProperties = GetConnectionProperties(driverClassName);
						connectProperties = GetEffectiveProperties(connectProperties, clientInfo);
						PoolSettings poolInfo = ParsePoolSettings(connectProperties);
						// With pooling disabled no pool is registered, so every later Acquire for
						// this name takes the lock and parses the settings again.
						if(!poolInfo.PoolingEnabled) {
							pool = null;
						} else {				
							pool = new ConnectionPool(connString, poolName, driverClassName, connectProperties, poolInfo, connectionSource);
							// The new pool is added to a fresh map holding every existing entry,
							// and the shared reference is then replaced instead of inserting into
							// the map in place.
							TypedHashtable<string, ConnectionPool> newPools = new TypedHashtable<string, ConnectionPool>();
							IObjectHolder keyset = pools.GetKeyList();
							while(keyset.IsDirty()) {
								string temp = (string)keyset.GetObject();
								newPools.SetItem(temp, pools.GetItem(temp));
							}
							newPools.SetItem(poolName, pool);
							pools = newPools;
						}
					}
				}
			}
			if(pool == null){
				// if off the connection pooling
				PropertyMap connectProperties = DataHelper.ParseQueryParameters(driverClassName);
				connectProperties = GetEffectiveProperties(connectProperties, clientInfo);

				// The unpooled connection comes from the connection string, or from
				// connectionSource when one is set, and receives every effective property before
				// Open.
				PooledConnection noPoolConnection = null;
				if (this.connectionSource == null) {
					noPoolConnection = new PooledConnection(connString);
				} else {
					noPoolConnection = (PooledConnection)this.connectionSource.ReadRecord();
				}
				
				noPoolConnection.SetAlternateLocation(driverClassName);
				noPoolConnection.SetDefaultLocation(poolName);
				
				IObjectHolder keys = connectProperties.GetKeys();
				while(keys.IsDirty()) {
					string key = (string)keys.GetObject();
					object value = connectProperties.GetValue(key);
					noPoolConnection.SetConnectionPropertyValue(key, value);
				}
				noPoolConnection.Open();
				return noPoolConnection;
			} else {
				PooledConnection pConn = null;
				// If the pool was shut down, for example by ClearPool between the lookup and this
				// call, Acquire is repeated; the name is then gone from the map, so a new pool is
				// made. A null from a running pool is returned as is.
				if(!pool.IsShutdown())
					pConn = pool.GetConnection();
				if(pConn == null && pool.IsShutdown())
					return Acquire(connString, driverClassName, clientInfo);
				return pConn;
			}
		}
		
		/// <summary>
		/// Null returns at once; a connection with no pool is closed unless already idle.
		/// </summary>
		public void ReleaseConn(IDataConnection conn) {
			PooledConnection poolConn = (PooledConnection)conn;
			if(poolConn == null)
				return;
			ConnectionPool pool = poolConn.GetPool();
			if(pool != null)
				pool.ReleaseConnection(poolConn);
			else if(poolConn.GetState() != PooledConnection.StateIdle)
				poolConn.Close();
		}


		public void ClearAll() {
			// This locks on syncRoot, the same lock Acquire takes while it swaps the map.
			lock(syncRoot) {
				IObjectHolder keyset = pools.GetKeyList();
				while(keyset.IsDirty()) {
					string temp = (string)keyset.GetObject();
					this.ClearPool(temp);
				}
			}
		}

		/// <summary>
		/// The key is a pool name, which equals the driver string only when no client info was
		/// given. Shutdown comes before removal so an Acquire still holding this pool sees
		/// IsShutdown and retries; idle connections are cleared last.
		/// </summary>
		public void ClearPool(string driverClassName) {
			if(driverClassName == null)
				return;
			lock(syncRoot) {
				if(pools.ContainsKey(driverClassName)) {
					ConnectionPool pool = pools.GetItem(driverClassName);
					pool.Shutdown();
					pools.RemoveItem(driverClassName);
					pool.ClearIdle();
				}
			}
		}


		/// <summary>
		/// Timer callback; holding syncRoot keeps pruning from overlapping pool creation or
		/// removal.
		/// </summary>
		public static void CleanupPools(object args) {
			lock(syncRoot) {
				if(pools.Count == 0)
					return;
				ICollection values = pools.Values;
				foreach (object pool in values) {
					((ConnectionPool) pool).PruneExpired();
				}
			}
		}

		/// <summary>
		/// With no client info the pool name is the driver string itself. Otherwise each key with a
		/// non-null, non-empty value is hashed with that value, or with the value's hash code when
		/// it is not a string, and the hash is appended to the driver string.
		/// </summary>
		private static string MakePoolName(string driverClassName, PropertyMap clientInfo) {
			if(clientInfo == null || clientInfo.GetCount() == 0) {
				return driverClassName;
			} else {
				StreamHasher hasher = new StreamHasher();
				IObjectHolder e = clientInfo.GetKeys();
				while(e.IsDirty()) {
					string key = (string)e.GetObject();
					object value = clientInfo.GetValue(key);
					if(value == null || "".Equals(value))
						continue;
					else if (value is string) {
						hasher.WriteString(key);
						hasher.WriteString((string)value);
					} else {
						hasher.WriteString(key);
						hasher.WriteString(value.GetHashCode().ToString());
					}
				}
				return driverClassName + hasher.Finish();
			}
		}
		
		internal static PoolSettings ParsePoolSettings(PropertyMap connectProperties) {
			// Pooling is off unless useconnectionpooling parses as true, and then the settings are
			// fixed at size 1 and zero times.
			bool useConnPool = Utilities.ParseBoolStrict((string)connectProperties.GetValue(UseConnectionPoolingKey), false);
			if(!useConnPool) {
				return new PoolSettings(1, 1, 0, 0, 0, false);
			}
			int poolMinSize = Utilities.ParseIntOrDefault((string)connectProperties.GetValue(PoolMinSizeKey), 1);
			int poolSize = Utilities.ParseIntOrDefault((string)connectProperties.GetValue(PoolMaxSizeKey), 100);
			// Lifetime, idle timeout and wait time are read in seconds and kept in milliseconds;
			// an unset wait time gives 60 * 1000 = 60000.
			int poolConnectionLifetime = Utilities.ParseIntOrDefault((string)connectProperties.GetValue(ConnectionLifetimeKey), 0) * 1000;
			int poolConnectionIdleTimeOut = Utilities.ParseIntOrDefault((string)connectProperties.GetValue(PoolIdleTimeoutKey), 0) * 1000;
			int poolWaitTime = Utilities.ParseIntOrDefault((string)connectProperties.GetValue(PoolWaitTimeKey), 60) * 1000;
			// Example: poolminsize 10 with poolmaxsize 5 gives a minimum of 5.
			if(poolMinSize > poolSize)
				poolMinSize = poolSize;
			return new PoolSettings(poolMinSize, poolSize, poolConnectionIdleTimeOut, poolConnectionLifetime, poolWaitTime, true);
		}
		
		/// <summary>
		/// Client info only adds keys the connection properties lack, so a driver-string value wins
		/// for the same key; with null client info the input map itself is returned.
		/// </summary>
		private PropertyMap GetEffectiveProperties(PropertyMap connectProperties, PropertyMap clientInfo){
			if(clientInfo == null)
				return connectProperties;
			IObjectHolder iter = clientInfo.GetKeys();
			PropertyMap ret = new PropertyMap(connectProperties);
			while(iter.IsDirty()) {
				string element = (string)iter.GetObject();
				if(!connectProperties.ContainsKey(element)){
					ret.ReplaceValue(element, clientInfo.GetValue(element));
				}
			}
			return ret;
		}
		
		private static PropertyMap GetConnectionProperties(string driverClassName) {
			PropertyMap ret = new PropertyMap();
			PropertyMap properties = DataHelper.ParseQueryParameters(driverClassName);
			IObjectHolder e = properties.GetKeys();
			while(e.IsDirty()) {
				string name = (string)e.GetObject();
				object value = properties.GetValue(name);
				// Removing spaces lets a key written as "pool max size" match PoolMaxSizeKey.
				name = name.Replace(" ", string.Empty);
				ret.ReplaceValue(name, value);
			}
			return ret;
		}
	}
}
