/*
 * Carries the command text, an optional parameter collection and an integer flag value for query,
 * close and describe requests. The flags decide how many results are expected, and subclasses may
 * override the header and tag, which are empty by default.
 */
namespace RedshiftProvider {
	using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;
	
	/// <summary>
	/// Encoding for simple/extended queries, describe, and close.
	/// </summary>
	internal class CommandRequest : ProtocolRequest {
		private string commandText;
	
		private EvdeFen.Sql.QueryParameterCollection parameters;
	
		/// <summary>
		/// Compared by equality, not as bits: only exactly 2 marks a meta command and only exactly
		/// 8 the rows flag, so a value such as 10 sets neither.
		/// </summary>
		private int flags;
	
		public CommandRequest(CommandKind kind, bool runAsync, bool sendOutput, string commandText, RedshiftConnection2 connection, ResultSetBase output, EvdeFen.Sql.QueryParameterCollection parameters, int flags) : base(kind, runAsync, sendOutput, connection, output) {
			this.commandText = commandText;
			this.parameters = parameters;
			this.flags = flags;
		}
	
		/// <summary>
		/// Leaves parameters null and flags 0, so GetResultCount falls back to the base count.
		/// </summary>
		protected internal CommandRequest(CommandKind kind, bool runAsync, bool sendOutput, string commandText, RedshiftConnection2 connection, ResultSetBase output) : this(kind, runAsync, sendOutput, commandText, connection, output, null, 0) {
		}
	
		public virtual string GetHeader() {
			string result = "";
			return result;
		}
	
		public virtual string GetTag() {
			string result = "";
			return result;
		}
	
		public string Dispatch() {
			string result = commandText;
			return result;
		}
	
		public QueryParameterCollection GetParameters() {
			EvdeFen.Sql.QueryParameterCollection result = this.parameters;
			return result;
		}
	
		public bool IsMetaCommand() {
			bool result = flags == 2;
			return result;
		}
	
		public bool HasRowsFlag() {
			bool result = flags == 8;
			return result;
		}
	
		public override int GetResultCount() {
			// Example: flags 2 or 8 give 1, while flags 0 give the base result, which
			// ProtocolRequest returns as 0.
			int result = IsMetaCommand() || HasRowsFlag() ? 1 : base.GetResultCount();
			return result;
		}
	}
}
