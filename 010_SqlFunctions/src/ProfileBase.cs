using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A base class that shares a lock per source among connections.
	/// </summary>
	internal class ProfileBase {

		/// <summary>
		/// The source used to identify this object.
		/// </summary>
		protected internal string source;
		/// <summary>
		/// The logger for the connection.
		/// </summary>
		protected internal ILogger logger;

		public ProfileBase(string source, ILogger logger) {
			this.source = source;
			this.logger = logger;
		}

		/// <summary>
		/// Retrieves the lock shared by all objects with the same source.
		/// </summary>
		/// <returns>The shared lock.</returns>
		protected internal ReadWriteLock GetProfile() {
			// Sources that normalize to the same text share one lock.
			string uri = StringUtil.Ov(this.source, true);

			ReadWriteLock cacheFile;
			// The check and insert are locked together, so one new source gets a single lock.
			lock (caches) {
				if (caches.ContainsKey(uri)) {
					cacheFile = caches.GetItem(uri);
				} else {
					cacheFile = new ReadWriteLock(0, uri);
					caches.Put(uri, cacheFile);
				}
			}

			return cacheFile;
		}

		/// <summary>
		/// A TypedHashtable of locks, so multiple connections with the same
		/// source share the same entry.
		/// </summary>
		private static TypedHashtable<string, ReadWriteLock> caches = new TypedHashtable<string, ReadWriteLock>();
	}
}
