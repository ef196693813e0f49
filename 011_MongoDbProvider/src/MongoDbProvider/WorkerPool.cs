/*
 * Runs work items on background threads. Dispatch starts a new worker thread for an item while
 * fewer than maxWorkers have been created, and queues the item otherwise. Each worker runs its
 * first item and then waits on queueLock for queued ones, so created workers stay alive until
 * shutdown. Shutdown sets state 2, empties the queue and aborts the threads, after which Dispatch
 * drops new items. Workers report their life cycle and each execution to the optional listener.
 */
using System;
using System.Threading;
using EvdeFen.Sql;

namespace MongoDbProvider {
	internal class WorkerPool {
		private int maxWorkers;
		/// <summary>
		/// 0 before any worker runs, 1 once one has started running, 2 after Shutdown; only values
		/// up to 1 accept work.
		/// </summary>
		private volatile int state;
		private volatile int workerCount;
		private ItemList<Worker> workers;
		private ItemList<WorkItem> queue;
		private IPoolListener listener;
		private object queueLock = new object();
		private object workersLock = new object();

		public WorkerPool(IPoolListener listener, int maxWorkers) {
			this.listener = listener;
			this.maxWorkers = maxWorkers;
			workerCount = 0;
			state = 0;
			workers = new ItemList<Worker>();
			queue = new ItemList<WorkItem>();
		}

		public void Dispatch(WorkItem item) {
			Worker worker = null;
			if (workerCount < maxWorkers && state <= 1) {
				worker = AddWorker(item);
			}

			// Only items not handed to a new worker are queued; a new worker takes its item as its
			// first one.
			if (worker == null && state <= 1) {
				Enqueue(item);
				if (IsTracing()) {
					Trace("add {0}", item.XA());
				}
			}
		}

		public void Shutdown() {
			if (IsTracing()) {
				Trace("begin shutdown", "");
			}

			// state is set before the queue is cleared, so Enqueue, which checks it under
			// queueLock, cannot add items afterwards.
			state = 2;

			lock (queueLock) {
				queue.Clear();
			}

			lock (workersLock) {
				using (ItemEnumerator<Worker> enumerator = workers.c()) {
					while (enumerator.MoveNext()) {
						Worker worker = enumerator.Current;
						worker.Interrupt();
					}
				}
				workers.Clear();
			}

			if (IsTracing()) {
				Trace("end shutdown", "");
			}
		}

		/// <summary>
		/// Returns false, so the Trace calls guarded by it do not run.
		/// </summary>
		internal bool IsTracing() {
			bool tracing = false;
			return tracing;
		}

		private IPoolListener GetListener() {
			IPoolListener result = listener;
			return result;
		}

		private void Enqueue(WorkItem item) {
			lock (queueLock) {
				if (state <= 1) {
					queue.Add(item);
					// Pulse wakes one waiting worker for each queued item.
					WaitSignal.PulseMonitor(queueLock);
				}
			}
		}

		/// <summary>
		/// Waits until the queue holds an item or the pool is shut down. Null is returned only after
		/// shutdown, and the worker's loop then ends with the thread exiting.
		/// </summary>
		private WorkItem NextWorkItem(Worker worker) {
			lock (queueLock) {
				// The condition is rechecked after every wake, since the item may already be taken
				// or the wait may have ended through an interrupt that WaitMonitor swallows.
				while (queue.MW() <= 0 && state <= 1) {
					if (IsTracing()) {
						Trace("[{0}] {1}", worker.GetThreadName(), " <wait> ");
					}
					WaitSignal.WaitMonitor(queueLock);
				}

				// The queue is still empty here only once the pool has been shut down.
				if (queue.MW() <= 0) {
					return null;
				}

				WorkItem item = queue.sV(0);
				queue.Remove(item);
				if (IsTracing()) {
					Trace("[{0}] {1}", worker.GetThreadName(), " <get> ");
				}
				return item;
			}
		}

		/// <summary>
		/// The thread is attached before Start, which needs it; background threads do not keep the
		/// process alive.
		/// </summary>
		private Worker AddWorker(WorkItem item) {
			lock (workersLock) {
				Worker worker = new Worker(this, item);
				Thread thread = new Thread(new ThreadStart(worker.Run));
				thread.IsBackground = true;
				worker.AttachThread(thread);
				workers.Add(worker);
				workerCount++;
				worker.Start();
				if (IsTracing()) {
					Trace("add worker {0} with {1}", worker.GetThreadName(), item.XA());
				}
				return worker;
			}
		}

		private void Trace(string format, string arg) {
			Console.Out.WriteLine(StringUtil.th(format, new string[] { arg }));
		}

		private void Trace(string format, string arg1, string arg2) {
			Console.Out.WriteLine(StringUtil.th(format, new string[] { arg1, arg2 }));
		}

		internal sealed class Worker : IValueHolder {
			private Thread thread;
			private WorkItem workItem;
			private WorkerPool pool;
			private IPoolListener listener;
			private object _state;
			private bool tracing;
			private String _ID;
			private object syncRoot = new object();

			/// <summary>
			/// Takes the listener and tracing flag from the pool once, at construction.
			/// </summary>
			public Worker(WorkerPool thr, WorkItem cmd) {
				pool = thr;
				workItem = cmd;

				listener = pool.GetListener();
				tracing = pool.IsTracing();
			}		

			/// <summary>
			/// OnStarting runs on the dispatching thread, before the new thread starts.
			/// </summary>
			public void Start() {
				OnStarting();
				thread.Start();
			}
			
			public void AttachThread(Thread t) {
				thread = t;
				// A new Thread has no name by default, so _ID is then "[]".
				_ID = "[" + thread.Name + "]";
			}
			
			public String GetThreadName() {
				String ID = _ID;
				return ID;
			}

			public void Run() {
				pool.state = 1;

				OnRunning();

				while (workItem != null) {
					if (tracing) {
						pool.Trace("[{0}] <begin> {1}", _ID, workItem.XA());
					}

					// The runtime raises a caught ThreadAbortException again at the end of the
					// catch block, so an abort from Interrupt still ends the thread.
					try {
						Execute(this, workItem);
						
						if (tracing) {
							pool.Trace("[{0}] <end> {1}", _ID, workItem.XA());
						}
						
						workItem = pool.NextWorkItem(this);
					} 
					catch (ThreadAbortException) {
					}
				}

				OnExiting();

				if (tracing) {
					pool.Trace("[{0}] <exit>", _ID);
				}
			}

			/// <summary>
			/// Aborts the thread if it is still alive, and swallows any exception from doing so.
			/// </summary>
			public void Interrupt() {
				try {
					if (thread.IsAlive) {
						thread.Abort();
					}

					if (pool.IsTracing()) {
						pool.Trace("[{0}] interrupt", _ID);
					}
				}
				catch (ThreadAbortException) {
					// do nothing.
				}
				catch (System.Exception) {
					// do nothing
				}
			}

			public object GetUserState() {
				object s = _state;
				return s;
			}

			public void SetUserState(object s) {
				_state = s;
			}

			/// <summary>
			/// syncRoot serialises executions on this worker. The listener hears before each item,
			/// on any exception other than an abort, and after the item in every case.
			/// </summary>
			private void Execute(IValueHolder thr, WorkItem cmd) {
				lock(syncRoot) {
					OnBeforeExecute(cmd);
					try {
						if (pool.IsTracing()) {
							pool.Trace("[{0}] <exe> {1}", _ID, workItem.XA());
						}
						cmd.XC(this);
					} 
					catch (ThreadAbortException) {
						// do nothing, this is a result of an interrupt
					} 
					catch (Exception ex) {
						OnExecuteError(cmd, ex);
					} 
					finally {
						OnAfterExecute(cmd);
					}
				}
			}

			private void OnStarting() {
				if (listener != null) {
					listener.Xo(this);
				}
			}

			private void OnRunning() {
				if (listener != null) {
					listener.Xd(this);
				}
			}

			private void OnExiting() {
				if (listener != null) {
					listener.XA(this);
				}
			}

			private void OnBeforeExecute(WorkItem a) {
				if (listener != null) {
					listener.WG(this, a);
				}
			}

			private void OnAfterExecute(WorkItem a) {
				if (listener != null) {
					listener.WV(this, a);
				}
			}

			private void OnExecuteError(WorkItem a, Exception b) {
				if (listener != null) {
					listener.ys(this, a, b);
				}
			}
		}

		internal static class WaitSignal {
			public static void PulseMonitor(Object obj) {
				Monitor.Pulse(obj);
			}
			/// <summary>
			/// An interrupt during the wait is swallowed, leaving the caller's loop to recheck its
			/// condition.
			/// </summary>
			public static void WaitMonitor(Object obj) {
				try {
					Monitor.Wait(obj);
				}
				catch (ThreadInterruptedException) {
				}
			}
		}
	}
}
