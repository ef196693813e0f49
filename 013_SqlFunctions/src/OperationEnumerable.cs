/*
 * Exposes a background operation's results in two ways: as a handle with queue, timeout and stop
 * controls, and as a sequence of rows for foreach. Each constructor builds one OperationIterator
 * with no settings or listener and does not start it, so the worker thread starts on the first
 * wait or read. Every method delegates to that iterator, and every enumerator shares it, so all
 * readers consume the same queue.
 */
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A Result set iterator.  This wraps an OperationIterator.
	/// </summary>
	internal sealed class OperationEnumerable : ICommandHandle, System.Collections.Generic.IEnumerable<ResultRow>
	{

		private OperationIterator iterator = null;  // The result set iterator object.


		//#########################################################
		//# Boilerplate constructors.
		//#########################################################
		public OperationEnumerable(OperationCall call, string statement, ResultRow args)
		{
			// A string statement creates a select iterator; an IQueryBuilder creates an exec
			// iterator.
			this.iterator = OperationIterator.Create(call, statement, args, null, null, false);
		}

		public OperationEnumerable(OperationCall call, IQueryBuilder statement, ResultRow args)
		{
			this.iterator = OperationIterator.Create(call, statement, args, null, null, false);
		}


		//#########################################################
		//# Method to get at the real object.
		//#########################################################
		public int GetQueueLimit()
		{
			return this.iterator.GetMaxQueueSize();
		}
		public void SetQueueLimit(int size)
		{
			// Sizes of zero or less throw. A change wakes any thread waiting on the queue.
			this.iterator.SetMaxQueueSize(size);
		}

		public int GetOverflowPolicy()
		{
			return this.iterator.GetOverflowPolicy();
		}
		public void SetOverflowPolicy(int policy)
		{
			// Only 0 (drop new rows when the queue is full) and 1 (block the producer) are
			// accepted.
			this.iterator.SetOverflowPolicy(policy);
		}

		public int GetTimeoutSeconds()
		{
			return this.iterator.GetTimeoutSeconds();
		}
		public void SetTimeoutSeconds(int seconds)
		{
			// Stored in milliseconds. Zero or less turns the read timeout off.
			this.iterator.SetTimeoutSeconds(seconds);
		}

		public bool WaitForItems()
		{
			// Blocks with no time limit until a row is queued or the operation has finished. False
			// means no more rows will come.
			return this.iterator.WaitForItems(-1);
		}
		public bool WaitForItemsWithin(int millis)
		{
			// A value of 0 only starts the worker and checks the queue at once. A negative value
			// waits without limit.
			return this.iterator.WaitForItems(millis);
		}

		public ResultRow ReadItem()
		{
			return this.iterator.ReadItem();
		}

		public ResultRow ReadPeekedItem()
		{
			return this.iterator.ReadPeekedItem();
		}

		public void Process(ISchemaEditor editor)
		{
			// The editor must be an OperationCall; the next row is passed to its context's
			// callback.
			this.iterator.ProcessOne(editor);
		}

		public void Stop()
		{
			// Acts only while the iterator is running. It waits about two seconds for the worker
			// to finish before interrupting it.
			this.iterator.Shutdown(null);
		}
		public void StopWithError(DetailedException reason)
		{
			// The reason is stored and thrown on the worker the next time it reports a row. Stop
			// gets a BreakOutsideLoopException there instead.
			this.iterator.Shutdown(reason);
		}

		public ResultRow GetStatusItem()
		{
			return this.iterator.BuildStatusItem();
		}

		public bool IsFinished()
		{
			// True only once the worker has finished and the queue has been drained.
			return this.iterator.IsFinished();
		}

		public System.Collections.Generic.IEnumerator<ResultRow> GetEnumerator()
		{
			// Each call returns a new enumerator over the same iterator, so a second loop
			// continues from where the first stopped.
			return new OperationEnumerator(this.iterator);
		}


		//#########################################################
		//# Required for an IEnumerable.
		//#########################################################
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}



		//#########################################################
		//# This class is required to implement for the IEnumerable.
		//#########################################################
		public sealed class OperationEnumerator : System.Collections.Generic.IEnumerator<ResultRow>
		{

			private OperationIterator iterator = null;  // The result set iterator object.
			private ResultRow current = null;  // The current row in the iterator.


			//#########################################################
			//# Constructor.
			//#########################################################
			public OperationEnumerator(OperationIterator source)
			{
				this.iterator = source;
			}


			//#########################################################
			//# Abort the thread and cleanup.
			//#########################################################
			public void Dispose()
			{
				try
				{
					// Disposing stops the shared operation, so leaving a foreach early ends the
					// whole query.
					this.iterator.Shutdown(null);
				}
				catch (DetailedException)
				{
					//Ignore this.  Shouldn't happen, but.
				}
			}


			//#########################################################
			//# Move to a new item.
			//#########################################################
			public bool MoveNext()
			{
				// A queued error is thrown from ReadItem here instead of being returned as a row.
				if (this.iterator.WaitForItems(-1))
				{
					this.current = this.iterator.ReadItem();
					return true;
				}
				this.current = null;
				return false;
			}


			//#########################################################
			//# Reset the iterator.  Not supported.  Should`nt happen.
			//#########################################################
			public void Reset()
			{
				// Rows are removed from the queue as they are read, so they cannot be replayed.
				throw new DetailedException("mirorel:iterator", "Reset is not supported.");
			}


			//#########################################################
			//# Required for enumerator interface.
			//#########################################################
			public ResultRow Current
			{
				get {
					return (ResultRow)this.current;
				}
			}


			//#########################################################
			//# Required for enumerator interface.
			//#########################################################
			object System.Collections.IEnumerator.Current
			{
				get {
					return this.current;
				}
			}
		}
	}
}
