/*
 * Limits how many pages of each query run at once on a user connection and gives each running page
 * a numbered slot. A semaphore per connection-and-query key caps concurrency at the connection's
 * MaxThreads value. A per-connection IteratorSlotTable hands out the lowest free index, which
 * Reset passes to the descriptor under "iterator@key". ListIteratorKeys reserves the currently
 * free indices, and CloseIterator turns reserved ones back to free and drops the query's
 * semaphore. The two static maps are each locked on their own and never held together.
 */
using System;
using System.IO;
using System.Xml.Schema;

namespace SqlFunctions
{
	/// <summary>
	/// Pages one query's results while holding one of a limited number of concurrent slots per
	/// connection and query. Reset acquires a slot and GetResults releases it, so each Reset that
	/// returns must be followed by exactly one GetResults. A Reset that throws releases its slot.
	/// </summary>
	internal sealed class QueryPageIterator : RequestHandlerBase
	{
		private IEventListener errorListener;
		private OperationIterator iterator;
		/// <summary>
		/// With no query this stays empty, so all query-less pages of a connection share one
		/// semaphore under the key "uid:".
		/// </summary>
		private string queryId;
		/// <summary>
		/// Index from the connection's slot table, set by Reset and handed back by GetResults.
		/// </summary>
		private int myIndex;

		public QueryPageIterator(
			ObjectCache context,
			ISchemaEditor host,
			object target,
			PropertyMap parameters,
			EvdeFen.Sql.SQLQuery query,
			IEventListener listener
			) : base(context, host, target, parameters)
		{
			errorListener = listener;
			if(query != null) {
				queryId = query.GetQueryId();
			}
			else {
				queryId = "";
			}
		}

		public override void Reset()
		{
			// Blocks for up to 120 seconds when every slot for this connection and query is taken.
			// The slot is held until GetResults returns, or released here if the setup below throws.
			myIndex = QueryPageIterator.acquireIterator(this.ConnectionContext, queryId);
			try {
				ObjectInfo info = null;
				PropertyMap resFilter = null;
				// Only a string target is looked up in the cache. An IQueryBuilder target skips
				// the lookup but still gets the filter and slot key.
				if((this.Target) is string) {
					info = this.Context.ResolveObject((string)this.Target);
				}
				if(info != null || (this.Target) is IQueryBuilder) {
					resFilter = this.Parameters;
					if(resFilter == null) resFilter = new PropertyMap();
					// The slot index is stored as a decimal string, so slot 2 is stored as "2".
					resFilter.ReplaceValue("iterator@key", "" + myIndex);
				}
				if((this.Target) is IQueryBuilder) {
					this.iterator = this.Context.DispatchDescriptor(this.Host, (IQueryBuilder)this.Target, resFilter, this.errorListener);
				}
				else {
					// A target that neither resolves nor is a builder reaches here with null info
					// and a null filter.
					this.iterator = this.Context.ApplyDescriptor(this.Host, info, resFilter, this.errorListener);
				}
				if (this.iterator != null) {
					// The queue limit comes from the connection option and defaults to 5000.
					this.iterator.SetMaxQueueSize(GetConnectionContext().GetNormalizedIntProperty(EvdeFen.Sql.DbOptions.ParallelPageProviderQueueSize, 5000));
					this.iterator.SetOverflowPolicy(1);
					this.iterator.SetTimeoutSeconds(-1);
					if (this.errorListener is IDepthTracker) {
						this.iterator.SetStateListener((IDepthTracker)this.errorListener);
					}
				}
			}
			catch {
				releaseIterator(this.ConnectionContext, queryId, myIndex);
				throw;
			}
		}
		public override ItemList<ResultRow> GetResults()
		{

			try {
				ItemList<ResultRow> jsonRows = new ItemList<ResultRow>();
				// Even when Reset built no iterator, the finally block still returns the slot that
				// Reset took.
				if(this.iterator == null) return jsonRows;
				while (!this.iterator.IsFinished() && this.iterator.WaitForItems(-1)) {
					jsonRows.Add(this.iterator.ReadItem());
				}
				return jsonRows;
			} finally {
				releaseIterator(this.ConnectionContext, queryId, myIndex);
			}
		}

		/// <summary>
		/// Marks every free slot of this connection as reserved and returns their indices as
		/// strings. For example, [IN_USE, FREE, FREE] returns "1" and "2" and leaves the table as
		/// [IN_USE, RESERVED, RESERVED]. Reserved slots are skipped by AcquireIndex until
		/// ReleaseExpired runs, and a connection without a table gets an empty list.
		/// </summary>
		public static ItemList<string> ListIteratorKeys(EvdeFen.Sql.IDataConnection cnc) {
			string uid = cnc.GetConnectionProperty("_userconnection");
			if (Utilities.IsNullOrEmpty(uid))
   				throw ErrorFactory.Create("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(iteratorListMap, ref lockTaken);
				if (iteratorListMap.ContainsKey(uid)) return iteratorListMap.GetItem(uid).TakeFreeSlots();
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(iteratorListMap);
			}
			return new ItemList<string>();
		}

		/// <summary>
		/// Reads the per-query slot count from MaxThreads through ParseIntOrDefault with 5 as its
		/// default, and also falls back to 5 if parsing throws DetailedException.
		/// </summary>
		private static int GetMaxIterators(EvdeFen.Sql.IDataConnection cnc) {
			int maxIterator = 5;
			string num = cnc.GetConnectionProperty("MaxThreads");
			try {
				maxIterator = Utilities.ParseIntOrDefault(num, 5);
			}
			catch (DetailedException) {
				maxIterator = 5;
			}
			return maxIterator;
		}
			
		
		/// <summary>
		/// The semaphore is per connection and query, while the slot table is per connection. With
		/// MaxThreads 5, two queries on one connection can each run five pages, and all ten draw
		/// indices from one shared table.
		/// </summary>
		private static int acquireIterator (EvdeFen.Sql.IDataConnection cnc, string queryId) {
			int index = 0;
			// guarantee semaphore and list have been initited
			System.Threading.Semaphore sem = null;
			string uid = cnc.GetConnectionProperty("_userconnection");
			if (Utilities.IsNullOrEmpty(uid))
   				throw ErrorFactory.Create("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
			string resId = uid + ":" + queryId;
			bool lockTaken = false;
			
			try {
				System.Threading.Monitor.Enter(semaphoreMap, ref lockTaken);
				// The first caller for a key sizes the semaphore, so a later change to MaxThreads
				// does not affect a semaphore that already exists.
				if (!(semaphoreMap.ContainsKey(resId))) {
					int maxThreads = GetMaxIterators(cnc);
					sem = new System.Threading.Semaphore(maxThreads, maxThreads);
					semaphoreMap.SetItem(resId, sem);
				}
				else {
					sem = semaphoreMap.GetItem(resId);
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(semaphoreMap);
			}
			
			// Must guarantee list exists in this block
			IteratorSlotTable l = null;
			bool lockTaken1 = false;
			try {
				System.Threading.Monitor.Enter(iteratorListMap, ref lockTaken1);
				if (!(iteratorListMap.ContainsKey(uid))) {
					l = new IteratorSlotTable();
					iteratorListMap.SetItem(uid, l);
				}
				else {
					l = iteratorListMap.GetItem(uid);
				}
			}
			finally {
				if (lockTaken1) System.Threading.Monitor.Exit(iteratorListMap);
			}
			
			// The wait runs outside both map locks, so a blocked caller holds no lock that others
			// need. The timeout error thrown inside the try is caught below and wrapped as well.
			try {
				if (!(sem.WaitOne(120 * 1000))) {
					throw ErrorFactory.Create("mirorel:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
				}
			}
			catch (System.Exception e) {
				throw ErrorFactory.Wrap("mirorel:iterator", "Failed to acquire iterator semaphore.", e, new object[0]);
			}
			// An index is taken only after the wait succeeds, so one query holds at most
			// MaxThreads indices at a time.
			index = l.AcquireIndex();
			return index;
		}

		/// <summary>
		/// Frees the index before releasing the semaphore, so a waiter woken by Release finds a
		/// free entry. A semaphore or table that is no longer in its map, for example after
		/// CloseIterator, is skipped.
		/// </summary>
		private static void releaseIterator(EvdeFen.Sql.IDataConnection cnc, string queryId, int myIndex) {
			System.Threading.Semaphore sem = null;
			string uid = cnc.GetConnectionProperty("_userconnection");
			string resId = uid + ":" + queryId;
			IteratorSlotTable l;
			
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(semaphoreMap, ref lockTaken);
				if (semaphoreMap.ContainsKey(resId)) {
					sem = semaphoreMap.GetItem(resId);
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(semaphoreMap);
			}
			bool lockTaken1 = false;
			try {
				System.Threading.Monitor.Enter(iteratorListMap, ref lockTaken1);
				if (iteratorListMap.ContainsKey(uid)) {
					l = iteratorListMap.GetItem(uid);
					l.ReleaseIndex(myIndex);
				}
			}
			finally {
				if (lockTaken1) System.Threading.Monitor.Exit(iteratorListMap);
			}
			
			if(sem != null)
				sem.Release(1);
		}

		/// <summary>
		/// Removes each semaphore keyed "uid:..." for this connection, so the next acquire for any
		/// of its queries creates a fresh semaphore at full count.
		/// </summary>
		public static void ResetConnection(EvdeFen.Sql.IDataConnection cnc) {
			string uid = cnc.GetConnectionProperty("_userconnection");
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(semaphoreMap, ref lockTaken);
				IObjectHolder en = semaphoreMap.GetKeyList();
				while (en.IsDirty()) {
					string k = (string)en.GetObject();
					if (k.StartsWith(uid + ":")) 
						semaphoreMap.RemoveItem(k);
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(semaphoreMap);
			}
			
			bool lockTaken1 = false;
			try {
				System.Threading.Monitor.Enter(iteratorListMap, ref lockTaken1);
				IObjectHolder en = iteratorListMap.GetKeyList();
				while (en.IsDirty()) {
					string k = (string)en.GetObject();
					if (k.StartsWith(uid + ":")) 
						iteratorListMap.GetItem(k).Reset();
				}
			}
			finally {
				if (lockTaken1) System.Threading.Monitor.Exit(iteratorListMap);
			}
			
		}

		/// <summary>
		/// Drops the query's semaphore, so the next Reset builds a new one at the full MaxThreads
		/// count. It also returns every reserved slot of the connection to free.
		/// </summary>
		public static void CloseIterator(EvdeFen.Sql.IDataConnection cnc, string queryId) {
			string uid = cnc.GetConnectionProperty("_userconnection");
			string resId = uid + ":" + queryId;

			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(semaphoreMap, ref lockTaken);
				if (semaphoreMap.ContainsKey(resId)) semaphoreMap.RemoveItem(resId);
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(semaphoreMap);
			}

			bool lockTaken1 = false;
			try {
				System.Threading.Monitor.Enter(iteratorListMap, ref lockTaken1);
				if (iteratorListMap.ContainsKey(uid))
					iteratorListMap.GetItem(uid).ReleaseExpired();
			}
			finally {
				if (lockTaken1) System.Threading.Monitor.Exit(iteratorListMap);
			}
			
		}

		/// <summary>
		/// Keyed by the user connection id alone.
		/// </summary>
		private static TypedHashtable<string, IteratorSlotTable> iteratorListMap = new TypedHashtable<string, IteratorSlotTable>();
		/// <summary>
		/// Keyed by "uid:queryId".
		/// </summary>
		private static TypedHashtable<string, System.Threading.Semaphore> semaphoreMap = new TypedHashtable<string, System.Threading.Semaphore>();
	}

	/// <summary>
	/// Keeps one state per slot index and grows as needed. Entries are never removed one by one, so
	/// indices stay stable until Reset drops the whole list. AcquireIndex and ReleaseIndex move
	/// entries between FREE and IN_USE, and TakeFreeSlots and ReleaseExpired move them between FREE
	/// and RESERVED.
	/// </summary>
	internal sealed class IteratorSlotTable {
		private ItemList<int> mapping;
		/// <summary>
		/// Guards the list and its replacement in Reset.
		/// </summary>
		private object listMutex = new object();

		public IteratorSlotTable() {
			mapping = new ItemList<int>();
			
		}

		public ItemList<string> TakeFreeSlots() {
			object _lock = listMutex;
			bool lockTaken = false;
			ItemList<string> l = new ItemList<string>();
			try {
				System.Threading.Monitor.Enter(_lock, ref lockTaken);
				for (int i = 0; i < mapping.CountItems(); i++) {
					if (mapping.GetItem(i) == FREE) {
						l.Add(Utilities.IntToString(i));
						mapping.SetItem(i, RESERVED);
					}
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(_lock);
			}
			return l;
		}
		/// <summary>
		/// Reuses the lowest free index or appends a new one. For example, [IN_USE, RESERVED] has
		/// no free entry, so index 2 is appended and returned.
		/// </summary>
		public int AcquireIndex() {
			object _lock = listMutex;
			bool lockTaken = false;
			int i = -1;
			try {
				System.Threading.Monitor.Enter(_lock, ref lockTaken);
			
				for (i = 0; i < mapping.CountItems(); i++) {
					if (mapping.GetItem(i) == FREE) {
						break;
					}
				}
				if (i >= mapping.CountItems()) {
					mapping.Add(IN_USE);
					i = mapping.CountItems() - 1;
				}
				else {
					mapping.SetItem(i, IN_USE);
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(_lock);
			}
			
			return i;
		}

		public void ReleaseIndex(int i) {
			bool lockTaken = false;
			object _lock = listMutex;
			try {
				System.Threading.Monitor.Enter(_lock, ref lockTaken);
				// An index outside the current list, such as one handed out before Reset emptied
				// it, throws rather than growing the list.
				if (i < 0 || i >= mapping.CountItems()) {
					throw new DetailedException("MIRORELIterator", "Should not happen.");
				}
				else 
					mapping.SetItem(i, FREE);
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(_lock);
			}
		}
		
		public void ReleaseExpired() {
			object _lock = listMutex;
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(_lock, ref lockTaken);
				for (int j = 0; j < mapping.CountItems(); j++) {
					if (mapping.GetItem(j) == RESERVED) {
						mapping.SetItem(j, FREE);
					}
				}
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(_lock);
			}
		}

		public void Reset() {
			bool lockTaken = false;
			object _lock = listMutex;
			try {
				System.Threading.Monitor.Enter(_lock, ref lockTaken);
				mapping = new ItemList<int>();
			}
			finally {
				if (lockTaken) System.Threading.Monitor.Exit(_lock);
			}
		}

		/// <summary>
		/// Distinct state codes; only their equality is compared.
		/// </summary>
		private static int IN_USE = 1;
		private static int RESERVED = 2;
		private static int FREE = 3;
	}
}
