namespace RedshiftProvider {
	using System.Text;
	
	/// <summary>
	/// The base class for all requests which are handed to a protocol.
	///  
	/// This class models a criteria for a specific protocol to handle.
	/// </summary>
	internal abstract class ProtocolRequest : ICursorState {
		/// <summary>
		/// The request's type. </summary>
		private CommandKind kind;
	
		/// <summary>
		/// The result set receiving the output of a client-sided protocol. </summary>
		private ResultSetBase output;
	
		/// <summary>
		/// The connection with some additional meta data. </summary>
		private RedshiftConnection2 connection;
	
		/// <summary>
		/// Whether the protocol runs on a worker thread. </summary>
		private bool runAsync;
	
		/// <summary>
		/// Whether steps should send output; ShouldSendOutput only honours it for synchronous
		/// requests.
		/// </summary>
		private bool sendOutput;
	
		/// <summary>
		/// Errors reported by a client-sided protocol. </summary>
		private ItemList<string> messages;
	
		/// <summary>
		/// The actual encoding. </summary>
		private Encoding encoding;
	
		protected internal ProtocolRequest(CommandKind kind, bool runAsync, bool sendOutput, RedshiftConnection2 connection, ResultSetBase output) {
			this.kind = kind;
			this.runAsync = runAsync;
			this.sendOutput = sendOutput;
			this.output = output;
			this.connection = connection;
		}
	
		public CommandKind GetKind() {
			CommandKind result = this.kind;
			return result;
		}
	
		public RedshiftConnection2 GetConnection() {
			RedshiftConnection2 result = connection;
			return result;
		}
	
		public ResultSetBase GetOutput() {
			ResultSetBase result = this.output;
			return result;
		}
	
		public bool IsAsync() {
			bool result = runAsync;
			return result;
		}
	
		public bool ShouldSendOutput() {
			// An async request never sends output, whatever sendOutput was set to.
			bool result = sendOutput && !runAsync;
			return result;
		}
	
		public string GetEncodingName() {
			string result = connection.GetClientEncoding();
			return result;
		}
	
		public Encoding GetEncoding() {
			Encoding result;
			bool missing = (encoding == null);
	
			if (missing) {
				// The encoding is looked up once from the client encoding name, then cached, so
				// later changes to that name do not take effect here.
				encoding = Encoding.GetEncoding(connection.GetClientEncoding());
			}
	
			result = encoding;
			return result;
		}
	
		public void AddMessage(string message) {
			bool missing = (messages == null);
	
			if (missing) {
				// The list is created lazily, so GetMessages returns null until the first message;
				// the handler reads null as "no errors".
				messages = new ItemList<string>();
			}
	
			messages.Add(message);
		}
	
		public ItemList<string> GetMessages() {
			ItemList<string> result = messages;
			return result;
		}
	
		public virtual int GetResultCount() {
			int result = 0;
			return result;
		}
	
		public void Dispatch() {
			// The output is registered with the connection only for async requests or those
			// sending output.
			bool register = IsAsync() || ShouldSendOutput();
	
			if (register) {
				GetConnection().RegisterStatement(GetOutput());
			}
		}
	}
}
