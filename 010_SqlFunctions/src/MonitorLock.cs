using System;
using System.Threading;

namespace SqlFunctions {
	/// <summary>
	/// Exception class to indicate that a replication lock could not be waited on.
	/// </summary>
	internal class ReplicaBusyException : System.Exception {
		public ReplicaBusyException(string message) : base(message) {  }
	}

	/// <summary>
	/// A lock that lets one replication call wait until another one signals it.
	/// </summary>
	internal abstract class MonitorLock {
		public abstract void Wait(int milliseconds);
		public abstract void Pulse();
		/// <summary>
		/// Mode 0 gives a lock shared by every caller using the same token, mode 1 throws, and any
		/// other mode returns null, so callers must check the result.
		/// </summary>
		public static MonitorLock Create(string token, int mode) {
			switch (mode) {
			case 0:
				return new NamedMonitorLock(token);
			case 1:
				throw new LogException("NotImplemented", "This feature is not yet implemented.");
			default:
				return null;
			}
		}

		protected MonitorLock() {  }
	}

	/// <summary>
	/// A MonitorLock shared by every instance created with the same token.
	/// </summary>
	internal sealed class NamedMonitorLock : MonitorLock {
		private string token;

		public NamedMonitorLock(string token) {
			this.token = token;
			return;
		}

        /// <summary>
        /// Wait for a pulse. If a pulse has already
        /// been given, consume it and continue without waiting.
        /// </summary>
        /// <param name="millis">
        /// Max time to wait.
        /// </param>
        public override void Wait(int millis) {
			LockEntry notifier;
			// The registry lookup and the signalled check run under one static lock, so a Pulse on
			// the same token cannot change the entry between them.
			lock (threadTest) {
				if (connections.ContainsKey(token)) {
					notifier = connections.GetItem(token);
				} else { 
					notifier = new LockEntry();
					connections.Put(token, notifier);
				}
				// A pending signal is consumed here, so each signal lets at most one Wait return
				// early.
				lock (notifier) {
					if (notifier.Signalled) {
						notifier.Signalled = false;
						return;
					}
				}
			}

            // Monitor.Wait needs the caller to own the monitor of notifier. It releases that
            // monitor while waiting and returns on timeout without throwing.
            lock (notifier) {
				try {
					int start = Environment.TickCount;
					while (!notifier.Signalled) {
						int remaining = millis;
						if (millis != Timeout.Infinite) {
							remaining = millis - (Environment.TickCount - start);
							if (remaining <= 0) break;
						}
						Monitor.Wait(notifier, remaining);
					}
				} catch (Exception) {
					throw new ReplicaBusyException("Replicate is busy.");
				}
				// Without a signal the lock is still held by another caller, so busy is reported.
				if (!notifier.Signalled) {
					throw new ReplicaBusyException("Replicate is busy.");
				}
				notifier.Signalled = false;
            }
        }

		public override void Pulse() {
			lock (threadTest) {
				string key = token;
				// A Pulse for a token nobody has waited on yet does nothing, because no entry
				// exists to flag.
				if (connections.ContainsKey(key)) {
					LockEntry notifier = connections.GetItem(token);
					// The flag is set before pulsing, so a waiter that has not yet reached
					// Monitor.Wait consumes the flag instead of blocking.
					lock (notifier) {
						notifier.Signalled = true;
						Monitor.Pulse(notifier);
					}
				}
			}
			return;
		}

        private static readonly Object threadTest = new Object();
		private static readonly TypedHashtable<string, LockEntry> connections = new TypedHashtable<string, LockEntry>();

		internal sealed class LockEntry {
			public Object Gate = new Object();
			// Starts signalled: AcquireLock in ReplicateCommand uses the first Wait on a token to take the lock.
			public bool Signalled = true;
		}
    }
}
