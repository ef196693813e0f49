using System;
using System.Collections;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// Runs an operation on a background thread and queues its results for the reader.
	/// </summary>
	internal sealed class OperationIterator : IEventListener
	{

		//Read a MIROREL result set.  Kind'a'my way of a virtual interface.
		private const int EXEC_ITERATOR = 1;
		private const int SELECT_ITERATOR = 0;
		private const int FILE_EXEC_ITERATOR = 2;

		private Queue queue = new Queue(5000);  // The queue of the results.
		private Thread workerThread = null;  // The thread thats responsible for storing the results.
		private readonly object syncRoot = new object();  // The locking object for the queue.
		private int state = 0;  // Track the state of the iterator.
		private DetailedException error = null;  // Stores an exception
		private long lastReadTime = 0 ;  // Tracks the lastread time.

		// Reference members.  If we need to know ifwe are processing a SQL or something else.
		private int iteratorType = 0;  // The type of iterator to be read.
		private String sql;  // The SQL (SELECT) statement to execute.
		private IQueryBuilder query;  // The SQL (EXEC) statement to execute.
		private ScriptParser script;  // The MIROREL file to execute.
		private ResultRow arguments;  // The arguments to be passed to the above queries.
		private RequestContext context;  // The data connection object to execute the queries.
		private IEventListener listener;  // The response object to direct the results to.
		private IDepthTracker stateListener;   // An event to be notified when the status of the iterator changes.

		//Configurable options of the Result Set.
		private int maxQueueSize = 5000; // The maximum size of the queue.
		private int overflowPolicy = 1;    // The overflow policy when the queue hits the maximum size: 0 - drop, 1 - block.
		private int timeout = 120 * 1000; // The time to wait between reads before we terminate the connection/timeout the exeuction.

		// SQL (select) Constructor.
		private OperationIterator(OperationCall call, String statement, ResultRow args)
		{
			this.context = OperationIterator.CloneContext(call.GetContext(), this);
			this.iteratorType = OperationIterator.SELECT_ITERATOR;
			this.sql = statement;
			this.arguments = args;
		}

		// SQL Exec constructor.
		private OperationIterator(OperationCall call, IQueryBuilder statement, ResultRow args)
		{
			this.context = OperationIterator.CloneContext(call.GetContext(), this);
			this.iteratorType = OperationIterator.EXEC_ITERATOR;
			this.query = statement;
			this.arguments = args;
		}

		// MIROREL Exec constructor.
		private OperationIterator(OperationCall call, ScriptParser parser, ResultRow args)
		{
			this.context = OperationIterator.CloneContext(call.GetContext(), this);
			this.iteratorType = OperationIterator.FILE_EXEC_ITERATOR;
			this.script = parser;
			this.arguments = args;
		}


		//Configures the DataConnection.
		private void Configure(PropertyMap settings)
		{
			if (settings != null)
			{
				GatewayClient.ApplyInputDictionary(this.context, settings);
			}
		}
		private void SetListener(IEventListener value)
		{
			this.listener = value;
		}


		//Setters and getters for the configurable options.
		// Returns the size of the queue.
		public int GetMaxQueueSize()
		{
			int size;
			lock (this.syncRoot)
			{
				size = this.maxQueueSize;
			}
			return size;
		}

		// Sets the size of the queue.  This can affect the queue and the actual thread.
		public void SetMaxQueueSize(int size)
		{
			if (size <= 0)
			{
				throw new DetailedException("mirorel:iterator", "Invalid queue size.");
			}
			if (this.maxQueueSize != size)
			{
				lock (this.syncRoot)
				{
					this.maxQueueSize = size;
					Monitor.PulseAll(this.syncRoot);
				}
			}
		}

		// Returns the configured overflow policy.
		public int GetOverflowPolicy()
		{
			int policy;
			lock (this.syncRoot)
			{
				policy = this.overflowPolicy;
			}
			return policy;
		}

		// Sets the overflow policy of the queue.  This can affect the queue and the actual thread.
		public void SetOverflowPolicy(int policy)
		{
			if (policy != 0 && policy != 1)
			{
				throw new DetailedException("mirorel:iterator", "Unknown overflow policy.");
			}
			if (this.overflowPolicy != policy)
			{
				lock (this.syncRoot)
				{
					this.overflowPolicy = policy;
					Monitor.PulseAll(this.syncRoot);
				}
			}
		}

		// Returns the configured time out.
		public int GetTimeoutSeconds()
		{
			int seconds;
			lock (this.syncRoot)
			{
				seconds = this.timeout / 1000;
			}
			return seconds;
		}

		// Sets the time to wait between reads before we terminate the connection/timeout the exeuction.
		public void SetTimeoutSeconds(int seconds)
		{
			if (this.timeout != seconds)
			{
				lock (this.syncRoot)
				{
					this.timeout = seconds * 1000;
				}
			}
		}

		// Tests if the iterator is finished executing.
		public bool IsFinished()
		{
			return this.state == OperationIterator.FINISHED && ! (this.queue.Count > 0);
		}

		// Sets the state listener.
		public void SetStateListener(IDepthTracker value)
		{
			this.stateListener = value;
		}

		// Returns a result set with the stats in it.
		public ResultRow BuildStatusItem()
		{
			MirorelItem item = this.context.CreateItem();
			item.SetAttribute("state", string.Concat(new object[]
			{
				this.state
			}));
			item.SetAttribute("isrunning", (this.state == OperationIterator.RUNNING) ? "True" : "False");
			item.SetAttribute("isfinished", this.IsFinished() ? "True" : "False");
			item.SetAttribute("timeout", string.Concat(new object[]
			{
				this.timeout
			}));
			item.SetAttribute("overflowpolicy", string.Concat(new object[]
			{
				this.overflowPolicy
			}));
			item.SetAttribute("sizeofqueue", string.Concat(new object[]
			{
				this.maxQueueSize
			}));
			item.SetAttribute("lastreadtime", string.Concat(new object[]
			{
				this.lastReadTime
			}));
			item.SetAttribute("countofqueue", string.Concat(new object[]
			{
				this.queue.Count
			}));
			if (this.iteratorType == OperationIterator.SELECT_ITERATOR)
			{
				item.SetAttribute("operation", this.sql);
			}
			else if (this.iteratorType == OperationIterator.EXEC_ITERATOR)
			{
				item.SetAttribute("operation", this.query.ToString());
			}
			else if (this.iteratorType == OperationIterator.FILE_EXEC_ITERATOR)
			{
				item.SetAttribute("operation", "MIRORELFileExec");
			}
			else
			{
				item.SetAttribute("operation", "Unknown type: " + this.iteratorType);
			}
			ResultRow result = new RssItem(item);
			return result;
		}

		// Waits for the operation to fill the iterators queue.  If the queue is left blank, this thread waits
		// until either the operations errors or something is available in the queue.  Waits for up to the specified number
		public bool WaitForItems(int millis)
		{
			CheckTimeout();
			StartAndWait(millis);
			bool result = this.queue.Count > 0;
			return result;
		}

		//Adds to read the result set in various ways.
		// Reads the next item and returns it.
		public ResultRow ReadItem()
		{
			MirorelItem[] items = new MirorelItem[1];
			ReadItems(items, 0, 1);
			RssItem row = new RssItem(items[0]);
			row.SetWritable(true);
			ResultRow result = row;
			return result;
		}

		// Returns the next item without removing it.
		public ResultRow ReadPeekedItem()
		{
			RssItem row = new RssItem(this.PeekItem());
			row.SetWritable(true);
			ResultRow result = row;
			return result;
		}

		// Enqueue the iterator in the specified response object.  This takes the responsibility of the enqueuing 
		// off of this iterator.
		public void ProcessOne(ISchemaEditor editor)
		{
			this.ProcessItems(editor, 1);
		}

		// Passes up to the given number of queued items to the context's callback and returns the number read.
		public int ProcessItems(ISchemaEditor editor, int count)
		{
			if (count == 0)
			{
				return 0;
			}

			if (editor == null)
			{
				throw new DetailedException("mirorel:iterator", "The mirorelContext must be set.");
			}
			StartAndWait(-1);
			RequestContext target = ((OperationCall)editor).GetContext();
			// Cannot return what we don't have.
			count = ( (count < 0) ? queue.Count : count);
			count = ( (count <= 0) ? 1 : count);
			MirorelItem[ ] array = new MirorelItem[ count];
			int num = ReadItems(array, 0, array.Length);
			if (FeatureFlags.IsEnabled(41))
			{
				MirorelItem header = target.GetHeaderItem();
				for (int i = 0; i < array.Length; i++)
				{
					header.ReplaceWith(array[i], false);
					target.CallCallback(header);
				}
			}
			else
			{
				for (int j = 0; j < array.Length; j++)
				{
					target.CallCallback(array[j]);
				}
			}
			return num;
		}

		// Finishs the execution.
		public void Shutdown(DetailedException reason)
		{
			if (this.state != OperationIterator.RUNNING)
			{
				return;
			}
			this.SetError(reason);
			SetState(OperationIterator.FINISHING);
			lock (this.syncRoot)
			{
				long tickCount = SystemUtil.GetUnixTimeMilliseconds();
				while (this.state != OperationIterator.FINISHED)
				{
					Monitor.Wait(this.syncRoot, 20);
					if (SystemUtil.GetUnixTimeMilliseconds() - tickCount > 2000L)
					{
						this.workerThread.Interrupt();
						this.workerThread = null;
						SetState(OperationIterator.FINISHED);
						break;
					}
				}
			}
		}

		public void HandleChange(RequestContext ctx, MirorelItem item)
		{
			if (this.listener != null)
			{
				this.listener.HandleChange(ctx, item);
			}
			MirorelItem copy = null;
			if (ctx.Flags == null || !ctx.Flags.ReuseItems)
			{
				copy = MirorelItem.Duplicate(item, false);
			}
			else
			{
				if (FeatureFlags.IsEnabled(40))
				{
					copy = MirorelItem.CloneShallow(item, false);
					item.ClearAttr("*");
				}
				else
				{
					copy = item;
				}
			}
			Enqueue(copy);
			if (this.state == OperationIterator.FINISHING)
			{
				if (this.error == null)
				{
					this.error = new BreakOutsideLoopException(null);
				}
				throw this.error;
			}
		}

		// Notes the last read time.
		private void TouchLastRead()
		{
			lock (this.syncRoot)
			{
				this.lastReadTime = ( (this.timeout > 0) ? SystemUtil.GetUnixTimeMilliseconds() : 0L );
			}
		}

		// Checks if we have timed out.
		private void CheckTimeout()
		{
			if (this.lastReadTime > 0L && this.timeout > 0 && SystemUtil.GetUnixTimeMilliseconds() - this.lastReadTime > this.timeout)
			{
				throw new DetailedException("mirorel:iterator", "Timeout.");
			}
		}

		//Methods to read a result set.
		// Read's an array set
		private int ReadItems(MirorelItem[] target, int offset, int length)
		{
			if (target == null || target.Length <= 0 || length <= 0)
			{
				return 0;
			}
			if (offset + length > target.Length)
			{
				length = target.Length - offset;
			}
			if (length <= 0)
			{
				return 0;
			}
			this.CheckTimeout();
			this.StartAndWait(-1);
			int num = 0;
			DetailedException ex = null;
			lock (this.syncRoot)
			{
				if (this.queue.Count <= 0)
				{
					throw new DetailedException("mirorel:iterator", "No available item.");
				}
				object next = null;
				while (this.queue.Count > 0 && length > num && ex == null)
				{
					next = this.queue.Peek();
					if (next is MirorelItem || num == 0)
					{
						if (next is MirorelItem)
						{
							target[offset + num++] = (MirorelItem)next;
						}
						else if (next is DetailedException)
						{
							ex = (DetailedException)next;
						}
						else
						{
							// Shoudln't happen
							ex = new DetailedException("mirorel:iterator", "Unknown object.  Should not happen. " + next);
						}
						this.queue.Dequeue();
					}
					else
					{
						break;
					}
				}
				this.TouchLastRead();
				Monitor.PulseAll(this.syncRoot);
			}
			if (ex != null)
			{
				throw ex;
			}
			return num;
		}

		// Read in a single row.
		private MirorelItem PeekItem()
		{
			this.CheckTimeout();
			this.StartAndWait(-1);
			object obj = null;
			MirorelItem result;
			lock (this.syncRoot)
			{
				if (this.queue.Count <= 0)
				{
					throw new DetailedException("mirorel:iterator", "No available item.");
				}
				obj = this.queue.Peek();
				this.TouchLastRead();
				Monitor.PulseAll(this.syncRoot);
			}
			if (obj == null)
			{
				throw new DetailedException("mirorel:iterator", "Null item.  Should not happen.");
			}
			if (obj is DetailedException)
			{
				throw (DetailedException)obj;
			}
			result = ( (MirorelItem) obj);
			return result;
		}

		//Methods to add data.
		// Adds a item to the list.
		private void Enqueue(object entry)
		{
			try
			{
				this.CheckTimeout();
				lock (this.syncRoot)
				{
					if (this.queue.Count < this.maxQueueSize || entry is DetailedException)
					{
						this.queue.Enqueue(entry);
						Monitor.PulseAll(this.syncRoot);
					}
					else
					{
						switch (this.overflowPolicy)
						{
						case 0:
							return;
						case 1:
							while (this.queue.Count >= this.maxQueueSize && this.state != OperationIterator.FINISHING)
							{
								Monitor.Wait(this.syncRoot, 20);
								this.CheckTimeout();
							}
							this.queue.Enqueue(entry);
							Monitor.PulseAll(this.syncRoot);
							return;
						default:
							throw new DetailedException("mirorel:iterator", "Unknown overflow policy.");

						}
					}
				}
			}
			catch (DetailedException ex)
			{
				this.Shutdown(ex);
			}
		}

		// Starts the worker thread if needed and waits for the results.
		private void StartAndWait(int millis)
		{
			if (this.queue.Count > 0)
			{
				return;
			}
			lock (this.syncRoot)
			{
				if (this.workerThread == null)
				{
					this.workerThread = new Thread(new ThreadStart(this.Run));
					this.workerThread.IsBackground = true;
					SetState(OperationIterator.RUNNING);
					this.TouchLastRead();
					this.workerThread.Start();
				}
				if (millis == 0)
				{
					return;
				}
				long num = ( (millis > 0) ? (SystemUtil.GetUnixTimeMilliseconds() + millis) : 0L );
				while (this.queue.Count <= 0 && this.state != OperationIterator.FINISHED && (num == 0L || num > SystemUtil.GetUnixTimeMilliseconds()))
				{
					this.CheckTimeout();
					Monitor.Wait(this.syncRoot, 20);
				}
			}
		}

		// Stores the error (with locking).
		private void SetError(DetailedException ex)
		{
			lock (this.syncRoot)
			{
				this.error = ex;
			}
		}


		// Sets the status (with locking) and sends out an event.
		private void SetState(int value)
		{
			lock (this.syncRoot)
			{
				this.state = value;
				Monitor.PulseAll(this.syncRoot);
				if (this.stateListener != null)
				{
					this.stateListener.Advance(this.state);
				}
			}
		}

		// The thread responsible for writing the single results back to the requester.
		private void Run()
		{
			try
			{
				Thread.CurrentThread.Name = "MelmeTro op iterator caller";
				if (this.state == OperationIterator.FINISHING)
				{
					return;
				}
				MirorelItem args = null;
				if (this.arguments != null)
				{
					args = ((RssItem)this.arguments).GetItem();
				}
				if (this.state == OperationIterator.FINISHING)
				{
					return;
				}
				if (this.iteratorType == OperationIterator.SELECT_ITERATOR)
				{
					this.context.BindNamed(this.sql, args, null, null, null);
				}
				else if (this.iteratorType == OperationIterator.EXEC_ITERATOR)
				{
					this.context.BindPath(this.query, args, null, null, null);
				}
				else
				{
					if (this.iteratorType != OperationIterator.FILE_EXEC_ITERATOR)
					{
						throw new DetailedException("mirorel:iterator", "Unknown call type: " + this.iteratorType + ".");
					}
					try
					{
						if (args != null)
						{
							this.context.SetInput(args);
						}
						this.script.Attach(this.context);
					}
					finally
					{
						if (args != null)
						{
							this.context.PopRequestItem();
						}
					}
				}
			}
			catch (DetailedException ex)
			{
				if (!ex.Equals(this.error))
				{
					this.Enqueue(ex);
				}
			}
			finally
			{
				this.SetState(OperationIterator.FINISHED);
			}
		}

		// Creates a copy of the context that reports its items to the given listener.
		private static RequestContext CloneContext(RequestContext source, IEventListener target)
		{
			if (source == null)
			{
				return null;
			}
			MirorelItem dataItem = null;
			RequestContext clone = source.CloneWithCallback(target, source.Output, source.Input, dataItem);
			clone.Flags = FeatureFlags.Copy(source.Flags);
			clone.State = source.State;
			for (int i = 0; i < clone.Flags.ContextKeys.GetCount(); i++)
			{
				string key = (string)source.Flags.ContextKeys.GetItem(i);
				if (source.items.GetValue(key) != null)
				{
					clone.items.ReplaceValue(key, source.items.GetValue(key));
				}
			}
			return clone;
		}

		//These are the possible status values for this object.
		private const int RUNNING = 0x01;
		private const int FINISHING = 0x02;
		private const int FINISHED = 0x03;

		// This is the Master factory method.  Requested specific type.
		public static OperationIterator Create(OperationCall call, Object operation, ResultRow args, PropertyMap settings, IEventListener target, bool start)
		{
			OperationIterator result;
			if (call == null)
			{
				throw new DetailedException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}
			OperationIterator iterator = null;
			if (operation != null && !(operation is String))
			{
				if (operation is IQueryBuilder)
				{
					iterator = new OperationIterator(call, (IQueryBuilder)operation, args);
				}
				else
				{
					if (!(operation is ScriptParser))
					{
						throw new DetailedException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
					}
					iterator = new OperationIterator(call, (ScriptParser)operation, args);
				}
			}
			else
			{
				iterator = new OperationIterator(call, (String)operation, args);
			}
			if (settings != null)
			{
				iterator.Configure(settings);
			}
			if (target != null)
			{
				iterator.SetListener(target);
			}
			if (start)
			{
				iterator.StartAndWait(0);
			}
			result = iterator;
			return result;
		}
	}
}
