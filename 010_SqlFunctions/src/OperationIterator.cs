/*
 * Runs a script operation on a background thread and hands its output rows to readers through a
 * bounded queue, alongside the item wrapper, the enumerable wrapper and the JSON writer used with
 * it. OperationIterator passes itself as the writer when it builds its child request context, and
 * queues each record given to its Handle. Readers on other threads drain the queue through
 * ReadItem, PeekItem, WriteRecords or enumeration; unless the worker was started at creation, the
 * first of these starts it. A LogException raised by the operation is queued behind the rows, so a
 * reader rethrows it once the earlier items are taken, while Shutdown sets a stopping state that
 * makes the next Handle throw so the operation unwinds. RssItem exposes one AttributeItem to
 * script code with writes gated by a flag, and JsonResponseWriter streams records as a JSON array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
namespace SqlFunctions{
	internal sealed class OperationIterator:IRowWriter{
		/// <summary>
		/// Holds AttributeItem records and queued LogException objects in arrival order; access
		/// goes through syncRoot apart from a few unlocked Count reads.
		/// </summary>
		private Queue queue                        = new Queue(5000);
		private Thread worker                      = null;
		/// <summary>
		/// Guards the queue, state, error, lastReadTime and the settings; QueueUtil.T is called on
		/// it after queue and state changes, and QueueUtil.J inside each waiting loop.
		/// </summary>
		private readonly object syncRoot           = new object();
		/// <summary>
		/// Lifecycle: 0 created, 1 running (set when the worker starts), 2 stopping (set by
		/// Shutdown), 3 finished (set when RunOperation ends or Shutdown gives up waiting).
		/// </summary>
		private int state                          = 0;
        private LogException error                 = null;
        /// <summary>
        /// Clock.x() reading at the last start, read or peek; 0 means no reading yet, which
        /// CheckTimeout never treats as expired.
        /// </summary>
        private long lastReadTime                  = 0;
		private RequestContext context             = null;
		private string operation                   = null;
		private ITextSource script                 = null;
		private ScriptRunner runner                = null;
		private IValueNode input                   = null;
		/// <summary>
		/// Chooses what RunOperation executes: 0 the operation string, 1 the ITextSource script, 2
		/// the ScriptRunner; set only by the constructors.
		/// </summary>
		private int callType                       = 0;
        /// <summary>
        /// Capacity checked by AddToQueue; LogException entries are queued regardless of it.
        /// </summary>
        private int queueSize                      = 5000;
        /// <summary>
        /// 0 drops a record that arrives when the queue is full, 1 makes the producer wait for
        /// room.
        /// </summary>
        private int overflowPolicy                 = 1;
        /// <summary>
        /// Stored as seconds times 1000, so the default reads back as 120 from GetTimeoutSeconds; 0
        /// or less turns CheckTimeout off.
        /// </summary>
        private int timeout                        = 120000;
		/// <summary>
		/// Optional downstream writer that Handle forwards each record to before queueing it.
		/// </summary>
		private IRowWriter writer                  = null;
		/// <summary>
		/// Notified of each state change from inside SetState while syncRoot is held.
		/// </summary>
		private IIndexSink stateListener           = null;
		/// <summary>
		/// Each constructor builds a child context of the handler's context with this iterator as
		/// writer and records which kind of call RunOperation will make.
		/// </summary>
		private OperationIterator(ItemCallHandler handler, string operation, IValueNode input){
			this.context                           = CreateContext(handler.GetContext(), this);
			this.callType                          = 0;
			this.operation                         = operation;
			this.input                             = input;
		}
		private OperationIterator(ItemCallHandler handler, ITextSource script, IValueNode input){
			this.context                           = CreateContext(handler.GetContext(), this);
			this.callType                          = 1;
			this.script                            = script;
			this.input                             = input;
		}
		private OperationIterator(ItemCallHandler handler, ScriptRunner runner, IValueNode input){
			this.context                           = CreateContext(handler.GetContext(), this);
			this.callType                          = 2;
			this.runner                            = runner;
			this.input                             = input;
		}
		/// <summary>
		/// Hands the headers to ConfigKeys.J with the child context; Create calls it before the
		/// worker can start.
		/// </summary>
		private void ApplyHeaders(ColumnCollection headers){
			if(headers != null){
				ConfigKeys.J(this.context, headers);
			}
		}
		private void SetWriter(IRowWriter writer){
			this.writer                            = writer;
		}
        public int GetQueueSize(){
            int size;
            lock(this.syncRoot){
                size                               = this.queueSize;
            }
            return size;
        }
        /// <summary>
        /// Zero and negative sizes are rejected; a smaller size only affects later AddToQueue
        /// calls, so entries already queued stay even above the new limit.
        /// </summary>
        public void SetQueueSize(int size){
            if(size <= 0){
                throw new LogException("mirorel:iterator", "Invalid queue size.");
            }
            if(this.queueSize != size){
                lock(this.syncRoot){
                    this.queueSize             = size;
                    QueueUtil.T(this.syncRoot);
                }
            }
        }
        public int GetOverflowPolicy(){
            int policy;
            lock(this.syncRoot){
                policy                             = this.overflowPolicy;
            }
            return policy;
        }
        /// <summary>
        /// Only the two values AddToQueue has branches for are accepted.
        /// </summary>
        public void SetOverflowPolicy(int policy){
            if(!(policy == 0 || policy == 1)){
                throw new LogException("mirorel:iterator", "Unknown overflow policy.");
            }
            if(this.overflowPolicy != policy){
                lock(this.syncRoot){
                    this.overflowPolicy        = policy;
                    QueueUtil.T(this.syncRoot);
                }
            }
        }
        public int GetTimeoutSeconds(){
            int seconds;
            lock(this.syncRoot){
                seconds                            = this.timeout/1000;
            }
            return seconds;
        }
        /// <summary>
        /// Stores seconds times 1000, so 30 becomes 30000 and GetTimeoutSeconds returns 30; 0
        /// disables CheckTimeout.
        /// </summary>
        public void SetTimeoutSeconds(int seconds){
            if(this.timeout != seconds){
                lock(this.syncRoot){
                    this.timeout               = seconds*1000;
                }
            }
        }
		/// <summary>
		/// True only once the worker has finished and every queued entry, including a trailing
		/// error, has been taken; read without the lock.
		/// </summary>
		public bool IsFinished(){
			bool finished                          = this.state == 3 && !(this.queue.Count > 0);
			return finished;
		}
		public void SetStateListener(IIndexSink listener){
			this.stateListener                     = listener;
		}
		/// <summary>
		/// Builds a status record from the current settings and counters without taking syncRoot;
		/// the operation attribute shows the operation name, the script's text form or a fixed
		/// label depending on callType.
		/// </summary>
		public IValueNode GetStatusItem(){
			RequestContext current = this.context;
			AttributeItem status                   = current.J();
			status.PutAttr("state",                this.state + "");
			status.PutAttr("isrunning",            this.state == 1 ? "True" : "False");
			status.PutAttr("isfinished",           this.IsFinished() ? "True" : "False");
			status.PutAttr("timeout",              this.timeout + "");
			status.PutAttr("overflowpolicy",       this.overflowPolicy + "");
			status.PutAttr("sizeofqueue",          this.queueSize + "");
			status.PutAttr("lastreadtime",         this.lastReadTime + "");
			status.PutAttr("countofqueue",         this.queue.Count + "");
			if(this.callType == 0){
				status.PutAttr("operation",        this.operation);
			}
			else if(this.callType == 1){
				status.PutAttr("operation",        this.script.ToString());
			}
			else if(this.callType == 2){
				status.PutAttr("operation",        "MIRORELFileExec");
			}
			else{
				status.PutAttr("operation",        "Unknown type: " + this.callType);
			}
			RssItem result = new RssItem(status);
			return     result;
		}
        /// <summary>
        /// Starts the worker if needed and waits as EnsureStarted does: 0 means no wait, a positive
        /// value is a deadline and a negative one waits until an entry arrives or the worker
        /// finishes. The result may be true for a queued error that the next read throws.
        /// </summary>
        public bool WaitForItems(int milliseconds){
			this.CheckTimeout();
			this.EnsureStarted(milliseconds);
			bool available                         = this.queue.Count > 0;
			return     available;
		}
		/// <summary>
		/// Takes one entry through ReadItems and wraps it writable; a queued LogException is thrown
		/// instead, and an empty queue after the wait throws.
		/// </summary>
		public IValueNode ReadItem(){
			AttributeItem[] items                  = new AttributeItem[1];
			this.ReadItems(items, 0, 1);
			RssItem item = new RssItem(items[0]);
			item.SetWritable(true);
			return     item;
		}
		/// <summary>
		/// Wraps the head entry without removing it, so a following ReadItem returns the same
		/// record.
		/// </summary>
		public IValueNode PeekItem(){
			RssItem item = new RssItem(this.PeekNext());
			item.SetWritable(true);
			return     item;
		}
		public void Execute(IScriptContext scriptContext){
			this.WriteRecords(scriptContext, 1);
		}
		/// <summary>
		/// Moves up to count records into the context of scriptContext, which must be an
		/// ItemCallHandler; 0 does nothing, and a negative count takes whatever is queued once the
		/// worker has been started and waited on.
		/// </summary>
		public int WriteRecords(IScriptContext scriptContext, int count){
			if(count != 0){
				if(scriptContext == null){
					throw new LogException("mirorel:iterator", "The mirorelContext must be set.");
				}
				this.EnsureStarted(-1);
				RequestContext target              = ((ItemCallHandler)scriptContext).GetContext();
				// For example count -1 with 7 queued gives 7; with nothing queued it becomes 0,
				// the next line raises it to 1, and ReadItems then throws for the empty queue.
				count                              = count < 0 ? this.queue.Count : count;
				count                              = count <= 0 ? 1 : count;
				AttributeItem[] items              = new AttributeItem[count];
				int read                           = this.ReadItems(items, 0, items.Length);
				// FeatureFlags.o(41) chooses between reusing one record from target.l(), refilled
				// by Assign for each item, and passing each read item itself to target.eu.
				if(FeatureFlags.o(41)){
					AttributeItem record           = target.l();
					for(int index = 0; index < items.Length; index++){
						record.Assign(items[index], false);
						target.eu(record);
					}
				}
				else{
					for(int index = 0; index < items.Length; index++){
						target.eu(items[index]);
					}
				}
				return     read;
			}
			return         0;
		}
		/// <summary>
		/// Does nothing unless the worker is running. Records the reason and sets state 2, which
		/// makes the next Handle throw it, or a new BreakException when the reason is null, so the
		/// operation unwinds; then waits for RunOperation to set state 3.
		/// </summary>
		public void Shutdown(LogException reason){
			if(state != 1){
				return;
			}
			this.SetError(reason);
			this.SetState(2);
			lock(this.syncRoot){
				long started                       = Clock.x();
				// After more than 2000 elapsed on Clock.x without state 3, the thread is
				// interrupted and dropped and state 3 is forced so readers stop waiting.
				while(this.state != 3){
					QueueUtil.J(this.syncRoot, 20);
					if(Clock.x() - started > 2000){
						this.worker.Interrupt();
						this.worker        = null;
						this.SetState(3);
						break;
					}
				}
			}
		}
		/// <summary>
		/// Forwards the record to the optional writer, then queues it: a plain Clone usually; when
		/// context.bwj.x is set, either a CloneWithStorage copy after which the source is cleared
		/// with "*", or, without FeatureFlags.o(40), the same instance.
		/// </summary>
		public void Handle(RequestContext context, AttributeItem item){
			if(this.writer != null){
				this.writer.Handle(context, item);
			}
			AttributeItem copy                     = null;
			if(context.bwj != null && context.bwj.x){
				if(FeatureFlags.o(40)){
					copy   = AttributeItem.CloneWithStorage(item, false);
					item.ClearAttr("*");
				}
				else{
					copy   = item;
				}
			}
			else{
				copy       = AttributeItem.Clone(item, false);
			}
			// AddToQueue may block under overflow policy 1 and turns any LogException it meets,
			// such as a timeout, into a Shutdown.
			this.AddToQueue(copy);
			// Checked after queueing so the record in hand is still delivered; throwing here is
			// how a stop request reaches the running operation, and RunOperation compares the
			// caught exception with error so this one is not queued as a failure.
			if(this.state == 2){
				if(this.error == null){
					this.error         = new BreakException(null);
				}
				throw this.error;
			}
		}
		/// <summary>
		/// Refreshes the idle clock only when a timeout is set; with timeout 0 it stores 0, which
		/// CheckTimeout ignores.
		/// </summary>
		private void TouchReadTime(){
			lock(this.syncRoot){
				this.lastReadTime      = (this.timeout > 0 ? Clock.x() : 0);
			}
		}
		/// <summary>
		/// Throws once more than timeout has elapsed on Clock.x since the last TouchReadTime; with
		/// timeout 120000 and lastReadTime 5000, a reading above 125000 throws. AddToQueue calls it
		/// too, so an unread queue also stops the producer.
		/// </summary>
		private void CheckTimeout(){
			if(this.lastReadTime > 0 && this.timeout > 0 && Clock.x() - this.lastReadTime > this.timeout){
				throw new LogException("mirorel:iterator", "Timeout.");
			}
		}
		/// <summary>
		/// Fills items from offset with consecutive queued records and returns how many were taken.
		/// The count is clamped to the array, an empty queue after waiting throws, and a non-record
		/// entry ends the batch: left in place if records were already taken, else dequeued and
		/// thrown. A queue of A, B, error read with count 5 returns 2, and the next call throws the
		/// error.
		/// </summary>
		private int ReadItems(AttributeItem[] items, int offset, int count){
			if(items != null && items.Length > 0 && count > 0){
				if(offset + count > items.Length){
					count                          = items.Length - offset;
				}
				if(count <= 0){
					return     0;
				}
				else{
					this.CheckTimeout();
					this.EnsureStarted(-1);
					int read                       = 0;
					LogException failure           = null;
					lock(this.syncRoot){
						if(this.queue.Count <= 0){
							throw new LogException("mirorel:iterator", "No available item.");
						}
						for(object next = null; this.queue.Count > 0 && count > read && failure == null;){
							next           = this.queue.Peek();
							if(!(next is AttributeItem) && read != 0){
								break;
							}
							if(next is AttributeItem){
								items[offset + read++] = (AttributeItem)next;
							}
							else if(next is LogException){
								failure    = (LogException)next;
							}
							else{
								failure    = new LogException("mirorel:iterator", "Unknown object.  Should not happen. " + next);
							}
							this.queue.Dequeue();
						}
						// Each read, even one that ends in an error, refreshes the idle clock.
						this.TouchReadTime();
						QueueUtil.T(this.syncRoot);
					}
					if(failure != null){
						throw failure;
					}
					else{
						return     read;
					}
				}
			}
			else{
				return         0;
			}
		}
		/// <summary>
		/// Returns the head record without dequeuing it; a queued LogException is thrown but stays
		/// at the head, so later peeks throw it again until a read removes it.
		/// </summary>
		private AttributeItem PeekNext(){
			this.CheckTimeout();
			this.EnsureStarted(-1);
			object next                            = null;
			lock(this.syncRoot){
				if(this.queue.Count <= 0){
					throw new LogException("mirorel:iterator", "No available item.");
				}
				next                               = this.queue.Peek();
				this.TouchReadTime();
				QueueUtil.T(this.syncRoot);
			}
			if(next == null){
				throw new LogException("mirorel:iterator", "Null item.  Should not happen.");
			}
			else if(next is LogException){
				throw (LogException)next;
			}
			else{
				AttributeItem item     = (AttributeItem)next;
				return             item;
			}
		}
		/// <summary>
		/// Queues one entry under the lock. A LogException skips the size check so a failure is not
		/// lost to a full queue; a record beyond queueSize is dropped under policy 0 or waits under
		/// policy 1 until there is room or a stop is requested, in which case it is queued past the
		/// limit.
		/// </summary>
		private void AddToQueue(object entry){
			try{
				this.CheckTimeout();
				lock(this.syncRoot){
					if(this.queue.Count < this.queueSize || entry is LogException){
						this.queue.Enqueue(entry);
						QueueUtil.T(this.syncRoot);
					}
					else if(this.overflowPolicy == 0){
					}
					else if(this.overflowPolicy == 1){
						while(this.queue.Count >= this.queueSize && this.state != 2){
							QueueUtil.J(this.syncRoot, 20);
							this.CheckTimeout();
						}
						this.queue.Enqueue(entry);
						QueueUtil.T(this.syncRoot);
					}
					else{
						throw new LogException("mirorel:iterator", "Unknown overflow policy.");
					}
				}
			}
			catch(LogException failure){
				this.Shutdown(failure);
			}
		}
		/// <summary>
		/// Starts the worker when the queue is empty and no thread exists, then waits while the
		/// queue is empty and the worker unfinished: 0 returns at once, a positive value sets a
		/// deadline that far ahead on Clock.x, a negative one has no deadline. The wait runs inside
		/// lock(syncRoot), calling QueueUtil.J(syncRoot, 20) each round, and CheckTimeout can end
		/// it by throwing.
		/// </summary>
		private void EnsureStarted(int milliseconds){
			if(this.queue.Count <= 0){
				lock(this.syncRoot){
					if(this.worker == null){
						this.worker       = new Thread(new ThreadStart(this.RunOperation));
						this.worker.IsBackground = true;
                        // State 1 is set before Start so Shutdown and the status report treat the
                        // iterator as running as soon as the thread exists.
                        this.SetState(1);
						// Without this first reading lastReadTime stays 0 and an iterator that is
						// never read would not time out.
						this.TouchReadTime();
						this.worker.Start();
					}
					if(milliseconds == 0){
						return;
					}
					else{
						long deadline  = milliseconds > 0 ? Clock.x() + milliseconds: 0;
						while(this.queue.Count <= 0 && this.state != 3 && (deadline == 0 || deadline > Clock.x())){
							this.CheckTimeout();
							QueueUtil.J(this.syncRoot, 20);
						}
					}
				}
			}
		}
		private void SetError(LogException reason){
			lock(this.syncRoot){
				this.error             = reason;
			}
		}
		private void SetState(int newState){
			lock(this.syncRoot){
				this.state             = newState;
				QueueUtil.T(this.syncRoot);
				if(this.stateListener != null){
					this.stateListener.OnStateChanged(this.state);
				}
			}
		}
		/// <summary>
		/// Worker body: runs the chosen call against the child context with the input's record, and
		/// the finally always sets state 3 so waiting readers and Shutdown return.
		/// </summary>
		private void RunOperation(){
			try{
				QueueUtil.G().Name                 = "MelmeTro op iterator caller";
				// A Shutdown issued before or while the input record is fetched skips the call.
				if(this.state == 2){
					return;
				}
				AttributeItem item                 = null;
				if(this.input != null){
					// The input must be an RssItem; its underlying record is what the call
					// receives.
					item   = ((RssItem)this.input).GetRecord();
				}
				if(this.state == 2){
					return;
				}
				if(this.callType == 0){
					this.context.F(this.operation, item, null, null, null);
				}
				else if(this.callType == 1){
					this.context.l(this.script, item, null, null, null);
				}
				else if(this.callType == 2){
					// For a ScriptRunner, context.en and context.U bracket the run only when there
					// is an input record, and the finally keeps them paired if Run throws.
					try{
						if(item != null){
							this.context.en(item);
						}
						this.runner.Run(this.context);
					}
                    finally{
						if(item != null){
							this.context.U();
						}
					}
				}
				else{
					throw new LogException("mirorel:iterator", "Unknown call type: " + this.callType + ".");
				}
			}
			catch(LogException failure){
				// The shutdown reason, or the BreakException Handle threw for it, compares equal
				// to error and is not queued; any other LogException is queued so a reader
				// rethrows it after the earlier rows.
				if(!failure.Equals(this.error)){
					this.AddToQueue(failure);
				}
			}
			finally{
				this.SetState(3);
			}
		}
		/// <summary>
		/// Builds the child through parent.F with the iterator as writer, takes bwj through
		/// FeatureFlags.q and bwn from the parent, then copies each bwl entry named in bwj.bqs that
		/// the parent holds; a null parent yields a null context.
		/// </summary>
		private static RequestContext CreateContext(RequestContext parent, IRowWriter writer){
			if(parent != null){
				AttributeItem item                 = null;
				RequestContext child               = parent.F(writer, parent.bwp, parent.B, item);
				child.bwj                          = FeatureFlags.q(parent.bwj);
				child.bwn                          = parent.bwn;
				for(int index = 0; index < child.bwj.bqs.T(); index++){
					string key                     = (string)parent.bwj.bqs.S(index);
					if(parent.bwl.W(key) != null){
						child.bwl.o(key, parent.bwl.W(key));
					}
				}
				return     child;
			}
			else{
				return     null;
			}
		}
		/// <summary>
		/// Picks the constructor from the runtime type of call, treating null as an operation name,
		/// applies optional headers and writer, and with start true launches the worker without
		/// waiting; otherwise the first read or wait starts it. Any other call type throws.
		/// </summary>
		public static OperationIterator Create(ItemCallHandler handler, object call, IValueNode input, ColumnCollection headers, IRowWriter writer, bool start){
			if(handler == null){
				throw new LogException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}
			else{
				OperationIterator iterator          = null;
				if(call == null || call is string){
					iterator   = new OperationIterator(handler, (string)call, input);
				}
				else if(call is ITextSource){
					iterator   = new OperationIterator(handler, (ITextSource)call, input);
				}
				else if(call is ScriptRunner){
					iterator   = new OperationIterator(handler, (ScriptRunner)call, input);
				}
				else{
					throw new LogException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
				}
				if(headers != null){
					iterator.ApplyHeaders(headers);
				}
				if(writer != null){
					iterator.SetWriter(writer);
				}
				if(start){
					iterator.EnsureStarted(0);
				}
				return         iterator;
			}
		}
	}
}
namespace SqlFunctions{
	/// <summary>
	/// Script-facing view of one AttributeItem. Reads pass rawValues, true by default, to the
	/// record; mutators check writable first except SetFlag, SetHashtable and SetValueRows, and
	/// SetText, SetValues, SetValue and InsertValue prefix names without a colon once SetPrefix has
	/// been called.
	/// </summary>
	sealed internal class RssItem:IValueNode{
		private AttributeItem record                   = null;
		private string prefix                          = null;
		private string qualifier                       = null;
		/// <summary>
		/// False from the one-argument constructor; OperationIterator sets it true on the items it
		/// returns.
		/// </summary>
		private bool writable                          = false;
		private bool rawValues                         = true;
		public RssItem(AttributeItem record){
			this.record                                = record;
		}
		public RssItem(AttributeItem record, bool writable){
			this.record                                = record;
			this.writable                              = writable;
		}
		public void SetRawValues(bool raw){
			this.rawValues                             = raw;
		}
		public void SetText(string name, string text){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			// With prefix "rss", the name "title" becomes "rss:title" while "dc:title" is left as
			// is.
			if(prefix != null && name.IndexOf(':') == -1){
				name                                   = this.qualifier + name;
			}
			this.record.AppendAttr(name, text);
		}
		public void SetValues(string name, ValueList values){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			if(prefix != null && name.IndexOf(":") == -1){
				name                                   = this.qualifier + name;
			}
			this.record.SetAttrValues(name, values);
		}
		/// <summary>
		/// A null list returns before the writable check; a plain ArrayList is wrapped in a new
		/// ValueList.
		/// </summary>
		public void SetValueList(string name, ArrayList values){
			if(values == null){
				return;
			}
			ValueList list     = null;
			if(values is ValueList){
				list   = (ValueList)values;
			}
			else{
				list   = new ValueList(values);
			}
			this.SetValues(name, list);
		}
		public void RemoveField(string name){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			this.record.ClearAttr(name);
		}
		/// <summary>
		/// Copies from another RssItem whose record uses the same storage kind: hash-based records
		/// take the source's keys and values, others its attribute hash, and in both cases the
		/// source's children are appended unless both records share one child set.
		/// </summary>
		public void CopyFrom(IValueNode other){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			RssItem source                             = null;
			if(other is RssItem){
				source = (RssItem)other;
			}
			else{
				throw new LogException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}
			AttributeItem sourceRecord                 = source.GetRecord();
			// XOR is true when exactly one of the two records is hash-based.
			if(this.record.IsHashBased() ^ sourceRecord.IsHashBased()){
				throw new LogException("mirorel:item", "You can only copy from similar items.");
			}
			if(sourceRecord.IsHashBased()){
				this.record.SetKeys((ColumnCollection)sourceRecord.GetKeys());
				this.record.SetValues((ValueList)sourceRecord.GetValues());
				StringSet targetChildren  = this.record.EnsureChildren();
				StringSet sourceChildren  = sourceRecord.EnsureChildren();
				if(targetChildren != sourceChildren){
					for(int index = 0; index < sourceChildren.F(); index++){
						AttributeItem child = (AttributeItem)sourceChildren.b(index);
						targetChildren.Add(child);
					}
				}
			}
			else{
				this.record.SetHash((ColumnCollection)sourceRecord.GetAttributeHash());
				StringSet targetChildren  = this.record.EnsureChildren();
				StringSet sourceChildren  = sourceRecord.EnsureChildren();
				if(targetChildren != sourceChildren){
					for(int index = 0; index < sourceChildren.F(); index++){
						AttributeItem child = (AttributeItem)sourceChildren.b(index);
						targetChildren.Add(child);
					}
				}
			}
		}
		/// <summary>
		/// Returns the record's key index for the name, as GetKeyIndex gives it.
		/// </summary>
		public int CountValues(string name){
			int index                                  = this.record.GetKeyIndex(name);
			return     index;
		}
		public string GetValue(string name){
			string value                               = this.record.ReadAttr(name, this.rawValues);
			return     value;
		}
		/// <summary>
		/// The position is zero-based here and one-based for ReadAttrValueAt, so position 0 reads
		/// value 1.
		/// </summary>
		public string GetIndexedValue(string name, int position){
			string value                               = this.record.ReadAttrValueAt(name, this.rawValues, position + 1);
			return     value;
		}
		public string GetValueByIndex(int index){
			string value                               = this.record.GetValueAt(index);
			return     value;
		}
		public string GetNthValue(int index, int position){
			string value                               = this.record.ReadAttrAt(index, position);
			return     value;
		}
		public int GetValueCount(string name){
			int count                                  = this.record.CountValues(name, this.rawValues);
			return     count;
		}
		public int GetFieldLength(int index){
			int count                                  = this.record.CountValueAt(index);
			return     count;
		}
		public AttributeItem GetRecord(){
			AttributeItem result                       = this.record;
			return     result;
		}
		public string GetNameOf(string name){
			string property                            = this.record.GetProperty(name);
			return     property;
		}
		public bool IsWritable(){
			bool result                                = this.writable;
			return     result;
		}
		public string[] GetNames(){
			string[] names                             = this.GetValueArray(null);
			return     names;
		}
		public string[] GetValueArray(string pattern){
			ValueList matches                          = this.record.MatchValues(pattern, this.rawValues);
			string[] result                            = new string[matches.T()];
			for(int index = 0; index < matches.T(); index++){
				result[index]  = (string)matches.J(index);
			}
			return     result;
		}
		public void SetValue(string name, string value){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			if(prefix != null && name.IndexOf(':') == -1){
				name                           = this.qualifier + name;
			}
			this.record.SetAttr(name, value);
		}
		public void InsertValue(string name, string value, int position){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			if(prefix != null && name.IndexOf(':') == -1){
				name                           = this.qualifier + name;
			}
			if(this.record.IsHashBased()){
				this.record.SetAttrAt(name, value, position);
			}
			else{
				// Records that are not hash-based address a value by a one-based "#n" suffix, so
				// "tag" at position 2 is stored as "tag#3".
				this.record.SetAttr(name + "#" + (position + 1), value);
			}
		}
		public void SetValueAt(int index, string value){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			this.record.SetValueAtIndex(index, value);
		}
		public void InsertValueAt(int index, string value, int position){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			this.record.SetValueAt(index, value, position);
		}
		/// <summary>
		/// A null argument keeps the current prefix, so once set it cannot be cleared here;
		/// qualifier carries the trailing colon.
		/// </summary>
		public void SetPrefix(string newPrefix){
			if(newPrefix != null){
				prefix         = newPrefix;
				this.qualifier = newPrefix + ":";
			}
		}
		public void SetAttribute(string name, string value){
			if(!this.writable){
				throw new ItemReadOnlyException();
			}
			this.record.SetProperty(name, value);
		}
		public void SetWritable(bool value){
			this.writable                    = value;
		}
		/// <summary>
		/// Renders each name and each of its values as HTML table rows, labelling multi-valued
		/// names name#1, name#2 and so on; a name whose values fail to read is skipped by the empty
		/// catch.
		/// </summary>
		public override string ToString(){
			string html                      = "<table>";
			string[] names                   = this.GetNames();
			for(int index = 0; index < names.Length; index++){
				try{
					int count                = this.GetValueCount(names[index]);
					for(int position = 0; position < count; position++){
						string label         = names[index];
						if(count > 1){
							label            = label + "#" + (position + 1);
						}
						string value         = this.GetIndexedValue(names[index], position);
						html += ("<tr>");
						html += ("<td>" + label + "</td>");
						html += ("<td>" + value + "</td>");
						html += ("</tr>");
					}
				}
				catch(Exception){
				}
			}
			html += ("</table>");
			return     html;
		}
		public void SetFlag(bool value){
			this.record.SwitchStorage(value);
		}
		public bool HasRecordData(){
			bool result                      = this.record.IsHashBased();
			return     result;
		}
		public Hashtable GetHashtable(){
			Hashtable keys                   = this.record.GetKeys();
			return     keys;
		}
		/// <summary>
		/// Accepts any Hashtable, wrapping it in a new ColumnCollection unless it already is one;
		/// not gated by writable.
		/// </summary>
		public void SetHashtable(Hashtable table){
			ColumnCollection keys            = null;
			if(table is ColumnCollection){
				keys   = (ColumnCollection)table;
			}
			else{
				keys   = new ColumnCollection(table);
			}
			this.record.SetKeys(keys);
		}
		public ArrayList GetValueRows(){
			ArrayList values                 = this.record.GetValues();
			return     values;
		}
		/// <summary>
		/// Same wrapping rule for the value rows, also without the writable check.
		/// </summary>
		public void SetValueRows(ArrayList rows){
			ValueList values                 = null;
			if(rows is ValueList){
				values = (ValueList)rows;
			}
			else{
				values = new ValueList(rows);
			}
			this.record.SetValues(values);
		}
	}
}
namespace SqlFunctions{
	/// <summary>
	/// Enumerable wrapper over one OperationIterator created unstarted, so the operation first runs
	/// on a wait, read, peek, Execute or enumeration.
	/// </summary>
	sealed internal class RssItemList:IValueList, IEnumerable<IValueNode> {
		private OperationIterator iterator                 = null;
		public RssItemList(ItemCallHandler handler, string operation, IValueNode input){
			this.iterator                                  = OperationIterator.Create(handler, operation, input, null, null, false);
		}
		public RssItemList(ItemCallHandler handler, ITextSource script, IValueNode input){
			this.iterator                                  = OperationIterator.Create(handler, script, input, null, null, false);
		}
		public int GetQueueSize(){
			int size                                       = this.iterator.GetQueueSize();
			return     size;
		}
		public void SetQueueSize(int size){
			this.iterator.SetQueueSize(size);
		}
		public int GetOverflowPolicy(){
			int policy                                     = this.iterator.GetOverflowPolicy();
			return     policy;
		}
		public void SetOverflowPolicy(int policy){
			this.iterator.SetOverflowPolicy(policy);
		}
		public int GetTimeout(){
			int seconds                                    = this.iterator.GetTimeoutSeconds();
			return     seconds;
		}
		public void SetTimeout(int seconds){
			this.iterator.SetTimeoutSeconds(seconds);
		}
		/// <summary>
		/// Blocks with no deadline until an entry arrives or the operation finishes.
		/// </summary>
		public bool WaitForItems(){
			bool available                                 = this.iterator.WaitForItems(-1);
			return     available;
		}
		public bool TryWaitForItems(int milliseconds){
			bool available                                 = this.iterator.WaitForItems(milliseconds);
			return     available;
		}
		public IValueNode ReadItem(){
			IValueNode item                                = this.iterator.ReadItem();
			return     item;
		}
		public IValueNode PeekItem(){
			IValueNode item                                = this.iterator.PeekItem();
			return     item;
		}
		public void Execute(IScriptContext scriptContext){
			this.iterator.Execute(scriptContext);
		}
		/// <summary>
		/// Passes a null reason, so the operation is stopped by the BreakException that Handle
		/// creates.
		/// </summary>
		public void Stop(){
			this.iterator.Shutdown(null);
		}
		public void StopWithError(LogException reason){
			this.iterator.Shutdown(reason);
		}
		public IValueNode GetStatus(){
			IValueNode status                              = this.iterator.GetStatusItem();
			return     status;
		}
		public bool IsFinished(){
			bool finished                                  = this.iterator.IsFinished();
			return     finished;
		}
		/// <summary>
		/// Each call returns a new enumerator over the same iterator, so several enumerators share
		/// and split one queue.
		/// </summary>
		public IEnumerator<IValueNode> GetEnumerator(){
			IEnumerator<IValueNode> enumerator             = new Enumerator2(this.iterator);
			return     enumerator;
		}
		IEnumerator IEnumerable.GetEnumerator(){
			IEnumerator enumerator                         = this.GetEnumerator();
			return     enumerator;
		}
		public sealed class Enumerator2:IEnumerator<IValueNode>, IDisposable, IEnumerator{
			private OperationIterator iterator             = null;
			private IValueNode current                     = null;
			public Enumerator2(OperationIterator iterator){
				this.iterator                              = iterator;
			}
			/// <summary>
			/// Stops the operation when a foreach ends, early or not; a LogException from Shutdown
			/// is swallowed.
			/// </summary>
			public void Dispose(){
				try{
					this.iterator.Shutdown(null);
				}
				catch(LogException){}
			}
			public IValueNode Current{
				get{
					IValueNode item                        = this.current;
					return     item;
				}
			}
			/// <summary>
			/// Blocks until an entry is queued or the worker finishes; false only once nothing is
			/// queued after the wait, and a queued error is thrown by ReadItem.
			/// </summary>
			public bool MoveNext(){
				bool available                             = this.iterator.WaitForItems(-1);
				if(available){
					this.current                           = this.iterator.ReadItem();
					return     true;
				}
				else{
					this.current                           = null;
					return     false;
				}
			}
			public void Reset(){
				throw new LogException("mirorel:iterator", "Reset is not supported.");
			}
			object IEnumerator.Current{
				get{
					object item                        = this.current;
					return     item;
				}
			}
		}
	}
}
namespace SqlFunctions{
    /// <summary>
    /// Streams records as one JSON object holding an array: Configure writes the opening, each
    /// Handle appends one object and sends the buffer, Fail appends an error object, and Flush
    /// closes the array.
    /// </summary>
    internal class JsonResponseWriter:ResultWriter {
        private ValueList fieldNames;
        /// <summary>
        /// Takes the field list from the column selection or from every name on the item, then
        /// skips names TextUtil2.GX returns null for, rss-typed names when excludeNonRss is set,
        /// and names missing from selectedColumns unless it holds "*" or selectedColumns.e() is not
        /// positive; first places commas only between written fields.
        /// </summary>
        private void WriteFields(AttributeItem item){
            bool first = true;
            if(this.useSelection){
                this.fieldNames     = this.GetColumns();
            }
            else{
                this.fieldNames     = item.MatchValues(null, false);
            }
            for(int index = 0; index < this.fieldNames.T(); index++){
                string name   = (string)this.fieldNames.J(index);
                AttributeInfo info = TextUtil2.GX(name);
                if(info == null || (info.t != null && info.t.Equals("rss") && this.excludeNonRss)){
                }
                else{
                    if(this.selectedColumns.e() > 0 && !this.selectedColumns.ContainsKey(info.v) && !this.selectedColumns.ContainsKey("*")){
                        continue;
                    }
                    if(!first){
                        this.output.Ym(",");
                    }
                    else{
                        first      = false;
                    }
                    this.output.Ym("\"" + this.EscapeJson(StringUtil.sR(this.GetAlias(info.v), name)) + "\":");
                    // No values writes null, one value a JSON string and several a string array,
                    // so values a and b become ["a","b"].
                    ValueList values = item.FindValues(name, true);
                    if(values == null){
                        this.output.Ym("null");
                    }
                    else if(values.T() == 1){
                        this.output.Ym("\"" + this.EscapeJson((string)values.J(0)) + "\"");
                    }
                    else{
                        this.output.Ym("[");
                        for(int position = 0; position < values.T(); position++){
                            if(position != 0){
                                this.output.Ym(",");
                            }
                            this.output.Ym("\"" + this.EscapeJson((string)values.J(position)) + "\"");
                        }
                        this.output.Ym("]");
                    }
                }
            }
        }
        /// <summary>
        /// The separator is empty before the first object and ",\n" after, so objects are joined
        /// without a leading comma; the buffer is sent after every record.
        /// </summary>
        public override void Handle(RequestContext context, AttributeItem item){
            this.output.Ym(this.separator + "{");
            this.WriteFields(item);
            this.output.Ym("}");
            this.separator     = ",\n";
            this.WriteResponse(context);
        }
        /// <summary>
        /// Closes the array and the wrapping object, adding a closing parenthesis when the addparen
        /// setting is on.
        /// </summary>
        public override void Flush(RequestContext context){
            if(TextUtil2.G("addparen", context.bwj)){
                this.output.Ym("]})");
            }
            else{
                this.output.Ym("]}");
            }
            this.WriteResponse(context);
        }
        /// <summary>
        /// Encodes the buffered text with ByteConverter.G, hands the bytes to context.bwp when
        /// present, then calls output.C(0); any failure is rethrown as a LogException carrying the
        /// formatted cause.
        /// </summary>
        protected internal void WriteResponse(RequestContext context){
            try{
                byte[] bytes   = ByteConverter.G(this.output.ToString());
                if(context.bwp != null){
                    context.bwp.mA(bytes);
                    context.bwp.mk();
                }
                this.output.C(0);
            }
            catch(Exception failure){
                throw new LogException("mirorel:json_repsonse", "Unable to write JSON to the response." + "The write failed because of the following error." + ExceptionFormatter.T(failure));
            }
        }
        /// <summary>
        /// Appends an object with the error's source and base message, plus the full message when
        /// TextUtil2.l returns false for it, and sends it at once.
        /// </summary>
        public override void Fail(RequestContext context, LogException failure){
            this.output.Ym(this.separator + "{");
            this.output.Ym("\"" + this.EscapeJson("mirorel:ecode") + "\":\"" + this.EscapeJson(failure.GetSource()) + "\",");
            this.output.Ym("\"" + this.EscapeJson("mirorel:emessage") + "\":\"" + this.EscapeJson(failure.GetBaseMessage()) + "\"");
            if(!TextUtil2.l(failure.GetFullMessage())){
                this.output.Ym(",\"" + this.EscapeJson("mirorel:edetails") + "\":\"" + this.EscapeJson(failure.GetFullMessage()) + "\"");
            }
            this.output.Ym("}");
            this.WriteResponse(context);
        }
        protected internal string EscapeJson(string text){
            char previous;
            if(text != null && text.Length > 0){
                char current                   = '\0';
                SqlTextBuilder builder         = new SqlTextBuilder();
                for(int index = 0; index < text.Length; index++){
                    previous   = current;
                    current    = text[index];
                    switch((int)current){
                        case '\"':
                        case '\\':
                            builder.Ym('\\').Ym(current);
                            break;
                        case '/':
                            if(previous == '<'){
                                builder.Ym('\\');
                            }
                            builder.Ym(current);
                            break;
                        case '\b':
                            builder.Ym("\\b");
                            break;
                        case '\t':
                            builder.Ym("\\t");
                            break;
                        case '\n':
                            builder.Ym("\\n");
                            break;
                        case '\f':
                            builder.Ym("\\f");
                            break;
                        case '\r':
                            builder.Ym("\\r");
                            break;
                        default:
                            if((current >= 32 && current < 128) || (current >= 160 && current < 8192) || (current >= 8448)){
                                builder.Ym(current);
                            }
                            else{
                                string hex = "000" + TextUtil2.Gc(ByteConverter.b((int)current, 4));
                                builder.Ym("\\u" + StringUtil2.d(hex, hex.Length - 4));
                            }
                            break;
                    }
                }
                return     builder.ToString();
            }
            else{
                return     "";
            }
        }
        /// <summary>
        /// When the jsonp request attribute passes StringUtil.su, only the base setup runs and no
        /// opening is written. Otherwise it reads ex_non_rss, names the download after rss:title
        /// plus .json or a default name, and writes the opening with the array name from
        /// odata:jsonarrayname, or "items" when StringUtil.Xh holds for it.
        /// </summary>
        public override void Configure(RequestContext context){
            if(StringUtil.su(context.q().GetAttr("jsonp"), false)){
                base.Configure(context);
            }
            else{
                base.Configure(context);
                if(TextUtil2.G("ex_non_rss", context.bwj)){
                    this.excludeNonRss = true;
                }
                string fileName   = "melmetro.json";
                AttributeItem request = context.q();
                string title      = request.GetAttr("rss:title");
                if(title != null){
                    fileName      = title + ".json";
                }
                if(context.r("") != null){
                    context.r("").it("Content-Disposition", "attachment; filename=" + fileName);
                }
                string arrayName  = context.q().GetAttr("odata:jsonarrayname");
                if(StringUtil.Xh(arrayName)){
                    arrayName     = "items";
                }
                // Both branches write the same opening; addparen only changes what Flush writes.
                if(TextUtil2.G("addparen", context.bwj)){
                    this.output.Ym("{\"" + this.EscapeJson(arrayName) + "\":[");
                }
                else{
                    this.output.Ym("{\"" + this.EscapeJson(arrayName) + "\":[");
                }
            }
        }
        /// <summary>
        /// Set only by Configure; when true WriteFields drops names whose type is rss.
        /// </summary>
        private bool excludeNonRss       = false;
        private string separator         = "";
        /// <summary>
        /// Text buffer that Configure, Handle, Fail and Flush append to and WriteResponse sends.
        /// </summary>
        protected internal SqlTextBuilder output = new SqlTextBuilder();
    }
}
