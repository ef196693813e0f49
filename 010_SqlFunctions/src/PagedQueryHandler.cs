/*
 * Runs a source, either a named object found through the context or a text source, as a paged
 * iterator while capping how many such runs can proceed at once for each connection and query id.
 * ExecuteWithRetry takes a semaphore permit and a numbered slot first, then builds and configures
 * the iterator, and gives both back if setup throws. FetchWithRetry drains the iterator and
 * releases them in its finally block. Static tables keyed by the connection's "_userconnection"
 * property, each guarded by a lock on itself, hold the semaphores and per-connection slot pools
 * that every handler shares.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// Command handler wrapping a page provider.
	/// </summary>
	internal sealed class PagedQueryHandler : QueryHandlerBase {
		private IRowWriter writer;
		private OperationIterator iterator;
		private string queryId;
		private int slotId;

		/// <summary>
		/// When no query is given the id is empty, so every such handler on connection "c1" shares
		/// the semaphore key "c1:".
		/// </summary>
		public PagedQueryHandler(MetadataResolver connection, IScriptContext cmd, object data, ColumnCollection props, SQLQuery query, IRowWriter cb)
			: base(connection, cmd, data, props)
		{
			writer = cb;
			if (query != null)
			{
				queryId = query.GetQueryId();
			}
			else
			{
				queryId = "";
			}
		}

		/// <summary>
		/// Prepares the page provider runnable
		/// </summary>
		public override void ExecuteWithRetry() {
			// The slot is taken before anything else can fail; FetchWithRetry releases it, so a
			// handler that prepares successfully but whose fetch never runs keeps its semaphore count.
			slotId = AcquireSlot((IDataConnection)session, queryId);
			try {
			ObjectLocation ssd = null;
			ColumnCollection props = null;
			if(source is string) {
				ssd = base.context.FindObject((string)source);
			}
			if(ssd != null || source is ITextSource)
			{
				props = base.options;
				if(props == null)
				{
					props = new ColumnCollection();
				}
				// The slot number is passed to the iterator as a string under "iterator@key", so
				// slot 3 becomes "3".
				props.Set("iterator@key", slotId + "");
			}
			if(source is ITextSource) {
				iterator = base.context.CreateTargetHandle(target, (ITextSource)this.source, props, writer);
			}
			else if(ssd != null){
				iterator = base.context.CreateObjectHandle(target, ssd, props, writer);
			}
			if(iterator != null)
			{
				// Queue size comes from the session option, falling back to 5000 when it is not
				// set.
				iterator.SetQueueSize(GetSession().GetIntOption(EvdeFen.Sql.DbOptions.ParallelPageProviderQueueSize, 5000));
				iterator.SetOverflowPolicy(1);
				iterator.SetTimeoutSeconds(-1);
				if(writer is IIndexSink)
				{
					iterator.SetStateListener((IIndexSink)writer);
				}
			}
			}
			catch
			{
				ReleaseSlot((IDataConnection)session, queryId, slotId);
				throw;
			}
		}
		
		/// <summary>
		/// Collects the output of the command.
		/// </summary>
		/// <returns>Output of the command</returns>
		public override RecordList<IValueNode> FetchWithRetry()
		{
			RecordList<IValueNode> output;
			try
			{
				output = new RecordList<IValueNode>();
				if(iterator == null)
				{
					return output;
				}
				// Reading stops once the iterator reports finished or WaitForItems returns false.
				while(!iterator.IsFinished() && iterator.WaitForItems(-1))
				{
					output.Add(iterator.ReadItem());
				}
				return output;
			}
			finally
			{
				// Releases on every exit, including when no iterator was built or a read throws.
				ReleaseSlot((IDataConnection)session, queryId, slotId);
			}
		}
		
		/// <summary>
		/// Gets the keys of the listed slots of the connection.
		/// </summary>
		/// <returns>Returns a list of slot keys</returns>
		public static RecordList<string> GetCachedKeys(IDataConnection conn) {
			// Returns the indices of free slots and marks each of them listed, so a later
			// RemoveIterator can return them to free. Throws when the connection has no
			// "_userconnection" property.
			string value = conn.GetConnectionProperty("_userconnection");
			if (StringUtil.IsNullOrEmpty(value))
			{
				throw ErrorFactory.Create("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			lock (slotPools)
			{
				if (slotPools.ContainsKey(value))
				{
					return slotPools.GetItem(value).GetInUseKeys();
				}
			}
			return new RecordList<string>();
		}

		/// <summary>
		/// Falls back to 5 when MaxThreads cannot be parsed, whether ParseInt returns its default
		/// or throws LogException.
		/// </summary>
		private static int GetMaxThreads(IDataConnection d)
		{
			int num = 5;
			string connectionProperty = d.GetConnectionProperty("MaxThreads");
			try
			{
				num = StringUtil.ParseInt(connectionProperty, 5);
			}
			catch (LogException)
			{
				num = 5;
			}
			return num;
		}
		
		/// <summary>
		/// The semaphore is created on first use of a key with MaxThreads as both its initial and
		/// maximum count. Later changes to MaxThreads do not affect a key that already exists. The
		/// permit is taken outside the table lock, so a waiting caller does not block other keys.
		/// </summary>
		private static int AcquireSlot(IDataConnection conn, string key)
		{
			int result = 0;
			System.Threading.Semaphore semaphore = null;
			string text;
			text = conn.GetConnectionProperty("_userconnection");
			if(StringUtil.IsNullOrEmpty(text))
			{
				throw ErrorFactory.Create("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			// For connection "c1" and query "q7", the key is "c1:q7".
			string text2 = $"{text}:{key}";
			lock(semaphores)
			{
				int num;
				if(!semaphores.ContainsKey(text2))
				{
					num = GetMaxThreads(conn);
					semaphore = new System.Threading.Semaphore(num, num);
					semaphores.Put(text2, semaphore);
				}
				else
				{
					semaphore = semaphores.GetItem(text2);
				}
			}
			PageSlotPool obj;
			lock(slotPools)
			{
				if(!slotPools.ContainsKey(text))
				{
					obj = new PageSlotPool();
					slotPools.Put(text, obj);
				}
				else
				{
					obj = slotPools.GetItem(text);
				}
			}
			try
			{
				// Waits up to 120000 ms. The timeout error raised here is caught below and
				// rewrapped as a failure to acquire.
				if(!semaphore.WaitOne(120000))
				{
					throw ErrorFactory.Create("mirorel:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
				}
			}
			catch (Exception ex2)
			{
				throw ErrorFactory.CreateWithCause("mirorel:iterator", "Failed to acquire iterator semaphore.", ex2, new object[0]);
			}
			// The slot is taken only after the permit is held.
			result = obj.Acquire();
			return result;
		}
		
		/// <summary>
		/// Skips silently when the semaphore or pool is missing. The pool's Release throws if the
		/// id is beyond its list, for example after ResetConnection has cleared it.
		/// </summary>
		private static void ReleaseSlot(IDataConnection conn, string key, int id)
		{
			System.Threading.Semaphore semaphore = null;
			string text = conn.GetConnectionProperty("_userconnection");
			string text2 = $"{text}:{key}";
			lock(semaphores)
			{
				if(semaphores.ContainsKey(text2))
				{
					semaphore = semaphores.GetItem(text2);
				}
			}
			lock(slotPools)
			{
				if(slotPools.ContainsKey(text))
				{
					PageSlotPool obj = slotPools.GetItem(text);
					obj.Release(id);
				}
			}
			if(semaphore != null)
			{
				semaphore.Release(1);
			}
		}
		
		public static void ResetConnection(IDataConnection conn)
		{
			string value = conn.GetConnectionProperty("_userconnection");
			lock(semaphores)
			{
				IValueSource keys = semaphores.GetKeyList();
				while(keys.HasNext())
				{
					string item = (string)keys.Next();
					// Matches only semaphore keys of this connection, such as "c1:q7" for "c1".
					if(item.StartsWith(value + ":"))
					{
						semaphores.Remove(item);
					}
				}
			}
			lock(slotPools)
			{
				IValueSource keys = slotPools.GetKeyList();
				while(keys.HasNext())
				{
					string item2 = (string)keys.Next();
					if(item2 == value)
					{
						PageSlotPool obj = slotPools.GetItem(item2);
						// Clearing empties the slot list, so ids handed out earlier become out of
						// range for Release.
						obj.Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// Drops only this query's semaphore. Every listed slot of the connection goes back to
		/// free.
		/// </summary>
		public static void RemoveIterator(IDataConnection conn, string key)
		{
			string value = conn.GetConnectionProperty("_userconnection");
			string key2 = $"{value}:{key}";
			lock(semaphores)
			{
				if(semaphores.ContainsKey(key2))
				{
					semaphores.Remove(key2);
				}
			}
			lock(slotPools)
			{
				if(slotPools.ContainsKey(value))
				{
					slotPools.GetItem(value).ReleaseAll();
				}
			}
		}
		
		private static TypedHashtable<string, PageSlotPool> slotPools = new TypedHashtable<string, PageSlotPool>();
		private static TypedHashtable<string, System.Threading.Semaphore> semaphores = new TypedHashtable<string, System.Threading.Semaphore>();
	}
	
	/// <summary>
	/// Each index in slots is a slot id, and its value is that slot's state: 1 in use, 2 listed, 3
	/// free.
	/// </summary>
	internal sealed class PageSlotPool {
		private static int inUseState = 1;
		private static int listedState = 2;
		private static int freeState = 3;
		
		private RecordList<int> slots;
		private object syncRoot = new object();

		public PageSlotPool() {
			slots = new RecordList<int>();
		}
		
		public RecordList<string> GetInUseKeys() {
			RecordList<string> keys = new RecordList<string>();
			lock(syncRoot)
			{
				for(int i = 0; i < slots.CountItems(); i++)
				{
					if(slots.GetAt(i) == freeState)
					{
						keys.Add(StringUtil.IntToString(i));
						slots.SetAt(i, listedState);
					}
				}
			}
			return keys;
		}

		/// <summary>
		/// Reuses the lowest free index, otherwise appends. States [1,3,1] give 1; states [1,1]
		/// append and give 2.
		/// </summary>
		public int Acquire() {
			int num = -1;
			lock(syncRoot)
			{
				for(int i = 0; i < slots.CountItems(); i++)
				{
					if(slots.GetAt(i) == freeState)
					{
						num = i;
						break;
					}
				}
				if(num < 0)
				{
					slots.Add(inUseState);
					num = slots.CountItems() - 1;
				}
				else
				{
					slots.SetAt(num, inUseState);
				}
				return num;
			}
		}
		
		public void Release(int id)
		{
			lock(syncRoot)
			{
				// Ids outside the list, including any id after Clear, are rejected.
				if(id < 0 || id >= slots.CountItems())
				{
					throw ErrorFactory.Create("MIRORELIterator", "Should not happen.", new object[0]);
				}
				slots.SetAt(id, freeState);
			}
		}
		
		public void ReleaseAll() {
			lock(syncRoot)
			{
				for(int i = 0; i < slots.CountItems(); i++)
				{
					if(slots.GetAt(i) == listedState)
					{
						slots.SetAt(i, freeState);
					}
				}
			}
		}
		
		/// <summary>
		/// Replaces the list, so numbering restarts at 0.
		/// </summary>
		public void Clear() {
			lock(syncRoot)
			{
				slots = new RecordList<int>();
			}
		}
	}
	
}
