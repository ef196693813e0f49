namespace RedshiftProvider {
	using System;
	
	/// <summary>
	/// Runs the protocol of a request, either synchronously or on a worker thread. </summary>
	internal class ProtocolRunner : IChainCursor {
		private static bool consoleOutput = false;
	
		private System.Threading.Thread worker;
	
		private ITransformer handler;
	
		private IResult result;
	
		private bool workerStarted;
	
		internal static void LogFormatted(int level, RedshiftConnection2 connection, string format, object arg) {
			// Skips formatting when neither console output nor the log level is enabled.
			bool skip = !ProtocolRunner.consoleOutput && !connection.IsLogLevelEnabled(level);
	
			if (!skip) {
				ProtocolRunner.LogLine(level, connection, string.Format(format, arg));
			}
		}
	
		internal static void LogLine(int level, RedshiftConnection2 connection, string text) {
			bool skip = !consoleOutput;
	
			if (!skip) {
				Console.Out.WriteLine(text);
			}
	
			skip = !connection.IsLogLevelEnabled(level);
	
			if (!skip) {
				connection.LogMessage(text, level, new object[0]);
			}
		}
	
		public static IChainCursor Start(ProtocolRequest request) {
			IChainCursor runner = new ProtocolRunner();
			runner.Bind(request);
			// Dispatch runs after Bind, so for a synchronous request the whole protocol has
			// already run before registration.
			request.Dispatch();
			return runner;
		}
	
		/// <returns> A protocol. </returns>
		private ITransformer CreateHandler(ICursorState state) {
			ITransformer created;
			switch (state.GetKind()) {
				case CommandKind.CommandEncodeStartup:
					created = new PrimaryHandler((QueryRequest) state);
	
					break;
	
				case CommandKind.CommandFlush:
					created = new InitialHandler((SimpleRequest) state);
	
					break;
	
				case CommandKind.CommandQueryDirect:
				case CommandKind.CommandQuerySimple:
				case CommandKind.CommandQueryExtended:
					created = new BufferedSendHandler((CommandRequest) state);
	
					break;
	
				case CommandKind.CommandQueryClose:
					created = new CommitHandler((CommandRequest) state);
	
					break;
	
				case CommandKind.describe_absolute:
					created = new FinishHandler((CommandRequest) state);
	
					break;
	
				case CommandKind.CommandQueryBulkInsert:
					created = new CopyInHandler((BulkInsertRequest) state);
	
					break;
	
				default:
					// Unknown kinds get a handler whose request is null.
					created = new ProtocolHandler<ProtocolRequest>.NullHandler();
	
					break;
			}
	
			return created;
		}
	
		private void CheckWorkerError() {
			bool noWorker = this.worker == null;
	
			if (noWorker) {
				return;
			}
	
			// Waits for the worker's Execute to release the gate, then raises any errors it
			// collected.
			handler.WaitForGate();
			string error = handler.GetError();
			bool failed = error != null;
	
			if (failed) {
				throw new Exception(error);
			}
		}
	
		public static void WaitTimed(object monitor, int seconds) {
			// Takes seconds, so WaitTimed(x, 1) waits up to 1000 ms.
			int milliseconds = seconds * 1000;
			System.Threading.Monitor.Wait(monitor, milliseconds);
		}
	
		public static void PulseWaiter(object monitor) {
			System.Threading.Monitor.Pulse(monitor);
		}
	
		public ITransformer GetHandler() {
			ITransformer current = this.handler;
			return current;
		}
	
		/// <summary>
		/// Creates the appropriate protocol for a request and runs it, either directly or on a worker thread. </summary>
		/// <param name="state"> The initiating request </param>
		public void Bind(ICursorState state) {
			bool runAsync = state.IsAsync();
			this.handler = this.CreateHandler(state);
	
			result = null;
	
			// A synchronous run executes the protocol on the calling thread, and errors propagate
			// at once.
			if (!runAsync) {
				this.RunSynchronous();
			} else {
				this.worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.RunWorker));
				this.worker.Start();
	
				lock (handler) {
					// Waits up to 10 seconds for the worker's pulse that it has started and set
					// the stop flag, unless the worker already did so before this wait.
					if (!this.workerStarted) {
						ProtocolRunner.WaitTimed(this.handler, 10);
					}
				}
	
				CheckWorkerError();
			}
		}
	
		/// <summary>
		/// Continues the protocol by executing the handler with the previous result. </summary>
		public void RunSynchronous() {
			bool sendOutput = handler.GetRequest().ShouldSendOutput();
			// Keeps the returned step so the next RunSynchronous call resumes from it.
			result = handler.Execute(result, sendOutput);
			string error = handler.GetError();
			bool failed = error != null;
	
			if (failed) {
				throw new Exception(error);
			}
		}
	
		/// <summary>
		/// The worker thread of the client. </summary>
		public void RunWorker() {
			lock (handler) {
				// Sets the stop flag before pulsing, so WaitForGate keeps waiting while Execute
				// runs.
				handler.Stop();
				workerStarted = true;
				ProtocolRunner.PulseWaiter(handler);
			}
	
			// Always starts fresh with output off; the returned step is discarded.
			handler.Execute(null, false);
		}
	}
}
