namespace RedshiftProvider {
	using System;
	
	/// <summary>
	/// The base implementation for the specific protocol. Depending on the request, CreateNext() creates the specific conversation steps which are then executed one after the other.
	///  
	/// A CreateNext() call can return null if the protocol is terminated.
	/// </summary>
	internal abstract class ProtocolHandler<TRequest> : ITransformer where TRequest : ProtocolRequest {
		/// <summary>
		/// A block to wait for the finishing of the Execute() operation. </summary>
		private ProtocolHandler<TRequest>.CompletionGate gate = new ProtocolHandler<TRequest>.CompletionGate();
	
		/// <summary>
		/// The request which initiated this protocol. </summary>
		private TRequest request;
	
		/// <summary>
		/// The start time of the current Execute() operation. </summary>
		private long startTime;
	
		/// <summary>
		/// If the client notified us that it would like to terminate. </summary>
		private bool stopRequested;
	
		/// <summary>
		/// The reported error message of all errors that occurred during the Execute() operation. </summary>
		private string errorText;
	
		/// <summary>
		/// Creates a new instance for an initiating request. </summary>
		/// <param name="request"> The request which initiated this protocol. </param>
		protected internal ProtocolHandler(TRequest request) {
			this.request = request;
		}
	
		/// <summary>
		/// Marks this protocol instance as being terminated by the client. </summary>
		public void Stop() {
			stopRequested = true;
		}
	
		/// <summary>
		/// Performs the protocol-logic by repeatedly encoding, flushing the stream, and receiving and decoding a message from the server.
		///  
		/// All exceptions and errors occurred during the process will be reported to the client by adding them to the message list of the request.
		///  
		/// Either a previously returned step or null (if this client-side protocol is just started) has to be supplied as parameter. The function terminates if CreateNext() returns null. </summary>
		/// <param name="previous"> A previously returned step or null (if just started). </param>
		/// <param name="sendOutput"> Whether the steps send their output. </param>
		/// <returns> The finished step or null. </returns>
		public IResult Execute(IResult previous, bool sendOutput) {
			// Stays false unless a step reports itself finished, so the finally block below
			// releases the keep-alive and ends timing on every other exit, including exceptions.
			bool finished = false;
			bool starting;
			try {
				// A null previous means a fresh run: timing begins and the first step comes from
				// CreateNext(null); otherwise the given step is resumed.
				starting = previous == null;
	
				if (starting) {
					// Passes false, so BeginTiming here never records a start time unless an
					// override ignores the flag.
					this.BeginTiming(this.request, false);
				}
	
				// The keep-alive is acquired with !starting, so a fresh run and a resumed run
				// acquire it differently.
				BufferedPacketWriter writer = this.request.GetConnection().AcquireKeepAlive(!starting);
				ConversationStep<TRequest> step = starting ? this.NextStep(null) : (ConversationStep<TRequest>) previous;
	
				while (step != null) {
					ProtocolMessage message = step.Start(this.request, writer, sendOutput);
					step.ProcessMessages(message, writer, gate);
					// A finished step is handed back to the caller and kept alive, so a later
					// Execute call can resume from it.
					finished = step.IsFinished();
	
					if (finished) {
						return step;
					}
	
					// NextStep returns null once any message is recorded, so the first error ends
					// the loop.
					step = this.NextStep(step);
				}
			} catch (Exception ex) {
				// Exceptions are not rethrown; they become messages that the caller reads through
				// GetError().
				this.request.AddMessage(ex.Message);
			} finally {
				try {
					ItemList<string> messages = this.request.GetMessages();
	
					// errorText stays null when no message was ever added, and callers treat null
					// as success.
					if (messages != null) {
						errorText = "";
	
						using (ListEnumerator<string> enumerator = messages.K()) {
							while (enumerator.MoveNext()) {
								// Each message ends with a newline, so two messages give "a\nb\n".
								errorText += enumerator.Current + "\n";
							}
						}
					}
	
					if (!finished) {
						this.request.GetConnection().ReleaseKeepAlive();
						EndTiming(this.request);
					}
	
					// Released on every exit, so a thread in WaitForGate is woken even after a
					// failure.
					gate.Release();
				} finally {
					// Clears the stop flag whatever happens above, so the next run starts without
					// one.
					stopRequested = false;
				}
			}
	
			return null;
		}
	
		/// <summary>
		/// A callback before processing the protocol. </summary>
		/// <param name="request"> The request which initiated this protocol. </param>
		/// <param name="measure"> Whether the start time is taken. </param>
		protected internal virtual void BeginTiming(TRequest request, bool measure) {
			bool skip = !measure;
	
			if (!skip) {
				this.startTime = SystemHelper.GetUnixTimeMillis();
			}
		}
	
		/// <summary>
		/// A callback after processing the protocol. </summary>
		/// <param name="request"> The request which initiated this protocol. </param>
		protected internal virtual void EndTiming(TRequest request) {
		}
	
		/// <summary>
		/// Waits until the running Execute() operation has released the gate or the connection's timeout has expired. </summary>
		public void WaitForGate() {
			int timeout = this.request.GetConnection().GetTimeout();
			this.gate.WaitForCompletion(this, timeout, this.request.GetConnection());
		}
	
		/// <returns> The error messages. </returns>
		public string GetError() {
			string error = this.errorText;
			return error;
		}
	
		/// <returns> The request this protocol is handling. </returns>
		public ICursorState GetRequest() {
			ICursorState state = (ICursorState) this.request;
			return state;
		}
	
		/// <summary>
		/// Creates the next step of the specific implementation, or null if messages have been reported for the request. </summary>
		/// <param name="previous"> The previous step of this client-sided protocol or null (if just started). </param>
		/// <returns> A step or null if terminated. </returns>
		private ConversationStep<TRequest> NextStep(ConversationStep<TRequest> previous) {
			// Any recorded message stops the protocol, whatever CreateNext would have returned.
			ConversationStep<TRequest> next = (this.request.GetMessages() == null) ? this.CreateNext(previous) : null;
			return next;
		}
	
		public override string ToString() {
			string text = base.ToString() + " <-> " + this.request.ToString();
			return text;
		}
	
		/// <summary>
		/// Throws if the remaining time has expired. </summary>
		public static void CheckTimeout(int remaining) {
			// Zero counts as expired, as well as negative values.
			bool left = remaining > 0;
	
			if (!left) {
				throw new System.Exception("Timeout has been expired");
			}
		}
	
		internal sealed class CompletionGate {
			private object syncRoot = new object();
			private bool released;
	
			/// <summary>
			/// Waits in one-second slices while the handler has a stop flag set, no release has
			/// come and the session validates; remaining counts down by one per slice.
			/// </summary>
			public void WaitForCompletion(ProtocolHandler<TRequest> handler, int remaining, RedshiftConnection2 connection) {
				lock (this.syncRoot) {
					try {
						// A release that came before this wait returns at once, but it still
						// resets the flag in the finally block.
						if (this.released) {
							return;
						}
	
						while (!this.released && handler.stopRequested && (remaining > 0) && connection.ValidateSession(true)) {
							ProtocolRunner.WaitTimed(this.syncRoot, 1);
							remaining--;
						}
	
						// Throws when the count reaches zero, even if the release arrived during
						// the last slice.
						ProtocolHandler<TRequest>.CheckTimeout(remaining);
					} finally {
						// Each release satisfies only one wait; the flag is reset for the next
						// run.
						this.released = false;
					}
				}
			}
	
			public void Release() {
				lock (this.syncRoot) {
					released = true;
					ProtocolRunner.PulseWaiter(this.syncRoot);
				}
			}
		}
	
		/// <summary>
		/// Specific implementation which returns no step. </summary>
		internal sealed class NullHandler : ProtocolHandler<ProtocolRequest> {
			/// <summary>
			/// Built with a null request, so calling Execute, GetRequest or WaitForGate on it
			/// dereferences null.
			/// </summary>
			internal NullHandler() : base(null) {
			}
	
			protected internal override ConversationStep<ProtocolRequest> CreateNext(ConversationStep<ProtocolRequest> previous) {
				ConversationStep<ProtocolRequest> next = null;
				return next;
			}
		}
	
		/// <summary>
		/// Returns the next step to use by a typical client-sided encoding protocol.
		///  
		/// Note that steps may also have successors. For instance, a meta request is followed by a sync step. Which is also defined in this function.
		/// </summary>
		/// <param name="previous"> The previous step of this client-sided protocol or null (if just started). </param>
		/// <returns> The successor step or the termination signal (null)
		/// </returns>
		protected internal abstract ConversationStep<TRequest> CreateNext(ConversationStep<TRequest> previous);
	}
}
