using System;
using System.Threading;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Sql;


namespace SqlFunctions
{
    /**
     * The ConnectionPool manages a pool of connections 
     */
    internal class ConnectionPool
    {
        private string poolName;                               // The name of the pool
        private string configuredName;                         // The configured name given to each connection in the pool
        private string alternateName;                          // The alternate name given to each connection in the pool
        private PoolSettings settings;                         // The settings for this pool
        private Semaphore availableSignal;                     // Used internally to wait for available connections in the pool.
        private int freeCount;                                 // How many free connections are in the queue
        private int connectionCount;                           // How many connections are in the pool
        private bool closed;                                   // True once the pool is shutting down
        private IStreamProvider factory;                       // For setting up connections if necessary
        internal DbConnectionStringBuilder connectionStringBuilder;
        private ColumnCollection properties = new ColumnCollection();   // The connection properties (used to set up new connections).

        private GrowList<PooledConnection> connections = new GrowList<PooledConnection>();
        private Queue<PooledConnection> freeConnections = new Queue<PooledConnection>();

        /**
         * Create a connection pool for this connection and initialize the pool's settings.
         */
        public ConnectionPool(String connName, String iName, String configName, ColumnCollection connectionProperties, PoolSettings poolSettings, IStreamProvider connectionFactory)
        {
            settings = poolSettings;
            factory = connectionFactory;
            // An empty connection name falls back to the default pool name.
            if (!StringUtil.Xh(connName)) 
                poolName = connName;
            else 
                poolName = "Data Provider";
            configuredName = configName;
            alternateName = iName;
            // Copy the set of connection properties for this pool
            qul iter = connectionProperties.G();
            // The pool keeps its own copy of the properties, so later changes to the caller's
            // collection do not reach new connections.
            while (iter.YO())
            {
                String key = (String)iter.Yi();
                properties.o(key, connectionProperties.W(key));
            }

            // Initialize some internal state variables
            freeCount = 0;                      // There are no free connections in the queue (yet)
            connectionCount = 0;                // There are no connections at all in this pool (yet)
            // The semaphore count tracks queued free connections, one Release per enqueue and one
            // successful wait per dequeue, so the maximum is MaxPoolSize; releasing past that
            // throws SemaphoreFullException.
            availableSignal = new Semaphore(0, poolSettings.MaxPoolSize); // Set the semaphore that manages user waiting
            closed = false;
            // Runs from the constructor, so a failing CreateConnection here makes the constructor
            // throw.
            InitialPool();                      // Start the pool with the minimum number of connections.
        }

        /**
         * Main method to get the next connection in the queue.
         */
        public PooledConnection GetConnection()
        {
            if (closed) return null; // If this connection pool is shutting down, return nothing
            PooledConnection nextConn = null;
            // If the queue is empty.
            if (freeCount == 0)
            {
                // If the pool is not full, then create a new connection.
                if (connectionCount < this.settings.MaxPoolSize)
                {
                    nextConn = CreateConnection();
                }
            }
            // If a connection was not created then wait for one to be returned from a 
            // user. This will delay the user until the pool is no longer full.
            if (nextConn == null)
            {
                // Reached when there is no free connection and the pool is full, or when a free
                // connection exists; in both cases the caller blocks until the semaphore is
                // signalled or AcquireTimeout runs out.
                nextConn = WaitForAvailableConnection(this.settings.AcquireTimeout);
            }
            // If this connection pool was shutting down while we got this 
            //   connection, then close and discard the connection.
            if (closed)
            {
                if (nextConn != null)
                    this.DestroyConnection(nextConn);
                return null;
            }

            // A connection marked idle is not handed out as is; a fresh one replaces it, and a
            // failure to open the replacement propagates to the caller.
            if (nextConn != null && nextConn.GetState() == PooledConnection.StateIdle)
            {
                nextConn = replaceConnection(nextConn);
            }
            if (nextConn == null)
            {
                // A null here means the wait ran out without a connection being signalled.
                throw new LogException(
                   "EvdeFenPooledConnection"
                   ,
                   "Timeout exceeded when opening pooled connection."
                   );
            }
            else
            {
                nextConn.SetState(PooledConnection.StateOpen);
                // The last-used value holds an expiry time, not the moment of use: with
                // ConnectionLifetime 60000 and a clock of 1000, it becomes 61000, and Prune
                // destroys the connection once the clock passes that.
                nextConn.SetLastUsedTicks(this.settings.ConnectionLifetime + Clock.x());
                // Return the connection so it can be used.
                return nextConn;
            }
        }
        
        /**
         * Each time a connection from the pool is no longer needed, return it to the pool so others may use it.
         */       
        public void ReturnConnection(PooledConnection c)
        {
            // If this connection pool is being shutdown, then just destroy 
            //   the returned connection, and don't put it back into the queue.
            if (closed)
            {
                DestroyConnection(c);
            }
			else if (!this.settings.IsEnabled)
			{
				// With pooling disabled the connection is destroyed, which closes it and
				// removes it from connectionCount and connections.
				this.DestroyConnection(c);
			}
			// if the connection has been closed, destroy this connection
			else if (c.GetState() == PooledConnection.StateClosed)
			{
				this.DestroyConnection(c);
			}
            // if the idle timeout is configured and has been surpassed, destroy the connection.
            else if (this.settings.IdleTimeout > 0 && ((c.GetCreatedTicks() + this.settings.IdleTimeout) < Clock.x()))
            {
                // destroy the connection
                this.DestroyConnection(c);
            }
            else
            {
                // reset the timeout for the next use
                c.SetLastUsedTicks(this.settings.ConnectionLifetime + Clock.x());

                // This puts the connection back in the queue for reuse and lets anyone waiting know about it.
                c.SetState(PooledConnection.StateNew);
                // The data access is reset before the connection becomes visible to other callers
                // in the queue.
                c.GetDataAccess().Reset();

                lock (freeConnections)
                {
                    // Put the connection back in the queue for reuse.
                    freeConnections.Enqueue(c);

                    Interlocked.Increment(ref freeCount);
                }

                // Release the Semaphore.  This wakes up any connection requests 
                //    that might have been waiting.
                availableSignal.Release();
            }
        }
        
        /**
         * Returns whether this pool is shutting down.
         */
        public bool IsClosed()
        {
            return closed;
        }
        public void Close()
        {
            // Mark this connection pool as shutting down, but no connections 
            //   are destroyed at this point.
            closed = true;
        }
        /**
         * Destroys the free connections of the pool.
         */
        public void Clear()
        {
            lock (freeConnections)
            {
                foreach (PooledConnection c in freeConnections)
                {
                    try
                    {
                        // Destroy the physical connection.
                        DestroyConnection(c);
                    }
                    catch (Exception) { }
                }
                // Take the semaphore count of each queued connection so the semaphore does not
                // signal while the queue is empty.
                for (int i = 0; i < freeConnections.Count; i++)
                {
                    availableSignal.WaitOne(0);
                }
                freeConnections.Clear();
                Interlocked.Exchange(ref freeCount, 0);
            }
        }
		
        /**
         * This method is called to clean up old connections.
         */
        public void Prune()
        {
            if (this.settings.ConnectionLifetime <= 0)
            {
                // expiring connections is disabled
                return;
            }
            // The number of free connections in the queue when pruning starts.
            int initialFreeQueueSize = freeCount;

            // Check each free connection once; expired ones are destroyed, the rest are returned.
            if (this.settings != null && this.settings.IsEnabled && initialFreeQueueSize != 0)
            {
                int j = 0;
                while (j < initialFreeQueueSize)
                {
                    if (freeCount > 0)
                    {
                        try
                        {
                            // Takes a free connection from the queue with a 1 ms wait; fresh ones
                            // go back to the end of the queue through ReturnConnection.
                            PooledConnection c = WaitForAvailableConnection(1);
                            if (c != null)
                            {
                                // The stored value is an expiry time, so a value below the clock
                                // means the lifetime has passed.
                                if ((c.GetLastUsedTicks() < Clock.x()))
                                {
                                    this.DestroyConnection(c);
                                }
                                else
                                {
                                    ReturnConnection(c);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    j++;
                }
            }

        }

        private PooledConnection WaitForAvailableConnection(int timeout)
        {
            bool foundConnection = false;
            PooledConnection nextConn = null;

            // We need to wait here until a connection arrives and decrement the queue 
            //   but if the pool gets deactivated just stop waiting.
            long endTime = timeout + Clock.x();
            // A timeout of zero or less waits until a connection arrives or the pool closes,
            // polling every 20 ms so a closing pool is noticed.
            while ((timeout <= 0 || (timeout > 0 && endTime > Clock.x())) && !closed)
            {
                try
                {
                    if (timeout <= 0)
                    {
                        foundConnection = this.availableSignal.WaitOne(20);
                    }
                    else
                    {
                        // Each pass waits the full timeout rather than the remaining time, so the
                        // total wait can be somewhat longer than the timeout.
                        foundConnection = this.availableSignal.WaitOne(timeout);
                    }
                    if (foundConnection)
                    {
                        break;
                    }
                }
                catch (ThreadInterruptedException)
                {
                    // Keep waiting until the timeout has elapsed.
                }
            }

            if (closed)
            {
                nextConn = null;
            }
            else
            {
                if (foundConnection)
                {
                    // The free count and the queue change under the same lock that
                    // ReturnConnection uses, so they stay in step.
                    lock (freeConnections)
                    {
                        Interlocked.Decrement(ref this.freeCount);
                        nextConn = freeConnections.Dequeue();
                    }
                }
            }
            return nextConn;
        }

        private PooledConnection CreateConnection()
        {
            bool printstartmsg = false;
            PooledConnection conn = null;
            // If the pool size is exceeded, don't create a new connection.
            lock (connections)
            {
                // Checked again under the lock because GetConnection tests the count without it,
                // and two callers could both pass that test.
                if (connectionCount >= this.settings.MaxPoolSize)
                {
                    return null;
                }
                // Increment the number of connections managed by this pool.
                int newpGSize = Interlocked.Increment(ref connectionCount);

                // The first connection defines the connection properties for the rest of the pool
                if (newpGSize == 1)
                {
                    printstartmsg = true;
                }
                if (factory == null)
                {
                    conn = new PooledConnection(poolName);
                }
                else
                {
                    conn = factory.L();
                }
                connections.Add(conn);
            }

            // Set up the new connection for this pool.
            try
            {
                conn.SetAlternateName(alternateName);
                conn.SetLastUsedTicks(this.settings.ConnectionLifetime + Clock.x());
                conn.SetPool(this);
                conn.SetConfiguredName(configuredName);
                if (printstartmsg)
                {
                   SetupPool(conn);
                   properties = conn.GetConnectionProperties();
                }
                else
                {
                    conn.SetConnectionProperties(properties);
                }
                // The connection is counted and listed before it opens, so a failed open must go
                // through DestroyConnection to undo both.
                conn.OpenConnection();
            }
            catch (Exception e)
            {
                // If there was any error, discard the connection and rethrow.
                this.DestroyConnection(conn);
                // Rethrowing the caught variable resets the stack trace to this line.
                throw e;
            }

            return conn;
        }

        private void DestroyConnection(PooledConnection c)
        {
            // destroy the connection
            try { c.CloseConnection(); } catch (Exception) { }
            lock (connections)
            {
                connections.Remove(c);
                // Also runs for a connection that is no longer listed, so callers must destroy
                // each connection only once or the count drifts.
                Interlocked.Decrement(ref this.connectionCount);
            }
        }

        /**
         * Creates a new pooled connection and closes the old connection. 
         */
        private PooledConnection replaceConnection(PooledConnection oldConn)
        {
            PooledConnection conn = null;
            if (factory == null)
            {
                conn = new PooledConnection(poolName);
            }
            else
            {
                conn = factory.L();
            }
            // Set up the new connection for this pool.
            conn.SetAlternateName(alternateName);
            conn.SetLastUsedTicks(this.settings.ConnectionLifetime + Clock.x());
            conn.SetPool(this);
            conn.SetConfiguredName(configuredName);
            conn.SetConnectionProperties(this.properties);
            // Opened before the old connection is destroyed; if the open fails the old
            // connection is destroyed and the error is passed on.
            try
            {
                conn.OpenConnection();
            }
            catch (Exception)
            {
                DestroyConnection(oldConn);
                throw;
            }

            lock (connections)
            {
                // Close the old connection.
                DestroyConnection(oldConn);
                // Insert the new connection into the pool to manage it.
                connections.Add(conn);
                Interlocked.Increment(ref this.connectionCount);
            }

            return conn;
        }
        private void InitialPool()
        {
            for (int i = 0; i < this.settings.MinPoolSize; i++)
            {
                PooledConnection c = CreateConnection();
                if (c != null)
                {
                    // Each new connection goes to the free queue and the semaphore, so up to
                    // MinPoolSize connections are ready before the first request.
                    ReturnConnection(c);
                }
            }
        }
        /**
         * Applies the pool's connection properties to the given connection.
		 */
		private void SetupPool(PooledConnection connection)
		{
			qul iter = properties.G();
			while (iter.YO())
			{
				String key = (String)iter.Yi();
                connection.SetConnectionValue(key, properties.W(key));
            }
		}

        internal void SetConnectionStringBuilder(DbConnectionStringBuilder h)
        {
            // Only the first builder assigned is kept; later calls are ignored.
            if (connectionStringBuilder == null)
                connectionStringBuilder = h;
        }

    }
}
