using System;
using System.Threading;

namespace SqlFunctions {
	/// <summary>
	/// Drains a shared queue on its own thread. It copies and clears the queue under the lock, then
	/// writes outside it, so producers are not blocked while output is written.
	/// </summary>
	abstract class LogWriter {
		protected internal string path;
		private ObjectList LogList;
		private bool breakWaiting;

		/// <summary>
		/// Set under the queue lock when the loop ends after its idle timeout, so a message added
		/// before the thread has ended starts a new one.
		/// </summary>
		protected internal bool Exiting;

		protected internal abstract void Open();
		protected internal abstract void Write(string text, bool isLastMessage);
		protected internal abstract void Close();

		protected internal static Object SyncRoot = new Object();

		public LogWriter(string strSchema, ObjectList logList) {
			path = strSchema;
			LogList = logList;
			breakWaiting = false;
		}
		public void Run() {
			bool forceCompleteFlush = false;
			long lMaxWaitTime;
			ObjectList logArray;
			int count;
			int c;

			breakWaiting = false;
			if (Utilities.IsNullOrEmpty(path)) {
				breakWaiting = true;
				return;
			}
			try {
				Open();
				forceCompleteFlush = false;

				// Idle timeout in milliseconds: the loop exits once 2000 ms pass with nothing
				// queued.
				lMaxWaitTime = GetCurrentTime() + 2000;

				while (true) {
					if (breakWaiting == true) {
						forceCompleteFlush = true;
					}

					lock (LogList) {
						// Copy the LogList and clear it
						logArray = (ObjectList)LogList.Clone();
						LogList.Clear();
						Exiting = GetCurrentTime() > lMaxWaitTime && logArray.GetCount() == 0;
					}

					count = logArray.GetCount();

					// Nothing to write for longer than the wait time: the thread ends.
					if (Exiting) {
						break;
					}

					for (c = 0; c < count; c++) {
						Write((string)logArray.GetItem(c), c == (count - 1));
					}
					lock (LogList) {
						// After Stop, one more pass has drained and written whatever was queued
						// before the thread returns.
						if (breakWaiting && forceCompleteFlush) {
							return;
						}
						
						if (count == 0) {
							// The short timed wait lets the loop re-check the stop flag and the
							// idle timeout even without a pulse.
							Wait(LogList, 100);
						}
						else {
							lMaxWaitTime = GetCurrentTime() + 2000;
						}
					}
				}
			}
			catch (Exception) {
			}
			finally {
				try {
					Close();
					breakWaiting = true;
				}
				catch (Exception) {
				}
			}
		}

		public void Stop() {
			breakWaiting = true;
		}


		static private void Wait(object objWait, int waittime) {
			Monitor.Wait(objWait, waittime);
		}

		static private long GetCurrentTime() {
			// Milliseconds since 1970-01-01, taken from local time, so a clock change moves the
			// timeout.
			long lCurTime = ((long)(DateTime.Now.Ticks - 621355968000000000L)) / 10000;
			return lCurTime;
		}


	}
}
