/*
 * Keeps one pool of connection sessions per host key, and turns HTTP error bodies into FilterRule
 * results. CacheManager3 is a lazily built singleton that maps cache keys to ResourcePool objects.
 * A timer sweeps every pool on a background thread. A session flows TakeItem → Acquire and back
 * through ReleaseItem → queue, where each pool's semaphore count mirrors its idle queue.
 * ResponseHandler picks a JSON or XML parser from the content type and reads error codes, messages
 * and retry rules configured on the request. ResponseSink and DirectResponder only register and
 * unregister themselves as listeners on a request runner.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
    /**
     * Manages the HTTP connection pool.
     * 
     * @version 2.10
     */
    internal class CacheManager3
    {
        /// <summary>
        /// Period in milliseconds for both the first delay and the repeat of the cleanup timer.
        /// </summary>
        private static readonly int D_CLEANER_INTERVAL = 2000; // 2 seconds
        /// <summary>
        /// Despite its name, think passes this to each ResourcePool as its connection limit and
        /// semaphore ceiling, so each pool allows up to 1000 live sessions.
        /// </summary>
        private static readonly int D_SEM_WAIT = 1000; // 1 second
        /// <summary>
        /// Idle lifetime in milliseconds; queue adds it to the current Unix time when a session
        /// comes back through ReleaseItem.
        /// </summary>
        private static long expiryTime = 180000; // 3 minutes
        private static readonly object D_LOCK = new object();
        private static CacheManager3 instance;
        private static Timer cleaner;
        /// <summary>
        /// Shared by NextId; read and changed only through Interlocked so concurrent callers get
        /// distinct values.
        /// </summary>
        private static int counter = 0;
        /// <summary>
        /// Guards the pools dictionary for lookups and creation in think, and for the whole sweep
        /// in CleanupExpired.
        /// </summary>
        private readonly object syncRoot = new object();
        private Dictionary<string, ResourcePool> pools = new Dictionary<string, ResourcePool>();

        /// <summary>
        /// Runs once, before the class is first used. Calling GetInstance here builds the singleton
        /// so the timer callback is bound to it. The first sweep happens 2 seconds later and then
        /// repeats every 2 seconds for the life of the process.
        /// </summary>
        static CacheManager3()
        {
            cleaner = new Timer
            (
                new TimerCallback(GetInstance().CleanupExpired),
                null,
                D_CLEANER_INTERVAL, // wait
                D_CLEANER_INTERVAL // repeat
            );
        }

        private CacheManager3()
        {
        }

        /**
         * Return a CacheManager3 instance singleton.
         * 
         * @return a CacheManager3 instance.
         * 
         */
        public static CacheManager3 GetInstance()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the second test inside the lock stops two racing threads from both constructing
            // it.
            if (instance == null)
            {
                lock (D_LOCK)
                {
                    if (instance == null) instance = new CacheManager3();
                }
            }
            return instance;
        }

        /**
         * Create a unique identifier string per host, user and connection strings.
         * 
         * @param host the URL.
         * @param user the user name to connect with. This parameter is optional.
         * @param connectionString the ADO.NET driver's connection string. This parameter is optional.
         * @param referenceConnectionString the ADO.NET driver's reference connection string. This parameter is optional.
         * @return an identifier.
         * 
         */
        public static string BuildCacheKey(string host, string user, string connectionString, string referenceConnectionString)
        {
            // The key contains the scheme, host and port but no path, so every URL on the same
            // origin maps to the same pool.
            TextBuilder buffer = new TextBuilder();
            buffer.uS("U>"); //url
            Uri uri = new Uri(host);
            buffer.uS(uri.Scheme).uS("://").uS(uri.Host).uS(":").uS((object)uri.Port);

            // A null or empty value adds no segment, so keys built with and without an empty user
            // are identical.
            if ((user != null) && (user.Length > 0))
            {
                buffer.uS("&A>").uS(user); // auth
            }

            if ((connectionString != null) && (connectionString.Length > 0))
            {
                // Only the hash of the connection string goes into the key, not its text. Two
                // different strings that happen to hash equally would share a key.
                buffer.uS("&C>").uS(string.Concat(connectionString.GetHashCode()));
            }

            if ((referenceConnectionString != null) && (referenceConnectionString.Length > 0))
            {
                // Uses a separate "&CS>" marker, so the same hash under the connection string and
                // under the reference connection string gives different keys.
                buffer.uS("&CS>").uS((object)referenceConnectionString.GetHashCode());
            }

            return buffer.ToString();
        }

        /**
         * Return a monotonic increasing number.
         * 
         * @return a monotonic increasing number.
         * 
         */
        public static int NextId()
        {
            // Interlocked.Increment returns the new value: the first call gives 1. After
            // int.MaxValue it wraps to int.MinValue.
            int number = Interlocked.Increment(ref counter);
            return number;
        }

        /**
         * Retrieve a new HTTP connection.
         * <p>
         * If no connections are available, a new one will be created.
         * 
         * @param identifier the host's key handle.
         * @param pooled if <code>true</code>, retrieve a connection from a connection pool.
         * @return a new HTTP connection.
         * 
         */
        public ConnectionSession TakeItem(string identifier, bool pooled)
        {
            ConnectionSession connection = null;
            if (pooled)
            {
                // The pool for this identifier is created on first use. Acquire can return null
                // when the pool is at its limit and no idle session frees up within its wait.
                ResourcePool holder = think(identifier);
                connection = holder.Acquire();
            }
            else
            {
                // The null pool key marks the session as unpooled, so ReleaseItem and DiscardItem
                // close it instead of looking up a pool.
                connection = new ConnectionSession(null, NextId());
            }

            // Resets per-use transfer data on both pooled and new sessions before handing them
            // out. A null result passes straight through to the caller.
            if (connection != null) connection.ClearTransferredData();
            return connection;
        }

        /**
         * Recycle a connection, returning it back to its available pool.
         * <p>
         * If this is an non-poolable connection, no recycling will occur.
         * 
         * @param connection the connection to recycle.
         * 
         */
        public void ReleaseItem(ConnectionSession connection)
        {
            // The pool key stored in the session decides its fate. Sessions without one are
            // closed, and the rest go back to the pool they came from.
            string identifier = connection.GetPoolKey();
            if ((identifier == null) || (identifier.Length == 0))
            {
                connection.Close();
            }
            else
            {
                // think creates the pool if it is missing, so releasing a session whose pool was
                // never registered builds an empty pool first.
                ResourcePool holder = think(identifier);
                holder.Release(connection);
            }
        }

        /**
         * Decommission a connection, destroying it.
         * 
         * @param connection the connection to decommission.
         * 
         */
        public void DiscardItem(ConnectionSession connection)
        {
            string identifier = connection.GetPoolKey();
            if ((identifier == null) || (identifier.Length == 0))
            {
                connection.Close();
            }
            else
            {
                // Pool.Discard lowers the pool's live count, which lets a later Acquire create a
                // replacement.
                ResourcePool holder = think(identifier);
                holder.Discard(connection);
            }
        }

        /**
         * Retrieve a harvester.
         * 
         * @param identifier the hosts's connection key handle.
         * @return the harvester.
         * 
         */
        private ResourcePool think(string identifier)
        {
            // Lookup and insertion happen under one lock, so two threads asking for a new
            // identifier at the same time share a single pool. A null identifier makes the
            // dictionary throw ArgumentNullException.
            lock (syncRoot)
            {
                if (pools.ContainsKey(identifier))
                {
                    ResourcePool be = pools[identifier];
                    return be;
                }
                else
                {
                    // Each pool gets the shared idle lifetime and D_SEM_WAIT as its maximum
                    // connection count.
                    ResourcePool be = new ResourcePool(identifier, expiryTime, D_SEM_WAIT);
                    pools[identifier] = be;
                    return be;
                }
            }
        }

        /**
         * A sweeper process that routinely inspects connection pools for KO'ed connections.
         * 
         * @param paramObject not used.
         * 
         */
        public void CleanupExpired(
        object paramObject
        )
        {
            ICollection v;
            // The lock is held for the whole sweep. Meanwhile TakeItem, ReleaseItem and
            // DiscardItem block on think for every host, and each pool's eviction adds its short
            // semaphore waits to that time.
            lock (syncRoot)
            {
                // Returns early when no pool exists yet, which is the case for sweeps that run
                // before the first pooled request.
                if (pools.Count == 0) return;
                v = pools.Values;

                foreach (object pv in v)
                {
                    ResourcePool be = (ResourcePool)pv;
                    be.EvictStale();
                }
            }
        }
    }

    /**
     * A connection pool marshal that harvests HTTP connections.
     * 
     * @version 2.8.3
     */
    internal sealed class ResourcePool
    {
        /// <summary>
        /// Cache key of the host this pool serves. queue compares returning sessions against it,
        /// and new sessions store it as their pool key.
        /// </summary>
        private string hostIdentifier;
        private long expiryTime;
        /// <summary>
        /// Idle sessions in first-in, first-out order. Changes to it are made under a lock on the
        /// queue itself.
        /// </summary>
        private readonly Queue<ConnectionSession> d = new Queue<ConnectionSession>();
        /// <summary>
        /// Number of idle sessions in d. It rises before each semaphore release and falls on each
        /// successful semaphore wait.
        /// </summary>
        private int queued;
        private int maxConnections;
        private int D_wait;
        /// <summary>
        /// Count of live sessions owned by this pool. attemptCreateConn raises it and discard
        /// lowers it, and Acquire creates new sessions only while it is below maxConnections.
        /// </summary>
        private int created;
        /// <summary>
        /// Starts at zero with a ceiling of maxConnections, so a wait succeeds only after queue has
        /// added an idle session.
        /// </summary>
        private Semaphore semaphore;

        public ResourcePool(string hostIdentifier, long expiryTime, int D_maxConnections)
        {
            this.hostIdentifier = hostIdentifier;
            this.expiryTime = expiryTime;
            maxConnections = D_maxConnections;
            this.queued = 0;
            created = 0;

            // init semaphore
            semaphore = new Semaphore(0, D_maxConnections);
            // Acquire waits up to this many milliseconds for an idle session before trying to
            // create one.
            D_wait = 1000;
        }

        public string GetKey()
        {
            string hv = hostIdentifier;
            return hv;
        }

        /// <summary>
        /// Prefers creating a session while nothing is idle and the limit allows, otherwise waits
        /// for an idle one, replaces a dead one, and returns null if all fail.
        /// </summary>
        public ConnectionSession Acquire()
        {
            ConnectionSession connection = null;

            // Nothing queued; create new first...
            if (this.queued == 0)
            {
                // Example with a limit of 1000: the first request on an empty pool finds queued 0
                // and created 0, so it creates a session at once without waiting.
                if (created < maxConnections) // max is not exceeded...
                {
                    connection = attemptCreateConn();
                }
            }

            // Wait...
            if (connection == null)
            {
                // Reached when sessions are idle or the limit is reached. It blocks up to D_wait
                // milliseconds for a queued session.
                connection = acquireSemaphore(D_wait);
            }

            if ((connection != null) && !connection.IsConnected())
            {
                // A dequeued session that lost its connection is closed and uncounted, which frees
                // the slot that the next step may reuse.
                discard(connection);
                connection = null;
            }

            // Create new...
            if (connection == null)
            {
                // Second chance at creation, which covers a slot freed by the discard above or by
                // another thread during the wait.
                if (created < maxConnections)
                {
                    connection = attemptCreateConn();
                }
            }
            return connection;
        }

        /// <summary>
        /// true marks the session for a fresh expiry deadline of now plus expiryTime.
        /// </summary>
        public void Release(ConnectionSession connection)
        {
            queue(connection, true);
        }

        public void Discard(ConnectionSession connection)
        {
            // decommission...
            discard(connection);
        }

        /// <summary>
        /// Examines at most as many idle sessions as were queued when the sweep began. Those kept
        /// are put back at the tail, so a later entry in the same sweep is not the one just
        /// reinserted.
        /// </summary>
        public void EvictStale()
        {
            int count = this.queued;
            for (int i = 0; i < count; i++)
            {
                // Skips the rest of the iterations when other threads have drained the queue
                // during the sweep.
                if (this.queued <= 0) continue;
                try
                {
                    // A 1 ms wait keeps the sweep from blocking when another thread took the item
                    // first.
                    ConnectionSession cn = acquireSemaphore(1);
                    if (cn == null) continue;
                    // A session is dropped when the value from GetTransferredBytes is below the
                    // current Unix time in milliseconds, or when it is no longer connected.
                    if ((cn.GetTransferredBytes() < SystemUtil.GetUnixTimeMilliseconds()) || !cn.IsConnected())
                    {
                        discard(cn);
                    }
                    else
                    {
                        // false passes -1 to Reset in place of a new deadline computed from now.
                        queue(cn, false);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Re-admits a session to the idle queue only if it is still connected and its address
        /// yields a key that hostIdentifier starts with. Otherwise the session is closed and
        /// uncounted.
        /// </summary>
        private void queue(ConnectionSession connection, bool isTimeCritical)
        {
            string ip = connection.GetAddress();
            // Example: on release at time T the deadline is T + 180000. Sweep re-queues pass -1
            // instead.
            long hashExpiry = (isTimeCritical) ? SystemUtil.GetUnixTimeMilliseconds() + expiryTime : -1;
            bool result;
            if (!connection.IsConnected())
            {
                discard(connection);
            }
            else
            {
                connection.Reset(hashExpiry);
                result = true;
                try
                {
                    // Builds the key from the session's address alone, so only the scheme, host
                    // and port prefix are compared.
                    string identifier = CacheManager3.BuildCacheKey(ip, null, null, null);
                    result = Utilities.StartsWithOption(hostIdentifier, identifier, true);
                    if (!result) result = false;
                }
                catch (Exception)
                {
                    // An address that BuildCacheKey cannot parse, for example one that new Uri
                    // rejects, ends here and the session is discarded.
                    result = false;
                }

                if (!result)
                {
                    discard(connection);
                }
                else
                {
                    // The enqueue, the count increment and the semaphore release share one lock,
                    // and acquireSemaphore dequeues under the same lock. A thread woken by the
                    // release therefore always finds the item in d. Semaphore.Release throws
                    // SemaphoreFullException if the count would pass maxConnections.
                    lock (d)
                    {
                        connection.Open(ip);
                        d.Enqueue(connection);
                        Interlocked.Increment(ref this.queued);
                        semaphore.Release();
                    }
                }
            }
        }

        /// <summary>
        /// With m_wait at or below zero it polls every 20 ms until a session is queued. With a
        /// positive m_wait it stops after about m_wait milliseconds in total and returns null.
        /// </summary>
        private ConnectionSession acquireSemaphore(int m_wait)
        {
            bool mutex = false;
            ConnectionSession connection = null;

            long returnTime = m_wait + SystemUtil.GetUnixTimeMilliseconds();
            // The deadline check lets an interrupted wait retry only for the time still left,
            // rather than starting a fresh full wait.
            while ((m_wait <= 0) || ((m_wait > 0) && (returnTime > SystemUtil.GetUnixTimeMilliseconds())))
            {
                try
                {
                    if (m_wait <= 0)
                    {
                        mutex = semaphore.WaitOne(20);
                    }
                    else
                    {
                        mutex = semaphore.WaitOne(m_wait);
                    }
                    if (mutex) break;
                }
                catch (ThreadInterruptedException)
                {

                }
            }
            if (mutex)
            {
                lock (d)
                {
                    // A successful wait has taken one semaphore count, which queue granted only
                    // after enqueuing, so the queue is known to be non-empty here.
                    Interlocked.Decrement(ref this.queued);
                    connection = d.Dequeue();
                }
            }

            return connection;
        }

        private void discard(ConnectionSession connection)
        {
            // Lowers the live count before closing, so Acquire can create a replacement.
            Interlocked.Decrement(ref created);
            connection.Close();
        }

        private ConnectionSession attemptCreateConn()
        {
            // The count goes up before the session exists, which reserves the slot for this
            // caller.
            Interlocked.Increment(ref created);
            ConnectionSession cn = new ConnectionSession(GetKey(), CacheManager3.NextId());
            return cn;
        }
    }

    /**
     * A parent class that handles HTTP response and falls out to text data.
     * 
     * @version 2.11
     */
    internal class ResponseHandler
    {
        protected internal static readonly string InternalErrorCode = "500";
        /// <summary>
        /// Replaced by the charset parameter of the content type, if one is present. Used for
        /// decoding in Parse and passed to the parser that was chosen.
        /// </summary>
        private string encoding = "utf-8";
        /// <summary>
        /// Accumulates bracketed error codes at the front and sentence-ended messages at the end.
        /// Because it lives on the handler, it keeps growing across repeated Parse calls.
        /// </summary>
        private TextBuilder errorTracking = new TextBuilder();
        protected internal TypedList<string> primaryKeys;
        protected internal TypedList<string> secondaryKeys;
        protected internal TypedList<FilterRule> errors;
        /// <summary>
        /// Messages already appended, so the same text is added only once per handler.
        /// </summary>
        internal TypedList<string> seenMessages = new TypedList<string>();
        /// <summary>
        /// Set to false here and not assigned elsewhere in this class, so empty secondary values
        /// fall back to buildBuffer.
        /// </summary>
        private bool concatenateAll = false;
        private ConnectionBridge xmlParser = null;
        private JsonNode2 jsonParser = null;
        /// <summary>
        /// The most recent error code found. It becomes the context of the returned rule in place
        /// of the matched rule's own context.
        /// </summary>
        private string entity = null;

        public ResponseHandler(string contentType, HttpTestRequest messageContext)
        {
            if (!Utilities.IsNullOrEmpty(contentType))
            {
                // Example: for "application/json; charset=ISO-8859-1" the segment starting with
                // charset splits on '=' into two parts, so encoding becomes "ISO-8859-1" and a
                // JSON parser is built.
                string[] MwhArray = Utilities.SplitStringOptions(contentType, true, ";");
                string charsetValue = null;
                for (int i = 0; i < MwhArray.Length; i++)
                {
                    if (MwhArray[i].StartsWith("charset"))
                    {
                        string[] MwhArrayArray = Utilities.SplitStringOptions(MwhArray[i], true, "=");
                        // A segment such as "charset" with no value, or one with extra '=' signs,
                        // is ignored and the current encoding kept.
                        if (MwhArrayArray.Length == 2)
                        {
                            charsetValue = MwhArrayArray[1];
                        }
                    }
                }

                if (!Utilities.IsNullOrEmpty(charsetValue))
                {
                    encoding = charsetValue;
                }

                // "json" is tested before "xml", so a type that contains both gets the JSON
                // parser. A type with neither leaves both parsers null, and Parse then returns
                // null.
                if (contentType.IndexOf("json") > -1)
                {
                    jsonParser = new JsonNode2();
                    jsonParser.d(true);
                    jsonParser.u("CacheContent=False");
                    jsonParser.u("Charset=" + encoding);
                }
                else if (contentType.IndexOf("xml") > -1)
                {
                    xmlParser = new ConnectionBridge();
                    xmlParser.SetOptionDk(true);
                    xmlParser.ResolveName("CacheContent=False");
                    xmlParser.ResolveName("Charset=" + encoding);
                }
            }
            // Runs even for an empty content type, so the key lists and rules are set whatever
            // parser is chosen.
            config(messageContext);
        }

        public string GetMessage()
        {
            string hv = errorTracking.ToString();
            return hv;
        }

        /// <summary>
        /// Decodes the given byte range with the current encoding, loads it into the active parser,
        /// and returns the error built by propertizeError. Only DetailedException is caught, which
        /// yields null, and other exceptions propagate.
        /// </summary>
        public FilterRule Parse(byte[] paramArrayOfByte, int paramInt1, int paramInt2)
        {
            try
            {
                string content = Utilities.DecodeBytesWithEncoding(paramArrayOfByte, paramInt1, paramInt2, encoding);
                if (jsonParser != null)
                {
                    jsonParser.v(content);
                }
                else if (xmlParser != null)
                {
                    xmlParser.ApplyText(content);
                }
                else
                {
                    return null;
                }

                return propertizeError();
            }
            catch (DetailedException)
            {

            }
            return null;
        }

        /// <summary>
        /// Maps throttling and gateway statuses 429, 502, 503, 504 and 524 to fixed rules. Any
        /// other status, 500 included, gives null.
        /// </summary>
        public FilterRule StatusToError(int paramInt)
        {
            FilterRule tmpObj = null;
            if (paramInt == 429)
            {
                tmpObj = new FilterRule("429", "Too many requests");
            }
            else if (paramInt == 502)
            {
                tmpObj = new FilterRule("502", "Bad Gateway");
            }
            else if (paramInt == 503)
            {
                tmpObj = new FilterRule("503", "Service Unavailable");
            }
            else if (paramInt == 504)
            {
                tmpObj = new FilterRule("504", "Gateway Timeout");
            }
            else if (paramInt == 524)
            {
                tmpObj = new FilterRule("524", "A Timeout Occurred");
            }
            return tmpObj;
        }

        private FilterRule propertizeError()
        {
            if (jsonParser != null)
            {
                return parseJsonErrors();
            }
            else if (xmlParser != null)
            {
                return parseXmlErrors();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works in three passes: find the first retry rule whose path matches, collect error
        /// codes, then collect messages. A result is returned only if a rule matched, but the code
        /// and message passes still fill errorTracking either way.
        /// </summary>
        private FilterRule parseJsonErrors()
        {
            FilterRule mevError = null;
            for (int i = 0; i < errors.GetCount(); i++)
            {
                FilterRule error = errors.GetElement(i);

                // A rule names a JSON path through GetFieldValue and an expected text through
                // GetFieldName. It is tested only when the path exists.
                if (jsonParser.g(error.GetFieldValue()))
                {
                    jsonParser.s(error.GetFieldValue());
                    string jsonString = Utilities.UnescapeJsonOptions(jsonParser.K(), true);

                    // The comparison mode is checked case-insensitively. "CONTAINS" needs a
                    // substring match, and any other mode needs exact equality.
                    if (Utilities.EqualsIgnoreCase(error.GetComparison(), "CONTAINS"))
                    {
                        if (jsonString.Contains(error.GetFieldName()))
                        {
                            mevError = error;
                            break;
                        }
                    }
                    else if (jsonString.Equals(error.GetFieldName()))
                    {
                        mevError = error;
                        break;
                    }
                }
            }

            for (int i = 0; i < primaryKeys.GetCount(); i++)
            {
                string mv = primaryKeys.GetElement(i);
                if (jsonParser.g(mv))
                {
                    jsonParser.s(mv);
                    // Nodes whose type is TYPE.extend yield no text, so they add no code.
                    string jsonString = (jsonParser.w() == TYPE.extend) ? null : Utilities.UnescapeJsonOptions(jsonParser.K(), true);
                    if (!Utilities.IsNullOrEmpty(jsonString))
                    {
                        // Each later code is inserted at the start. Codes "E1" then "E2" give
                        // "[E2] [E1] ", and entity ends as "E2".
                        if (errorTracking.B() > 0)
                        {
                            errorTracking.TH(0, "[" + jsonString + "] ");
                        }
                        else
                        {
                            errorTracking.uS("[" + jsonString + "] ");
                        }

                        entity = jsonString;
                    }
                }
            }

            for (int i = 0; i < secondaryKeys.GetCount(); i++)
            {
                string warning = secondaryKeys.GetElement(i);

                if (jsonParser.g(warning))
                {
                    jsonParser.s(warning);
                    string jsonString = Utilities.UnescapeJsonOptions(jsonParser.K(), true);

                    // A path that points to a container has no direct text, so its descendants
                    // supply one.
                    if (Utilities.IsNullOrEmpty(jsonString))
                    {
                        jsonString = (concatenateAll) ? metaBuffer(jsonParser) : buildBuffer(jsonParser);
                    }

                    if (!(Utilities.IsNullOrEmpty(jsonString) || seenMessages.Contains(jsonString)))
                    {
                        // Adds a period only when missing: "Bad key" becomes "Bad key. ", and "Bad
                        // key." becomes "Bad key. ".
                        errorTracking.uS(jsonString + (jsonString.EndsWith(".") ? " " : ". "));
                        seenMessages.Add(jsonString);
                    }
                }
            }


            // set
            if (mevError != null)
            {
                // The rule's own context stands in when no code was found.
                string transEntity = entity;
                if (Utilities.IsNullOrEmpty(transEntity)) transEntity = mevError.GetContext();
                FilterRule smue = new FilterRule(transEntity, errorTracking.ToString());
                // The message and context are set first, and CopyFrom then applies the matched
                // rule's data to the new rule.
                smue.CopyFrom(mevError);
                return smue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Depth-first search for the first non-empty text under the current node. It returns null
        /// when every leaf is empty.
        /// </summary>
        private static string buildBuffer(JsonNode2 jsonDocument)
        {
            string jsonString = null;
            string path = jsonDocument.r();

            for (int i = 0; i < jsonDocument.ue(); i++)
            {
                // This is the same object, not a copy, so moving it also moves the caller's
                // cursor. That is why the original path is restored after the loop.
                JsonNode2 jsonPointer = jsonDocument;
                // Child positions use 1-based "/[n]" steps, so the first child of "a/b" is
                // "a/b/[1]".
                jsonPointer.s(path + "/[" + (i + 1) + "]");
                if (!Utilities.IsNullOrEmpty(jsonPointer.K()))
                {
                    jsonString = jsonPointer.K();
                }
                else
                {
                    jsonString = buildBuffer(jsonPointer);
                }
                if (!Utilities.IsNullOrEmpty(jsonString)) break;
            }

            jsonDocument.s(path);

            return jsonString;
        }

        /// <summary>
        /// Collects the text of every leaf under the current node, each followed by a space, in
        /// document order.
        /// </summary>
        private static string metaBuffer(JsonNode2 jsonDocument)
        {
            TextBuilder buffer = new TextBuilder();
            string path = jsonDocument.r();
            int arrayCount = jsonDocument.ue();

            for (int i = 0; i < arrayCount; i++)
            {
                JsonNode2 jsonPointer = jsonDocument;
                jsonPointer.s(path + "/[" + (i + 1) + "]");
                if (!Utilities.IsNullOrEmpty(jsonPointer.K()))
                {
                    buffer.uS(jsonPointer.K()).uS(" ");
                }
                else
                {
                    buffer.uS(metaBuffer(jsonPointer));
                }
            }

            jsonDocument.s(path);
            string hv = buffer.ToString();
            return hv;
        }

        /// <summary>
        /// Follows the same three passes as the JSON version. Keys may take the form "path@name":
        /// the part before '@' selects the node and the name is resolved with ResolveAlias.
        /// </summary>
        private FilterRule parseXmlErrors()
        {
            FilterRule mevError = null;
            for (int i = 0; i < errors.GetCount(); i++)
            {
                FilterRule error = errors.GetElement(i);

                if (xmlParser.TestFlag(error.GetFieldValue()))
                {
                    xmlParser.SetText(error.GetFieldValue());
                    // Rule values are unescaped as JSON text, while code and message values below
                    // are decoded with DecodeHtml.
                    string xmlString = Utilities.UnescapeJsonOptions(xmlParser.GetFirstText(), true);

                    if (Utilities.EqualsIgnoreCase(error.GetComparison(), "CONTAINS"))
                    {
                        if (xmlString.Contains(error.GetFieldName()))
                        {
                            mevError = error;
                            break;
                        }
                    }
                    else if (xmlString.Equals(error.GetFieldName()))
                    {
                        mevError = error;
                        break;
                    }
                }
            }

            for (int i = 0; i < primaryKeys.GetCount(); i++)
            {
                string mv = primaryKeys.GetElement(i);

                string part = mv;
                string q = null;
                // Splits only when '@' is followed by something. "err/code@id" gives part
                // "err/code" and q "id", while "err/code@" is used whole.
                if ((mv.IndexOf('@') > -1) && (mv.IndexOf('@') < mv.Length - 1))
                {
                    part = StringSlicer.g(mv, 0, mv.IndexOf('@')); // left part
                    q = StringSlicer.c(mv, mv.IndexOf('@') + 1); // right part
                }

                if (xmlParser.TestFlag(part))
                {
                    xmlParser.SetText(part);
                    string xmlString = "";
                    if (q != null)
                    {
                        xmlString = Utilities.DecodeHtml(xmlParser.ResolveAlias(q));
                    }
                    else
                    {
                        xmlString = Utilities.DecodeHtml(xmlParser.GetFirstText());
                    }
                    if (!Utilities.IsNullOrEmpty(xmlString))
                    {
                        if (errorTracking.B() > 0)
                        {
                            errorTracking.TH(0, "[" + xmlString + "] ");
                        }
                        else
                        {
                            errorTracking.uS("[" + xmlString + "] ");
                        }

                        entity = xmlString;
                    }
                }
            }

            for (int i = 0; i < secondaryKeys.GetCount(); i++)
            {
                string warning = secondaryKeys.GetElement(i);

                // A key with '@' goes on even if the whole string is not found, because the real
                // test is done on its path part below.
                if (xmlParser.TestFlag(warning) || (warning.IndexOf('@') > -1))
                {
                    string part = warning;
                    string q = null;
                    if ((warning.IndexOf('@') > -1) && (warning.IndexOf('@') < warning.Length - 1))
                    {
                        part = StringSlicer.g(warning, 0, warning.IndexOf('@')); // left part
                        q = StringSlicer.c(warning, warning.IndexOf('@') + 1); // right part
                    }

                    if (xmlParser.TestFlag(part))
                    {
                        xmlParser.SetText(part);
                        string xmlString = "";
                        if (q != null)
                        {
                            xmlString = Utilities.DecodeHtml(xmlParser.ResolveAlias(q));
                        }
                        else
                        {
                            xmlString = Utilities.DecodeHtml(xmlParser.GetFirstText());
                        }

                        if (!(Utilities.IsNullOrEmpty(xmlString) || seenMessages.Contains(xmlString)))
                        {
                            errorTracking.uS(xmlString + (xmlString.EndsWith(".") ? " " : ". "));
                            seenMessages.Add(xmlString);
                        }
                    }
                }
            }

            if (mevError != null)
            {
                string transEntity = entity;
                if (Utilities.IsNullOrEmpty(transEntity)) transEntity = mevError.GetContext();
                FilterRule smue = new FilterRule(transEntity, errorTracking.ToString());
                smue.CopyFrom(mevError);
                return smue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the key lists and rules that the parse passes loop over, so it must run before the
        /// first Parse.
        /// </summary>
        private void config(HttpTestRequest messageContext)
        {
            primaryKeys = messageContext.GetErrorCodePaths();
            secondaryKeys = messageContext.GetErrorMessagePaths();
            errors = messageContext.GetRetryRules();
        }
    }

    internal class ResponseSink : ResponderBase, IResultHandler, IBinaryWriter
    {
        /// <summary>
        /// Registers this object as the runner's event listener. Detach clears the slot by passing
        /// null.
        /// </summary>
        protected internal override void Attach(HttpRequestRunner me)
        {
            me.SetEventListener(this);
        }

        protected internal override void Detach(HttpRequestRunner me)
        {
            me.SetEventListener((IResultHandler)null);
        }

        /// <summary>
        /// Forwards the whole byte array together with the first int only. The long and the second
        /// int are not used, and a null array throws NullReferenceException.
        /// </summary>
        public virtual void ForwardWrite(int paramInt1, long paramLong, int paramInt2, byte[] paramArrayOfByte)
        {
            base.WriteBytes(paramInt1, paramArrayOfByte, 0, paramArrayOfByte.Length);
        }
    }

    internal class DirectResponder : ResponderBase, IRecordWriter
    {
        protected internal override void Attach(HttpRequestRunner me)
        {
            // Registers this object as the runner's response listener, and Detach clears that same
            // slot.
            me.SetResponseListener(this);
        }

        protected internal override void Detach(HttpRequestRunner me)
        {
            me.SetResponseListener(null);
        }
    }

    internal class DefaultOptions
    {
        public DefaultOptions()
        {
        }
    }
}
