namespace SqlFunctions
{
	/*
     * Holds a set of properties for setting up and maintaining a connection pool.
     */
	internal class PoolSettings
	{
		// The Minimum number of connections to pool.
		public int MinPoolSize;
		// The Maximum number of connections to pool.
		public int MaxPoolSize;		
		// How long (in milliseconds) Connections can be idle until they are closed.
		public int ConnectionLifetime;		
		// How long (in milliseconds) after its creation a connection may still be reused.
		public int IdleTimeout;
		// How long (in milliseconds) for a connection waiting
		public int AcquireTimeout;
		// Whether returned connections are kept for reuse
		public bool IsEnabled;
		
		/**
		 * Constructor to initialize the pool properties.
		 * */
		public PoolSettings(int minPoolSize, int maxPoolSize, int connectionLifetime, int idleTimeout, int acquireTimeout, bool isEnabled)
		{
			MinPoolSize = minPoolSize;
			MaxPoolSize = maxPoolSize;
			ConnectionLifetime = connectionLifetime;
			IdleTimeout = idleTimeout;			
			AcquireTimeout = acquireTimeout;
			IsEnabled = isEnabled;
		}

	}
}
