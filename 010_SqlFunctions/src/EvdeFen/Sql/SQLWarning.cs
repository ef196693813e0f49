/*
 * Holds a warning's message, SQL state, vendor code and optional cause, all set by the
 * constructors and only read afterwards through the getter methods.
 */
using System;
namespace EvdeFen.Sql {
	public class SQLWarning {
		// Variables
		private string _sqlState;
		private int    _vendorCode;
		private string _message;
		private Exception _cause;

#region Constructors
		/// <summary>
		/// This constructor and the ones chaining to it leave the cause null.
		/// </summary>
		public SQLWarning(string reason, string sqlState, int vendorCode) {
			this._message    = reason;
			this._sqlState   = sqlState;
			this._vendorCode = vendorCode;
		}
		
		public SQLWarning(string reason, string sqlState) : this(reason, sqlState, 0) {}
		
		public SQLWarning(string reason) : this(reason, null, 0) {}
		
		/// <summary>
		/// Chains with every field null or zero.
		/// </summary>
		public SQLWarning() : this(null, null, 0, null) {}

		/// <summary>
		/// The message is set after chaining, from the cause's ToString(), or left null when the
		/// cause is null.
		/// </summary>
		public SQLWarning(Exception cause) : this(null, null, 0, cause) {
			this._message = (cause==null ? null : cause.ToString());
		}

		public SQLWarning(string reason, Exception cause) : this(reason, null,  0, cause) {}

		public SQLWarning(string reason, string sqlState, Exception cause) : this(reason, sqlState, 0, cause) {}

		public SQLWarning(string reason, string sqlState, int vendorCode, Exception cause) {
			this._message    = reason;
			this._sqlState   = sqlState;
			this._vendorCode = vendorCode;
			this._cause      = cause;
		}
#endregion
		// Methods
		public string GetMessage() {
			return _message;
		}

		public Exception GetCause(){
			return _cause;
		}

		public string GetSQLState() {
			return _sqlState;
		}

		public int GetErrorCode() {
			return _vendorCode;
		}
	
    }
}
