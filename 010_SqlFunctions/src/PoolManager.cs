/*
 * Pools HTTP connections by scheme, host, port and optional credential parts, handing them out,
 * taking them back and closing stale ones. PoolManager is a process-wide singleton holding one
 * ResourcePool per cache key; pools are created on first use and never removed here. A timer
 * sweeps every pool each two seconds. Callers Acquire a connection, then Release it for reuse or
 * Discard it, and both route back through the pool named by the connection's URL. Each pool
 * mirrors its idle queue in availableCount and in a semaphore's count, while totalCount caps live
 * connections.
 */
namespace SqlFunctions {
    using System;
    internal class PoolManager {
        private static readonly int sweepInterval;
        private static readonly int maxPoolSize;
        private readonly object syncRoot = new object();
        private TypedHashtable<string, ResourcePool> pools = new TypedHashtable<string, ResourcePool>();
        private static long idleTimeout;
        private static PoolManager instance;
        private static object instanceLock;
        private static System.Threading.Timer sweepTimer;
        private static int idCounter;
        static PoolManager() {
            sweepInterval = 2000;
            maxPoolSize = 1000;
            idleTimeout = 180000L;
            // Must be assigned before the timer line below, which calls GetInstance, and
            // GetInstance locks on this object; lock on null throws ArgumentNullException.
            instanceLock = new object();
            idCounter = 0;
            // The first sweep runs after 2000 ms and then every 2000 ms on a thread-pool thread;
            // the static field keeps the timer referenced so it stays alive.
            sweepTimer = new System.Threading.Timer(new System.Threading.TimerCallback(GetInstance().SweepPools), null, sweepInterval, sweepInterval);
        }
        private PoolManager() {
        }
        public static PoolManager GetInstance() {
            if (instance == null) {
                lock (instanceLock) {
                    if (instance == null) {
                        instance = new PoolManager();
                    }
                }
            }
            return instance;
        }
        public static string BuildCacheKey(string url, string authorization, string credential, string certificate) {
            SqlTextBuilder builder = new SqlTextBuilder();
            builder.Append("U>");
            System.Uri uri = new System.Uri(url);
            builder.Append(uri.Scheme).Append("://").Append(uri.Host).Append(":").Append((object)uri.Port);
            if (authorization != null && authorization.Length > 0) {
                builder.Append("&A>").Append(authorization);
            }
            if (credential != null && credential.Length > 0) {
                builder.Append("&C>").Append(string.Concat(credential.GetHashCode()));
            }
            if (certificate != null && certificate.Length > 0) {
                builder.Append("&CS>").Append((object)certificate.GetHashCode());
            }
            return builder.ToString();
        }
        public static int NextId() {
            int id = System.Threading.Interlocked.Increment(ref idCounter);
            return id;
        }
        /// <summary>
        /// The pooled path may yield null when the pool is at its cap and nothing is returned in
        /// time. The unpooled path always builds a fresh connection with null in place of a key.
        /// </summary>
        public HttpConnection Acquire(string key, bool pooled) {
            HttpConnection connection = null;
            if (pooled) {
                ResourcePool pool = GetPool(key);
                connection = pool.Take();
            } else {
                connection = new HttpConnection(null, NextId());
            }
            if (connection != null) {
                connection.ResetTransferCount();
            }
            return connection;
        }
        /// <summary>
        /// A connection without a URL cannot be matched to a pool, so it is closed. Otherwise it
        /// goes back to the pool for its URL, which GetPool creates if needed.
        /// </summary>
        public void Release(HttpConnection connection) {
            string key = connection.GetUrl();
            if (key == null || key.Length == 0) {
                connection.Close();
            } else {
                ResourcePool pool = GetPool(key);
                pool.Return(connection);
            }
        }
        /// <summary>
        /// Routes like Release, but a pooled connection is closed and dropped from the pool's live
        /// count instead of being queued.
        /// </summary>
        public void Discard(HttpConnection connection) {
            string key = connection.GetUrl();
            if (key == null || key.Length == 0) {
                connection.Close();
            } else {
                ResourcePool pool = GetPool(key);
                pool.Invalidate(connection);
            }
        }
        /// <summary>
        /// Lookup and creation share one lock, so two threads asking for a new key get the same
        /// pool.
        /// </summary>
        private ResourcePool GetPool(string key) {
            lock (syncRoot) {
                if (pools.ContainsKey(key)) {
                    return pools.GetItem(key);
                }
                ResourcePool pool = new ResourcePool(key, idleTimeout, maxPoolSize);
                pools.Put(key, pool);
                return pool;
            }
        }
        /// <summary>
        /// Runs on the timer thread and holds syncRoot for the whole sweep, so GetPool waits until
        /// every pool has been checked.
        /// </summary>
        public void SweepPools(object state) {
            lock (syncRoot) {
                if (pools.Count == 0) {
                    return;
                }
                System.Collections.ICollection values = pools.Values;
                foreach (ResourcePool pool in values) {
                    pool.EvictStale();
                }
            }
        }
    }
    internal sealed class ResourcePool {
        private string key;
        private long idleTimeout;
        private int maxSize;
        private int waitTimeout;
        private int availableCount;
        private int totalCount;
        private System.Threading.Semaphore available;
        private readonly System.Collections.Generic.Queue<HttpConnection> idle = new System.Collections.Generic.Queue<HttpConnection>();
        public ResourcePool(string key, long idleTimeout, int maxSize) {
            this.key = key;
            this.idleTimeout = idleTimeout;
            this.maxSize = maxSize;
            availableCount = 0;
            totalCount = 0;
            available = new System.Threading.Semaphore(0, maxSize);
            this.waitTimeout = 1000;
        }
        public string GetKey() {
            return key;
        }
        /// <summary>
        /// First it builds a new connection when none is idle and the cap allows. Otherwise it
        /// waits up to 1000 ms for a returned one. A returned connection that has dropped is
        /// destroyed and replaced if there is room. Null means the cap was hit and nothing came
        /// back in time.
        /// </summary>
        public HttpConnection Take() {
            HttpConnection connection = null;
            if (availableCount == 0 && totalCount < this.maxSize) {
                connection = CreateConnection();
            }
            if (connection == null) {
                connection = WaitForConnection(this.waitTimeout);
            }
            if (connection != null && !connection.IsConnected()) {
                Destroy(connection);
                connection = null;
            }
            if (connection == null && totalCount < this.maxSize) {
                connection = CreateConnection();
            }
            return connection;
        }
        public void Return(HttpConnection connection) {
            Recycle(connection, true);
        }
        public void Invalidate(HttpConnection connection) {
            Destroy(connection);
        }
        /// <summary>
        /// It checks at most as many connections as were idle at the start, each with a 1 ms wait
        /// so the sweep never blocks. A connection is kept only if it is still connected and its
        /// GetTransferredBytes value is not below the current millisecond time. Exceptions are
        /// swallowed so one bad connection does not end the sweep.
        /// </summary>
        public void EvictStale() {
            int count = availableCount;
            for (int i = 0; i < count; i++) {
                if (availableCount > 0) {
                    try {
                        HttpConnection connection = WaitForConnection(1);
                        if (connection != null) {
                            if (connection.GetTransferredBytes() >= Clock.CurrentMillis() && connection.IsConnected()) {
                                Recycle(connection, false);
                            } else {
                                Destroy(connection);
                            }
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }
        private void Recycle(HttpConnection connection, bool refresh) {
            string serverUrl = connection.GetServerInfo();
            // With refresh, the deadline is now plus idleTimeout (180000 ms); without it, Reset
            // receives -1.
            long expiry = refresh ? Clock.CurrentMillis() + idleTimeout : -1L;
            if (!connection.IsConnected()) {
                Destroy(connection);
            } else {
                connection.MarkNegotiated();
                connection.Reset(expiry);
                // Server info is rebuilt into a credential-free cache key and compared with this
                // pool's key, ignoring case. A mismatch or a parse failure closes the connection
                // instead of pooling it.
                bool matches = true;
                try {
                    string cacheKey = PoolManager.BuildCacheKey(serverUrl, null, null, null);
                    if (!StringUtil.EqualsText(key, cacheKey, true)) {
                        matches = false;
                    }
                } catch (System.Exception) {
                    matches = false;
                }
                if (!matches) {
                    Destroy(connection);
                } else {
                    // Enqueue, count and semaphore release share the lock WaitForConnection
                    // dequeues under, so a signaled waiter always finds a queued connection.
                    lock (idle) {
                        connection.SetUrl(serverUrl);
                        idle.Enqueue(connection);
                        System.Threading.Interlocked.Increment(ref availableCount);
                        available.Release();
                    }
                }
            }
        }
        /// <summary>
        /// A positive timeout sets a deadline. For example, with 1000 one WaitOne(1000) runs, and
        /// if it is unsignaled the deadline has passed and null is returned. A zero or negative
        /// timeout waits without limit in 20 ms slices. Interrupts are ignored.
        /// </summary>
        private HttpConnection WaitForConnection(int timeout) {
            bool signaled = false;
            HttpConnection connection = null;
            long deadline = timeout + Clock.CurrentMillis();
            while (timeout <= 0 || deadline > Clock.CurrentMillis()) {
                try {
                    if (timeout > 0) {
                        signaled = available.WaitOne(timeout);
                    } else {
                        signaled = available.WaitOne(20);
                    }
                    if (signaled) {
                        break;
                    }
                } catch (System.Threading.ThreadInterruptedException) {
                }
            }
            if (signaled) {
                lock (idle) {
                    System.Threading.Interlocked.Decrement(ref availableCount);
                    connection = idle.Dequeue();
                }
            }
            return connection;
        }
        private void Destroy(HttpConnection connection) {
            System.Threading.Interlocked.Decrement(ref totalCount);
            connection.Close();
        }
        private HttpConnection CreateConnection() {
            // Counting before construction reserves the slot, so the cap check in Take already
            // sees it.
            System.Threading.Interlocked.Increment(ref totalCount);
            HttpConnection connection = new HttpConnection(this.GetKey(), PoolManager.NextId());
            return connection;
        }
    }
}
